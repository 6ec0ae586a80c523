using System;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace ScreenResGuide
{
	/// <summary>
	/// Loads images and cursors embedded in this assembly; any failure, including a missing
	/// resource, yields null instead of throwing.
	/// </summary>
	public class EmbeddedResources
	{
		public static Image LoadImage(string resourceName)
		{
			try
			{
				// A copy, as an image read from a stream needs that stream for as long as it lives.
				using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
				using (Image image = Image.FromStream(stream))
				{
					return new Bitmap(image);
				}
			}
			catch (Exception)
			{
			}

			return null;
		}

		public static Cursor LoadCursor(string resourceName)
		{
			try
			{
				using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
				{
					return new Cursor(stream);
				}
			}
			catch (Exception)
			{
			}

			return null;
		}
	}
}

using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScreenResGuide.Tests
{
	/// <summary>
	/// Drives MainForm through its own handlers on the X display that the README's test command
	/// sets up, with the user32 stand-in from stubs/.
	/// </summary>
	public class MainFormTests : IDisposable
	{
		private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		private readonly MainForm form = new MainForm();
		private readonly Form target = new Form
		{
			Text = "Target", StartPosition = FormStartPosition.Manual,
			Location = new Point(1300, 950), Size = new Size(200, 200)
		};

		public MainFormTests()
		{
			form.Show();
			target.Show();
			Pump();
		}

		public void Dispose()
		{
			target.Dispose();
			form.Dispose();
		}

		private static void Pump()
		{
			for (int i = 0; i < 10; i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		private T Field<T>(string name)
		{
			return (T)typeof(MainForm).GetField(name, Private).GetValue(form);
		}

		private void Send(int msg)
		{
			typeof(MainForm).GetMethod("WndProc", Private)
				.Invoke(form, new object[] { Message.Create(form.Handle, msg, IntPtr.Zero, IntPtr.Zero) });
		}

		private void PressFinder()
		{
			typeof(MainForm).GetMethod("pictureBoxFinderTool_MouseDown", Private).Invoke(form, new object[]
				{ Field<PictureBox>("pictureBoxFinderTool"), new MouseEventArgs(MouseButtons.Left, 1, 16, 16, 0) });
		}

		/// <summary>Presses on the finder picture, moves onto the point and releases there.</summary>
		private void DragFinderTo(Point point)
		{
			PressFinder();
			Cursor.Position = point;
			Pump();
			Send(Win32.WM_MOUSEMOVE);
			Send(Win32.WM_LBUTTONUP);
			Pump();
		}

		/// <summary>Moves the form's window from outside, as a window manager would.</summary>
		private void MoveForm(int x, int y)
		{
			Process.Start("xdotool", string.Format("search --name \"^{0}$\" windowmove {1} {2}", form.Text, x, y)).WaitForExit();
			Pump();
		}

		private void AssertInFrame(Control window)
		{
			Panel panel = Field<Panel>("panelView");
			Assert.Equal(form.PointToScreen(panel.Location), window.Location);
			Assert.Equal(panel.ClientSize, window.ClientSize);
		}

		private void AssertBoxes(int width, int height)
		{
			Assert.Equal(new Size(width, height), Field<Panel>("panelView").ClientSize);
			Assert.Equal(width.ToString(), Field<TextBox>("textWidth").Text);
			Assert.Equal(height.ToString(), Field<TextBox>("textHeight").Text);
		}

		[Fact]
		public void StartShowsTheFrameAt640x480AndTheFinderAtHome()
		{
			Assert.Equal(0, Field<TrackBar>("trackBarResolution").Value);
			AssertBoxes(640, 480);
			Assert.NotNull(Field<PictureBox>("pictureBoxFinderTool").Image);
			Assert.Same(Field<Image>("imageFinderHome"), Field<PictureBox>("pictureBoxFinderTool").Image);
		}

		[Fact]
		public void EverySliderPositionGivesItsResolutionUpAndBackDown()
		{
			Size[] sizes = { new Size(640, 480), new Size(800, 600), new Size(1024, 768), new Size(1152, 864), new Size(1280, 1024) };
			foreach (int position in new[] { 1, 2, 3, 4, 3, 2, 1, 0 })
			{
				Field<TrackBar>("trackBarResolution").Value = position;
				Pump();
				AssertBoxes(sizes[position].Width, sizes[position].Height);
			}
		}

		[Fact]
		public void ResizingByHandShowsTheFramesNewInside()
		{
			form.Size = new Size(form.Width + 100, form.Height + 50);
			Pump();
			Size inside = Field<Panel>("panelView").ClientSize;
			Assert.Equal(new Size(740, 530), inside);
			AssertBoxes(inside.Width, inside.Height);
		}

		[Fact]
		public void FinderToolPutsTheWindowUnderThePointerIntoTheFrame()
		{
			Button child = new Button { Bounds = new Rectangle(0, 0, 50, 50) };
			target.Controls.Add(child);
			Point start = target.Location;
			DragFinderTo(form.PointToScreen(new Point(100, 100)));
			Assert.Equal(start, target.Location);

			PressFinder();
			Assert.True(form.Capture);
			Assert.Same(Field<Cursor>("cursorFinder"), Cursor.Current);
			Assert.Same(Field<Image>("imageFinderGone"), Field<PictureBox>("pictureBoxFinderTool").Image);

			Cursor.Position = new Point(1400, 1050);
			Pump();
			Send(Win32.WM_MOUSEMOVE);
			Assert.Equal(string.Format("{0:x}", (int)target.Handle), Field<TextBox>("textWindowHandle").Text);
			Assert.Equal("Target", Field<TextBox>("textWindowCaption").Text);

			// Over a child control the outline is on its top-level window, which is refreshed later.
			Cursor.Position = child.PointToScreen(new Point(25, 25));
			Pump();
			Send(Win32.WM_MOUSEMOVE);
			Assert.Equal(target.Handle, Field<IntPtr>("hPreviousWindow"));

			Send(Win32.WM_LBUTTONUP);
			Pump();
			AssertInFrame(target);
			Assert.False(form.Capture);
			Assert.Same(Field<Cursor>("cursorDefault"), Cursor.Current);
			Assert.Same(Field<Image>("imageFinderHome"), Field<PictureBox>("pictureBoxFinderTool").Image);
		}

		[Fact]
		public void PinnedWindowFollowsTheFrameUntilPinWindowIsRaised()
		{
			DragFinderTo(new Point(1400, 1050));

			MoveForm(60, 40);
			AssertInFrame(target);

			Field<TrackBar>("trackBarResolution").Value = 1;
			Pump();
			AssertInFrame(target);

			form.Size = new Size(form.Width + 30, form.Height + 20);
			Pump();
			AssertInFrame(target);

			CheckBox pin = Field<CheckBox>("checkPinned");
			pin.Checked = false;
			Point left = target.Location;
			MoveForm(90, 70);
			pin.Checked = true;
			MoveForm(120, 90);
			Assert.Equal(left, target.Location);
		}

		[Fact]
		public void EmbeddedResourcesLoadByNameAndGiveNullForOthers()
		{
			Assert.NotNull(EmbeddedResources.LoadImage("ScreenResGuide.FinderHome.bmp"));
			Assert.NotNull(EmbeddedResources.LoadImage("ScreenResGuide.FinderGone.bmp"));
			Assert.NotNull(EmbeddedResources.LoadCursor("ScreenResGuide.Finder.cur"));
			Assert.Null(EmbeddedResources.LoadImage("ScreenResGuide.Missing.bmp"));
			Assert.Null(EmbeddedResources.LoadCursor("ScreenResGuide.Missing.cur"));
		}
	}
}

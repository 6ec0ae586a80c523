using System;
using System.Drawing;

namespace ScreenResGuide
{
	/// <summary>
	/// Draws a frame around a whole window so the user sees which window the finder tool is
	/// over, and has the window repaint itself to take the frame away again.
	/// </summary>
	public static class WindowHighlighter
	{
		private const int frameWidth = 3;

		public static void Highlight(IntPtr hWnd)
		{
			IntPtr hDC = Win32.GetWindowDC(hWnd);
			if (hDC == IntPtr.Zero)
			{
				return;
			}

			Win32.RECT rect;
			Win32.GetWindowRect(hWnd, out rect);

			// Drawn with a solid pen inside the window's edge, so drawing it again on every mouse
			// move looks the same.
			using (Graphics g = Graphics.FromHdc(hDC))
			using (Pen pen = new Pen(Color.Black, frameWidth))
			{
				pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
				g.DrawRectangle(pen, 0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top);
			}

			Win32.ReleaseDC(hWnd, hDC);
		}

		public static void Refresh(IntPtr hWnd)
		{
			Win32.RedrawWindow(hWnd, IntPtr.Zero, IntPtr.Zero,
				Win32.RDW_FRAME | Win32.RDW_INVALIDATE | Win32.RDW_UPDATENOW | Win32.RDW_ALLCHILDREN);
		}
	}
}

/*
 * Sizes a see-through frame to a chosen screen resolution and fits another program's window into
 * it. The panel's magenta colour matches the form's transparency key, so the panel is a hole
 * through this top-most form. The trackbar picks one of five sizes, and resizeWindow grows the
 * form until the inside of the panel is exactly that size. A left press on the finder picture
 * captures the mouse, and WndProc routes each move to HandleMouseMovements, which highlights the
 * outer window under the cursor. On release, grabApplication places that window over the panel,
 * and while the pin is checked, each move or resize of the form drags it along.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

namespace ScreenResGuide
{
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelView;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TrackBar trackBarResolution;
		private System.Windows.Forms.TextBox textWidth;
		private System.Windows.Forms.TextBox textHeight;
		private System.Windows.Forms.PictureBox pictureBoxFinderTool;
		/// <summary>
		/// True from a left press on the finder until the next left release; mouse moves are
		/// ignored at other times.
		/// </summary>
		private bool capturing;
		private Image imageFinderHome;
		private Image imageFinderGone;
		private Cursor cursorDefault;
		private Cursor cursorFinder;
		private System.Windows.Forms.TextBox textWindowHandle;
		private System.Windows.Forms.TextBox textWindowClass;
		private System.Windows.Forms.TextBox textWindowCaption;
		private System.Windows.Forms.CheckBox checkPinned;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Last window drawn with a highlight, kept so it can be redrawn to erase that highlight;
		/// zero when there is none.
		/// </summary>
		private IntPtr hPreviousWindow = IntPtr.Zero;
		/// <summary>
		/// Window kept over the panel; zero means nothing is grabbed, which makes
		/// moveCapturedWindow do nothing.
		/// </summary>
		private IntPtr hCapturedWindow = IntPtr.Zero;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Read before any capture, so the normal cursor can be put back on release. LoadCursor
			// and LoadImage return null if a resource is missing or unreadable.
			cursorDefault = Cursor.Current;
			cursorFinder = EmbeddedResources.LoadCursor(GetType().Namespace + ".Finder.cur");
			imageFinderHome = EmbeddedResources.LoadImage(GetType().Namespace + ".FinderHome.bmp");
			imageFinderGone = EmbeddedResources.LoadImage(GetType().Namespace + ".FinderGone.bmp");

			pictureBoxFinderTool.Image = imageFinderHome;
			pictureBoxFinderTool.MouseDown += new MouseEventHandler(pictureBoxFinderTool_MouseDown);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelView = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.trackBarResolution = new System.Windows.Forms.TrackBar();
			this.textWidth = new System.Windows.Forms.TextBox();
			this.textHeight = new System.Windows.Forms.TextBox();
			this.pictureBoxFinderTool = new System.Windows.Forms.PictureBox();
			this.textWindowHandle = new System.Windows.Forms.TextBox();
			this.textWindowClass = new System.Windows.Forms.TextBox();
			this.textWindowCaption = new System.Windows.Forms.TextBox();
			this.checkPinned = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.trackBarResolution)).BeginInit();
			this.SuspendLayout();
			// 
			// panelView
			// 
			this.panelView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panelView.BackColor = System.Drawing.Color.Magenta;
			this.panelView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelView.Location = new System.Drawing.Point(5, 45);
			this.panelView.Name = "panelView";
			this.panelView.Size = new System.Drawing.Size(532, 62);
			this.panelView.TabIndex = 5;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(6, 14);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(63, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Resolution:";
			// 
			// trackBarResolution
			// 
			this.trackBarResolution.AutoSize = false;
			this.trackBarResolution.LargeChange = 1;
			this.trackBarResolution.Location = new System.Drawing.Point(72, 6);
			this.trackBarResolution.Maximum = 4;
			this.trackBarResolution.Name = "trackBarResolution";
			this.trackBarResolution.Size = new System.Drawing.Size(224, 37);
			this.trackBarResolution.TabIndex = 1;
			this.trackBarResolution.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.trackBarResolution.ValueChanged += new System.EventHandler(this.trackBarResolution_ValueChanged);
			// 
			// textWidth
			// 
			this.textWidth.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textWidth.Location = new System.Drawing.Point(300, 14);
			this.textWidth.Name = "textWidth";
			this.textWidth.ReadOnly = true;
			this.textWidth.Size = new System.Drawing.Size(59, 20);
			this.textWidth.TabIndex = 2;
			this.textWidth.TabStop = false;
			this.textWidth.Text = "";
			this.textWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// textHeight
			// 
			this.textHeight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textHeight.Location = new System.Drawing.Point(362, 14);
			this.textHeight.Name = "textHeight";
			this.textHeight.ReadOnly = true;
			this.textHeight.Size = new System.Drawing.Size(59, 20);
			this.textHeight.TabIndex = 3;
			this.textHeight.TabStop = false;
			this.textHeight.Text = "";
			this.textHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pictureBoxFinderTool
			// 
			this.pictureBoxFinderTool.BackColor = System.Drawing.Color.Silver;
			this.pictureBoxFinderTool.Location = new System.Drawing.Point(424, 9);
			this.pictureBoxFinderTool.Name = "pictureBoxFinderTool";
			this.pictureBoxFinderTool.Size = new System.Drawing.Size(32, 32);
			this.pictureBoxFinderTool.TabIndex = 9;
			this.pictureBoxFinderTool.TabStop = false;
			// 
			// textWindowHandle
			// 
			this.textWindowHandle.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.textWindowHandle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textWindowHandle.Location = new System.Drawing.Point(45, 83);
			this.textWindowHandle.Name = "textWindowHandle";
			this.textWindowHandle.ReadOnly = true;
			this.textWindowHandle.Size = new System.Drawing.Size(59, 20);
			this.textWindowHandle.TabIndex = 6;
			this.textWindowHandle.TabStop = false;
			this.textWindowHandle.Text = "";
			this.textWindowHandle.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.textWindowHandle.Visible = false;
			// 
			// textWindowClass
			// 
			this.textWindowClass.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.textWindowClass.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textWindowClass.Location = new System.Drawing.Point(107, 83);
			this.textWindowClass.Name = "textWindowClass";
			this.textWindowClass.ReadOnly = true;
			this.textWindowClass.Size = new System.Drawing.Size(97, 20);
			this.textWindowClass.TabIndex = 7;
			this.textWindowClass.TabStop = false;
			this.textWindowClass.Text = "";
			this.textWindowClass.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.textWindowClass.Visible = false;
			// 
			// textWindowCaption
			// 
			this.textWindowCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textWindowCaption.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textWindowCaption.Location = new System.Drawing.Point(207, 83);
			this.textWindowCaption.Name = "textWindowCaption";
			this.textWindowCaption.ReadOnly = true;
			this.textWindowCaption.Size = new System.Drawing.Size(330, 20);
			this.textWindowCaption.TabIndex = 8;
			this.textWindowCaption.TabStop = false;
			this.textWindowCaption.Text = "";
			this.textWindowCaption.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.textWindowCaption.Visible = false;
			// 
			// checkPinned
			// 
			this.checkPinned.Appearance = System.Windows.Forms.Appearance.Button;
			this.checkPinned.Checked = true;
			this.checkPinned.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkPinned.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkPinned.Location = new System.Drawing.Point(461, 12);
			this.checkPinned.Name = "checkPinned";
			this.checkPinned.Size = new System.Drawing.Size(75, 24);
			this.checkPinned.TabIndex = 4;
			this.checkPinned.Text = "Pin Window";
			this.checkPinned.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkPinned.CheckedChanged += new System.EventHandler(this.checkPinned_CheckedChanged);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoScroll = false;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(543, 111);
			this.Controls.Add(this.checkPinned);
			this.Controls.Add(this.panelView);
			this.Controls.Add(this.textWindowHandle);
			this.Controls.Add(this.textWidth);
			this.Controls.Add(this.textHeight);
			this.Controls.Add(this.pictureBoxFinderTool);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.trackBarResolution);
			this.Controls.Add(this.textWindowClass);
			this.Controls.Add(this.textWindowCaption);
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.MinimumSize = new System.Drawing.Size(555, 147);
			this.Name = "MainForm";
			this.Text = "Robin\'s Resolution Tool";
			this.TopMost = true;
			this.TransparencyKey = System.Drawing.Color.Magenta;
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Move += new System.EventHandler(this.MainForm_Move);
			((System.ComponentModel.ISupportInitialize)(this.trackBarResolution)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new MainForm());
		}

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				// Because SetCapture sends mouse input to this form, the release arrives here even
				// over another window. Capture is released on every left release, not only after a
				// finder drag.
				case Win32.WM_LBUTTONUP:
					if (capturing)
					{
						grabApplication();
					}

					CaptureMouse(false);

					break;

				case Win32.WM_MOUSEMOVE:
					HandleMouseMovements();
					break;
			}

			base.WndProc(ref m);
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// ValueChanged does not fire for the trackbar's starting value of 0, so this call
			// sizes the panel to 640 x 480 at start-up.
			trackBarResolution_ValueChanged(trackBarResolution, new System.EventArgs());
		}

		private void grabApplication()
		{
			IntPtr hWnd = Win32.WindowFromPoint(Cursor.Position);

			// Climbs until a window has WS_EX_APPWINDOW or has no parent, so a click on a control
			// inside another program grabs that program's outer window.
			while (true)
			{
				Win32.WindowStyles style = Win32.GetWindowLong(hWnd, Win32.GWL_EXSTYLE);
				if ((style & Win32.WindowStyles.WS_EX_APPWINDOW) != 0)
				{
					break;
				}

				IntPtr hParent = Win32.GetParent(hWnd);
				if (hParent == IntPtr.Zero)
				{
					break;
				}

				hWnd = hParent;
			}

			// Climbing from any control of this form ends at this form's own handle, which is
			// excluded so the tool never grabs itself.
			if (hWnd != IntPtr.Zero && hWnd != Handle)
			{
				hCapturedWindow = hWnd;

				Win32.BringWindowToTop(hCapturedWindow);
				moveCapturedWindow();
			}
		}

		private void moveCapturedWindow()
		{
			if (hCapturedWindow == IntPtr.Zero)
			{
				return;
			}

			// The panel location is in form client coordinates, so it is converted to the screen
			// point that SetWindowPos needs. The size is the panel's client area, which is its
			// width less the one-pixel border on each side.
			Point ptView = PointToScreen(panelView.Location);

			Win32.SetWindowPos(
				hCapturedWindow,
				IntPtr.Zero,
				ptView.X,
				ptView.Y,
				panelView.ClientSize.Width,
				panelView.ClientSize.Height,
				Win32.SWP_NOACTIVATE);
		}

		private void resizeWindow(int width, int height)
		{
			// The bracket is the gap from the panel's right edge to the form's outer right edge.
			// Because the panel is anchored on all sides, it grows by as much as the form does.
			// For example, with the panel at X 5, width 532 and a target of 640, the form widens
			// by 110 and the panel becomes 642, which is 640 inside its border.
			Width = width + 2 + panelView.Location.X + (Width - panelView.Width - panelView.Location.X);
			Height = height + 2 + panelView.Location.Y + (Height - panelView.Height - panelView.Location.Y);
			updateResValues();
		}

		private void updateResValues()
		{
			// Subtracting 2 removes the FixedSingle border, so the boxes show the size that a
			// captured window receives.
			textWidth.Text = Convert.ToString(panelView.Width - 2);
			textHeight.Text = Convert.ToString(panelView.Height - 2);
		}

		private void trackBarResolution_ValueChanged(object sender, System.EventArgs e)
		{
			// Values 0 to 4 cover the trackbar's full range.
			switch (trackBarResolution.Value)
			{
				case 0:
					resizeWindow(640, 480);
					break;

				case 1:
					resizeWindow(800, 600);
					break;

				case 2:
					resizeWindow(1024, 768);
					break;

				case 3:
					resizeWindow(1152, 864);
					break;

				case 4:
					resizeWindow(1280, 1024);
					break;
			}
		}

		private void MainForm_Resize(object sender, System.EventArgs e)
		{
			updateResValues();

			if (checkPinned.Checked)
			{
				moveCapturedWindow();
			}
		}

		private void pictureBoxFinderTool_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				CaptureMouse(true);
			}
		}

		private void CaptureMouse(bool captured)
		{
			if (captured)
			{
				// Capturing on this form's handle makes WM_MOUSEMOVE and WM_LBUTTONUP reach
				// WndProc wherever the cursor is.
				Win32.SetCapture(Handle);

				Cursor.Current = cursorFinder;
				pictureBoxFinderTool.Image = imageFinderGone;
			}
			else
			{
				Win32.ReleaseCapture();

				Cursor.Current = cursorDefault;
				pictureBoxFinderTool.Image = imageFinderHome;

				// Redraws the last highlighted window so no highlight is left behind after the
				// drag ends.
				if (hPreviousWindow != IntPtr.Zero)
				{
					WindowHighlighter.Refresh(hPreviousWindow);
					hPreviousWindow = IntPtr.Zero;
				}
			}

			capturing = captured;
		}

		private void HandleMouseMovements()
		{
			if (!capturing)
			{
				return;
			}

			//
			// Most of the work in tracking and highlighting the mouse window is done here
			//
			// When the user presses the left button, we need to start showing some information
			// on the current window and start highlighting that window.
			//
			// Because the mouse input has been captured, we will get a WM_MOUSEMOVE every time 
			// the mouse is moved even when it isn't over our window.
			//
			// So, as the mouse moves, we get the handle of the window underneath the mouse and
			// show/highlight it.
			//
			try
			{
				// Get the window underneath the cursor
				IntPtr hWnd = Win32.WindowFromPoint(Cursor.Position);

				// If there was a previously highlighted window, refresh it
				if (hPreviousWindow != IntPtr.Zero && hPreviousWindow != hWnd)
				{
					// The previous window is redrawn only when the window under the cursor differs
					// from it.
					WindowHighlighter.Refresh(hPreviousWindow);
				}

				if (hWnd == IntPtr.Zero)
				{
					textWindowHandle.Text = null;
					textWindowClass.Text = null;
					textWindowCaption.Text = null;
				}
				else
				{
					// The handle is shown in hexadecimal. These boxes are hidden in the layout but
					// are still filled.
					textWindowHandle.Text = string.Format("{0:x}", (int)hWnd);
					textWindowClass.Text = GetClassName(hWnd);
					textWindowCaption.Text = GetWindowText(hWnd);

					// When we got the window, we get the handle of it's parent.
					// If we find any, we loop back and see if we find another.
					// If there were no more parents then we use the original handle
					// we found as this will be the window that is encompassed by
					// all these client windows.
					while (true)
					{
						// Same climb as grabApplication, so the highlighted window is the one a
						// release would grab. The text boxes above describe the window directly
						// under the cursor, not the climbed one.
						Win32.WindowStyles style = Win32.GetWindowLong(hWnd, Win32.GWL_EXSTYLE);
						IntPtr hParent = Win32.GetParent(hWnd);
						if (hParent == IntPtr.Zero || (style & Win32.WindowStyles.WS_EX_APPWINDOW) != 0)
						{
							break;
						}

						hWnd = hParent;
					}

					// Highlight the window
					hPreviousWindow = hWnd;
					WindowHighlighter.Highlight(hWnd);
				}
			}
			catch (Exception)
			{
			}
		}

		private string GetWindowText(IntPtr hWnd)
		{
			// The capacity of 256 is also passed as the limit, so longer captions come back cut
			// short.
			StringBuilder sb = new StringBuilder(256);			
			Win32.GetWindowText(hWnd, sb, 256);
			return sb.ToString();
		}

		private string GetClassName(IntPtr hWnd)
		{
			StringBuilder sb = new StringBuilder(256);			
			Win32.GetClassName(hWnd, sb, 256);
			return sb.ToString();
		}

		private void checkPinned_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!checkPinned.Checked)
			{
				// Forgetting the handle means that checking the pin again does not reattach
				// anything; a new finder drag is needed.
				hCapturedWindow = IntPtr.Zero;
			}
		}

		private void MainForm_Move(object sender, System.EventArgs e)
		{
			if (checkPinned.Checked)
			{
				moveCapturedWindow();
			}
		}
	}
}

/*
 * Shows a borderless, topmost 480x140 wait box that paints itself: a red title band, a message and
 * an optional footer. The static Show methods place the form, show it and paint it at once before
 * handing it back; the Footer setter swaps the footer text and repaints right away. Key-down
 * messages are swallowed, so keys typed while the box is open do nothing here.
 */
namespace Albeno.Pos.UI.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using Graphics = Albeno.Pos.UI.Graphics;

	internal class Wait : Form
	{
		private Container components;

		#region Locals
		
		string _Footer;

		#endregion

		public Wait(string footer)
		{
			// With all painting in WM_PAINT and double buffering, OnPaint draws the whole surface
			// into a buffer, so nothing flickers.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_Footer = footer;
		}
		
		#region Methods
		#region InitializeComponent
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(480, 140);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "Wait";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
		}
		#endregion
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
		}
        
		/// <summary>
		/// With the 140 px height the layout is a 22 px title band at the top, a message area from
		/// y 23 that is 58 px tall (Height - 82), and a 58 px white footer band from y 82 (Height -
		/// 58).
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Graphics.Colors.GrayLight);


			e.Graphics.FillRectangle(Graphics.Brushes.Red, 0, 0 , Width, 22);
			e.Graphics.DrawString(Strings.List[1] , Graphics.Fonts.Bold8, Graphics.Brushes.White, new RectangleF(1, 1, Width - 2, 20), Graphics.Formats.Center);

			// A null footer selects a different message and leaves out the white band.
			if (_Footer != null)
			{
				e.Graphics.DrawString(Strings.List[8] , Graphics.Fonts.Bold8, Graphics.Brushes.Black, new RectangleF(1, 23, Width - 2, Height - 82), Graphics.Formats.CenterEllipsisWrap);
				e.Graphics.FillRectangle(Graphics.Brushes.White, 0, Height - 58, Width, 58);
				e.Graphics.DrawString(_Footer, Graphics.Fonts.Bold8, Graphics.Brushes.Red, new RectangleF(1, Height - 56, Width - 2, 56), Graphics.Formats.CenterEllipsisWrap);
			}
			else
			{
				e.Graphics.DrawString(Strings.List[35] , Graphics.Fonts.Bold8, Graphics.Brushes.Black, new RectangleF(1, 23, Width - 2, Height - 82), Graphics.Formats.CenterEllipsisWrap);
			}
			


			e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
		}

		/// <summary>
		/// Left empty because OnPaint clears and fills the whole client area, so erasing the
		/// background first would only cause flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// 0x100 is WM_KEYDOWN; returning true marks the key as handled so it goes no further.
		/// Other messages, such as system key-downs, go to the base class.
		/// </summary>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			if (message.Msg == 0x100)
			{
				return true;
			}
			return base.ProcessCmdKey(ref message, keys);
		}

		public static Wait Show(string footer)
		{
			Wait w = new Wait(footer);

			// Centres on the primary screen: on a 1024x768 screen the 480x140 form lands at (272,
			// 314).
			w.Location = new Point((System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width- w.Width) / 2, (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height- w.Height) / 2);

			w.Show();
			// Refresh paints at once rather than waiting for the message loop, so the box has
			// content even if the caller keeps the thread busy right after.
			w.Refresh();

			return w;
		}

		public static Wait Show(string footer, Point point)
		{
			Wait w = new Wait(footer);

			w.Location = point;

			w.Show();
			w.Refresh();

			return w;
		}
		#endregion

		#region Properties		
		[DefaultValue(null), Browsable(false)]
		public string Footer
		{
			set
			{
				_Footer = value;
				// Invalidate marks the whole form dirty and Refresh then repaints it at once.
				Invalidate();
				Refresh();
			}
		}		
		#endregion			
	}
}

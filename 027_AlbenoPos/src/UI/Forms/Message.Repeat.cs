/*
 * Shows a borderless, topmost modal dialog with a red header band, a wrapped message body and an
 * optional footer band. The constructor sizes the dialog from the message length, and OnPaint lays
 * out the header, body and footer from the final Width and Height. A click that starts and ends
 * inside the form closes it, and so does Escape. The static Show overloads return without showing
 * anything when the configuration flag is set; otherwise they show the dialog modally and dispose
 * it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using FontA = Albeno.Pos.UI.Graphics.Fonts;
using BrushA = Albeno.Pos.UI.Graphics.Brushes;
using PenA = Albeno.Pos.UI.Graphics.Pens;

namespace Albeno.Pos.UI.Forms
{
	internal class Message : Form
	{
		private string _Footer, _Header, _Message;
		private bool _Hold;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		public Message(string header, string message, string footer)
		{
			// Painting happens only in OnPaint into a double buffer, and the empty
			// OnPaintBackground stops the background being erased first, which avoids flicker.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			InitializeComponent();

			_Footer = footer;
			_Header = header;
			_Message = message;

			if (_Message.Length > 0)
			{ 
				int chars = 300;
				bool extended_height = false;
				// A message of 300 characters or more takes the first branch. For example, 500
				// characters gives lines = (500-300)/70 = 2 and a height of 140+20*3 = 200, or 285
				// with a non-empty footer.
				int lines = _Message.Length/chars;

				if (lines > 0)
				{
					extended_height = true;
					
					lines = (_Message.Length - chars)/70;
					Size = new Size(480,140+20*(lines+1)+((_Footer != null && _Footer.Length > 0) ? 85 : 0));
				}
				// Messages of 101 to 299 characters keep the 140 height, plus 85 when a footer has
				// text; messages of 100 characters or fewer stay at 140.
				if(_Message.Length > 100)
				{
					if(!extended_height)
					{
						Size = new Size(480,Size.Height+((_Footer != null && _Footer.Length > 0) ? 85 : 0));
					}
				}
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(480, // 480
				140);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "Message";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Sets the flag so that OnMouseUp closes the form only when the press also started on
			// the form.
			_Hold = true;
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(_Hold)
			{
				if(ClientRectangle.Contains(e.X, e.Y))
				{
					Close();
				}
			}

			_Hold = false;
			base.OnMouseUp(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Graphics.Colors.GrayLight);
			e.Graphics.FillRectangle(BrushA.Red, 0, 0, Width, 22);
			e.Graphics.DrawString(_Header, FontA.Bold8, BrushA.White, new RectangleF(1f, 1f, Width-2f, 20f), Graphics.Formats.Center);


			// A non-null footer, even an empty one, reserves a white 58-pixel band at the bottom
			// and shrinks the message area to match.
			if (_Footer != null)
			{
				e.Graphics.DrawString(_Message, FontA.Bold8, BrushA.Black, new RectangleF(1f, 23f, Width-2f, Height-82f), Graphics.Formats.CenterEllipsisWrap);
				e.Graphics.FillRectangle(BrushA.White, 0, Height-58, Width, 58);
				e.Graphics.DrawString(_Footer, FontA.Bold8, BrushA.Red, new RectangleF(1f, Height-56f, Width-2f, 56f), Graphics.Formats.CenterEllipsisWrap);
			}
			else
			{
				e.Graphics.DrawString(_Message, FontA.Bold8, BrushA.Black, new RectangleF(1f, 23f, Width - 2f, Height - 24f), Graphics.Formats.CenterEllipsisWrap);
			}

			e.Graphics.DrawRectangle(PenA.GrayDark, 0, 0, Width-1, Height-1);

		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			// 0x100 is WM_KEYDOWN; returning true marks Escape as handled after closing.
			if(message.Msg == 0x100 && keys == Keys.Escape)
			{
				Close();

				return true;
			}

			return base.ProcessCmdKey(ref message, keys);
		}

		public static void Show(IWin32Window owner, string header, string message, string footer)
		{
			if (Albeno.Pos.SCO.Configuration.JE_SCO)
			{
				return;
			}

			Message form = new Message(header, message, footer);
			// Centers the dialog on the primary screen; this works because StartPosition is
			// Manual, so the form uses the Location set here.
			form.Location = new Point((Screen.PrimaryScreen.Bounds.Width - form.Width)/2, (Screen.PrimaryScreen.Bounds.Height - form.Height)/2);
			form.ShowDialog(owner);
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here
			// once the dialog returns.
			form.Dispose();
		}


		public static void Show(IWin32Window owner, string header, string message, string footer, Point point)
		{
			if (Albeno.Pos.SCO.Configuration.JE_SCO)
			{
				return;
			}
			Message form = new Message(header, message, footer);
			// Puts the dialog's top-left corner at the given screen point instead of centering it.
			form.Location = point;
			form.ShowDialog(owner);
			form.Dispose();
		}
	}
}

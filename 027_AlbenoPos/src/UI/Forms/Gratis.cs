using System;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
	/// <summary>
	/// Tells the cashier that the promotional system has chosen the current receipt: as free of
	/// charge (gratis, the receipt closes as a gratis receipt) or for a free gift to the customer
	/// (the receipt stays a regular one). Shows the receipt total, and the answer of the show
	/// server (GratisService) when one was informed. Closes on a click, Enter or Escape.
	/// </summary>
	internal class Gratis : Form
	{
		private readonly decimal total;
		private readonly int relief;
		private readonly bool gratis;
		private bool hold;
		private System.ComponentModel.Container components;

		private Gratis(decimal total, int relief, bool gratis)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();

			this.total = total;
			this.relief = relief;
			this.gratis = gratis;
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// Gratis
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(480, 400);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "Gratis";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.ResumeLayout(false);
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The close on release needs the press to have started on this form.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.hold = true;
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (this.hold && this.ClientRectangle.Contains(e.X, e.Y))
			{
				this.Close();
			}
			this.hold = false;
			base.OnMouseUp(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Colors.GrayLight);
			e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 0, 0, this.Width, 22);
			e.Graphics.DrawString(Strings.List[this.gratis ? 196 : 944], Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(1, 1, this.Width - 2, 20), Graphics.Formats.Center);
			e.Graphics.DrawString(Strings.List[this.gratis ? 197 : 945], Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(1, 23, this.Width - 2, 58), Graphics.Formats.CenterEllipsisWrap);
			e.Graphics.DrawString(string.Format("{0} {1}", Strings.List[188], this.total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)), Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(1, 82, this.Width - 2, 30), Graphics.Formats.Center);

			// (480 - 236) / 2 = 122 centres the picture in the white band.
			e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.White, 0, 114, this.Width, 200);
			e.Graphics.DrawImage(Images.Gratis, new Rectangle(122, 126, 236, 176), 0, 0, 236, 176, GraphicsUnit.Pixel);

			// The footer says what happens to the receipt, then the show server's answer (0: no
			// show server for the sector).
			string footer = Strings.List[this.gratis ? 198 : 946];
			if (this.relief > 0)
			{
				footer += Environment.NewLine + Strings.List[this.relief];
			}
			e.Graphics.DrawString(footer, Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.Red, new RectangleF(1, 316, this.Width - 2, this.Height - 318), Graphics.Formats.CenterEllipsisWrap);

			e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 0, 0, this.Width - 1, this.Height - 1);
		}

		/// <summary>
		/// OnPaint clears the whole surface, so no background pass is needed.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			// 0x100 is WM_KEYDOWN.
			if (message.Msg == 0x100 && (keys == Keys.Enter || keys == Keys.Escape))
			{
				this.Close();
				return true;
			}
			return base.ProcessCmdKey(ref message, keys);
		}

		/// <summary>
		/// Shows the notice centred on the primary screen until the cashier closes it. relief is the
		/// Strings.List entry GratisService answered with, or 0.
		/// </summary>
		public static void Show(IWin32Window owner, decimal total, int relief, bool gratis)
		{
			using (Gratis form = new Gratis(total, relief, gratis))
			{
				form.Location = new Point((Screen.PrimaryScreen.Bounds.Width - form.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - form.Height) / 2);
				form.ShowDialog(owner);
			}
		}
	}
}

/*
 * Shows a borderless, topmost dialog that collects a six-digit code from the keyboard into _Track
 * and draws all of its own content. Digits build up in OnKeyPress and ProcessCmdKey decides the
 * result: Enter with exactly six digits closes with OK, and Escape or a click closes with Cancel.
 * Callers read the collected digits through Track after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
	internal class KposCard : Form
	{
		private Container components = null;
		private string _Track = string.Empty;

		public KposCard()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			InitializeComponent();
		}

		private void InitializeComponent()
		{
			AutoScaleBaseSize = new Size(5, 13);
			BackColor = Color.FromArgb(195, 194, 184);
			CausesValidation = false;
			ClientSize = new System.Drawing.Size(480, 320);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			Name = "KposCard";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			TopMost = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		protected override void OnClick(EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();

			base.OnClick(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			e.Handled = true;

			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Only digits count, and only until six are held, so a seventh digit or any letter is
			// dropped. The key press is marked handled in every case.
			if (_Track.Length < 6 && Char.IsDigit(e.KeyChar))
				_Track += e.KeyChar;

			e.Handled = true;

			base.OnKeyPress(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Colors.GrayLight);
			e.Graphics.FillRectangle(Graphics.Brushes.Red, 0, 0, Width, 22);
			e.Graphics.DrawString(Strings.List[237], Fonts.Bold8, Graphics.Brushes.White, new RectangleF(1, 1, Width - 2, 20), Graphics.Formats.Center);
			e.Graphics.DrawString(Strings.List[160], Fonts.Bold8, Graphics.Brushes.Black, new RectangleF(1, 23, Width - 2, 58), Graphics.Formats.CenterEllipsisWrap);

			// With the 320-pixel client height, the white band runs from y 82 down to the bottom.
			// The 236 by 176 image at x 122 leaves 122 pixels on each side of the 480-pixel width.
			e.Graphics.FillRectangle(Graphics.Brushes.White, 0, Height - 238, Width, 238);
			e.Graphics.DrawImage(Graphics.Images.Albeno, new Rectangle(122, 114, 236, 176), 0, 0, 236, 176, GraphicsUnit.Pixel);

			e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
		}

		/// <summary>
		/// Left empty because OnPaint clears the whole surface itself, so no separate background
		/// fill is drawn.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			// 256 is WM_KEYDOWN. Entering five digits and pressing Enter shows the message and
			// empties the buffer for a fresh entry. Both handled keys return true, so the base
			// processing does not see them.
			if (message.Msg == 256)
				switch (keys)
				{
					case Keys.Return:
						if (_Track.Length == 6)
						{
							DialogResult = DialogResult.OK;
							Close();
						}
						else
						{
							Message.Show(this, Strings.List[0], Strings.List[242], Strings.List[243]);
							_Track = string.Empty;
						}
						return true;
					case Keys.Escape:
						DialogResult = DialogResult.Cancel;
						Close();
						return true;
				}
			return base.ProcessCmdKey(ref message, keys);
		}

		[Browsable(false)]
		public string Track
		{
			get { return _Track; }
		}
	}
}

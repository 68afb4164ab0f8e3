/*
 * Shows a borderless, topmost dialog with a timestamp, the details of a Card, a status amount and
 * an optional discount line, and returns Yes, No or Cancel. The constructor formats every text
 * once, so OnPaint only draws the stored strings. Yes and No come from the two buttons when
 * Base.Touch is set; otherwise the buttons are hidden and F11 or F12 call the same handlers.
 * Escape or a click anywhere on the form gives Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.Kpos2;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
	internal class KposCard2 : Form
	{
		private Albeno.Pos.Kpos2.Card _Card;
		private Albeno.Pos.UI.Controls.Button buttonNo;
		private Albeno.Pos.UI.Controls.Button buttonYes;
		private string _Date;
		private Container components = null;
		private string _Off;
		private string _Status;

		/// <summary>
		/// The amounts are formatted with N2 using Pos.Formats.Digits.LocalFull, so each string
		/// shows two decimals. When Base.Touch is false, the buttons are hidden and only the keys
		/// can answer.
		/// </summary>
		public KposCard2(DateTime date, Albeno.Pos.Kpos2.Card card, decimal status, decimal off, decimal amount)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			InitializeComponent();

			_Card = card;

			_Date = date.ToString("dd.MM.yyyy HH:mm:ss");

			// _Off stays null unless off is above zero, so with off 0 the red discount line is
			// never drawn. Otherwise it reads as "[off% ... amount]".
			_Off = off > 0 ? string.Format("[{0}% ... {1}]", off.ToString("N2", Pos.Formats.Digits.LocalFull), amount.ToString("N2", Pos.Formats.Digits.LocalFull)) : null;
			_Status = status.ToString("N2", Pos.Formats.Digits.LocalFull);

			if (!Base.Touch)
				buttonNo.Visible = buttonYes.Visible = false;
		}

		private void InitializeComponent()
		{
			this.buttonNo = new Albeno.Pos.UI.Controls.Button();
			this.buttonYes = new Albeno.Pos.UI.Controls.Button();
			this.SuspendLayout();
			// 
			// buttonNo
			// 
			this.buttonNo.Location = new System.Drawing.Point(370, 344);
			this.buttonNo.Name = "buttonNo";
			this.buttonNo.Size = new System.Drawing.Size(100, 40);
			this.buttonNo.TabIndex = 0;
			this.buttonNo.Ptr = 7;
			this.buttonNo.Clicked += new System.EventHandler(this.buttonNo_Clicked);
			// 
			// buttonYes
			// 
			this.buttonYes.Location = new System.Drawing.Point(10, 344);
			this.buttonYes.Name = "buttonYes";
			this.buttonYes.Size = new System.Drawing.Size(100, 40);
			this.buttonYes.TabIndex = 1;
			this.buttonYes.Ptr = 6;
			this.buttonYes.Clicked += new System.EventHandler(this.buttonYes_Clicked);
			// 
			// KposCard2
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(480, 394);
			this.Controls.Add(this.buttonYes);
			this.Controls.Add(this.buttonNo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "KposCard2";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.TopMost = true;
			this.ResumeLayout(false);

		}

		private void buttonNo_Clicked(object sender, EventArgs e)
		{
			DialogResult = DialogResult.No;
			Close();
		}

		private void buttonYes_Clicked(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Yes;
			Close();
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

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Colors.GrayLight);

			e.Graphics.FillRectangle(Graphics.Brushes.Red, 0, 0, Width, 22);
			e.Graphics.DrawString(Strings.List[237], Fonts.Bold8, Graphics.Brushes.White, new RectangleF(1, 1, Width - 2, 20), Graphics.Formats.Center);
			e.Graphics.DrawString(_Date, Fonts.Bold8, Graphics.Brushes.Black, new RectangleF(1, 23, Width - 2, 58), Graphics.Formats.CenterEllipsisWrap);

			e.Graphics.FillRectangle(Graphics.Brushes.White, 4, 84, 472, 125);
			e.Graphics.DrawString(Strings.List[168], Fonts.Regular8, Graphics.Brushes.GrayDark, new RectangleF(6, 84 + 2, 470, 20), Graphics.Formats.Center);

			// A null Card, or any null field, just leaves that row blank in the 84 to 209 panel,
			// whose label is always drawn.
			if (_Card != null)
			{
				if (_Card.Id != null)
					e.Graphics.DrawString(_Card.Id, Fonts.Bold8, Graphics.Brushes.GrayDark, new RectangleF(6, 84 + 46, 470 - 2, 18), Graphics.Formats.Center);

				if (_Card.Name != null)
					e.Graphics.DrawString(_Card.Name, Fonts.Bold8, Graphics.Brushes.Red, new RectangleF(6, 84 + 64, 470 - 2, 18), Graphics.Formats.Center);

				if (_Card.Address != null)
					e.Graphics.DrawString(_Card.Address, Fonts.Bold8, Graphics.Brushes.GrayDark, new RectangleF(6, 84 + 82, 470 - 2, 18), Graphics.Formats.Center);
			}

			e.Graphics.FillRectangle(Graphics.Brushes.White, 4, 210, 472, 122);
			e.Graphics.DrawString(Strings.List[257], Fonts.Regular8, Graphics.Brushes.GrayDark, new RectangleF(6, 212, 470, 20), Graphics.Formats.Center);
			e.Graphics.DrawString(_Status, Fonts.Bold18, Graphics.Brushes.Gray, new RectangleF(6, 220, 470 - 2, 82), Graphics.Formats.Center);
			// The discount text sits 40 pixels below the status text, inside the 210 to 332 panel.
			if (_Off != null)
				e.Graphics.DrawString(_Off, Fonts.Bold14, Graphics.Brushes.Red, new RectangleF(6, 260, 470 - 2, 82), Graphics.Formats.Center);

			// With the 394-pixel height this band starts at y 336, behind the buttons placed at y
			// 344.
			e.Graphics.FillRectangle(Graphics.Brushes.White, 0, Height - 58, Width, 58);
			e.Graphics.DrawString(Strings.List[274], Fonts.Bold8, Graphics.Brushes.Red, new RectangleF(1, Height - 56, Width - 2, 56), Graphics.Formats.CenterEllipsisWrap);

			e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			// 256 is WM_KEYDOWN. F11 and F12 close through the button handlers but then break out
			// of the switch, so the key still goes on to base.ProcessCmdKey, unlike Escape, which
			// returns true.
			if (message.Msg == 256)
				switch (keys)
				{
					case Keys.Escape:
						DialogResult = DialogResult.Cancel;
						Close();
						return true;
					case Keys.F11:
						buttonYes_Clicked(null, null);
						break;
					case Keys.F12:
						buttonNo_Clicked(null, null);
						break;
				}
			return base.ProcessCmdKey(ref message, keys);
		}
	}
}

namespace Albeno.Pos.UI.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using Graphics = Albeno.Pos.UI.Graphics;

	/// <summary>
	/// Kpos receipt discount selection: shows the amount without discount, the price-list
	/// discount, and the two variants; the cumulative discount (box 1) closes it with
	/// DialogResult.No, the value discount with the bonus (box 2) with DialogResult.Yes, End with
	/// Cancel.
	/// </summary>
	internal class KposOption : Form
	{
		private Container components;
		private Albeno.Pos.UI.Controls.Button buttonYes;
		private Albeno.Pos.UI.Controls.Button buttonNo;
		private Albeno.Pos.UI.Controls.Button buttonEnd;

		readonly string[] lines;

		public KposOption(decimal credit, decimal off, decimal off1, decimal off2, decimal total, decimal total1, decimal total2)
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
			lines = new[]
			{
				string.Format("{0} {1}", Strings.List[265], total.ToString("N2", Formats.Digits.Local)),
				string.Format("{0} {1}", Strings.List[266], off.ToString("N2", Formats.Digits.Local)),
				string.Format("{0}: {1}  {2} {3}", Strings.List[267], off1.ToString("N2", Formats.Digits.Local), Strings.List[377], total1.ToString("N2", Formats.Digits.Local)),
				string.Format("{0}: {1}  {2} {3}", Strings.List[268], off2.ToString("N2", Formats.Digits.Local), Strings.List[377], total2.ToString("N2", Formats.Digits.Local)),
				string.Format("{0} {1}", Strings.List[305], credit.ToString("N2", Formats.Digits.Local))
			};
		}

		private void InitializeComponent()
		{
			this.buttonYes = new Albeno.Pos.UI.Controls.Button();
			this.buttonNo = new Albeno.Pos.UI.Controls.Button();
			this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
			this.SuspendLayout();
			// 
			// buttonNo
			// 
			this.buttonNo.Location = new System.Drawing.Point(10, 190);
			this.buttonNo.Name = "buttonNo";
			this.buttonNo.Ptr = 267;
			this.buttonNo.Size = new System.Drawing.Size(150, 40);
			this.buttonNo.Click += new System.EventHandler(this.buttonNo_Click);
			// 
			// buttonYes
			// 
			this.buttonYes.Location = new System.Drawing.Point(165, 190);
			this.buttonYes.Name = "buttonYes";
			this.buttonYes.Ptr = 268;
			this.buttonYes.Size = new System.Drawing.Size(150, 40);
			this.buttonYes.Click += new System.EventHandler(this.buttonYes_Click);
			// 
			// buttonEnd
			// 
			this.buttonEnd.Location = new System.Drawing.Point(320, 190);
			this.buttonEnd.Name = "buttonEnd";
			this.buttonEnd.Ptr = 36;
			this.buttonEnd.Size = new System.Drawing.Size(150, 40);
			this.buttonEnd.Click += new System.EventHandler(this.buttonEnd_Click);
			// 
			// KposOption
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(480, 240);
			this.Controls.Add(this.buttonNo);
			this.Controls.Add(this.buttonYes);
			this.Controls.Add(this.buttonEnd);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "KposOption";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Graphics.Colors.GrayLight);
			e.Graphics.FillRectangle(Graphics.Brushes.Red, 0, 0, Width, 22);
			e.Graphics.DrawString(Strings.List[262], Graphics.Fonts.Bold8, Graphics.Brushes.White, new RectangleF(1, 1, Width - 2, 20), Graphics.Formats.Center);
			e.Graphics.DrawString(Strings.List[263], Graphics.Fonts.Bold8, Graphics.Brushes.Black, new RectangleF(1, 26, Width - 2, 20), Graphics.Formats.Center);
			for (int i = 0; i < lines.Length; i++)
			{
				e.Graphics.DrawString(lines[i], Graphics.Fonts.Bold8, Graphics.Brushes.Black, new RectangleF(10, 56 + i * 24, Width - 20, 22), Graphics.Formats.LeftEllipsisWrap);
			}
			e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			if (keys == Keys.Escape)
			{
				buttonEnd_Click(null, null);
				return true;
			}
			return base.ProcessCmdKey(ref message, keys);
		}

		private void buttonYes_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Yes;
			Close();
		}

		private void buttonNo_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.No;
			Close();
		}

		private void buttonEnd_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}

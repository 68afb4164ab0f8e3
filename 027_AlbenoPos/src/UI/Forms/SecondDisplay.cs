namespace Albeno.Pos.UI.Forms
{
	using System.Drawing;
	using System.Windows.Forms;

	using Graphics = Albeno.Pos.UI.Graphics;

	/// <summary>
	/// The customer's display on the second screen: Display shows the current entry (buffer,
	/// price, count, amount) and the totals (paid, total, change); DisplayBack lists the receipt's
	/// lines, the current one marked.
	/// </summary>
	internal class SecondDisplay : Form, ISecondaryDisplay
	{
		private string[] values = new string[7];
		private string[] lines = new string[0];
		private int current = -1;

		public SecondDisplay()
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Name = "SecondDisplay";
		}

		public void Show(Screen secondaryFormScreen)
		{
			this.Bounds = secondaryFormScreen.Bounds;
			base.Show();
		}

		public void Display(string buffer, string price, string count, string amount, string paid, string total, string back)
		{
			values = new[] { buffer, price, count, amount, paid, total, back };
			Invalidate();
		}

		public void DisplayBack(Draft drafts, string currency, int current)
		{
			lines = new string[drafts.Items.Count];
			for (int i = 0; i < drafts.Items.Count; i++)
			{
				DraftItem item = drafts.Items[i];
				lines[i] = string.Format("{0}  {1} x {2} = {3} {4}",
					item.Fiscal.NameItemScreenDisplay,
					item.Count.ToString("N3", Formats.Digits.Local),
					item.Price.ToString("N2", Formats.Digits.Local),
					(item.Count * item.Price).ToString("N2", Formats.Digits.Local),
					currency);
			}
			this.current = current;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Graphics.Colors.GrayLight);
			int[] labels = { 375, 824, 626, 509, 524, 377, 525 };
			float top = 10;
			for (int i = 0; i < values.Length; i++)
			{
				if (!string.IsNullOrEmpty(values[i]))
				{
					e.Graphics.DrawString(i == 0 ? values[i] : Strings.List[labels[i]] + " " + values[i], Graphics.Fonts.Bold18, Graphics.Brushes.Black, new RectangleF(10, top, Width - 20, 34), Graphics.Formats.LeftEllipsisWrap);
					top += 36;
				}
			}
			for (int i = 0; i < lines.Length; i++)
			{
				e.Graphics.DrawString(lines[i], Graphics.Fonts.Bold8, i == current ? Graphics.Brushes.Red : Graphics.Brushes.Black, new RectangleF(10, top, Width - 20, 18), Graphics.Formats.LeftEllipsisWrap);
				top += 18;
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
	}
}

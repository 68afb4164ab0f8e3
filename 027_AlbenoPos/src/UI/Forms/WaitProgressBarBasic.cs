namespace Albeno.Pos.UI.Forms
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using Graphics = Albeno.Pos.UI.Graphics;

	/// <summary>
	/// Wait popup with a header, a footer and a progress bar, shown without blocking while a long
	/// job runs; Update changes the parts given (null keeps the text).
	/// </summary>
	internal class WaitProgressBarBasic : Form
	{
		private Container components;
		private ProgressBar progressBar;

		string _Header;
		string _Footer;

		public WaitProgressBarBasic(string header, string footer, int percent)
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
			_Header = header;
			_Footer = footer;
			progressBar.Value = percent;
		}

		private void InitializeComponent()
		{
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(20, 100);
			this.progressBar.Maximum = 100;
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(440, 24);
			// 
			// WaitProgressBarBasic
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(480, 140);
			this.Controls.Add(this.progressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "WaitProgressBarBasic";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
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
			e.Graphics.DrawString(_Header, Graphics.Fonts.Bold8, Graphics.Brushes.White, new RectangleF(1, 1, Width - 2, 20), Graphics.Formats.Center);
			e.Graphics.DrawString(_Footer, Graphics.Fonts.Bold8, Graphics.Brushes.Black, new RectangleF(1, 23, Width - 2, 72), Graphics.Formats.CenterEllipsisWrap);
			e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		public static WaitProgressBarBasic Show(string header, string footer, int percent)
		{
			WaitProgressBarBasic w = new WaitProgressBarBasic(header, footer, percent);
			w.Location = new Point((Screen.PrimaryScreen.Bounds.Width - w.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - w.Height) / 2);
			w.Show();
			w.Refresh();
			return w;
		}

		public void Update(string header, string footer, int percent)
		{
			if (header != null)
			{
				_Header = header;
			}
			if (footer != null)
			{
				_Footer = footer;
			}
			progressBar.Value = percent;
			Refresh();
		}
	}
}

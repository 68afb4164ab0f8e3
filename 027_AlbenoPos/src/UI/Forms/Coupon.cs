/*
 * Displays a borderless list of coupon items, ten per page, under a header that shows a count,
 * with Previous, Next and Close buttons. A static Show builds the form and shows it as a dialog,
 * either centred on the primary screen or at a given point. OnPaint draws everything from
 * currentPage. The buttons and Page Up/Page Down change that page, repaint, and refresh which
 * buttons are enabled. Escape and Close end the dialog.
 */
namespace Albeno.Pos.UI.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Albeno.Pos.UI.Controls;
	using Albeno.Pos.UI.Graphics;

	internal class Coupon : Form
	{
		#region Constants
		/// <summary>
		/// Items per page. With the 44-pixel row pitch this fills exactly the space between the
		/// bottom of the Previous button (y 88) and the top of the Next button (y 528): 88 + 10 ×
		/// 44 = 528.
		/// </summary>
		private const int pageSize = 10;
		#endregion

		#region Variables

		private string _Count;
		private CouponsDisplayItemCollection displayItems;
		private Albeno.Pos.UI.Controls.Button close;
		private Albeno.Pos.UI.Controls.Button previous;
		private Albeno.Pos.UI.Controls.Button next;
		/// <summary>
		/// Zero-based page index; the first visible item is currentPage × pageSize.
		/// </summary>
		private int currentPage;
		private Container components;

		#endregion

		#region Properties

		#endregion
		#region Form Constructor

		private Coupon(int count, CouponsDisplayItemCollection displayItems)
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			InitializeComponent();
			// Kept only as header text; it is independent of displayItems.Count.
			_Count = count.ToString();
			this.displayItems = displayItems;
		}

		#endregion

		#region Methods

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.previous = new Albeno.Pos.UI.Controls.Button();
			this.previous.Name = "previous";
			this.previous.Location = new System.Drawing.Point(0, 44);
			this.previous.Size = new System.Drawing.Size(500, 44);
			this.previous.BackColor = Albeno.Pos.UI.Graphics.Colors.OrangeLight;
			this.previous.PressedColor = Albeno.Pos.UI.Graphics.Colors.Red;
			this.previous.Font = Albeno.Pos.UI.Graphics.Fonts.Bold10;
			this.previous.Text = "Previous";
			this.previous.Ptr = 415;
			this.previous.Click += new System.EventHandler(this.previous_Click);
			this.next = new Albeno.Pos.UI.Controls.Button();
			this.next.Name = "next";
			this.next.Location = new System.Drawing.Point(0, 528);
			this.next.Size = new System.Drawing.Size(500, 44);
			this.next.BackColor = Albeno.Pos.UI.Graphics.Colors.OrangeLight;
			this.next.PressedColor = Albeno.Pos.UI.Graphics.Colors.Red;
			this.next.Font = Albeno.Pos.UI.Graphics.Fonts.Bold10;
			this.next.Text = "Next";
			this.next.Ptr = 416;
			this.next.Click += new System.EventHandler(this.next_Click);
			this.close = new Albeno.Pos.UI.Controls.Button();
			this.close.Name = "close";
			this.close.Location = new System.Drawing.Point(0, 572);
			this.close.Size = new System.Drawing.Size(500, 44);
			this.close.BackColor = Albeno.Pos.UI.Graphics.Colors.OrangeLight;
			this.close.PressedColor = Albeno.Pos.UI.Graphics.Colors.Red;
			this.close.Font = Albeno.Pos.UI.Graphics.Fonts.Bold10;
			this.close.Text = "Close";
			this.close.Ptr = 37;
			this.close.Click += new System.EventHandler(this.close_Click);
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(500, 616);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "Coupon";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.Load += new System.EventHandler(this.Coupon_Load);
			this.SuspendLayout();
			this.Controls.Add(this.previous);
			this.Controls.Add(this.next);
			this.Controls.Add(this.close);
			this.ResumeLayout(true);
		}
		#endregion

		#region Base overrides

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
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

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Colors.GrayLight);

			// The header text joins a shared string-table entry and the count with a dash.
			PaintHeader(e.Graphics, 0, string.Format("{0} - {1}", Strings.List[417], _Count));
			// Stops at ten rows or at the end of the collection, so the last page may be partial.
			// With 25 items, page 2 draws items 20 to 24 at y 88 to 264.
			for (int i = 0; i < pageSize && currentPage * pageSize + i < displayItems.Count; i++)
			{
				PaintItem(e.Graphics, 88 + (i * 44), displayItems[currentPage * pageSize + i]);
				if (currentPage * pageSize + i == displayItems.Count - 1)
					break;
			}

			e.Graphics.DrawRectangle(Pos.UI.Graphics.Pens.GrayDark, 0, 0, this.Width - 1, this.Height - 1);
		}
		
		/// <summary>
		/// Header and item rows are 43 pixels tall on a 44-pixel pitch, which leaves a one-pixel
		/// gap of background colour between them.
		/// </summary>
		private void PaintHeader(Graphics graphics, int yPosition, string text)
		{
			graphics.FillRectangle(Pos.UI.Graphics.Brushes.Red, 0, yPosition, this.Width, 43);
			graphics.DrawString(text, Pos.UI.Graphics.Fonts.Bold8, Pos.UI.Graphics.Brushes.White, new RectangleF(1, yPosition + 1, this.Width - 2, 42), UI.Graphics.Formats.Center);
		}

		private void PaintItem(Graphics graphics, int yPosition, CouponsDisplayItem item)
		{
			graphics.FillRectangle(Pos.UI.Graphics.Brushes.White, 0, yPosition, this.Width, 43);

			// Name and quantity are drawn into the same rectangle, one left-aligned and one
			// right-aligned, to form two columns on a single row.
			graphics.DrawString(item.Name, Pos.UI.Graphics.Fonts.Bold8, Pos.UI.Graphics.Brushes.Black, new RectangleF(4, yPosition + 1, this.Width - 8, 42), Pos.UI.Graphics.Formats.LeftEllipsisWrap);
			graphics.DrawString(item.Quantity.ToString(), Pos.UI.Graphics.Fonts.Bold8, Pos.UI.Graphics.Brushes.Black, new RectangleF(4, yPosition + 1, this.Width - 8, 42), Pos.UI.Graphics.Formats.RightEllipsisWrap);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
		
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			if (message.Msg == 0x100)
			{
				switch (keys)
				{
					case Keys.Escape:
						Close();
						return true;

					// Page Up on the first page returns false, leaving the key unhandled;
					// otherwise it acts like the Previous button.
					case Keys.Prior:
						if (currentPage == 0)
							return false;
						previous_Click(this, EventArgs.Empty);
						return true;

					// Page Down on the last page is consumed without moving; otherwise it acts
					// like the Next button.
					case Keys.Next:
						if (currentPage == LastPage())
							return true;
						next_Click(this, EventArgs.Empty);
						return true;

					default:
						return false;
				}
			}
			return base.ProcessCmdKey(ref message, keys);
		}

		#endregion

		public static void Show(IWin32Window owner, int count, CouponsDisplayItemCollection displayItems)
		{
			Coupon coupon = new Coupon(count, displayItems);
			// Centres the form on the primary screen using the 500×616 size set in
			// InitializeComponent.
			coupon.Location = new Point((Screen.PrimaryScreen.Bounds.Width - coupon.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - coupon.Height) / 2);
			// Blocks until the dialog closes.
			coupon.ShowDialog(owner);
		}

		public static void Show(IWin32Window owner, int count, Point point, CouponsDisplayItemCollection displayItems)
		{
			Coupon coupon = new Coupon(count, displayItems);
			coupon.Location = point;
			coupon.ShowDialog(owner);
		}

		private void close_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void previous_Click(object sender, EventArgs e)
		{
			currentPage--;
			Invalidate();
			EnableNavigation();
		}

		private void next_Click(object sender, EventArgs e)
		{
			currentPage++;
			Invalidate();
			EnableNavigation();
		}

		private void Coupon_Load(object sender, EventArgs e)
		{
			// Fewer than ten items fit on one page, so both buttons are disabled. Exactly ten
			// gives a LastPage of 0, so EnableNavigation disables both as well.
			if (displayItems.Count < pageSize)
			{
				previous.Enabled = false;
				next.Enabled = false;
			}
			else
				EnableNavigation();
		}

		/// <summary>
		/// Must run after every page change so the buttons match currentPage. Previous is off on
		/// page 0, and Next is off on the last page.
		/// </summary>
		private void EnableNavigation()
		{
			previous.Enabled = (currentPage != 0);
			next.Enabled = (currentPage < LastPage());
		}

		/// <summary>
		/// Rounds Count / pageSize up, then subtracts one to get the zero-based last page. For
		/// example, 25 items gives 2 + 1 = 3 pages, so the last is 2; 20 items gives 2 pages, so
		/// the last is 1.
		/// </summary>
		private int LastPage()
		{
			int i = displayItems.Count / pageSize;
			if (displayItems.Count % pageSize > 0)
				i++;
			return i - 1;
		}
		#endregion



	}
}

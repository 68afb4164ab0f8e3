/*
 * Shows a receipt's discount items one page at a time. A 42-pixel strip at the top pages back, one
 * at the bottom pages forward, and the rows between show each item's count and percentage off.
 * _Leader holds the first visible index and is -1 when there is nothing to show. Setting List or
 * resizing resets it to the first page, and OnArrow or clicks on the strips move it by whole
 * pages.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Controls
{
	/// <summary>
	/// Summary description for Discounts.
	/// </summary>
	internal class Discounts : Control
	{
		#region Data
		/// <summary>
		/// Pixel height of one row: the row area split evenly over _Rows.
		/// </summary>
		private float _Height;
		private ReceiptRecord.DiscountItemCollection _List;
		private int _Leader = -1;
		private int _Rows;
		#endregion Data

		#region Constructor
		public Discounts()
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			this.Sizes();
		}
		#endregion Constructor

		#region Methods
		public bool OnArrow(Keys keys)
		{
			if ( Enabled )
			{
				switch ( keys )
				{
					case Keys.Next :
						// Moves forward only when items remain past the current page. Example: 10
						// items, 4 rows, _Leader 8 gives 10-8-2 = 0, so there is no move and false
						// is returned.
						if ( _Leader != -1 )
						{
							if ( _List.Count - _Leader - Math.Min(_Rows, (_List.Count - _Leader)) > 0 )
							{
								_Leader += _Rows;
								
								this.Invalidate();

								return true;
							}
						}

						break;

					case Keys.Prior :
						if ( _Leader != -1 )
						{
							// Pages back only when an earlier page exists.
							if ( _Leader > 0 )
							{
								_Leader -= _Rows;
								
								this.Invalidate();

								return true;
							}
						}

						break;

				}
			}

			return false;
		}

		private void Sizes()
		{
			// 83 pixels go to the two scroll strips. Example: Height 260 gives (260-83)/42 = 4
			// rows, each 177/4 = 44.25 pixels high.
			_Rows = (this.Height - 83) / 42;
			_Height = (_Rows == 0) ? 0 : ((float) (this.Height - 83) / (float) _Rows);
		}
		#endregion Methods

		#region Events
		protected override void OnEnabledChanged(EventArgs e)
		{
			Invalidate();
			base.OnEnabledChanged(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if ( _Leader != -1 )
			{
				int rows = Math.Min(_Rows, _List.Count - _Leader);

				// Clicks in the top strip page back and clicks in the bottom strip page forward.
				// Clicks on the rows themselves do nothing.
				if ( e.Y < 42 )
				{
					if ( _Leader > 0 )
					{
						_Leader -= _Rows;
						Invalidate();
					}
				}
				else if ( e.Y > this.Height - 42 )
				{
					if ( (_Leader != -1) && (_List.Count - _Leader - rows > 0) )
					{
						_Leader += _Rows;
						Invalidate();
					}
				}
			}

			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if ( (_List != null) && ( _List.Count > 0 ) )
			{
				e.Graphics.Clear(Albeno.Pos.UI.Graphics.Colors.Gray);

				float height = _Height - 1;
				int index;
				// The last page may hold fewer than _Rows items.
				int count = Math.Min(_Rows, _List.Count - _Leader);
				ReceiptRecord.DiscountItem discount;
				float y;
				float width = this.Width - 2;

				// Each strip is dark green when there is a page in its direction and light green
				// otherwise.
				e.Graphics.FillRectangle(( _Leader > 0 ) ? Albeno.Pos.UI.Graphics.Brushes.Green : Albeno.Pos.UI.Graphics.Brushes.GreenLight, 1, 1, width, 40);

				for ( int count1 = 0; count1 < count; count1++ )
				{
					index = _Leader + count1;
					discount = _List[index];
					y = 42 + (_Height * count1);

					e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Khaki, 1, y, width, height);
					// A Count of -1 shows as ".."; both numbers are shown with two decimals.
					e.Graphics.DrawString((discount.Count == -1) ? ".." : discount.Count.ToString("N2", Albeno.Pos.Formats.Digits.NeutralFull), Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(6, y + 5, 100, height - 10), Albeno.Pos.UI.Graphics.Formats.LeftEllipsisWrap);
					e.Graphics.DrawString(discount.Off.ToString("N2", Albeno.Pos.Formats.Digits.NeutralFull) + " %", Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.Red, new RectangleF(100, y + 5, width - 100, height - 10), Albeno.Pos.UI.Graphics.Formats.Right);
				}

				e.Graphics.FillRectangle(( _Leader + _Rows < _List.Count ) ? Albeno.Pos.UI.Graphics.Brushes.Green : Albeno.Pos.UI.Graphics.Brushes.GreenLight, 1, Height - 41, width, 40);

			}
			else
			{
				e.Graphics.Clear(Albeno.Pos.UI.Graphics.Colors.Gray);
			}

			e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{}

		protected override void OnSizeChanged(EventArgs e)
		{
			Sizes();
			// The row count may have changed, so the view returns to the first page.
			_Leader = (( _List != null ) && ( _List.Count > 0 )) ? 0 : -1;
			Invalidate();
			base.OnSizeChanged(e);
		}
		#endregion Events

		#region Properties
		[DefaultValue(null), Browsable(false)]
		public ReceiptRecord.DiscountItemCollection List
		{
			set
			{
				_List = value;
				_Leader = ( _List != null && _List.Count > 0) ? 0 : -1;
				Invalidate();
			}

			get
			{
				return _List;
			}
		}
		#endregion Properties
	} // class Discounts
} // namespace Albeno.Pos.UI.Controls

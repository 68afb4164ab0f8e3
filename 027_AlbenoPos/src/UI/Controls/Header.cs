/*
 * Owner-drawn banner control that fills itself red and draws bold white text centred in a
 * rectangle inset by 3 pixels, with an optional dark gray outline. The text is Buffer when it is
 * non-null, otherwise the Strings.List entry at index Ptr, and Large picks Fonts.Bold18 over
 * Fonts.Bold8. Property setters and resizing invalidate the control, so OnPaint redraws everything
 * from the four fields.
 */
using System.Windows.Forms;
using System.Drawing;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
	class Header : Control
	{
		public Header()
		{
			// Taking over all painting with double buffering lets OnPaint redraw the whole surface
			// off-screen without flicker.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

		protected override void OnEnabledChanged(System.EventArgs e)
		{
			base.OnEnabledChanged(e);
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
			e.Graphics.Clear(Colors.Red);
			// Only null falls back to Strings.List, so an empty Buffer shows nothing. A 100x30
			// control gets the text box (3,3,94,24).
			e.Graphics.DrawString(_Buffer == null ? Strings.List[_Ptr] : _Buffer, _Large ? Fonts.Bold18 : Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(3F, 3F, Width - 6F, Height - 6F), Graphics.Formats.Center);
			if(_Border)
			{
				// Subtracting one keeps the outline inside the client area.
				e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
			}
		}

		/// <summary>
		/// Left empty because OnPaint clears the whole surface itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			this.Invalidate();
			base.OnSizeChanged(e);
		}

		private string _Buffer;
		private bool _Large;
		private int _Ptr;
		private bool _Border = true;

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(true)]
		public bool Border
		{
			get
			{
				return _Border;
			}

			set
			{
				if(_Border != value)
				{
					_Border = value;
					Invalidate();
				}
			}
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(null)]
		public string Buffer
		{
			get
			{
				return _Buffer;
			}

			set
			{
				if(_Buffer != value)
				{
					_Buffer = value;
					Invalidate();
				}
			}
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(false)]
		public bool Large
		{
			get
			{
				return _Large;
			}

			set
			{
				if(_Large != value)
				{
					_Large = value;
					Invalidate();
				}
			}
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Strings")]
		[System.ComponentModel.DefaultValue(0)]
		public int Ptr
		{
			get
			{
				return _Ptr;
			}

			set
			{
				if(_Ptr != value)
				{
					_Ptr = value;
					Invalidate();
				}
			}
		}
	}
}

/*
 * Paints a simple text box with one line of centred text, taken from Buffer or, when Buffer is
 * null, from Strings.List at index Ptr. The text is bold 18 when Large is set and bold 8
 * otherwise, with an optional one-pixel border. Each property setter invalidates only when its
 * value actually changes, and the control paints its whole surface itself with double buffering.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
	internal class TextBox : Control
	{
		private bool _Border = true;

		private string _Buffer;

		private bool _Large;

		private int _Ptr;

		[DefaultValue(true)]
		[Browsable(true)]
		public bool Border
		{
			get
			{
				return _Border;
			}
			set
			{
				if (_Border != value)
				{
					_Border = value;
					Invalidate();
				}
			}
		}

		[DefaultValue(null)]
		[Browsable(true)]
		public string Buffer
		{
			get
			{
				return _Buffer;
			}
			set
			{
				if (_Buffer != value)
				{
					_Buffer = value;
					Invalidate();
				}
			}
		}

		[DefaultValue(false)]
		[Browsable(true)]
		public bool Large
		{
			get
			{
				return _Large;
			}
			set
			{
				if (_Large != value)
				{
					_Large = value;
					Invalidate();
				}
			}
		}

		[DefaultValue(0)]
		[Category("Strings")]
		[Browsable(true)]
		public int Ptr
		{
			get
			{
				return _Ptr;
			}
			set
			{
				if (_Ptr != value)
				{
					_Ptr = value;
					Invalidate();
				}
			}
		}

		public TextBox()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, value: true);
		}

		protected override void OnEnabledChanged(EventArgs e)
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
			e.Graphics.Clear(Colors.White);
			// The text rectangle is inset 3 pixels on each side; for example, a 100x30 control
			// gives a 94x24 area at (3,3).
			e.Graphics.DrawString(_Buffer ?? Strings.List[_Ptr], _Large ? ((Font)Fonts.Bold18) : ((Font)Fonts.Bold8), (Brush)Graphics.Brushes.Black, new RectangleF(3f, 3f, (float)(Width - 6), (float)(Height - 6)), Graphics.Formats.Center);
			if (_Border)
			{
				// Width - 1 and Height - 1 keep the border's right and bottom edges inside the
				// client area.
				e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
			}
		}

		/// <summary>
		/// Left empty because OnPaint clears the whole surface to white itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			Invalidate();
			base.OnSizeChanged(e);
		}
	}
}

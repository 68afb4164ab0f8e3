/*
 * Draws a touch keypad of fourteen buttons from a sprite image and passes presses on to an owner
 * IEdit. The owner's Mask bits decide which buttons are enabled. Masks turns those bits into one
 * flag per region and is rerun after every forwarded call, so the enabled buttons follow the
 * owner's state. A mouse press is hit tested against a path built from the same rectangles, and
 * the key fires only when the release lands on the same region.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Albeno.Pos.UI.Edits;

namespace Albeno.Pos.UI.Controls
{
	/// <summary>
	/// Summary description for Digits.
	/// </summary>
	internal class Digits : Control, IEdit
	{
		#region Data
		/// <summary>
		/// Mask last applied by Masks. It starts at 0, so a first Masks(0) reports no change and
		/// every flag stays off.
		/// </summary>
		private long last;

		/// <summary>
		/// Key code per region, in the same order as regions. In Get, 1 to 4 select decimal,
		/// delete, enter and multiply; any other value is cast to char and sent to OnDigit.
		/// </summary>
		private static readonly int[] gets = new int[] { 55, 56, 57, 4, 52, 53, 54, 2, 49, 50, 51, 3, 48, 1 };

		/// <summary>
		/// Button rectangles on a 60-pixel grid of four columns, read row by row. Index 11 spans
		/// two rows and index 12 spans two columns. The same coordinates pick the matching tiles
		/// out of the sprite image.
		/// </summary>
		private static readonly Rectangle[] regions = new Rectangle[]
		{
			new Rectangle(1, 1, 58, 58),
			new Rectangle(61, 1, 58, 58),
			new Rectangle(121, 1, 58, 58),
			new Rectangle(181, 1, 58, 58),
			new Rectangle(1, 61, 58, 58),
			new Rectangle(61, 61, 58, 58),
			new Rectangle(121, 61, 58, 58),
			new Rectangle(181, 61, 58, 58),
			new Rectangle(1, 121, 58, 58),
			new Rectangle(61, 121, 58, 58),
			new Rectangle(121, 121, 58, 58),
			new Rectangle(181, 121, 58, 118),
			new Rectangle(1, 181, 118, 58),
			new Rectangle(121, 181, 58, 58)
		};

		/// <summary>
		/// Enabled flag per region, written only by Masks.
		/// </summary>
		private readonly bool[] masks = new bool[regions.Length];
		/// <summary>
		/// Index of the region held down by the mouse, or -1 when none is.
		/// </summary>
		private int ptr = -1;
		private IEdit owner;
		/// <summary>
		/// Holds the rectangles as subpaths split by markers, so the marker count in Ptr equals the
		/// region index.
		/// </summary>
		private readonly GraphicsPath path = new GraphicsPath();
		#endregion Data

		#region Constructor
		public Digits()
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			for ( int index = 0; index < regions.Length; index++ )
			{
				if ( index > 0 )
				{
					// A marker before every rectangle except the first lets NextMarker step
					// through the rectangles one at a time.
					path.SetMarkers();
				}

				path.AddRectangle(regions[index]);
			}
		} // constructor
		#endregion Constructor

		#region Methods
		/// <summary>
		/// Sends the key of region ptr to the owner, then re-reads its mask. Repainting is left to
		/// OnMouseUp, which invalidates after calling here.
		/// </summary>
		private void Get(int ptr)
		{
			int key = gets[ptr];

			switch (key)
			{
				case 1	: owner.OnDecimal();	break;
				case 2	: owner.OnDelete();		break;
				case 3	: owner.OnEnter();		break;
				case 4	: owner.OnMultiply();	break;
				default	: owner.OnDigit((char) key);		break;
			}

			this.Masks(owner.Mask);
		} // method Get

		public bool OnDecimal()
		{
			bool keyed = false;

			// Forwarded only while the decimal button (region 13) is enabled, so keyboard input
			// follows the same mask as clicks.
			if ( Enabled && (owner != null) && masks[13] )
			{
				keyed = owner.OnDecimal();
				
				if ( this.Masks(owner.Mask) )
				{
					Invalidate();
				}
			}

			return keyed;
		}

		public bool OnDelete()
		{
			bool keyed = false;

			if ( Enabled && (owner != null) && masks[7] )
			{
				keyed = owner.OnDelete();
				
				if ( this.Masks(owner.Mask) )
				{
					Invalidate();
				}
			}

			return keyed;
		} // method OnDelete

		public bool OnDigit(char digit)
		{
			bool keyed = false;

			// Digits, letters and spaces all depend on region 0, which Masks sets together with
			// the other regions tied to bit 4.
			if ( Enabled && Char.IsDigit(digit) && (owner != null) && masks[0] )
			{
				keyed = owner.OnDigit(digit);
				
				if ( this.Masks(owner.Mask) )
				{
					Invalidate();
				}
			}

			return keyed;
		} // method OnDigit

		public bool OnEnter()
		{
			bool keyed = false;

			if ( Enabled && (owner != null) && masks[11] )
			{
				keyed = owner.OnEnter();
				
				if ( this.Masks(owner.Mask) )
				{
					Invalidate();
				}
			}

			return keyed;
		}

		public bool OnLetter(char letter)
		{
			bool keyed = false;

			if ( Enabled && (owner != null) && masks[0] )
			{
				keyed = owner.OnLetter(letter);
				
				if ( this.Masks(owner.Mask) )
				{
					Invalidate();
				}
			}

			return keyed;
		}

		public bool OnMultiply()
		{
			bool keyed = false;

			if ( Enabled && (owner != null) && masks[3] )
			{
				keyed = owner.OnMultiply();
				
				if ( this.Masks(owner.Mask) )
				{
					Invalidate();
				}
			}

			return keyed;
		} // method OnMultiply

		public bool OnMultiplyWeight(decimal weight)
		{
			bool keyed = false;

			if (Enabled && (owner != null) && masks[3])
			{
				keyed = owner.OnMultiplyWeight(weight);

				if (this.Masks(owner.Mask))
				{
					Invalidate();
				}
			}

			return keyed;
		}

		public bool OnPacket(string packet)
		{
			bool keyed = false;
			// Packets skip the mask check and only need a non-null string.
			if (Enabled && packet != null && owner != null)
			{
				keyed = owner.OnPacket(packet);
				if (this.Masks(owner.Mask))
				{
					Invalidate();
				}
			}
			return keyed;
		}

		public bool OnReset()
		{
			bool keyed = false;

			// Reset is forwarded even while the control is disabled.
			if ( owner != null )
			{
				keyed = owner.OnReset();
				
				if ( this.Masks(owner.Mask) )
				{
					Invalidate();
				}
			}

			return keyed;
		} // method OnReset

		public bool OnSpace()
		{
			bool keyed = false;

			if ( Enabled && (owner != null) && masks[0] )
			{
				keyed = owner.OnSpace();
				
				if ( this.Masks(owner.Mask) )
				{
					Invalidate();
				}
			}

			return keyed;
		}
		#endregion Methods

		#region Properties
		public long Mask
		{
			// The keypad reports no mask bits of its own.
			get { return 0; }
		}

		/// <summary>
		/// Вклчение/выключение элементов управления
		/// </summary>
		/// <param name="masks"></param>
		/// <returns></returns>
		private bool Masks(long masks)
		{
			// Example: mask 12 (4|8) turns on the ten regions tied to bit 4 plus region 11, and
			// leaves regions 3, 7 and 13 off. Returns true only when the mask differs from the
			// last one, and callers use that to decide whether to repaint.
			if ( last != masks )
			{
				this.last = masks;

				this.masks[0] = this.masks[1] = this.masks[2] =
				this.masks[4] = this.masks[5] = this.masks[6] =
				this.masks[8] = this.masks[9] = this.masks[10] =
				this.masks[12] = ( masks & 4 ) == 4;

				this.masks[3] = ( masks & 32 )  == 32;
				this.masks[7] = ( masks & 2 )   == 2;
				this.masks[11] = ( masks & 8 )  == 8;
				this.masks[13] = ( masks & 1 )  == 1;

				return true;
			}

			return false;
		} // method Masks

		private int Ptr(Point point)
		{
			// Region receives each subpath in turn, and a Graphics created from the window handle
			// is passed to IsVisible for the hit test.
			using ( GraphicsPath region = new GraphicsPath() )
			using ( GraphicsPathIterator iterator = new GraphicsPathIterator(path) )
			using ( System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(this.Handle) )
			{
				iterator.Rewind();

				for ( int count = 0; count < iterator.SubpathCount; count++ )
				{
					iterator.NextMarker(region);

					// The first subpath that contains the point wins; a point between buttons
					// falls through to -1.
					if ( region.IsVisible(point, graphics) )
					{
						return count;
					}
				}
			}

			return -1;
		} // method Ptr
		#endregion Properties

		#region Events
		protected override void OnEnabledChanged(EventArgs e)
		{
			// Drops any pending press, so the repaint shows no button held down.
			ptr = -1;
			Invalidate();

			base.OnEnabledChanged(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if ( owner != null )
			{
				// Hit tests the current cursor position in client coordinates; only an enabled
				// region is recorded as pressed.
				int index = this.Ptr(this.PointToClient(Cursor.Position));

				if ( (index > -1) && masks[index] && ( gets[index] != 0 ) )
				{
					ptr = index;
					this.Invalidate();
				}
			}
			
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if ( owner != null )
			{
				if ( ptr != -1 )
				{
					int index = this.Ptr(this.PointToClient(Cursor.Position));
					
					// Releasing over another region or a gap cancels the key. Either way the
					// pressed state is cleared.
					if ( ptr == index )
					{
						this.Get(ptr);
					}
					
					ptr = -1;
					this.Invalidate();
				}
			}

			base.OnMouseUp(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if ( Enabled && (owner != null) )
			{
				// The sprite has three 240-pixel bands: normal at y 0, pressed at y 240 and
				// disabled at y 480. The normal band is drawn whole, then disabled or pressed
				// tiles are copied over single buttons at the same offset.
				e.Graphics.DrawImage(Albeno.Pos.UI.Graphics.Images.Digits, 0, 0, new Rectangle(0, 0, 239, 239), GraphicsUnit.Pixel);

				for ( int index = 0; index < regions.Length; index++ )
				{
					Rectangle region = regions[index];

					if ( !masks[index] )
					{
						e.Graphics.DrawImage(Albeno.Pos.UI.Graphics.Images.Digits, region, region.X, region.Y + 480, region.Width, region.Height, GraphicsUnit.Pixel);
					}
					else if ( ptr == index )
					{
						e.Graphics.DrawImage(Albeno.Pos.UI.Graphics.Images.Digits, region, region.X, region.Y + 240, region.Width, region.Height, GraphicsUnit.Pixel);
					}
				}
			}
			else
			{
				// When disabled or without an owner, the whole disabled band is shown.
				e.Graphics.DrawImage(Albeno.Pos.UI.Graphics.Images.Digits, 0, 0, new Rectangle(0, 480, 239, 239), GraphicsUnit.Pixel);
			}

			e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
		} // method OnPaint

		/// <summary>
		/// Background erase is skipped; OnPaint draws the keypad itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{}

		[DefaultValue(null), Browsable(false)]
		public IEdit Owner
		{
			set
			{
				owner = value;
					
				// A null owner counts as mask 0, which turns every button off.
				if ( this.Masks((owner != null)? owner.Mask : 0) )
				{
					Invalidate();
				}
			}

			get
			{
				return owner;
			}
		} // property Owner
		#endregion Events
	} // class Digits
} // namespace Albeno.Pos.UI.Controls

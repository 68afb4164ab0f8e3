/*
 * Draws an on-screen keyboard from a sprite image and passes key taps to an owning IEdit. Two
 * character layouts are switched through the shared Forms.Base.Board value. The regions array and
 * each row of gets line up by index. A press is hit-tested against the rectangles in path, held in
 * ptr, and fires only if released over the same key. After each forwarded action, the owner's Mask
 * bits are decoded into masks, which decide both which keys accept input and which key groups are
 * painted greyed out. IEdit calls from outside pass through the same gates.
 */
namespace Albeno.Pos.UI.Controls
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;
  using Edits;

  internal class Letters : Control, IEdit
  {
    /// <summary>
    /// Last owner mask decoded by Masks; it starts at zero, so a mask of zero is treated as already
    /// applied.
    /// </summary>
    private long last;
    /// <summary>
    /// Key codes per layout, indexed by Forms.Base.Board and parallel to regions: 1 toggles the
    /// layout, 2 deletes, 3 enters, 4 adds a space, 0 marks a key that cannot be pressed, and any
    /// other value is the character sent.
    /// </summary>
    private static readonly int[][] gets =
    {
      new[]
      {
        1,  '1', '2', '3', '4', '5', '6', '7', '8', '9', '0',
        2,  3,   4,
        'Q', 'W', 'E', 'R', 'T', 'Z', 'U', 'I', 'O', 'P', 'Š', 'Đ',
        'A', 'S', 'D', 'F', 'G', 'H', 'J', 'K', 'L', 'Č', 'Ć', 'Ž',
        'Y', 'X', 'C', 'V', 'B', 'N', 'M',
      },
      new[]
      {
        1,  '1', '2', '3', '4', '5', '6', '7', '8', '9', '0',
        2,  3,   4,
        'Љ', 'Њ', 'Е', 'Р', 'Т', 'З', 'У', 'И', 'О', 'П', 'Ш', 'Ђ',
        'А', 'С', 'Д', 'Ф', 'Г', 'Х', 'Ј', 'К', 'Л', 'Ч', 'Ћ', 'Ж',
        0,   'Џ', 'Ц', 'В', 'Б', 'Н', 'М',
      },
    };
    /// <summary>
    /// Key rectangles in control pixels, indexed like gets: 0 toggle, 1 to 10 digits, 11 delete, 12
    /// enter, 13 space, 14 to 44 letters. Keys sit on a 60-pixel grid with a 1-pixel gap, e.g.
    /// index 10 starts at x = 1 + 10 * 60 = 601.
    /// </summary>
    private static readonly Rectangle[] regions =
    {
      new Rectangle(  1, 1, 58, 58), new Rectangle( 61, 1, 58, 58), new Rectangle(121, 1, 58, 58),
      new Rectangle(181, 1, 58, 58), new Rectangle(241, 1, 58, 58), new Rectangle(301, 1, 58, 58),
      new Rectangle(361, 1, 58, 58), new Rectangle(421, 1, 58, 58), new Rectangle(481, 1, 58, 58),
      new Rectangle(541, 1, 58, 58), new Rectangle(601, 1, 58, 58),
      new Rectangle(661, 1, 118, 58),
      new Rectangle(721, 61, 58, 178),
      new Rectangle(421, 181, 298, 58),
      new Rectangle(  1, 61, 58, 58), new Rectangle( 61, 61, 58, 58), new Rectangle(121, 61, 58, 58),
      new Rectangle(181, 61, 58, 58), new Rectangle(241, 61, 58, 58), new Rectangle(301, 61, 58, 58),
      new Rectangle(361, 61, 58, 58), new Rectangle(421, 61, 58, 58), new Rectangle(481, 61, 58, 58),
      new Rectangle(541, 61, 58, 58), new Rectangle(601, 61, 58, 58), new Rectangle(661, 61, 58, 58),
      new Rectangle(  1, 121, 58, 58), new Rectangle( 61, 121, 58, 58), new Rectangle(121, 121, 58, 58),
      new Rectangle(181, 121, 58, 58), new Rectangle(241, 121, 58, 58), new Rectangle(301, 121, 58, 58),
      new Rectangle(361, 121, 58, 58), new Rectangle(421, 121, 58, 58), new Rectangle(481, 121, 58, 58),
      new Rectangle(541, 121, 58, 58), new Rectangle(601, 121, 58, 58), new Rectangle(661, 121, 58, 58),
      new Rectangle(  1, 181, 58, 58), new Rectangle( 61, 181, 58, 58), new Rectangle(121, 181, 58, 58),
      new Rectangle(181, 181, 58, 58), new Rectangle(241, 181, 58, 58), new Rectangle(301, 181, 58, 58),
      new Rectangle(361, 181, 58, 58),
    };
    /// <summary>
    /// Per-key enabled flags, filled by Masks from the owner's mask.
    /// </summary>
    private readonly bool[] masks = new bool[regions.Length];
    /// <summary>
    /// Index of the key currently held down, or -1 when none; painted with the pressed sprite.
    /// </summary>
    private int ptr = -1;
    private readonly GraphicsPath path = new GraphicsPath();
    private IEdit owner;

    public Letters()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.UserPaint, true);

      for (int i = 0; i < regions.Length; i++)
      {
        // A marker before every rectangle after the first splits the path, so each NextMarker call
        // in Ptr returns exactly one key, in regions order.
        if (i > 0) this.path.SetMarkers();

        this.path.AddRectangle(regions[i]);
      }
    }

    private void Get(int ptr)
    {
      // The same key index sends a different character depending on the current layout.
      int get = gets[Forms.Base.Board][ptr];

      switch (get)
      {
        case 2:
          this.owner.OnDelete();
          break;

        case 3:
          this.owner.OnEnter();
          break;

        case 4:
          this.owner.OnSpace();
          break;

        // Codes 0 and 1 are kept out by the mouse handlers; any other code that is neither letter
        // nor digit is dropped without a call.
        default:
          char @char = (char)get;

          if (Char.IsLetter(@char))
          {
            this.owner.OnLetter(@char);
          }
          else if (Char.IsDigit(@char))
          {
            this.owner.OnDigit(@char);
          }
          break;
      }

      // Flags are re-decoded after every action because the owner's mask may change; the repaint
      // comes from OnMouseUp.
      this.Masks(this.owner.Mask);
    }

    public void OnBoard()
    {
      // Repaints so a layout change made elsewhere shows the matching sprite.
      this.Invalidate();
    }

    public void OnDecimal()
    {
    }
    /// <summary>
    /// Explicit IEdit member; the keyboard has no decimal key, so this always reports not handled.
    /// </summary>
    bool IEdit.OnDecimal()
    {
      return false;
    }

    public bool OnDelete()
    {
      bool result = false;

      // Outside calls are gated by the same flag as the on-screen delete key, so they obey the
      // owner's mask too.
      if (this.Enabled && (this.owner != null) && this.masks[11])
      {
        result = this.owner.OnDelete();

        if (this.Masks(this.owner.Mask))
        {
          this.Invalidate();
        }
      }

      return result;
    }

    public bool OnDigit(char digit)
    {
      bool result = false;

      // Digits share the flag of key 1, which Masks copies to keys 1 to 10.
      if (this.Enabled && Char.IsDigit(digit) && (this.owner != null) && this.masks[1])
      {
        result = this.owner.OnDigit(digit);

        if (this.Masks(this.owner.Mask))
        {
          this.Invalidate();
        }
      }

      return result;
    }

    public bool OnEnter()
    {
      bool result = false;

      if (this.Enabled && (this.owner != null) && this.masks[12])
      {
        result = this.owner.OnEnter();

        if (this.Masks(this.owner.Mask))
        {
          this.Invalidate();
        }
      }

      return result;
    }

    public bool OnLetter(char letter)
    {
      bool result = false;

      // Letters share the flag of key 14, which Masks copies to every letter key.
      if (this.Enabled && Char.IsLetter(letter) && (this.owner != null) && this.masks[14])
      {
        result = this.owner.OnLetter(letter);

        if (this.Masks(this.owner.Mask))
        {
          this.Invalidate();
        }
      }

      return result;
    }

    public bool OnMultiply()
    {
      return false;
    }

    public bool OnMultiplyWeight(decimal weight)
    {
      return false;
    }

    public bool OnPacket(string packet)
    {
      bool result = false;

      // Packets have no key of their own, so only null and the owner are checked.
      if (this.Enabled && (packet != null) && (this.owner != null))
      {
        result = this.owner.OnPacket(packet);

        if (this.Masks(this.owner.Mask))
        {
          this.Invalidate();
        }
      }

      return result;
    }

    public bool OnReset()
    {
      return false;
    }

    public bool OnSpace()
    {
      bool result = false;

      if (this.Enabled && (this.owner != null) && this.masks[13])
      {
        result = this.owner.OnSpace();

        if (this.Masks(this.owner.Mask))
        {
          this.Invalidate();
        }
      }

      return result;
    }

    public long Mask
    {
      get
      {
        return 0L;
      }
    }

    /// <summary>
    /// Decodes the owner's mask bits into per-key flags: 4 digits, 2 delete, 8 enter, 128 space, 16
    /// letters. Returns true only when the mask differs from the last one decoded, so callers
    /// repaint only on change. Example: mask 20 (16 | 4) turns digits and letters on and delete,
    /// enter and space off.
    /// </summary>
    private bool Masks(long masks)
    {
      if (this.last != masks)
      {
        this.last = masks;

        // The layout toggle key is enabled whenever a mask is decoded.
        this.masks[0] = true;
        this.masks[1] = ((masks & 4L) == 4L);

        for (int i = 2; i < 11; i++)
        {
          this.masks[i] = this.masks[1];
        }

        this.masks[11] = ((masks & 2L) == 2L);
        this.masks[12] = ((masks & 8L) == 8L);
        this.masks[13] = ((masks & 128L) == 128L);
        this.masks[14] = ((masks & 16L) == 16L);

        // Copies the letter flag across indices 15 to 44.
        for (int i = 14; i < 45; i++)
        {
          this.masks[i] = this.masks[14];
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Hit-tests a point against each key rectangle in path order and returns the first matching
    /// index, or -1 when the point lies in a gap or outside every key.
    /// </summary>
    private int Ptr(Point point)
    {
      using (GraphicsPath path = new GraphicsPath())
      using (GraphicsPathIterator iterator = new GraphicsPathIterator(this.path))
      using (Graphics graphics = Graphics.FromHwnd(this.Handle))
      {
        iterator.Rewind();

        for (int i = 0; i < iterator.SubpathCount; i++)
        {
          iterator.NextMarker(path);

          if (path.IsVisible(point, graphics)) return i;
        }
      }

      return -1;
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
      // Drops any press in progress so a later release cannot fire it, and clears the pressed
      // sprite.
      this.ptr = -1;
      this.Invalidate();

      base.OnEnabledChanged(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (this.owner != null)
      {
        // The cursor position is read again and converted to client coordinates rather than taken
        // from e.
        int ptr = this.Ptr(this.PointToClient(Cursor.Position));

        if (ptr > -1)
        {
          // Disabled keys and code-0 keys are never latched, so no pressed sprite appears and
          // their release is ignored.
          if (this.masks[ptr] && gets[Forms.Base.Board][ptr] != 0)
          {
            this.ptr = ptr;
            this.Invalidate();
          }
        }
      }

      base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      if ((this.owner != null) && (this.ptr != -1))
      {
        int ptr = this.Ptr(this.PointToClient(Cursor.Position));

        // Releasing over a different key, or outside any key, cancels the press without sending
        // anything.
        if (this.ptr == ptr)
        {
          if (gets[Forms.Base.Board][ptr] == 1)
          {
            // Flips the shared layout between 0 and 1; the Invalidate below redraws with the other
            // sprite.
            Forms.Base.Board = (Forms.Base.Board == 0 ? 1 : 0);
          }
          else
          {
            this.Get(this.ptr);
          }
        }

        this.ptr = -1;
        this.Invalidate();
      }

      base.OnMouseUp(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // The sprite holds three 240-pixel bands: normal at y 0, pressed at y 240 and disabled at y
      // 480. Greyed and pressed keys are copied from the matching band at the same x.
      Image board = (Forms.Base.Board == 0 ? UI.Graphics.Images.Letters1 : UI.Graphics.Images.Letters2);

      if (this.Enabled && (this.owner != null))
      {
        e.Graphics.DrawImage(board, 0, 0, new Rectangle(0, 0, 779, 239), GraphicsUnit.Pixel);

        // Groups whose flag is off are overdrawn from the disabled band; with digits off, the
        // strip from x 60 to 659 of the first row comes from y 480.
        if (!this.masks[1])
        {
          e.Graphics.DrawImage(board, 60, 0, new Rectangle(60, 480, 599, 59), GraphicsUnit.Pixel);
        }

        if (!this.masks[11])
        {
          e.Graphics.DrawImage(board, 660, 0, new Rectangle(660, 480, 119, 59), GraphicsUnit.Pixel);
        }

        if (!this.masks[12])
        {
          e.Graphics.DrawImage(board, 720, 60, new Rectangle(720, 540, 59, 179), GraphicsUnit.Pixel);
        }

        if (!this.masks[13])
        {
          e.Graphics.DrawImage(board, 420, 180, new Rectangle(420, 660, 299, 59), GraphicsUnit.Pixel);
        }

        if (!this.masks[14])
        {
          // Letters take two copies: rows two to four left of x 420, and rows two and three from x
          // 420 to 719. The space bar and enter key are left to their own flags.
          e.Graphics.DrawImage(board, 0, 60, new Rectangle(0, 540, 419, 179), GraphicsUnit.Pixel);
          e.Graphics.DrawImage(board, 420, 60, new Rectangle(420, 540, 299, 119), GraphicsUnit.Pixel);
        }

        if (this.ptr > -1)
        {
          Rectangle region = regions[this.ptr];

          // Example: with enter pressed, (721, 301, 58, 178) is copied from the pressed band onto
          // its own rectangle at (721, 61).
          e.Graphics.DrawImage(board, region, region.X, region.Y + 240, region.Width, region.Height, GraphicsUnit.Pixel);
        }
      }
      else
      {
        // When disabled or without an owner, the whole disabled band is drawn and no press is
        // shown.
        e.Graphics.DrawImage(board, 0, 0, new Rectangle(0, 480, 779, 239), GraphicsUnit.Pixel);
      }

      e.Graphics.DrawRectangle(UI.Graphics.Pens.GrayDark, 0, 0, this.Width - 1, this.Height - 1);
    }

    /// <summary>
    /// Left empty because OnPaint draws over the full keyboard area first, so no background erase
    /// is needed.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    [DefaultValue(null)]
    [Browsable(false)]
    public IEdit Owner
    {
      get
      {
        return this.owner;
      }
      set
      {
        this.owner = value;

        // Assigning an owner decodes its mask at once; a null owner counts as mask 0.
        if (this.Masks((this.owner == null ? 0 : this.owner.Mask)))
        {
          this.Invalidate();
        }
      }
    }
  }
}

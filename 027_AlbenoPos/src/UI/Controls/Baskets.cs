/*
 * Draws a paged list of basket items with a 40-pixel top bar, as many rows of at least 42 pixels
 * as fit, and a bottom bar showing the basket total. The Basket setter and size changes reset the
 * first visible index, and Sizes converts the height into a row count. OnArrow and OnMouseDown
 * move that index one page at a time, then OnPaint redraws. The index holds -1 while no basket is
 * set, which blocks all paging.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Controls {
  using Albeno.Pos.UI.Graphics;

  internal class Baskets: Control {
    /// <summary>
    /// Row pitch: the space between the bars divided evenly over _Rows, so it is 42 pixels or a
    /// little more.
    /// </summary>
    private float _Height;
    private Basket _Basket;
    private int _Rows;
    /// <summary>
    /// Index of the first visible item. It only resets to 0 or moves by _Rows, so it stays a
    /// multiple of _Rows.
    /// </summary>
    private int _Leader = -1;

    public Baskets() {
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
      this.Sizes();
    }

    public bool OnArrow(Keys keys) {
      if (this._Leader != -1) {
        switch (keys) {
          case Keys.Next:
            // Pages down only while items lie past the visible page. With 13 items, 6 rows and
            // _Leader 6, 13-6-6 = 1, so _Leader becomes 12. After that, 13-12-1 = 0 and the key
            // goes unhandled.
            if (this._Basket.Items.Count - this._Leader - Math.Min(this._Rows, this._Basket.Items.Count - this._Leader) > 0) {
              this._Leader += this._Rows;
              this.Invalidate();
              return true;
            }
            break;

          case Keys.Prior:
            if (this._Leader > 0) {
              this._Leader -= this._Rows;
              this.Invalidate();
              return true;
            }
            break;
        }
      }
      // Returning false tells the caller the key was not used, which covers every key except Next
      // and Prior.
      return false;
    }

    private void Sizes() {
      // 83 covers both bars and their gaps: rows start at y 42 and the bottom bar at Height-41. A
      // height of 335 gives 252/42 = 6 rows. Below 125 pixels the count is zero or less, and no
      // rows are painted.
      this._Rows = (this.Height - 83) / 42;
      this._Height = (this._Rows == 0 ? 0 : (float)(this.Height - 83) / this._Rows);
    }

    protected override void OnMouseDown(MouseEventArgs e) {
      if (this._Leader != -1) {
        int n = Math.Min(this._Rows, this._Basket.Items.Count - this._Leader);
        // Clicks in the top 42 pixels page up and clicks in the bottom 42 page down, using the
        // same tests as OnArrow.
        if (e.Y < 42) {
          if (this._Leader > 0) {
            this._Leader -= this._Rows;
            this.Invalidate();
          }
        }
        else if (e.Y > this.Height - 42 && this._Leader != -1 && this._Basket.Items.Count - this._Leader - n > 0) {
          this._Leader += this._Rows;
          this.Invalidate();
        }
      }
      base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e) {
      base.OnMouseUp(e);
    }

    protected override void OnPaint(PaintEventArgs e) {
      e.Graphics.Clear(Colors.Gray);
      if (this._Basket != null && this._Basket.Items.Count > 0) {
        float h = this._Height - 1;
        int n;
        Basket.Item item;
        // Limits the last page: 13 items starting at _Leader 12 paint a single row.
        int rows = Math.Min(this._Rows, this._Basket.Items.Count - this._Leader);
        float y;
        float w = this.Width - 2;
        e.Graphics.FillRectangle(this._Leader > 0 ? Brushes.Green : Brushes.GreenLight, 1, 1, w, 40);
        for (int i = 0; i < rows; i++) {
          n = this._Leader + i;
          item = this._Basket.Items[n];
          y = 42 + this._Height * i;
          e.Graphics.FillRectangle(Brushes.White, 1, y, w, h);
          e.Graphics.DrawString(item.Fiscal.NameItemScreenDisplay, Fonts.Bold8, Brushes.Black, new RectangleF(5, y + 5, w - 250, h - 10), Graphics.Formats.LeftEllipsisWrap);
          e.Graphics.DrawString(item.Count.ToString("N3", Albeno.Pos.Formats.Digits.Local), Fonts.Bold8, Brushes.Black, new RectangleF(w - 250, y + 5, 68, h - 10), Graphics.Formats.Right);
          if (item.Off != 0) {
            e.Graphics.DrawString(item.Off.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, Brushes.Red, new RectangleF(w - 180, y + 5, 40, h - 10), Graphics.Formats.Right);
          }
          e.Graphics.DrawString(item.Fiscal.Price.ToString(Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold8, Brushes.Black, new RectangleF(w - 138, y + 5, 68, h - 10), Graphics.Formats.Right);
          e.Graphics.DrawString(item.Total.ToString(Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold8, Brushes.Red, new RectangleF(w - 68, y + 5, 68, h - 10), Graphics.Formats.Right);
        }
        // Each bar is bright green while items exist beyond it in that direction, and the light
        // shade otherwise.
        e.Graphics.FillRectangle(this._Leader + this._Rows < this._Basket.Items.Count ? Brushes.Green : Brushes.GreenLight, 1, this.Height - 41, w, 40);
        e.Graphics.DrawString(this._Basket.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold18, Brushes.White, new RectangleF(10, this.Height - 36, w - 20, 34), Graphics.Formats.Center);
      }
      e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, this.Width - 1, this.Height - 1);
    }

    protected override void OnPaintBackground(PaintEventArgs e) {
    }

    protected override void OnSizeChanged(System.EventArgs e) {
      this.Sizes();
      // The row count may have changed, so paging restarts at item 0 to keep _Leader a multiple of
      // _Rows.
      this._Leader = this._Basket != null ? 0 : -1;
      this.Invalidate();
      base.OnSizeChanged(e);
    }

    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Browsable(false)]
    public Basket Basket {
      get { return _Basket; }
      set {
        this._Basket = value;
        this._Leader = this._Basket != null ? 0 : -1;
        this.Invalidate();
      }
    }
  }
}

/*
 * Shows the items of a BasketSpos as pages of rows between a top bar and a bottom total bar, paged
 * by keys or by taps on either bar. Sizes turns the height into a row count. _Leader marks the
 * first visible item and is -1 when there is no basket. Assigning a basket or resizing resets it
 * to 0, and OnPaint draws the page that starts there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Controls {
  using Albeno.Pos.UI.Graphics;

  internal class BasketsSpos: Control {
    /// <summary>
    /// Height of one row slot: the space between the bars spread over _Rows.
    /// </summary>
    float _Height;
    BasketSpos _Basket;
    int _Rows;
    /// <summary>
    /// -1 means no basket, and every paging path checks for it before touching _Basket.
    /// </summary>
    int _Leader = -1;

    public BasketsSpos() {
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
      Sizes();
    }

    public bool OnArrow(Keys keys) {
      if (_Leader != -1) {
        switch (keys) {
          case Keys.Next:
            // The difference is the number of items after the current page. For example, 10 items,
            // 4 rows and _Leader 4 give 10-4-4 = 2, so the next page starts at 8.
            if (_Basket.Items.Count - _Leader - Math.Min(_Rows, _Basket.Items.Count - _Leader) > 0) {
              _Leader += _Rows;
              Invalidate();
              return true;
            }
            break;
          case Keys.Prior:
            // Stepping back by _Rows cannot go below 0, because _Leader is always a multiple of
            // _Rows.
            if (_Leader > 0) {
              _Leader -= _Rows;
              Invalidate();
              return true;
            }
            break;
        }
      }
      return false;
    }

    void Sizes() {
      // The two 40-pixel bars and their gaps take 83 pixels, and each row needs at least 42. A
      // height of 300 gives 217/42 = 5 rows with a pitch of 43.4.
      _Rows = (Height - 83) / 42;
      _Height = (_Rows == 0 ? 0 : (float) (Height - 83) / _Rows);
    }

    protected override void OnMouseDown(MouseEventArgs e) {
      if (_Leader != -1) {
        int rows = Math.Min(_Rows, _Basket.Items.Count - _Leader);
        // The top and bottom 42-pixel strips work as page-up and page-down buttons. The click is
        // still passed on to the base.
        if (e.Y < 42) {
          if (_Leader > 0) {
            _Leader -= _Rows;
            Invalidate();
          }
        } else if (e.Y > Height - 42)
          if (_Leader != -1 && _Basket.Items.Count - _Leader - rows > 0) {
            _Leader += _Rows;
            Invalidate();
          }
      }
      base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e) {
      base.OnMouseUp(e);
    }

    protected override void OnPaint(PaintEventArgs e) {
      e.Graphics.Clear(Colors.Gray);
      // An empty basket paints only the gray fill and the border, with no bars and no total.
      if (_Basket != null && _Basket.Items.Count > 0) {
        float itemHeight = _Height - 1;
        int item;
        BasketSpos.Item i;
        int rows = Math.Min(_Rows, _Basket.Items.Count - _Leader);
        float y;
        float width = Width - 2;
        e.Graphics.FillRectangle(_Leader > 0 ? Brushes.Green : Brushes.GreenLight, 1, 1, width, 40);
        for (int ii = 0; ii < rows; ii++) {
          item = _Leader + ii;
          i = _Basket.Items[item];
          y = 42 + _Height*ii;
          e.Graphics.FillRectangle(Brushes.White, 1, y, width, itemHeight);
          // The name gets everything left of the last 350 pixels. Count, discount, price and a
          // wider 168-pixel total column follow at fixed offsets from the right.
          e.Graphics.DrawString(i.Fiscal.Name, Fonts.Bold8, Brushes.Black, new RectangleF(5, y + 5, width - 350, itemHeight - 10), Graphics.Formats.LeftEllipsisWrap);
          e.Graphics.DrawString(i.Count.ToString("N3", Albeno.Pos.Formats.Digits.Local), Fonts.Bold8, Brushes.Black, new RectangleF(width - 350, y + 5, 68, itemHeight - 10), Graphics.Formats.Right);
          if (i.Off != 0) {
            e.Graphics.DrawString(i.Off.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull) + "%", Fonts.Regular8, Brushes.Red, new RectangleF(width - 280, y + 5, 40, itemHeight - 10), Graphics.Formats.Right);
          }
          e.Graphics.DrawString(i.Fiscal.Price.ToString(Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold8, Brushes.Black, new RectangleF(width - 238, y + 5, 68, itemHeight - 10), Graphics.Formats.Right);
          e.Graphics.DrawString(i.Total.ToString(Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold8, Brushes.Red, new RectangleF(width - 168, y + 5, 168, itemHeight - 10), Graphics.Formats.Right);
        }
        e.Graphics.FillRectangle(_Leader + _Rows < _Basket.Items.Count ? Brushes.Green : Brushes.GreenLight, 1, Height - 41, width, 40);
        e.Graphics.DrawString(_Basket.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold18, Brushes.White, new RectangleF(10, Height - 36, width - 20, 34), Graphics.Formats.Center);
      }
      e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
    }

    protected override void OnPaintBackground(PaintEventArgs e) {
    }

    protected override void OnSizeChanged(System.EventArgs e) {
      Sizes();
      // Returns to the first page, because the old _Leader may not line up with the new row count.
      _Leader = _Basket != null ? 0 : -1;
      Invalidate();
      base.OnSizeChanged(e);
    }

    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Browsable(false)]
    public BasketSpos Basket {
      get { return _Basket; }
      set {
        _Basket = value;
        _Leader = _Basket != null ? 0 : -1;
        Invalidate();
      }
    }
  }
}

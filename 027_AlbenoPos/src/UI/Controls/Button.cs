/*
 * Paints a flat push button whose caption is looked up by index in Strings.List. MouseDown sets a
 * pressed flag for the pressed colour. MouseUp clears the flag and raises Clicked only when the
 * release lands inside the button. Disabling or enabling also clears the pressed state and greys
 * the caption.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Controls {
  using Albeno.Pos.UI.Graphics;

  internal class Button: Control {
    private bool _Hold;
    private int _Ptr;

    public Button() {
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
      BackColor = Colors.KhakiLight;
      pressedColor = Colors.Orange;
      borderColor = Colors.GrayDark;
      textColor = Brushes.Black;
      Font = Fonts.Bold8;
    }

    /// <summary>
    /// Raised on release, not on press, so dragging off the button before letting go cancels the
    /// click.
    /// </summary>
    public event EventHandler Clicked;

    protected override void OnEnabledChanged(EventArgs e) {
      // Clears any pressed state, so a button that is disabled while held does not stay drawn as
      // pressed.
      _Hold = false;
      Invalidate();
      base.OnEnabledChanged(e);
    }

    protected override void OnMouseDown(MouseEventArgs e) {
      this._Hold = true;
      this.Invalidate();
      base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e) {
      this._Hold = false;
      if (Clicked != null) {
        // Fires only if the pointer is still inside the client area when released.
        if (ClientRectangle.Contains(e.X, e.Y)) {
          Clicked(this, new EventArgs());
        }
      }
      this.Invalidate();
      base.OnMouseUp(e);
    }

    protected override void OnPaint(PaintEventArgs e) {
      e.Graphics.Clear(this._Hold ? pressedColor : BackColor);

      // A disabled button draws its caption in dark gray instead of textColor.
      e.Graphics.DrawString(Strings.List[_Ptr], Font, Enabled ? textColor : Brushes.GrayDark, new RectangleF(2, 2, Width - 4, Height - 4), Formats.CenterEllipsisWrap);

      Pen p = Pens.GrayDark;
      p.Color = borderColor;
      e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
    }

    protected override void OnPaintBackground(PaintEventArgs e) {
    }

    protected override void OnSizeChanged(EventArgs e) {
      this.Invalidate();
      base.OnSizeChanged(e);
    }

    /// <summary>
    /// Sadržaj dugmeta
    /// </summary>
    [System.ComponentModel.DefaultValue(0)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("Strings")]
    public int Ptr {
      get { return this._Ptr; }
      set {
        // Repaints only when the index actually changes.
        if (this._Ptr != value) {
          this._Ptr = value;
          this.Invalidate();
        }
      }
    }

    /// <summary>
    /// The colour and brush setters do not repaint on their own, so new values appear at the next
    /// paint.
    /// </summary>
    public Color PressedColor {
      get { return pressedColor; }
      set { pressedColor = value; }
    }

    public Color BorderColor {
      get { return borderColor; }
      set { borderColor = value; }
    }

    public Brush TextColor {
      get { return textColor; }
      set { textColor = value; }
    }

    private Color pressedColor;
    private Color borderColor;
    private Brush textColor;
    private Keys _buttonKeysArgs;
    
    public Keys ButtonKeysArgs {
      get {
        return _buttonKeysArgs;            
      }
      set {
        _buttonKeysArgs = value;
      }
    }
        
  }
}

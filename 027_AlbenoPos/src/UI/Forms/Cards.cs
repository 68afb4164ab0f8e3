/*
 * Shows a borderless, always-on-top modal window that collects typed characters and turns them
 * into a Guid exposed as Card. Keystrokes build a buffer of at most 36 characters in OnKeyPress.
 * Enter then tries to parse that buffer, and Escape or a click inside the form cancels. Each
 * outcome ends in OnClose, which sets DialogResult and closes the form. The static Show methods
 * place the form, run it modally and return it, so the caller can read DialogResult and Card once
 * ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
  internal class Cards : System.Windows.Forms.Form
  {
    /// <summary>
    /// Holds the parsed value only after Enter succeeds; on Abort or Cancel it keeps its default.
    /// </summary>
    private Guid _Card;
    /// <summary>
    /// True from a mouse press until the next release, so a click counts only if both press and
    /// release happen over this form.
    /// </summary>
    private bool _Hold;
    private System.ComponentModel.Container components;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    private void OnClose(DialogResult result)
    {
      DialogResult = result;
      Close();
    }

    private void OnEnter()
    {
      // 36 is the length of the hyphenated Guid form: 32 hex digits plus 4 hyphens. Shorter or
      // longer input is rejected without a parse attempt.
      if (_Buffer.Length == 36)
      {
        try
        {
          // Letters other than a–f pass the key filter but fail here, for example "g", and so end
          // in Abort.
          _Card = new Guid(_Buffer);

          OnClose(DialogResult.OK);
        }
        catch
        {
          OnClose(DialogResult.Abort);
        }
      }
      else
      {
        OnClose(DialogResult.Abort);
      }
    }
    public Cards()
    {
      // The form paints every pixel in OnPaint, double-buffered, while the background paint is
      // suppressed.
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
      InitializeComponent();
    }

    private string _Buffer = string.Empty;

    private void InitializeComponent()
    {
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
      this.CausesValidation = false;
      this.ClientSize = new System.Drawing.Size(480, 320);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.KeyPreview = true;
      this.Name = "Cards";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.TopMost = true;
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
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
    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Marking key-down as handled stops other handling of the raw key, while OnKeyPress still
      // receives the characters.
      e.Handled = true;

      base.OnKeyDown(e);
    }
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      switch (e.KeyChar)
      {
        // Both comma and hyphen add a hyphen, so "1234,5678" is buffered as "1234-5678".
        case ',':
        case '-':
          {
            if (_Buffer.Length < 36)
            {
              _Buffer += '-';
            }

            break;
          }

        default:
          {
            // Once 36 characters are stored, further keys are dropped silently rather than
            // replacing earlier ones.
            if (_Buffer.Length < 36)
            {
              if (Char.IsLetterOrDigit(e.KeyChar))
              {
                _Buffer += e.KeyChar;
              }
            }

            break;
          }
      }

      // Every character is consumed, including the ignored ones.
      e.Handled = true;

      base.OnKeyPress(e);
    }
    protected override void OnMouseDown(MouseEventArgs e)
    {
      _Hold = true;

      base.OnMouseDown(e);
    }
    protected override void OnMouseUp(MouseEventArgs e)
    {
      if (_Hold)
      {
        // Releasing the button outside the client area leaves the dialog open.
        if (this.ClientRectangle.Contains(e.X, e.Y))
        {
          OnClose(DialogResult.Cancel);
        }
      }

      _Hold = false;

      base.OnMouseUp(e);
    }
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
    protected override void OnPaint(PaintEventArgs e) 
    {
      e.Graphics.Clear(Colors.GrayLight);
      // Layout for the 480×320 client size: a 22-pixel red title bar at the top, then text from
      // y=23 through y=81.
      e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 0, 0, Width, 22);
      e.Graphics.DrawString(Strings.List[5], Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(1, 1, Width - 2, 20), Graphics.Formats.Center);
      e.Graphics.DrawString(Strings.List[160], Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(1, 23, Width - 2, 58), Graphics.Formats.CenterEllipsisWrap);

      // This white band is 238 pixels high and is drawn from the bottom, so at a height of 320 it
      // starts at y=82, just under the message text.
      e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.White, 0, this.Height - (56 + 181 + 1), this.Width, (56 + 181 + 1));

      // The image is 236 pixels wide and drawn at x=122, which centres it in a 480-pixel width:
      // (480−236)/2 = 122.
      e.Graphics.DrawImage(Images.Albeno, new Rectangle(122, 114, 236, 176), 0, 0, 236, 176, GraphicsUnit.Pixel);

      e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 0, 0, this.Width - 1, this.Height - 1);
    }
    /// <summary>
    /// Left empty because OnPaint clears the whole surface itself, so nothing is lost by skipping
    /// the background paint.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }
    protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
    {
      // Only key-down messages (256, the Win32 WM_KEYDOWN code) are checked here. Enter and Escape
      // are handled here and return true, so they never reach OnKeyPress.
      if (message.Msg == 256)
      {
        switch (keys)
        {
          case Keys.Enter:
            {
              OnEnter();

              return true;
            }

          case Keys.Escape:
            {
              OnClose(DialogResult.Cancel);

              return true;
            }
        }
      }
      return (base.ProcessCmdKey(ref message, keys));
    }
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "System.Int32.ToString(System.String,System.IFormatProvider)")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1306:SetLocaleForDataTypes")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Compare(System.String,System.String,System.Boolean)")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object[])")]
    public static Cards Show(IWin32Window owner)
    {
      Cards form = new Cards();

      // This centres the form on the primary screen. The Manual start position set in
      // InitializeComponent makes the form keep this Location.
      form.Location = new Point((Screen.PrimaryScreen.Bounds.Width - form.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - form.Height) / 2);

      // ShowDialog blocks until OnClose runs. The returned form is then closed but can still be
      // read.
      form.ShowDialog(owner);

      return (form);
    }
    public static Cards Show(IWin32Window owner, Point point)
    {
      Cards form = new Cards();

      form.Location = point;

      form.ShowDialog(owner);

      return (form);
    }
    [System.ComponentModel.Browsable(false)]
    public Guid Card
    {
      get
      {
        return (_Card);
      }
    }
  }
}

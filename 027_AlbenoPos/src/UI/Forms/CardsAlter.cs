  /*
   * A borderless, top-most modal dialog that gathers typed letters, digits and spaces into a
   * buffer, or lets a permitted user enter the value through a separate manual-entry dialog.
   * Keyboard commands come through ProcessCmdKey: Delete clears the buffer, Enter accepts it,
   * Escape cancels and F11 starts manual entry. A mouse press and release inside the form also
   * cancels. Callers use one of the static Show overloads, which show the form modally and return
   * it so Buffer, Manual and DialogResult can be read afterwards.
   */
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using Albeno.Pos.Hosts;
  using Albeno.Pos.UI.Graphics;
  using Brushes = Albeno.Pos.UI.Graphics.Brushes;
  using Pens = Albeno.Pos.UI.Graphics.Pens;
  using Point = System.Drawing.Point;

  namespace Albeno.Pos.UI.Forms
  {
    internal class CardsAlter : Form
    {
      private string _Buffer = string.Empty;

      private bool _Hold;
      private Host _Host;

      private bool _Manual;

      private Albeno.Pos.UI.Controls.Button buttonManual;
      private Container components;

      public CardsAlter(Host host, bool touch)
      {
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true); 

        InitializeComponent();

        _Host = host;

        // The button is enabled only when the user's rights contain the manual-entry key, and
        // shown only if it is also a touch setup. F11 checks Enabled rather than Visible, so a
        // keyboard user with the right can still start manual entry.
        this.buttonManual.Enabled = _Host.User.Rights.Contains(Albeno.Pos.UI.Forms.Rights.RightCardsManual);
        this.buttonManual.Visible = !this.buttonManual.Enabled ? false : touch;
      }

      [Browsable(false)]
      public string Buffer
      {
        get { return _Buffer; }
      }

      [Browsable(false)]
      public bool Manual
      {
        get { return _Manual; }
      }

      private void InitializeComponent()
      {
        this.buttonManual = new Albeno.Pos.UI.Controls.Button();
        this.SuspendLayout();
        // 
        // buttonManual
        // 
        this.buttonManual.Enabled = false;
        this.buttonManual.Location = new Point(140, 70);
        this.buttonManual.Name = "buttonManual";
        this.buttonManual.Ptr = 319;
        this.buttonManual.Size = new Size(200, 36);
        this.buttonManual.TabIndex = 2;
        this.buttonManual.Visible = false;
        this.buttonManual.Click += new EventHandler(this.buttonManual_Click);
        // 
        // CardsAlter
        // 
        this.AutoScaleBaseSize = new Size(5, 13);
        this.BackColor = Color.FromArgb(195, 194, 184);
        this.CausesValidation = false;
        this.ClientSize = new Size(480, 320);
        this.Controls.Add(this.buttonManual);
        this.FormBorderStyle = FormBorderStyle.None;
        this.KeyPreview = true;
        this.Name = "CardsAlter";
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.Manual;
        this.TopMost = true;
        this.ResumeLayout(false);
      }

      private void buttonManual_Click(object sender, EventArgs e)
      {
        OnManual();
      }

      private void OnClose(DialogResult result)
      {
        DialogResult = result;

        Close();
      }

      private void OnDelete()
      {
        // Delete clears the whole buffer, not just the last character.
        if (_Buffer.Length > 0)
          _Buffer = string.Empty;
      }

      private void OnEnter()
      {
        // An empty buffer closes with Abort rather than Cancel, so callers can tell "nothing
        // entered" apart from a user cancel.
        if (_Buffer.Length > 0)
        {
          try
          {
            _Manual = false;

            OnClose(DialogResult.OK);
            return;
          }
          catch
          {
          }
        }

        OnClose(DialogResult.Abort);
      }

      private void OnManual()
      {
        // A result above zero means the right was granted. On success the buffer is cleared first,
        // so if the manual dialog is then dismissed, anything typed earlier is lost.
        if (RightsUser(Albeno.Pos.UI.Forms.Rights.RightCardsManual, Strings.List[320]) > 0)
        {
          _Buffer = string.Empty;

          CardManual card = new CardManual();

          if(DialogResult.OK == card.ShowDialog(this))
          {
            _Buffer = card.Buffer;
            _Manual = true;

            OnClose(DialogResult.OK);
          }
        }
      }

      private int Rights(int right, string name)
      {
        Rights rights = new Rights(_Host, right, name);

        rights.ShowDialog(this);

        return rights.Result;
      }

      /// <summary>
      /// Returns 0 when the user lacks the right entirely. It returns the current user's Ptr when
      /// the right's value is true. When the value is false, it asks through the Rights dialog and
      /// returns that dialog's Result.
      /// </summary>
      private int RightsUser(int right, string name)
      {
        if (_Host.User.Rights.Contains(right))
        {
          if ((bool)_Host.User.Rights[right])
          {
            return _Host.User.Ptr;
          }
          else
          {
            return Rights(right, name);
          }
        }

        return 0;
      }

      protected override void Dispose(bool disposing)
      {
        if (disposing)
        {
          if (components != null)
            components.Dispose();
        }

        base.Dispose(disposing);
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
        // Every key-down is marked handled, so no keystroke reaches the form's controls.
        e.Handled = true;

        base.OnKeyDown(e);
      }

      protected override void OnKeyPress(KeyPressEventArgs e)
      {
        if (Char.IsLetterOrDigit(e.KeyChar) || e.KeyChar == ' ')
        {
          // Characters are added only while the length is below 101, so at length 100 one more is
          // accepted and the buffer stops at 101 characters.
          if (_Buffer.Length < 101)
            _Buffer += e.KeyChar;
        }

        e.Handled = true;

        base.OnKeyPress(e);
      }

      protected override void OnMouseDown(MouseEventArgs e)
      {
        // Presses on the child button go to the button, not here, so only a press and release both
        // on the form's own surface cancels it.
        _Hold = true;

        base.OnMouseDown(e);
      }

      protected override void OnMouseUp(MouseEventArgs e)
      {
        if (_Hold)
        {
          if (ClientRectangle.Contains(e.X, e.Y))
          {
            OnClose(DialogResult.Cancel);
          }
        }

        _Hold = false;

        base.OnMouseUp(e);
      }

      protected override void OnPaint(PaintEventArgs e)
      {
        e.Graphics.Clear(Colors.GrayLight);

        e.Graphics.FillRectangle(Brushes.Red, 0, 0, this.Width, 22);
        e.Graphics.DrawString(Strings.List[5], Fonts.Bold8, Brushes.White, new RectangleF(1, 1, this.Width - 2, 20), Graphics.Formats.Center);

        e.Graphics.DrawString(Strings.List[160], Fonts.Bold8, Brushes.Black, new RectangleF(1, 23, this.Width - 2, 58), Graphics.Formats.CenterEllipsisWrap);

        // The white band covers the lower 238 pixels (y 82 to 320 on a 320-high form). The
        // 236-wide image sits at x 122, which is (480 - 236) / 2 and centers it.
        e.Graphics.FillRectangle(Brushes.White, 0, this.Height - 238, this.Width, 238);

        e.Graphics.DrawImage(Images.Albeno, new Rectangle(122, 114, 236, 176), 0, 0, 236, 176, GraphicsUnit.Pixel);

        e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, this.Width - 1, this.Height - 1);
      }

      /// <summary>
      /// OnPaint clears the whole surface itself, so skipping background erase avoids flicker.
      /// </summary>
      protected override void OnPaintBackground(PaintEventArgs e)
      {
        // nothing here
      }

      protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
      {
        // 0x100 is WM_KEYDOWN, so each command runs once per key press and not again on key
        // release.
        if (message.Msg == 0x100)
        {
          switch (keys)
          {
            case Keys.Delete:
            {
              OnDelete();

              return true;
            }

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

            case Keys.F11:
            {
              if (this.buttonManual.Enabled)
                OnManual();

              return true;
            }
          }
        }

        return base.ProcessCmdKey(ref message, keys);
      }

      public static CardsAlter Show(IWin32Window owner, Host host, bool touch)
      {
        CardsAlter alter = new CardsAlter(host, touch);

        // Centers the form on the primary screen; for example, on a 1024x768 screen the location
        // is (272, 224).
        alter.Location = new Point((Screen.PrimaryScreen.Bounds.Width - alter.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - alter.Height) / 2);

        alter.ShowDialog(owner);

        return alter;
      }

      /// <summary>
      /// Same as the other overload, but places the form at the given point.
      /// </summary>
      public static CardsAlter Show(IWin32Window owner, Point point, Host host, bool touch)
      {
        CardsAlter alter = new CardsAlter(host, touch);

        alter.Location = point;

        alter.ShowDialog(owner);

        return alter;
      }
    }
  }

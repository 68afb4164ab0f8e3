/*
 * A full-screen, borderless, always-on-top base form that turns raw keyboard input into named
 * virtual hooks for derived screens to override. ProcessCmdKey catches navigation and command keys
 * on key-down first, and OnKeyDown then routes Alt, bare function-key and Control combinations.
 * OnKeyPress routes typed characters to the letter, digit or special-character hooks. Each hook's
 * return value becomes the Handled flag or the ProcessCmdKey result, so returning true swallows
 * the key. The static Board index picks which BoardLetter table Control shortcuts read, and F9
 * switches it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Albeno.Pos.Formats;

namespace Albeno.Pos.UI.Forms
{
    public class Base : Form
    {
        /// <summary>
        /// Static, so every form shares one selection. F9 cycles it between 0 and 1, and it indexes
        /// BoardLetter.Boards.
        /// </summary>
        public static int Board = 0;

        /// <summary>
        /// Static switch: when true, unmodified F1–F10 are sent to OnKeyUp from OnKeyDown.
        /// </summary>
        public static bool Touch = true;

        public int Ptr;

        private System.ComponentModel.Container components = null;

        public Base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maximized, without a border, kept on top and left off the taskbar, with 800x600 as the
        /// floor when the window is restored.
        /// </summary>
        private void InitializeComponent()
        {
            AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(184)),
          ((System.Byte)(181)), ((System.Byte)(169)));
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Font = new System.Drawing.Font("Tahoma", ((System.Single)(8.25F)),
          System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
          ((System.Byte)(238)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "Base";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
        }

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

        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            // Starts as handled. Each branch that reaches a hook replaces this with the hook's
            // result.
            e.Handled = true;
            if (e.Modifiers == Keys.Alt)
            {
                // Alt plus a letter is an operator shortcut. Alt plus any other key goes to OnAlt.
                if (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z)
                {
                    e.Handled = OnOperator(e.KeyCode);
                }
                else
                {
                    e.Handled = OnAlt(e.KeyCode);
                }
            }
            else if (Touch && e.Modifiers == Keys.None)
            {
                if (e.KeyCode == Keys.F1 || e.KeyCode == Keys.F2 || e.KeyCode == Keys.F3 || e.KeyCode == Keys.F4 || e.KeyCode == Keys.F5 || e.KeyCode == Keys.F6 ||
                    e.KeyCode == Keys.F7 || e.KeyCode == Keys.F8 || e.KeyCode == Keys.F9 || e.KeyCode == Keys.F10)
                {
                        e.Handled = OnKeyUp(e.KeyCode);
                }
            }

            else if (e.Modifiers == Keys.Control)
            {
                int index = -1;
                bool uppercase = false;
                // The assignment inside the condition records which range matched, so the offset
                // below is picked to match.
                if ((uppercase = e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z) ||
                    e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad4)
                {
                    // Letters map A→0 through Z→25. NumPad0–NumPad4 continue at 26–30, for example
                    // NumPad2 − (NumPad0 − 26) = 28.
                    index = e.KeyCode - (uppercase ? Keys.A : Keys.NumPad0 - 26);
                }
                // Skips any index past the end of the current board's table. The character read
                // there is only dispatched if it is a letter.
                if (index > -1 && index < BoardLetter.Boards[Board].Length)
                {
                    char letter = char.ToUpper((char)BoardLetter.Boards[Board][index]);
                    if (char.IsLetter(letter))
                    {
                        e.Handled = OnLetter(letter);
                    }
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            e.Handled = true;
            if (char.IsLetterOrDigit(e.KeyChar))
            {
                // Letters are uppercased unless AllowLetterLowerCase is set, so hooks normally see
                // only capitals.
                e.Handled = char.IsLetter(e.KeyChar) ? OnLetter(AllowLetterLowerCase ? e.KeyChar : char.ToUpper(e.KeyChar)) : OnDigit(e.KeyChar);
            }
            else
            {
                e.Handled = OnSpecial(e.KeyChar);
            }
            base.OnKeyPress(e);
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message,
      System.Windows.Forms.Keys keys)
        {
            // Acts only on the key-down window message. The keys value includes modifiers, so
            // Shift+Up, for example, matches no case and falls to the base.
            if (message.Msg == 256)
            {
                switch (keys)
                {
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Prior:
                    case Keys.Next:
                        // A true result marks the key as processed, so it is not passed on to
                        // OnKeyDown or the focused control.
                        return OnArrow(keys);
                    case Keys.Back:
                        return OnBack();
                    case Keys.F1:
                        return OnEnd();
                    case Keys.Oemcomma:
                    case Keys.OemPeriod:
                    case Keys.Decimal:
                        return OnDecimal();
                    case Keys.Delete:
                        return OnDelete();
                    case Keys.Return:
                        return OnEnter();
                    case Keys.Escape:
                        return OnEscape();
                    case Keys.Multiply:
                        return OnMultiply();
                    case Keys.Space:
                        return OnSpace();
                    case Keys.Tab:
                        return OnTab();
                    case Keys.F11:
                        return OnYes();
                    case Keys.F12:
                        return OnNo();
                    case Keys.F9:
                        // Increments and wraps: 0→1, 1→2→0. OnBoard is called after the switch so
                        // the form can redraw for the new board.
                        Board = (Board = Board + 1) == 2 ? 0 : Board;
                        return OnBoard();
                }
            }
            return base.ProcessCmdKey(ref message, keys);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Avoids touching the runtime idle manager while the form is open in the designer.
            if (IsInDesignMode())
            {
                return;
            }
            if (IdleManagerContext.Current != null)
            {
                IdleManagerContext.Current.Stop();
            }
        }

        protected bool IsInDesignMode()
        {
            // LicenseManager also covers constructor time, before DesignMode is set.
            return LicenseManager.UsageMode == LicenseUsageMode.Designtime || DesignMode;
        }

        /// <summary>
        /// Unlike most hooks, which default to true and swallow their key, OnAlt, OnYes and OnNo
        /// return false by default so the key keeps its normal handling.
        /// </summary>
        protected virtual bool OnAlt(Keys keyCode)
        {
            return false;
        }

        protected virtual bool OnArrow(Keys keys)
        {
            return true;
        }

        protected virtual bool OnBack()
        {
            return true;
        }

        protected virtual bool OnBoard()
        {
            return true;
        }

        public virtual void OnBuffer(string buffer)
        {
        }

        protected virtual bool OnDecimal()
        {
            return true;
        }

        protected virtual bool OnDelete()
        {
            return true;
        }

        protected virtual bool OnDigit(char digit)
        {
            return true;
        }

        protected virtual bool OnEnd()
        {
            return true;
        }

        protected virtual bool OnYes()
        {
            return false;
        }

        protected virtual bool OnNo()
        {
            return false;
        }

        protected virtual bool OnEnter()
        {
            return true;
        }

        protected virtual bool OnEscape()
        {
            return true;
        }

        protected virtual bool OnLetter(char letter)
        {
            return true;
        }

        protected virtual bool OnMultiply()
        {
            return true;
        }

        protected virtual bool OnOperator(Keys keys)
        {
            return true;
        }

        protected virtual bool OnTab()
        {
            return true;
        }

        protected virtual bool OnSpace()
        {
            return true;
        }

        protected virtual bool OnSpecial(char character)
        {
            return true;
        }

        protected virtual bool OnKeyUp(Keys keys)
        {
            return true;
        }

        /// <summary>
        /// Defaults to false. Derived forms can override it.
        /// </summary>
        public virtual bool BufferPushOnOwnedForm
        {
            get
            {
                return false;
            }
        }

        public bool AllowLetterLowerCase
        {
            get
            {
                return allowLetterLowerCase;
            }
            set
            {
                allowLetterLowerCase = value;
            }
        }

        private bool allowLetterLowerCase;
    }
}

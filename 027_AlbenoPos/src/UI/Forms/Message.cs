/*
 * A borderless, topmost modal message box that paints its own red header, wrapped message text and
 * optional footer. It closes on Escape, or when a mouse press and release both fall on it. The
 * constructor grows the form's height from the message length and whether a footer is present. The
 * static Show methods skip display entirely when Configuration.JE_SCO is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
    internal class Message : Form
    {
        private string _Footer;
        private string _Header;
        /// <summary>
        /// True between a mouse press on the form and the next release, so a release alone cannot
        /// close it.
        /// </summary>
        private bool _Hold;
        private string _Message;
        private System.ComponentModel.Container components;


        public Message(string header, string message, string footer)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            this.InitializeComponent();
            this._Footer = footer;
            this._Header = header;
            this._Message = message;

            // izracunavanje visine forme
            if (_Message.Length > 0)
            {
                int maxCharInLine = 300;
                bool over_200 = false;

                // At 300 or more characters, the height is recomputed as 140 plus 20 per line of
                // about 70 characters beyond the first 300. For example, 440 characters gives
                // (440-300)/70 = 2, so 140+60 = 200, plus 85 with a non-empty footer.
                int lines = this._Message.Length / maxCharInLine;
                if (lines > 0)
                {
                    over_200 = true;
                    lines = (this._Message.Length - maxCharInLine) / 70;

                    this.Size = new System.Drawing.Size(480, 140 + ((lines + 1) * 20) +
                        ((this._Footer != null && this._Footer.Length > 0) ? 85 : 0));
                }
                // Between 101 and 299 characters, the form only grows, by 85, and only when the
                // footer is non-empty.
                if (_Message.Length > 100 && !over_200)
                {
                    this.Size = new System.Drawing.Size(480, this.Size.Height +
                        ((this._Footer != null && this._Footer.Length > 0) ? 85 : 0));
                }
            }

        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Message
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(480, 140);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Message";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        // events

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            this._Hold = true;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The release must land inside the client area; dragging off the form and letting go
            // leaves it open.
            if (this._Hold)
            {
                if (this.ClientRectangle.Contains(e.X, e.Y))
                {
                    this.Close();
                }
            }

            this._Hold = false;
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Albeno.Pos.UI.Graphics.Colors.GrayLight);
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 0, 0, this.Width, 22);
            e.Graphics.DrawString(this._Header, Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(1, 1, this.Width - 2, 20), Graphics.Formats.Center);


            // Any non-null footer, including an empty one, shrinks the message area and paints the
            // 58-pixel white footer band at the bottom.
            if (this._Footer != null)
            {
                e.Graphics.DrawString(this._Message, Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(1, 23, this.Width - 2, this.Height - 82), Graphics.Formats.CenterEllipsisWrap);
                e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.White, 0, this.Height - 58, this.Width, 58);
                e.Graphics.DrawString(this._Footer, Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.Red, new RectangleF(1, this.Height - 56, this.Width - 2, 56), Graphics.Formats.CenterEllipsisWrap);
            }
            else
            {
                e.Graphics.DrawString(this._Message, Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(1, 23, this.Width - 2, this.Height - 24), Graphics.Formats.CenterEllipsisWrap);
            }
            e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 0, 0, this.Width - 1, this.Height - 1);
        }

        /// <summary>
        /// Left empty because OnPaint clears the whole surface itself; erasing here as well would
        /// only repaint the same area twice.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
        {
            // Escape on key-down closes the dialog and reports the key as handled.
            if (message.Msg == 0x100 && keys == Keys.Escape)
            {
                this.Close();
                return true;
            }
            return base.ProcessCmdKey(ref message, keys);
        }

        public static void Show(IWin32Window owner, string header, string message, string footer)
        {
            if (Albeno.Pos.SCO.Configuration.JE_SCO)
            {
                return;
            }

            Message dialog = new Message(header, message, footer);
            // Centers on the primary screen using the height already set by the constructor.
            dialog.Location = new Point((Screen.PrimaryScreen.Bounds.Width - dialog.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - dialog.Height) / 2);
            dialog.ShowDialog(owner);
            // Disposed explicitly, because a form shown with ShowDialog is only hidden when
            // closed, not disposed.
            dialog.Dispose();
        }

        public static void Show(IWin32Window owner, string header, string message, string footer, Point point)
        {
            if (Albeno.Pos.SCO.Configuration.JE_SCO)
            {
                return;
            }

            // Uses the caller's point as given, with no centering or screen clamping.
            Message dialog = new Message(header, message, footer) { Location = point };
            dialog.ShowDialog(owner);
            dialog.Dispose();
        }
    }
}

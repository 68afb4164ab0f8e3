/*
 * Shows a borderless, topmost window with a percentage bar and a message. Callers create it
 * through the static Show method, which centres it on the primary screen and paints it at once.
 * They then set Current to move the bar, and each real change repaints without waiting for the
 * message loop. OnPaint draws everything by hand, background painting is suppressed, and key-down
 * messages are swallowed.
 */
namespace Albeno.Pos.UI.Forms
{
    using Graphics;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Pens = Albeno.Pos.UI.Graphics.Pens;

    public class Progress : Form
    {
        private int _Current;
        private string _Message;
        private Container components;

        public Progress(string message)
        {
            // Together with the empty OnPaintBackground, user painting and double buffering let
            // OnPaint draw every pixel without flicker.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            InitializeComponent();

            _Message = message;
        }

        private void InitializeComponent()
        {
            AutoScaleBaseSize = new Size(5, 14);
            BackColor = Color.FromArgb(195, 194, 184);
            CausesValidation = false;
            ClientSize = new Size(480, 140);
            Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 238);
            FormBorderStyle = FormBorderStyle.None;
            KeyPreview = true;
            Name = nameof(Progress);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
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
            e.Graphics.Clear(Colors.GrayLight);

            e.Graphics.FillRectangle(Brushes.Red, 0, 0, Width, 22);
            e.Graphics.DrawString(Strings.List[96],
                                  Fonts.Bold8,
                                  Brushes.White,
                                  new RectangleF(1,
                                                 1,
                                                 Width - 2,
                                                 20),
                                  Formats.Center);

            e.Graphics.FillRectangle(Brushes.White, 40, 38, 400, 28);
            if (_Current > 0)
            {
                // The bar area is 400 pixels wide and Current is clamped to 0–100, so each percent
                // is 4 pixels; for example, 25 fills 100 pixels.
                e.Graphics.FillRectangle(Brushes.Red, 40, 38, 4 * _Current, 28);
            }

            e.Graphics.DrawString(_Current + "%",
                                  Fonts.Bold8,
                                  Brushes.Black,
                                  new RectangleF(40,
                                                 38,
                                                 400,
                                                 28),
                                  Formats.Center);

            // The outline is one pixel smaller than the fill because DrawRectangle's width and
            // height include the right and bottom edge pixels.
            e.Graphics.DrawRectangle(Pens.GrayDark, 40, 38, 399, 27);

            // On the 140-high client this white panel covers the bottom 58 pixels, from 82 down,
            // so the message rectangle starting at 88 sits inside it.
            e.Graphics.FillRectangle(Brushes.White, 0, Height - 58, Width, 58);
            e.Graphics.DrawString(_Message,
                                  Fonts.Bold8,
                                  Brushes.Red,
                                  new RectangleF(20,
                                                 88,
                                                 440,
                                                 44),
                                  Formats.CenterEllipsisWrap);

            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }

        /// <summary>
        /// Left empty so the background is not erased before OnPaint, which clears the whole
        /// surface itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
        {
            // WM_KEYDOWN
            if (message.Msg == 0x100)
            {
                // Returning true marks every key-down as handled, so it never reaches the form's
                // own key handling.
                return true;
            }

            return base.ProcessCmdKey(ref message, keys);
        }

        public static Progress Show(string message)
        {
            var f = new Progress(message);
            // StartPosition is Manual, so centring is computed here; on a 1920-wide screen the
            // 480-wide form gets x = 720.
            f.Location = new Point((Screen.PrimaryScreen.Bounds.Width - f.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - f.Height) / 2);
            f.Show();
            f.Refresh();

            return f;
        }

        [Browsable(false)]
        [DefaultValue(0)]
        public int Current
        {
            get { return _Current; }
            set
            {
                // Values out of range are clamped rather than rejected, so 150 becomes 100 and -5
                // becomes 0.
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 100)
                {
                    value = 100;
                }

                if (_Current != value)
                {
                    _Current = value;
                    Invalidate();
                    // Invalidate alone would only queue a repaint, while Refresh paints
                    // immediately, and it does so only when the value actually changed.
                    Refresh();
                }
            }
        }
    }
}

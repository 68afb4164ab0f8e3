using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Pens = Albeno.Pos.UI.Graphics.Pens;
    using Fonts = Albeno.Pos.UI.Graphics.Fonts;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    /// <summary>
    /// The amount of the next payment, typed on the keypad with up to Header digits before the separator and two
    /// after it; with nothing typed the amount is what is still due (Diff), which is shown beside it.
    /// </summary>
    internal class Paid : Edit
    {
        private int header = 6;
        private decimal diff;

        protected override bool Letters
        {
            get { return false; }
        }

        protected override bool Decimals
        {
            get { return true; }
        }

        [DefaultValue(6)]
        public int Header
        {
            get { return header; }
            set { header = value; MaximalLength = value + 3; }
        }

        [Browsable(false)]
        public decimal Diff
        {
            get { return diff; }
            set { diff = value; Invalidate(); }
        }

        [Browsable(false)]
        public decimal Total
        {
            get
            {
                decimal total;
                if (Buffer.Length == 0)
                    return diff;
                return decimal.TryParse(Buffer, NumberStyles.Number, Albeno.Pos.Formats.Digits.Local, out total) ? total : 0;
            }
        }

        public override bool OnDigit(char digit)
        {
            int separator = Buffer.IndexOf(Albeno.Pos.Formats.Digits.Local.NumberDecimalSeparator);
            if (separator == -1 ? Buffer.Length >= header : Buffer.Length > separator + 2)
                return false;
            return base.OnDigit(digit);
        }

        public override bool OnEnter()
        {
            return Total > 0 && base.OnEnter();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.White);
            e.Graphics.DrawString(diff.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold14, Brushes.GrayDark, new RectangleF(3, 3, Width / 2 - 6, Height - 6), Formats.LeftEllipsisWrap);
            e.Graphics.DrawString(Buffer, Fonts.Bold18, Brushes.Black, new RectangleF(Width / 2, 3, Width / 2 - 6, Height - 6), Formats.RightEllipsisWrap);
            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }
    }
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Albeno.Pos.UI.Edits;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Pens = Albeno.Pos.UI.Graphics.Pens;
    using Fonts = Albeno.Pos.UI.Graphics.Fonts;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    /// <summary>
    /// A date typed on the keypad as ddMMyyyy under the label Strings.List[Ptr]; it starts as today. Enter takes the
    /// typed date (or keeps the shown one when nothing is typed) and raises EditsEnter; Delete clears what is typed,
    /// and on nothing typed raises EditsDoubleDelete. The Master date is the one being typed (drawn framed).
    /// </summary>
    internal class Date : Control, IEdit
    {
        private const string Typed = "ddMMyyyy";
        private DateTime buffer = DateTime.Today;
        private string typed = string.Empty;
        private bool master;
        private int ptr;

        public Date()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        public event EventHandler EditsEnter;
        public event EventHandler EditsDoubleDelete;

        [Browsable(false)]
        public DateTime Buffer
        {
            get { return buffer; }
        }

        [Browsable(false)]
        public int Year
        {
            get { return buffer.Year; }
        }

        [DefaultValue(false)]
        public bool Master
        {
            get { return master; }
            set { master = value; Invalidate(); }
        }

        [DefaultValue(0)]
        [Category("Strings")]
        public int Ptr
        {
            get { return ptr; }
            set { ptr = value; Invalidate(); }
        }

        public bool OnDecimal()
        {
            return false;
        }

        public bool OnDelete()
        {
            if (typed.Length > 0)
            {
                typed = string.Empty;
                Invalidate();
                return true;
            }
            if (EditsDoubleDelete != null)
                EditsDoubleDelete(this, EventArgs.Empty);
            return true;
        }

        public bool OnDigit(char digit)
        {
            if (typed.Length >= Typed.Length)
                return false;
            typed += digit;
            Invalidate();
            return true;
        }

        public bool OnEnter()
        {
            if (typed.Length > 0)
            {
                DateTime date;
                if (!DateTime.TryParseExact(typed, Typed, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return false;
                buffer = date;
                typed = string.Empty;
                Invalidate();
            }
            if (EditsEnter != null)
                EditsEnter(this, EventArgs.Empty);
            return true;
        }

        public bool OnLetter(char letter)
        {
            return false;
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
            return false;
        }

        public bool OnReset()
        {
            typed = string.Empty;
            buffer = DateTime.Today;
            Invalidate();
            return true;
        }

        public bool OnSpace()
        {
            return false;
        }

        [Browsable(false)]
        public long Mask
        {
            get
            {
                return (typed.Length < Typed.Length ? Masks.Digit : Masks.No) | Masks.Delete | Masks.Enter;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.KhakiLight);
            e.Graphics.DrawString(Strings.List[ptr], Fonts.Bold8, Brushes.Black, new RectangleF(3, 3, Width / 2 - 6, Height - 6), Formats.LeftEllipsisWrap);
            // What is typed so far is shown over the date's pattern: 1203 shows as 12.03.yyyy.
            string shown = typed.Length == 0 ? buffer.ToString("dd.MM.yyyy") : (typed + Typed.Substring(typed.Length)).Insert(4, ".").Insert(2, ".");
            e.Graphics.DrawString(shown, Fonts.Bold18, Brushes.Black, new RectangleF(Width / 2, 3, Width / 2 - 6, Height - 6), Formats.LeftEllipsisWrap);
            e.Graphics.DrawRectangle(master ? Graphics.Pens.DimGray3 : Pens.GrayDark, 1, 1, Width - 3, Height - 3);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}

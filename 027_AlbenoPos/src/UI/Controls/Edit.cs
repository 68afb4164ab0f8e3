using System;
using System.ComponentModel;
using System.Drawing;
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
    /// One-line text entry that the keypads type into: the text is the control's Text, Enter raises EditsEnter
    /// when at least MinimalLength characters are typed, Delete and Reset clear it. Letters, Space and Decimal
    /// are taken only where the entry allows them.
    /// </summary>
    internal class Edit : Control, IEdit
    {
        private int maximalLength = 30;
        private int minimalLength = 1;
        private bool masked;

        public Edit()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        public event EventHandler EditsEnter;

        [Browsable(false)]
        public string Buffer
        {
            get { return Text; }
            set { Text = value ?? string.Empty; }
        }

        [DefaultValue(30)]
        public int MaximalLength
        {
            get { return maximalLength; }
            set { maximalLength = value; }
        }

        [DefaultValue(1)]
        public int MinimalLength
        {
            get { return minimalLength; }
            set { minimalLength = value; }
        }

        /// <summary>
        /// Shows a star for each character typed (passwords).
        /// </summary>
        [DefaultValue(false)]
        public bool Masked
        {
            get { return masked; }
            set { masked = value; Invalidate(); }
        }

        protected virtual bool Letters { get { return true; } }

        protected virtual bool Decimals { get { return false; } }

        protected bool Add(string text)
        {
            if (Text.Length + text.Length > maximalLength)
                return false;
            Text += text;
            return true;
        }

        public virtual bool OnDecimal()
        {
            string separator = Albeno.Pos.Formats.Digits.Local.NumberDecimalSeparator;
            return Decimals && Text.Length > 0 && Text.IndexOf(separator) == -1 && Add(separator);
        }

        public virtual bool OnDelete()
        {
            return OnReset();
        }

        public virtual bool OnDigit(char digit)
        {
            return Add(digit.ToString());
        }

        public virtual bool OnEnter()
        {
            if (Text.Length < Math.Max(minimalLength, 1))
                return false;
            if (EditsEnter != null)
                EditsEnter(this, EventArgs.Empty);
            return true;
        }

        public virtual bool OnLetter(char letter)
        {
            return Letters && Add(letter.ToString());
        }

        public virtual bool OnMultiply()
        {
            return false;
        }

        public virtual bool OnMultiplyWeight(decimal weight)
        {
            return false;
        }

        /// <summary>
        /// A scanned or swiped packet replaces the text and is entered at once.
        /// </summary>
        public virtual bool OnPacket(string packet)
        {
            if (packet == null)
                return false;
            Text = packet.Length > maximalLength ? packet.Substring(0, maximalLength) : packet;
            Refresh();
            return OnEnter();
        }

        public virtual bool OnReset()
        {
            if (Text.Length == 0)
                return false;
            Text = string.Empty;
            return true;
        }

        public virtual bool OnSpace()
        {
            return Letters && Text.Length > 0 && Add(" ");
        }

        [Browsable(false)]
        public virtual long Mask
        {
            get
            {
                long mask = Masks.No;
                if (Text.Length < maximalLength)
                    mask |= Masks.Digit | Masks.Packet | (Letters ? Masks.Letter | Masks.Space : Masks.No) | (Decimals ? Masks.Decimal : Masks.No);
                if (Text.Length > 0)
                    mask |= Masks.Delete;
                if (Text.Length >= Math.Max(minimalLength, 1))
                    mask |= Masks.Enter;
                return mask;
            }
        }

        /// <summary>
        /// The text as shown: stars for a masked entry.
        /// </summary>
        protected string Shown
        {
            get { return masked ? new string('*', Text.Length) : Text; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Enabled ? Colors.White : Colors.GrayLight);
            e.Graphics.DrawString(Shown, Fonts.Bold18, Brushes.Black, new RectangleF(3, 3, Width - 6, Height - 6), Formats.LeftEllipsisWrap);
            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            Invalidate();
            base.OnSizeChanged(e);
        }
    }
}

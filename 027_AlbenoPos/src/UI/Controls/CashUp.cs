/*
 * Entry control for an amount that may not exceed a given maximum (Header): it shows that maximum
 * in a dark grey bar, collects keypad input into a text buffer, and on Enter locks in the amount
 * and shows what is left. Keys arrive through the IEdit methods, each returning whether it
 * consumed the key, and Mask predicts which keys would succeed. A zero _Total marks the entry
 * state and a non-zero one the confirmed state. A further Enter once confirmed raises EditsEnter.
 * Input rules match Cash except for the upper bound and a reset that keeps Header.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using Albeno.Pos;
using Albeno.Pos.Formats;
using Albeno.Pos.UI.Edits;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
    class CashUp : Control, IEdit
    {
        /// <summary>
        /// _Header is the maximum allowed. _Total is zero during entry and holds the accepted
        /// amount afterwards, acting as the state flag.
        /// </summary>
        decimal _Header = 0;
        decimal _Total = 0;
        /// <summary>
        /// _Buffer keeps the typed characters with the local separator. _PaidHeader limits the
        /// characters before it.
        /// </summary>
        string _Buffer = "";
        int _PaidHeader = 8;

        public CashUp()
        {
            // OnPaint draws everything into a double buffer, so the background pass is left empty.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        /// <summary>
        /// Parse failures, including an empty buffer, give 0 instead of an exception.
        /// </summary>
        decimal Parse()
        {
            try
            {
                return decimal.Parse(_Buffer, Formats.Digits.Local);
            }
            catch
            {
            }

            return 0m;
        }

        #region IEdit interface

        public event EventHandler EditsEnter = null;
        public event EventHandler EditsReset = null;

        public bool OnDecimal()
        {
            // The separator needs a non-empty buffer, may appear once, and is refused once the
            // integer part exceeds _PaidHeader characters.
            if (0 == _Total && _Buffer.Length > 0 && _Buffer.Length <= _PaidHeader && -1 == _Buffer.IndexOf(Formats.Digits.Local.NumberDecimalSeparator))
            {
                _Buffer += Formats.Digits.Local.NumberDecimalSeparator;
                Invalidate();
                return true;
            }

            return false;
        }

        public bool OnDelete()
        {
            // During entry Delete empties the buffer in one step. With nothing typed it calls
            // OnReset yet returns false.
            if (0 == _Total)
            {
                if (_Buffer.Length > 0)
                {
                    _Buffer = string.Empty;
                    Invalidate();
                    return true;
                }
                else
                {
                    OnReset();
                }
            }
            else
            {
                // Clearing the total returns to entry with the earlier buffer still shown.
                _Total = 0;
                Invalidate();
                return true;
            }

            return false;
        }

        public bool OnDigit(char digit)
        {
            int i = _Buffer.IndexOf(Formats.Digits.Local.NumberDecimalSeparator);
            // The limit is _PaidHeader characters before a separator and two digits after it. For
            // example, "5." (i = 1) allows a length of at most 3, so "5.25" is refused.
            if (0 == _Total && _Buffer.Length < (-1 == i ? _PaidHeader : i + 3))
            {
                _Buffer += digit;
                Invalidate();
                return true;
            }

            return false;
        }

        public bool OnEnter()
        {
            if (0 == _Total)
            {
                // With nothing typed, Enter takes the full maximum as the amount, leaving zero
                // remaining.
                if (_Buffer.Length == 0)
                {
                    _Total = _Header;
                    Invalidate();
                    return true;
                }
                else
                {
                    decimal paid = Parse();
                    // Amounts above the maximum are refused. With 20 allowed, typing 15 leaves 5.
                    // A typed zero passes but keeps _Total at zero, so entry continues although
                    // true is returned.
                    if (paid <= _Header)
                    {
                        _Total = paid;
                        Invalidate();
                        return true;
                    }
                }
            }
            else
            {
                // Once confirmed, Enter only raises EditsEnter for listeners and reports false.
                if (EditsEnter != null)
                    EditsEnter(this, EventArgs.Empty);
            }

            return false;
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
            // Unlike Cash, a reset leaves Header, buffer and visibility unchanged; only the
            // EditsReset listeners react.
            if (EditsReset != null)
                EditsReset(this, EventArgs.Empty);
            return true;
        }

        public bool OnSpace()
        {
            return false;
        }

        #endregion

        #region Control overrides

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Fixed coordinates assume a width of about 480 pixels; the border alone tracks Width and
        /// Height.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.White);

            e.Graphics.FillRectangle(Graphics.Brushes.GrayDarker, 1f, 1f, 478, 40);

            e.Graphics.DrawString(                
                _Header.ToString("N2", Formats.Digits.LocalFull),
                Fonts.Bold18,
                Graphics.Brushes.White,
                new RectangleF(10, 5, 458, 34),
                Graphics.Formats.CenterEllipsisWrap);

            if (0 == _Total)
            {
                if (_Buffer.Length > 0)
                {
                    e.Graphics.DrawString(
                        _Buffer,
                        Fonts.Bold18,
                        Graphics.Brushes.Black,
                        new RectangleF(6f, 43f, 239f, 40f),
                        Graphics.Formats.LeftEllipsisWrap);
                }
            }
            else
            {
                // What is left is the maximum minus the accepted amount, shown in red on the
                // right. It cannot go negative, since OnEnter refuses amounts above the header.
                decimal remains = _Header - _Total;

                e.Graphics.DrawString(
                    _Total.ToString("N2", Formats.Digits.LocalFull),
                    Fonts.Bold18,
                    Graphics.Brushes.Black,
                    new RectangleF(6f, 43f, 242f, 40f),
                    Graphics.Formats.LeftEllipsisWrap);

                e.Graphics.DrawString(
                    remains.ToString("N2", Formats.Digits.LocalFull),
                    Fonts.Bold18,
                    Graphics.Brushes.Red,
                    new RectangleF(240f, 43f, 236f, 40f),
                    Graphics.Formats.Right);
            }

            e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // A resize moves the border, so the whole control is repainted.
            Invalidate();
            base.OnSizeChanged(e);
        }

        [Browsable(false)]
        [DefaultValue(0)]
        public decimal Header
        {
            set
            {
                _Header = value;
                _Buffer = "";
                _Total = 0;

                // A new maximum restarts entry; the control is visible only when the maximum is
                // positive.
                this.Visible = _Header > 0;
                Invalidate();
            }
        }

        [DefaultValue(8)]
        [Browsable(false)]
        public int PaidHeader
        {
            set
            {
                // Read by OnDecimal, OnDigit and Mask on each call; an existing buffer is not
                // shortened.
                _PaidHeader = value;
            }
        }

        [Browsable(false)]
        public decimal Total
        {
            get
            {
                return _Total;
            }
        }

        /// <summary>
        /// Flags for acceptable keys: 1 follows OnDecimal's test, 4 follows OnDigit's, 8 follows
        /// OnEnter's during entry, and 2 is always present. After confirmation the result is 0x0a,
        /// bits 2 and 8.
        /// </summary>
        [Browsable(false)]
        public long Mask
        {
            get
            {
                long v = 0;

                if (0 == _Total)
                {
                    int i = _Buffer.IndexOf(Formats.Digits.Local.NumberDecimalSeparator);
                    decimal p = Parse();
                    if (_Buffer.Length > 0 && _Buffer.Length <= _PaidHeader && -1 == i)
                        v |= 1;
                    if (_Buffer.Length < (-1 == i ? _PaidHeader : i + 3))
                        v |= 4;

                    v |= 2;
                    // Enter is allowed with an empty buffer or a parsed amount within the maximum,
                    // as in OnEnter.
                    if (_Buffer.Length == 0 || p <= _Header)
                        v |= 8;
                }
                else
                {
                    v |= 0x0a;
                }

                return v;
            }
        }

        #endregion
    }
}

/*
 * Cash-payment entry control: it shows the amount due (Header) in a blue bar, collects keypad
 * input into a text buffer, and on Enter locks in the tendered total and shows the change. Keys
 * arrive through the IEdit methods, and each returns whether it consumed the key. Mask tells the
 * caller beforehand which keys would succeed. A zero _Total marks the entry state and a non-zero
 * one the confirmed state. A further Enter once confirmed raises EditsEnter, and setting Header
 * starts a fresh entry.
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
    class Cash : Control, IEdit
    {
        /// <summary>
        /// _Header is the amount due. _Total stays zero while the cashier is typing and becomes the
        /// accepted amount after Enter, so zero doubles as the entry-state flag throughout the
        /// class.
        /// </summary>
        decimal _Header = 0;
        decimal _Total = 0;
        /// <summary>
        /// _Buffer holds the raw keystrokes, including the local decimal separator. _PaidHeader
        /// caps how many characters may come before the separator.
        /// </summary>
        string _Buffer = "";
        int _PaidHeader = 8;

        public Cash()
        {
            // All drawing happens in OnPaint into a double buffer, which pairs with the empty
            // OnPaintBackground.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        /// <summary>
        /// Converts the buffer with the local number format and yields 0 for anything that fails to
        /// parse, such as an empty buffer, so callers never see an exception.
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
            // A separator is accepted only after at least one character, only once, and only while
            // the integer part fits within _PaidHeader; with the default 8, "12345678" can still
            // take one.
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
            // While entering, Delete wipes the whole buffer rather than one character. On an empty
            // buffer it falls back to OnReset but still reports the key as unhandled.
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
                // In the confirmed state Delete only clears the total and leaves _Buffer as it
                // was, so the typed amount reappears for editing.
                _Total = 0;
                Invalidate();
                return true;
            }

            return false;
        }

        public bool OnDigit(char digit)
        {
            int i = _Buffer.IndexOf(Formats.Digits.Local.NumberDecimalSeparator);
            // Without a separator, up to _PaidHeader characters are allowed. With one at index i,
            // the length must stay below i + 3. For example, "12." (i = 2) takes two more digits
            // and stops at "12.50".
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
                // Enter on an empty buffer means exact payment: the total becomes the amount due,
                // giving zero change.
                if (_Buffer.Length == 0)
                {
                    _Total = _Header;
                    Invalidate();
                    return true;
                }
                else
                {
                    decimal paid = Parse();
                    // An amount below the amount due is rejected and entry continues. With 7.50
                    // due, typing 10 gives a total of 10 and a change of 2.50.
                    if (paid >= _Header)
                    {
                        _Total = paid;
                        Invalidate();
                        return true;
                    }
                }
            }
            else
            {
                // A second Enter does not change state; it only notifies EditsEnter listeners and
                // returns false.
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
            // Going through Header clears the buffer and total and hides the control before
            // listeners hear of the reset.
            Header = 0;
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
        /// Layout uses fixed coordinates sized for a control about 480 pixels wide; only the border
        /// follows the actual Width and Height.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.White);

            e.Graphics.FillRectangle(Graphics.Brushes.Blue, 1f, 1f, 478, 40);
            
            e.Graphics.DrawString(                
                _Header.ToString("N2", Formats.Digits.LocalFull),
                Fonts.Bold18,
                Graphics.Brushes.White,
                new RectangleF(10f, 5f, 458f, 34f),
                Graphics.Formats.Center);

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
                // Change is the total minus the amount due, drawn in red on the right. It is not
                // negative, because only OnEnter sets _Total and it accepts nothing below the
                // header.
                decimal remains = _Total - _Header;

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
            // The border depends on Width and Height, so every resize needs a full repaint.
            Invalidate();
            base.OnSizeChanged(e);
        }

        [DefaultValue(0)]
        [Browsable(false)]
        public decimal Header
        {
            set
            {
                _Header = value;
                _Buffer = "";
                _Total = 0;
                // Only a positive amount due shows the control; zero or negative hides it.
                this.Visible = _Header > 0;
                Invalidate();
            }
        }

        [DefaultValue(8)]
        [Browsable(false)]
        public int PaidHeader {
            set {
                // This bound is read by OnDecimal, OnDigit and Mask; changing it does not trim an
                // existing buffer.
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
        /// Bit flags telling the caller which keys would succeed now. Bit 1 mirrors OnDecimal's
        /// test, bit 4 mirrors OnDigit's, bit 8 mirrors OnEnter's while entering, and bit 2 is
        /// always set. Once confirmed, only bits 2 and 8 (0x0a) are set.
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

                    v|= 2;
                    // An empty buffer allows Enter as exact payment; otherwise the parsed amount
                    // must cover the header, as in OnEnter.
                    if (_Buffer.Length == 0 || p >= _Header)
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

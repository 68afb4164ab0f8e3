/*
 * Keypad-driven entry control for a discount amount. Digit and separator keys build a text buffer
 * under length rules; Enter parses the buffer into Off and raises EditsEnter; Delete or Reset
 * clears it. Set shows a message and resets Off, or seeds it with a prior value, but leaves the
 * buffer alone, so text typed earlier stays visible and is parsed on the next Enter. Mask reports,
 * as bits, which keys would currently be accepted, mirroring the checks in OnDecimal, OnDigit,
 * OnDelete and OnEnter.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Formats;
    using Albeno.Pos.UI.Edits;
    using Albeno.Pos.UI.Graphics;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Pens = Albeno.Pos.UI.Graphics.Pens;

    internal class OffDiscounter : Control, IEdit
    {
        private EventHandler nn;
        private string _Buffer = string.Empty;
        private string _Message = string.Empty;
        private decimal _Off = 0.00M;

        public event EventHandler EditsEnter
        {
            add
            {
                EventHandler b = this.nn;
                // Lock-free combine: if another thread changed the handler between the read and
                // CompareExchange, the returned value differs and the loop retries with it.
                while (true)
                {
                    EventHandler comparand = b;
                    EventHandler handler = (EventHandler)Delegate.Combine(comparand, value);
                    b = Interlocked.CompareExchange<EventHandler>(ref this.nn, handler, comparand);
                    if (ReferenceEquals(b, comparand))
                    {
                        return;
                    }
                }
            }
            remove
            {
                EventHandler b = this.nn;
                while (true)
                {
                    EventHandler comparand = b;
                    EventHandler handler = (EventHandler)Delegate.Remove(comparand, value);
                    b = Interlocked.CompareExchange<EventHandler>(ref this.nn, handler, comparand);
                    if (ReferenceEquals(b, comparand))
                    {
                        return;
                    }
                }
            }
        }

        public OffDiscounter()
        {
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        public void Set(string message)
        {
            this._Message = message;
            this._Off = 0.00M;
        }

        /// <summary>
        /// As Set(message), with Off starting at the item's last discount.
        /// </summary>
        public void Set(string message, decimal last)
        {
            Set(message);
            this._Off = last;
        }

        public bool OnDecimal()
        {
            // The separator is accepted only once, only after one or two digits, and not after
            // "99". The whole part therefore stays between 0 and 98 when a fraction follows.
            if (((this._Buffer.Length <= 0) || (this._Buffer.Length >= 3)) || ((this._Buffer == "99") || (-1 != this._Buffer.IndexOf(Digits.Local.NumberDecimalSeparator))))
            {
                return false;
            }
            this._Buffer = this._Buffer + Digits.Local.NumberDecimalSeparator;
            Invalidate();
            return true;
        }

        public bool OnDelete()
        {
            if (this._Buffer.Length <= 0)
            {
                return false;
            }
            // Clears the whole entry, not only the last character.
            this._Buffer = string.Empty;
            Invalidate();
            return true;
        }

        public bool OnDigit(char digit)
        {
            int index = this._Buffer.IndexOf(Digits.Local.NumberDecimalSeparator);
            // Without a separator, at most two digits are taken; with one, the buffer may grow to
            // five characters. For example, "12.50" stops there, while "5." still allows "5.123".
            if ((((-1 != index) || (this._Buffer.Length >= 2)) && ((-1 == index) || (this._Buffer.Length >= 5))))
            {
                return false;
            }
            this._Buffer = this._Buffer + digit;
            Invalidate();
            return true;
        }

        public bool OnEnter()
        {
            if (this._Buffer.Length <= 0)
            {
                return false;
            }
            try
            {
                // If parsing fails, the exception is swallowed, Off keeps its previous value, and
                // EditsEnter is still raised. The buffer is not cleared.
                this._Off = decimal.Parse(this._Buffer, Digits.Local);
            }
            catch
            {
            }
            if (this.nn != null)
            {
                this.nn(this, new EventArgs());
            }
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
            return OnDelete();
        }

        public bool OnSpace()
        {
            return false;
        }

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

        protected override void OnPaint(PaintEventArgs e)
        {
            // The layout uses fixed coordinates for a 480 by 140 area, regardless of the control's
            // actual size.
            e.Graphics.Clear(Colors.GrayLight);
            e.Graphics.FillRectangle(Brushes.Red, 0f, 0f, 480f, 22f);
            e.Graphics.DrawString(Strings.List[0x8e], Fonts.Bold8, Brushes.White, new RectangleF(1f, 1f, 478f, 20f), UI.Graphics.Formats.Center);
            e.Graphics.FillRectangle(Brushes.White, 140f, 37f, 200f, 30f);
            if (this._Buffer.Length > 0)
            {
                e.Graphics.DrawString(this._Buffer, Fonts.Bold8, Brushes.Red, new RectangleF(142f, 40f, 196f, 24f), UI.Graphics.Formats.Center);
            }
            e.Graphics.DrawRectangle(Pens.GrayDark, 140f, 37f, 199f, 29f);
            e.Graphics.FillRectangle(Brushes.White, 0f, 82f, 480f, 58f);
            e.Graphics.DrawString(this._Message, Fonts.Bold8, Brushes.Red, new RectangleF(20f, 88f, 440f, 22f), UI.Graphics.Formats.Center);
            e.Graphics.DrawRectangle(Pens.GrayDark, 0f, 0f, 479f, 139f);
        }

        /// <summary>
        /// Nothing is painted here; OnPaint clears the whole surface itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        [Browsable(false)]
        public decimal Off
        {
            get
            {
                return this._Off;
            }
        }

        [Browsable(false)]
        public long Mask
        {
            get
            {
                long mask = 0L;
                int index = this._Buffer.IndexOf(Digits.Local.NumberDecimalSeparator);
                int length = this._Buffer.Length;
                // Bit 1 is set exactly when OnDecimal would accept a separator.
                if (((length > 0) && (length < 3)) && ((this._Buffer != "99") && (-1 == index)))
                {
                    mask |= 1L;
                }
                // Bit 4 is set exactly in the cases that OnDigit accepts.
                if (((-1 == index) && (length < 2)) || ((-1 != index) && (length < 5)))
                {
                    mask |= 4L;
                }
                if (this._Buffer.Length > 0)
                {
                    // 10 sets bits 2 and 8 together. Both depend on a non-empty buffer, the same
                    // condition under which OnDelete and OnEnter return true.
                    mask |= 10L;
                }
                return mask;
            }
        }
    }
}

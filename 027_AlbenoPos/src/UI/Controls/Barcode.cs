/*
 * Provides a single-line entry field for a code of up to MaximumLength characters, 13 by default.
 * It is filled by keypad digits, letters and spaces, or by a whole packet. The text is neither
 * parsed nor validated: Enter, or a non-empty packet, raises EditsEnter so the owner can read
 * Buffer. Mask reports which inputs currently apply.
 */
using Albeno.Pos.UI.Edits;
using Albeno.Pos.UI.Graphics;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Pens = Albeno.Pos.UI.Graphics.Pens;
    using Fonts = Albeno.Pos.UI.Graphics.Fonts;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    internal class Barcode : System.Windows.Forms.Control, IEdit
    {
        private string _Buffer = string.Empty;

        /// <summary>
        /// Upper bound checked before each appended character; lowering it through MaximumLength
        /// does not trim text already in the buffer.
        /// </summary>
        private int maximumLength = 13;

        public Barcode()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        #region IEdits

        public bool OnArrow(Keys keys)
        {
            return false;
        }

        public bool OnDecimal()
        {
            return false;
        }

        public bool OnDelete()
        {
            if (this._Buffer.Length > 0)
            {
                this._Buffer = string.Empty;
                this.Invalidate();
                return true;
            }
            return false;
        }

        public bool OnDigit(char digit)
        {
            if (this._Buffer.Length >= this.maximumLength)
            {
                return false;
            }
            this._Buffer = this._Buffer + digit;
            this.Invalidate();
            return true;
        }

        /// <summary>
        /// Raises EditsEnter only for a non-empty buffer and returns false otherwise.
        /// </summary>
        public bool OnEnter()
        {
            if (this._Buffer.Length <= 0)
                return false;
            if (this.EditsEnter != null)
                this.EditsEnter(this, new EventArgs());

            return true;
        }

        public bool OnLetter(char letter)
        {
            if (this._Buffer.Length >= this.maximumLength)
            {
                return false;
            }
            this._Buffer = this._Buffer + letter;
            this.Invalidate();
            return true;
        }

        public bool OnMultiply()
        {
            return false;
        }

        public bool OnMultiplyWeight(decimal weight)
        {
            return false;
        }

        /// <summary>
        /// Replaces the buffer with the packet, cut to maximumLength, and repaints at once with
        /// Refresh so the code is visible before EditsEnter handlers run, then submits it. An empty
        /// packet leaves the buffer empty, and OnEnter returns false.
        /// </summary>
        public bool OnPacket(string packet)
        {
            if (packet == null)
            {
                return false;
            }
            // Example: with the default limit, a 15-character packet keeps its first 13
            // characters.
            this._Buffer = packet.Length > this.maximumLength ? packet.Substring(0, this.maximumLength) : packet;


            this.Refresh();
            return this.OnEnter();
        }

        /// <summary>
        /// Returns false when there is nothing to clear.
        /// </summary>
        public bool OnReset()
        {
            if (this._Buffer.Length <= 0)
                return false;

            this._Buffer = string.Empty;
            this.Invalidate();
            return true;
        }

        public bool OnSpace()
        {
            if (this._Buffer.Length >= this.maximumLength)
            {
                return false;
            }
            this._Buffer = this._Buffer + " ";
            this.Invalidate();
            return true;
        }

        #endregion

        public event EventHandler EditsEnter;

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
            e.Graphics.Clear(Colors.White);

            e.Graphics.DrawString(this._Buffer, Fonts.Bold18, Brushes.Black, new RectangleF(3, 3, this.Width - 6, this.Height - 6), Formats.LeftEllipsisWrap);

            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, this.Width - 1, this.Height - 1);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        [Browsable(false)]
        public string Buffer
        {
            get
            {
                return this._Buffer;
            }
        }

        public int MaximumLength
        {
            get
            {
                return this.maximumLength;
            }
            set
            {
                this.maximumLength = value;
            }
        }

        /// <summary>
        /// Bit 4 is set while another character fits; bits 2 and 8 are set together whenever the
        /// buffer holds text, the same condition under which OnDelete, OnEnter and OnReset act.
        /// </summary>
        [Browsable(false)]
        public long Mask
        {
            get
            {
                long mask = 0;

                if (this._Buffer.Length < this.maximumLength)
                    mask |= 4;

                if (this._Buffer.Length > 0)
                    mask |= 2 | 8;

                return mask;
            }
        }
    }
}

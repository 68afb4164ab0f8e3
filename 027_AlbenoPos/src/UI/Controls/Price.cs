/*
 * Draws one receipt record onto a custom-painted control. With no record the surface is filled
 * khaki; otherwise it shows the record's id and display name, an optional highlighted price box
 * from a price displayer, the count when it isn't 1, the price, the discount when it is positive,
 * and a bottom marker when the record is flagged as recorded. Each property setter only stores its
 * value and calls Invalidate, and OnPaint reads the three fields when it next runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Controls
{
    internal class Price : Control
    {
        public Price()
        {
            // With UserPaint, AllPaintingInWmPaint and DoubleBuffer, all drawing goes through
            // OnPaint into an off-screen buffer, so OnPaint must cover the whole surface itself,
            // which the Clear calls do.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        /// <summary>
        /// Null selects the plain khaki drawing in OnPaint.
        /// </summary>
        private ReceiptRecord _Record;
        private bool _isrecorded;
        private Pos.UI.Forms.IPriceDisplayer _PriceDisplayer;

        #region Povrzine logike

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_Record == null)
            {
                e.Graphics.Clear(Graphics.Colors.Khaki);
            }
            else
            {
                e.Graphics.Clear(Graphics.Colors.White);
                // The khaki band has a fixed height of 458 pixels whatever the control's Height,
                // so anything drawn below it sits on white.
                e.Graphics.FillRectangle(Graphics.Brushes.Khaki, 0, 0, Width - 1, 458);
                e.Graphics.DrawString(_Record.Id.ToString(), Graphics.Fonts.Bold18, Graphics.Brushes.Black, new RectangleF(20, 20, Width - 40, 40), Graphics.Formats.Center);

                e.Graphics.DrawString(_Record.Fiscal.NameItemScreenDisplay, Graphics.Fonts.Bold18, Graphics.Brushes.Black, new RectangleF(20, 80, Width - 40, 320), Graphics.Formats.CenterEllipsisWrap);
                // The yellow box spans y 330 to 390, inside the name rectangle (80 to 400), and is
                // drawn after the name, so it covers the lower part of a long wrapped name.
                if (_PriceDisplayer != null)
                {
                    e.Graphics.FillRectangle(Graphics.Brushes.Yellow, 20, 330, Width - 40, 60);
                    e.Graphics.DrawRectangle(Graphics.Pens.DimGray3, 20, 330, Width - 40, 60);
                    e.Graphics.DrawString(_PriceDisplayer.Price.ToString("N2", Pos.Formats.Digits.LocalFull), Graphics.Fonts.Bold24, Graphics.Brushes.Red, new RectangleF(20, 335, Width - 40, 40), Graphics.Formats.Center);
                    e.Graphics.DrawString(_PriceDisplayer.Info.ToLower(), Graphics.Fonts.Bold10, Graphics.Brushes.Green, new RectangleF(20, 335 + 26, Width - 40, 40), Graphics.Formats.Center);
                }
                // A count other than 1 is shown in brackets with two decimals; for example, 3 is
                // shown as 3.00 in the culture's format.
                if (_Record.Count != 1) e.Graphics.DrawString("[" + _Record.Count.ToString("N2", Pos.Formats.Digits.LocalFull) + "]", Graphics.Fonts.Bold18, Graphics.Brushes.Black, new RectangleF(20, 330 + 70, Width - 40, 40), Graphics.Formats.Center);
                e.Graphics.DrawString(_Record.Price.ToString("N2", Pos.Formats.Digits.LocalFull), Graphics.Fonts.Bold24, Graphics.Brushes.Red, new RectangleF(20, 330 + 160, Width - 40, 40), Graphics.Formats.Center);

                // A zero or negative discount draws nothing.
                if (_Record.Off > 0)
                {
                    e.Graphics.DrawString(_Record.Off.ToString("N2", Pos.Formats.Digits.LocalFull), Graphics.Fonts.Bold14, Graphics.Brushes.Red, new RectangleF(20, 330 + 200, Width - 40, 40), Graphics.Formats.Center);
                }

                if(_isrecorded)
                {
                    // Unlike the fixed offsets above, this line is anchored to the bottom edge
                    // through Height - 34.
                    e.Graphics.DrawString(Strings.List[647], Graphics.Fonts.Bold8, Graphics.Brushes.Red, new RectangleF(20, Height - 34, Width - 40, 40), Graphics.Formats.Center);
                }
            }
            // The border is drawn last in both branches, so it stays on top of everything else.
            e.Graphics.DrawRectangle(Pos.UI.Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }      

        /// <summary>
        /// Empty, so no background erase happens before OnPaint, which clears the surface itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged (e);
        }

        [DefaultValue(null), Browsable(false)]
        public ReceiptRecord Record
        {
            // Write-only; each assignment schedules a repaint.
            set
            {
                _Record = value;
                Invalidate();
            }
        }

        [Browsable(false)]
        public bool IsRecorded
        {
            get
            {
                return _isrecorded;
            }
            set
            {
                _isrecorded = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Null hides the yellow price box.
        /// </summary>
        [Browsable(false), DefaultValue(null)]
        public Pos.UI.Forms.IPriceDisplayer PriceDisplayer
        {
            set
            {
                _PriceDisplayer = value;
                Invalidate();
            }
        }
        #endregion

    }
}

/*
 * A Button that can show free text instead of a caption from Strings.List. When TextDisplay is
 * empty, painting falls back to the base button. Otherwise it draws TextDisplay in FontDisplay,
 * always in black, or dark gray when disabled. It tracks its own pressed flag separately from the
 * base one, while the base still raises Clicked on release.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Controls {
    using Albeno.Pos.UI.Graphics;

    internal class ButtonText : Button {
        /// <summary>
        /// This flag belongs to this class only and drives the pressed colour in the text branch.
        /// The base class keeps its own separate flag.
        /// </summary>
        private bool _Hold;
        private string textDisplay = string.Empty;
        private Font font = Fonts.Bold8;

        protected override void OnPaint(PaintEventArgs e) {
            // A null or empty TextDisplay makes the base draw the Strings.List caption, using the
            // base pressed state.
            if (!string.IsNullOrEmpty(textDisplay)) {
                e.Graphics.Clear(this._Hold ? PressedColor : BackColor);

                e.Graphics.DrawString(textDisplay, font, Enabled ? Brushes.Black : Brushes.GrayDark, new RectangleF(2, 2, Width - 4, Height - 4), Formats.CenterEllipsisWrap);

                Pen p = Pens.GrayDark;
                p.Color = BorderColor;
                e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
            } else {
                base.OnPaint(e);
            }

        }

        protected override void OnEnabledChanged(EventArgs e) {
            _Hold = false;
            Invalidate();
            base.OnEnabledChanged(e);
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            _Hold = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            // Clears the pressed look first. The base call then clears its own flag and raises
            // Clicked when the release is inside the button.
            _Hold = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("Strings")]
        public Font FontDisplay {
            get { return font; }
            // Repaints even when the same font is assigned again.
            set {
                font = value;
                Invalidate();
            }
        }

        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Strings")]
        public string TextDisplay {
            get { return this.textDisplay; }
            set {
                // Repaints only when the text changes.
                if (this.textDisplay != value) {
                    this.textDisplay = value;
                    this.Invalidate();
                }
            }
        }
    }
}

/*
 * A push button that paints custom text over its base rendering, with an orange fill while
 * PushStatus is set, black text (dark gray when disabled) centered with ellipsis and wrapping, and
 * a border in BorderColor. Each property setter repaints only when the value actually changes.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Albeno.Pos.UI.Graphics;
using Brushes = Albeno.Pos.UI.Graphics.Brushes;
using Pens = Albeno.Pos.UI.Graphics.Pens;

namespace Albeno.Pos.UI.Controls
{
    internal class PushCustomText : Push
    {
        private bool pushStatus;
        private string textcustom = string.Empty;
        private Font fonttextcustom = Fonts.Bold8;

        internal PushCustomText(string _textcustom)
        {
            textcustom = _textcustom;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // With empty text the base painting is left as it is.
            if (textcustom != string.Empty)
            {
                // Clearing wipes everything base.OnPaint drew.
                e.Graphics.Clear(PushStatus ? Colors.Orange : BackColor);
                // Insetting the rectangle by one pixel on each side keeps the text off the border.
                e.Graphics.DrawString(textcustom, fonttextcustom, (Enabled ? Brushes.Black : Brushes.GrayDark),
                    new RectangleF(1.0f, 1.0f, (Width - 2.0f), (Height - 2.0f)), Graphics.Formats.CenterEllipsisWrap);
                Pen pen = Pens.GrayDark;
                pen.Color = BorderColor;
                // Width - 1 and Height - 1 keep the right and bottom edges inside the control; an
                // 80x40 button draws from 0,0 to 79,39.
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }

        [Browsable(false)]
        public string TextCustom
        {
            set { if (textcustom != value) { textcustom = value; Invalidate(); } }
            get { return textcustom; }
        }

        [Browsable(true)]
        public Font FontTextCustom
        {
            set { if (fonttextcustom != value) { fonttextcustom = value; Invalidate(); } }
            get { return fonttextcustom; }
        }
        [Browsable(false)]
        public bool PushStatus
        {
            set { if (pushStatus != value) { pushStatus = value; Invalidate(); } }
            get { return pushStatus; }
        }
    }
}

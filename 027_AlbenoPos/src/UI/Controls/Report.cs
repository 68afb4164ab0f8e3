using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Pens = Albeno.Pos.UI.Graphics.Pens;
    using Fonts = Albeno.Pos.UI.Graphics.Fonts;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    /// <summary>
    /// One choice of a report dialog, labelled Strings.List[Ptr]. The choice that is Master is the
    /// chosen one: a touch or setting Master makes it so and raises Mastered, and the dialog lets the others go.
    /// </summary>
    internal class Report : Control
    {
        private bool master;
        private int ptr;

        public Report()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        public event EventHandler Mastered;

        [DefaultValue(false)]
        public bool Master
        {
            get { return master; }
            set
            {
                if (master == value)
                    return;
                master = value;
                Invalidate();
                if (master && Mastered != null)
                    Mastered(this, EventArgs.Empty);
            }
        }

        [DefaultValue(0)]
        [Category("Strings")]
        public int Ptr
        {
            get { return ptr; }
            set { ptr = value; Invalidate(); }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && ClientRectangle.Contains(e.X, e.Y))
                Master = true;
            base.OnMouseUp(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            Invalidate();
            base.OnEnabledChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(master ? Colors.Orange : Colors.KhakiLight);
            e.Graphics.DrawString(Strings.List[ptr], Fonts.Bold14, Enabled ? Brushes.Black : Brushes.GrayDark, new RectangleF(2, 2, Width - 4, Height - 4), Formats.CenterEllipsisWrap);
            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}

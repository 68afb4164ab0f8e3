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
    /// Touch button that stays pushed: a touch (or setting Pushed) turns it on or off and raises PushChanged. Related
    /// pushes under one parent act as one choice: pushing one lets the others up.
    /// </summary>
    internal class Push : Control
    {
        private bool pushed;
        private bool related;
        private int ptr;
        private Color borderColor = Colors.GrayDark;

        public Push()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            BackColor = Colors.KhakiLight;
            Font = Fonts.Bold8;
        }

        public event EventHandler PushChanged;

        [DefaultValue(false)]
        public bool Pushed
        {
            get { return pushed; }
            set
            {
                if (pushed == value)
                    return;
                pushed = value;
                if (pushed && related && Parent != null)
                {
                    foreach (Control control in Parent.Controls)
                    {
                        Push other = control as Push;
                        if (other != null && other != this && other.related)
                            other.Pushed = false;
                    }
                }
                Invalidate();
                if (PushChanged != null)
                    PushChanged(this, EventArgs.Empty);
            }
        }

        [DefaultValue(false)]
        public bool Related
        {
            get { return related; }
            set { related = value; }
        }

        /// <summary>
        /// The label: the entry of Strings.List at Ptr.
        /// </summary>
        [DefaultValue(0)]
        [Category("Strings")]
        public int Ptr
        {
            get { return ptr; }
            set { ptr = value; Invalidate(); }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A related push that is down stays down until another one is pushed.
            if (Enabled && ClientRectangle.Contains(e.X, e.Y) && !(related && pushed))
                Pushed = !pushed;
            base.OnMouseUp(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            Invalidate();
            base.OnEnabledChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(pushed ? Colors.Orange : BackColor);
            e.Graphics.DrawString(Strings.List[ptr], Font, Enabled ? Brushes.Black : Brushes.GrayDark, new RectangleF(2, 2, Width - 4, Height - 4), Formats.CenterEllipsisWrap);
            using (Pen pen = new Pen(borderColor, pushed ? 3 : 1))
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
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

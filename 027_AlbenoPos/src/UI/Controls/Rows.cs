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
    /// The list controls of the dialogs (results, payments, payment kinds, deposits, tags, sessions): one row for
    /// each entry, a page at a time, of which one may be the current one (touched, or moved to with the arrow
    /// keys); each change of the current row raises CurrentChanged. A subclass tells how many rows there are and
    /// what each shows.
    /// </summary>
    internal abstract class Rows : Control
    {
        protected const int RowHeight = 42;
        private int current = -1;
        private int first;

        protected Rows()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        public event EventHandler CurrentChanged;

        protected abstract int Count { get; }

        /// <summary>
        /// The row's text: left part and right part (an amount).
        /// </summary>
        protected abstract string[] Row(int index);

        [Browsable(false)]
        [DefaultValue(-1)]
        public int Current
        {
            get { return current < Count ? current : -1; }
        }

        private int Page
        {
            get { return Math.Max(1, (Height - HeaderHeight) / RowHeight); }
        }

        /// <summary>
        /// Height above the rows that a subclass paints (a header); none here.
        /// </summary>
        protected virtual int HeaderHeight
        {
            get { return 0; }
        }

        public void Select(int index)
        {
            current = index < Count ? index : Count - 1;
            if (current >= 0 && (current < first || current >= first + Page))
                first = current - current % Page;
            Invalidate();
            if (CurrentChanged != null)
                CurrentChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The rows were replaced: the first row is current (the dialogs read their list's current row as soon as
        /// they set it), the first page is shown.
        /// </summary>
        protected void Reset()
        {
            first = 0;
            Select(0);
        }

        public bool OnArrow(Keys keys)
        {
            if (Count == 0)
                return false;
            switch (keys)
            {
                case Keys.Up: Select(Math.Max(current - 1, 0)); return true;
                case Keys.Down: Select(Math.Min(current + 1, Count - 1)); return true;
                case Keys.Prior: Select(Math.Max(current - Page, 0)); return true;
                case Keys.Next: Select(Math.Min(current + Page, Count - 1)); return true;
            }
            return false;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            int index = e.Y < HeaderHeight ? -1 : first + (e.Y - HeaderHeight) / RowHeight;
            if (Enabled && index >= 0 && index < Count && index < first + Page)
                Select(index);
            base.OnMouseUp(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            Invalidate();
            base.OnEnabledChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.Gray);
            PaintHeader(e.Graphics);
            for (int index = first; index < Count && index < first + Page; index++)
            {
                Rectangle row = new Rectangle(1, HeaderHeight + (index - first) * RowHeight + 1, Width - 3, RowHeight - 2);
                e.Graphics.FillRectangle(index == current && Enabled ? Brushes.Orange : Brushes.KhakiLight, row);
                string[] texts = Row(index);
                e.Graphics.DrawString(texts[0], Fonts.Bold14, Brushes.Black, new RectangleF(row.X + 4, row.Y + 2, row.Width * 2 / 3 - 8, row.Height - 4), Formats.LeftEllipsisWrap);
                if (texts.Length > 1)
                    e.Graphics.DrawString(texts[1], Fonts.Bold14, Brushes.Black, new RectangleF(row.X + row.Width * 2 / 3, row.Y + 2, row.Width / 3 - 4, row.Height - 4), Formats.RightEllipsisWrap);
            }
            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }

        protected virtual void PaintHeader(System.Drawing.Graphics graphics)
        {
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

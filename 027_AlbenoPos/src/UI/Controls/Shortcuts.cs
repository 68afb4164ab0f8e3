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
    /// The current group's shortcuts (items sold by a touch), two to a row: a touch makes the control the master
    /// one (Mastered) and the touched shortcut the current one (CurrentChanged, raised on every touch). The tags
    /// (cards, on-line fiscalization, training mode) are shown above the shortcuts, the bottom right tag under them.
    /// </summary>
    internal class Shortcuts : Control, IMasterShortCutsDisplayLoyalty
    {
        public enum BottomRightTagType
        {
            Normal = 0,
            CashAccount = 1
        }

        private const int TagsHeight = 60;
        private const int BottomHeight = 30;
        private const int RowHeight = 60;
        private ShortcutCollection list;
        private int current = -1;
        private bool master;
        private readonly string[] tags = { string.Empty, string.Empty, string.Empty };
        private SetBottomRightTagHelper bottomRightTag;

        public Shortcuts()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        public event EventHandler CurrentChanged;
        public event EventHandler Mastered;

        [Browsable(false)]
        [DefaultValue(null)]
        public ShortcutCollection List
        {
            get { return list; }
            set
            {
                list = value;
                current = -1;
                Invalidate();
            }
        }

        [Browsable(false)]
        [DefaultValue(-1)]
        public int Current
        {
            get { return current; }
        }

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

        public void DisplayTag(DisplayTagType tagType, string buffer)
        {
            tags[(int)tagType] = buffer ?? string.Empty;
            Invalidate();
        }

        public void SetBottomRightTag(SetBottomRightTagHelper helper)
        {
            bottomRightTag = helper;
            Invalidate();
        }

        public void ResetBottomRightTag()
        {
            bottomRightTag = null;
            Invalidate();
        }

        private Rectangle Cell(int index)
        {
            int width = Width / 2;
            return new Rectangle((index % 2) * width, TagsHeight + (index / 2) * RowHeight, width - 1, RowHeight - 1);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && ClientRectangle.Contains(e.X, e.Y))
            {
                Master = true;
                for (int index = 0; list != null && index < list.Count; index++)
                {
                    if (Cell(index).Contains(e.X, e.Y))
                    {
                        current = index;
                        Invalidate();
                        if (CurrentChanged != null)
                            CurrentChanged(this, EventArgs.Empty);
                        break;
                    }
                }
            }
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
            e.Graphics.DrawString(string.Join(Environment.NewLine, tags), Fonts.Bold8, Brushes.Red, new RectangleF(2, 2, Width - 4, TagsHeight - 4), Formats.CenterEllipsisWrap);
            for (int index = 0; list != null && index < list.Count; index++)
            {
                Rectangle cell = Cell(index);
                e.Graphics.FillRectangle(master && index == current ? Brushes.Orange : Brushes.KhakiLight, cell);
                e.Graphics.DrawString(list[index].Name, Fonts.Bold8, Enabled ? Brushes.Black : Brushes.GrayDark, new RectangleF(cell.X + 2, cell.Y + 2, cell.Width - 4, cell.Height - 4), Formats.CenterEllipsisWrap);
                e.Graphics.DrawRectangle(Pens.GrayDark, cell);
            }
            if (bottomRightTag != null)
            {
                // A cash-account receipt shows its tag in red.
                Brush brush = bottomRightTag.GetBottomRightTagType == BottomRightTagType.CashAccount ? Brushes.Red : Brushes.Black;
                e.Graphics.DrawString(bottomRightTag.GetAdditionalText, Fonts.Bold8, brush, new RectangleF(2, Height - BottomHeight, Width - 4, BottomHeight - 2), Formats.RightEllipsisWrap);
            }
            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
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

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Pens = Albeno.Pos.UI.Graphics.Pens;
    using Fonts = Albeno.Pos.UI.Graphics.Fonts;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    /// <summary>
    /// The clerk's shortcut groups down the left of the main window, one touch row each: a touch makes the control
    /// the master one (Mastered) and its group the current one (CurrentChanged). The bottom row shows the state of
    /// the service given to DisplayService (the fiscal signing service).
    /// </summary>
    internal class Groups : Control
    {
        private const int RowHeight = 60;
        private GroupCollection list;
        private int current = -1;
        private IDisplayServiceInfo service = new DisplayLpfrNone();

        public Groups()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        public event EventHandler CurrentChanged;
        public event EventHandler Mastered;

        [Browsable(false)]
        [DefaultValue(null)]
        public GroupCollection List
        {
            get { return list; }
            set
            {
                list = value;
                Current = -1;
                Invalidate();
            }
        }

        [Browsable(false)]
        [DefaultValue(-1)]
        public int Current
        {
            get { return current; }
            set
            {
                if (current == value)
                    return;
                current = value;
                Invalidate();
                if (CurrentChanged != null)
                    CurrentChanged(this, EventArgs.Empty);
            }
        }

        public void DisplayService(IDisplayServiceInfo info)
        {
            service = info;
            service.FlagState = service.RefreshState();
            Invalidate();
        }

        public void DisplayServiceStateReset(FlagStateType state)
        {
            service.FlagState = state;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && list != null && ClientRectangle.Contains(e.X, e.Y))
            {
                if (Mastered != null)
                    Mastered(this, EventArgs.Empty);
                int index = e.Y / RowHeight;
                if (index < list.Count)
                    Current = index;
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
            for (int index = 0; list != null && index < list.Count; index++)
            {
                Rectangle row = new Rectangle(0, index * RowHeight, Width - 1, RowHeight - 1);
                e.Graphics.FillRectangle(index == current ? Brushes.Orange : Brushes.KhakiLight, row);
                e.Graphics.DrawString(list[index].Name, Fonts.Bold8, Enabled ? Brushes.Black : Brushes.GrayDark, new RectangleF(row.X + 2, row.Y + 2, row.Width - 4, row.Height - 4), Formats.CenterEllipsisWrap);
                e.Graphics.DrawRectangle(Pens.GrayDark, row);
            }
            e.Graphics.DrawString(service.TagDisplay, Fonts.Bold8, Brushes.Black, new RectangleF(2, Height - 38, Width - 4, 36), Formats.CenterEllipsisWrap);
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

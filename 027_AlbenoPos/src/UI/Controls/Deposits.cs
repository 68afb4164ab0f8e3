using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Fonts = Albeno.Pos.UI.Graphics.Fonts;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    /// <summary>
    /// The kinds of deposit (money in or out of the drawer) to choose from; the current one is Deposit. Above them
    /// stands the amount in the drawer (Header), shown only to a clerk who may see it (View).
    /// </summary>
    internal class Deposits : Rows
    {
        private IList<Hosts.Deposit> list;
        private decimal header;
        private bool view;

        [Browsable(false)]
        [DefaultValue(null)]
        public IList<Hosts.Deposit> List
        {
            get { return list; }
            set { list = value; Reset(); }
        }

        [Browsable(false)]
        public Hosts.Deposit Deposit
        {
            get { return Current == -1 ? null : list[Current]; }
        }

        [Browsable(false)]
        public decimal Header
        {
            get { return header; }
            set { header = value; Invalidate(); }
        }

        [DefaultValue(false)]
        public bool View
        {
            get { return view; }
            set { view = value; Invalidate(); }
        }

        protected override int HeaderHeight
        {
            get { return RowHeight; }
        }

        protected override int Count
        {
            get { return list == null ? 0 : list.Count; }
        }

        protected override string[] Row(int index)
        {
            return new[] { list[index].Name };
        }

        protected override void PaintHeader(System.Drawing.Graphics graphics)
        {
            graphics.FillRectangle(Brushes.GrayDark, 1, 1, Width - 3, RowHeight - 2);
            if (view)
                graphics.DrawString(header.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold14, Brushes.White, new RectangleF(5, 3, Width - 10, RowHeight - 6), Formats.RightEllipsisWrap);
        }
    }
}

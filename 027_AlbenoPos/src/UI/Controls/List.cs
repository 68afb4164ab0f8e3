using System;
using System.Collections.Generic;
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
    /// A list of choices (code and label, one row each) of which one is selected: by a touch, or by SelectFirst,
    /// SelectNext and SelectPrevious. Each change of the selection raises Selected.
    /// </summary>
    internal class List : Control
    {
        private class Row
        {
            public string Code;
            public string Label;
            public int Padding;
            public int Height;
            public Font Font;
        }

        private readonly List<Row> rows = new List<Row>();
        private int selected = -1;

        public List()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        public event EventHandler Selected;

        public void Add(string code, string label)
        {
            Add(code, label, 3, 40, Fonts.Bold14);
        }

        public void Add(string code, string label, int padding, int height, Font font)
        {
            rows.Add(new Row { Code = code, Label = label, Padding = padding, Height = height, Font = font });
            Invalidate();
        }

        [Browsable(false)]
        public string SelectedCode
        {
            get { return selected == -1 ? null : rows[selected].Code; }
        }

        [Browsable(false)]
        public string SelectedLabel
        {
            get { return selected == -1 ? null : rows[selected].Label; }
        }

        public void SelectFirst()
        {
            Select(rows.Count > 0 ? 0 : -1);
        }

        public void SelectNext()
        {
            if (selected < rows.Count - 1)
                Select(selected + 1);
        }

        public void SelectPrevious()
        {
            if (selected > 0)
                Select(selected - 1);
        }

        private void Select(int index)
        {
            selected = index;
            Invalidate();
            if (Selected != null)
                Selected(this, EventArgs.Empty);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            int top = 0;
            for (int index = 0; Enabled && index < rows.Count; index++)
            {
                if (e.Y >= top && e.Y < top + rows[index].Height)
                {
                    Select(index);
                    break;
                }
                top += rows[index].Height;
            }
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.Gray);
            int top = 0;
            foreach (Row row in rows)
            {
                Rectangle bounds = new Rectangle(row.Padding, top + row.Padding, Width - 2 * row.Padding - 1, row.Height - 2 * row.Padding);
                e.Graphics.FillRectangle(rows.IndexOf(row) == selected ? Brushes.Orange : Brushes.KhakiLight, bounds);
                e.Graphics.DrawString(row.Label, row.Font, Brushes.Black, bounds, Formats.CenterEllipsisWrap);
                e.Graphics.DrawRectangle(Pens.GrayDark, bounds);
                top += row.Height;
            }
            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}

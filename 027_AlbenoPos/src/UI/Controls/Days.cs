using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Fonts = Albeno.Pos.UI.Graphics.Fonts;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    /// <summary>
    /// The partner's payment term in days, typed on the keypad, with the partner, the total and the date it runs
    /// from. Enter is taken when the typed days match the regular expression given to Set.
    /// </summary>
    internal class Days : Edit
    {
        private DateTime date;
        private string regex = string.Empty;
        private string partner = string.Empty;
        private decimal total;

        public Days()
        {
            MaximalLength = 3;
        }

        protected override bool Letters
        {
            get { return false; }
        }

        public void Set(DateTime date, string regex, string partner, decimal total)
        {
            this.date = date;
            this.regex = regex ?? string.Empty;
            this.partner = partner ?? string.Empty;
            this.total = total;
            Invalidate();
        }

        [Browsable(false)]
        public int Number
        {
            get
            {
                int number;
                return int.TryParse(Buffer, out number) ? number : 0;
            }
        }

        public override bool OnEnter()
        {
            return Regex.IsMatch(Buffer, regex) && base.OnEnter();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.KhakiLight);
            e.Graphics.DrawString(partner, Fonts.Bold14, Brushes.Black, new RectangleF(3, 3, Width - 6, 40), Formats.CenterEllipsisWrap);
            e.Graphics.DrawString(date.ToString("dd.MM.yyyy") + "   " + total.ToString("N2", Albeno.Pos.Formats.Digits.Local), Fonts.Bold8, Brushes.Black, new RectangleF(3, 43, Width - 6, 30), Formats.CenterEllipsisWrap);
            Rectangle box = new Rectangle(Width / 2 - 60, Height - 54, 120, 46);
            e.Graphics.FillRectangle(Brushes.White, box);
            e.Graphics.DrawString(Buffer, Fonts.Bold18, Brushes.Black, box, Formats.Center);
            e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, box);
            e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }
    }
}

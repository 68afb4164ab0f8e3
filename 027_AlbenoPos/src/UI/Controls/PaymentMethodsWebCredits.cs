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
    /// The web-credit payment kinds to choose from, under a caption and the amount (Header); the current one is
    /// PaymentMethodsWebCredit.
    /// </summary>
    internal class PaymentMethodsWebCredits : Rows
    {
        private IList<PaymentSubmethod> list;
        private decimal header;
        private string headerCaptionText = string.Empty;

        [Browsable(false)]
        [DefaultValue(null)]
        public IList<PaymentSubmethod> List
        {
            get { return list; }
            set { list = value; Reset(); }
        }

        [Browsable(false)]
        public PaymentSubmethod PaymentMethodsWebCredit
        {
            get { return Current == -1 ? null : list[Current]; }
        }

        [Browsable(false)]
        public decimal Header
        {
            get { return header; }
            set { header = value; Invalidate(); }
        }

        public string HeaderCaptionText
        {
            get { return headerCaptionText; }
            set { headerCaptionText = value ?? string.Empty; Invalidate(); }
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
            graphics.DrawString(headerCaptionText, Fonts.Bold14, Brushes.White, new RectangleF(5, 3, Width / 2, RowHeight - 6), Formats.LeftEllipsisWrap);
            graphics.DrawString(header.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold14, Brushes.White, new RectangleF(Width / 2, 3, Width / 2 - 8, RowHeight - 6), Formats.RightEllipsisWrap);
        }
    }
}

using System.ComponentModel;
using System.Drawing;
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Fonts = Albeno.Pos.UI.Graphics.Fonts;
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    /// <summary>
    /// The payments taken for a receipt whose amount due is Header: Total is what they pay, Diff what is still
    /// due, Ok whether they cover the receipt; Cashs, Cards and Cheques are the totals of each way of payment.
    /// </summary>
    internal class Paids : Rows
    {
        private PaymentCollection list = new PaymentCollection();
        private decimal header;

        [Browsable(false)]
        public PaymentCollection List
        {
            get { return list; }
        }

        [Browsable(false)]
        public decimal Header
        {
            get { return header; }
            set { header = value; Invalidate(); }
        }

        [Browsable(false)]
        public decimal Total
        {
            get
            {
                decimal total = 0;
                foreach (Payment payment in list)
                    total += payment.Total;
                return total;
            }
        }

        [Browsable(false)]
        public decimal Diff
        {
            get { return header - Total; }
        }

        [Browsable(false)]
        public bool Ok
        {
            get { return list.Count > 0 && Total >= header; }
        }

        [Browsable(false)]
        public decimal Cashs
        {
            get { return Sum(PaymentType.Cash); }
        }

        [Browsable(false)]
        public decimal Cards
        {
            get { return Sum(PaymentType.Card); }
        }

        [Browsable(false)]
        public decimal Cheques
        {
            get { return Sum(PaymentType.Cheque); }
        }

        private decimal Sum(PaymentType type)
        {
            decimal total = 0;
            foreach (Payment payment in list)
                if (payment.Fiscal == type)
                    total += payment.Total;
            return total;
        }

        /// <summary>
        /// The payment added is the current one: the payment window's list push is enabled while a payment is current.
        /// </summary>
        public void Add(Payment payment)
        {
            list.Add(payment);
            Select(list.Count - 1);
        }

        /// <summary>
        /// Takes the current payment off the list and answers it (null when none is current).
        /// </summary>
        public Payment Delete()
        {
            if (Current == -1)
                return null;
            Payment payment = list[Current];
            list.Remove(payment);
            Select(-1);
            return payment;
        }

        protected override int HeaderHeight
        {
            get { return RowHeight; }
        }

        protected override int Count
        {
            get { return list.Count; }
        }

        protected override string[] Row(int index)
        {
            return new[] { list[index].Name, list[index].Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull) };
        }

        protected override void PaintHeader(System.Drawing.Graphics graphics)
        {
            graphics.FillRectangle(Brushes.GrayDark, 1, 1, Width - 3, RowHeight - 2);
            graphics.DrawString(Strings.List[48], Fonts.Bold14, Brushes.White, new RectangleF(5, 3, Width / 2, RowHeight - 6), Formats.LeftEllipsisWrap);
            graphics.DrawString(header.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold14, Brushes.White, new RectangleF(Width / 2, 3, Width / 2 - 8, RowHeight - 6), Formats.RightEllipsisWrap);
        }
    }
}

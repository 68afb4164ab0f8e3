/*
 * Accumulates the items and payments of one receipt along with its IKOF, JIKR, QRCODE_URL,
 * DatumZatvaranjaRacuna and GuidReceipt values. Open and Close reset exactly the same state, so
 * anything needed from a receipt must be read before Close or the next Open. Items and Payments
 * return the live lists, so adding through them is the same as calling Add. GetTotal and
 * GetTotalPayments sum their lists and round the sum to two decimals away from zero.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class FiscalReceipt
    {
        #region Variables

        private readonly IList<FiscalReceiptItem> items;

        private readonly IList<FiscalReceiptPayment> payments;

        #endregion

        public FiscalReceipt()
        {
            this.items = new List<FiscalReceiptItem>();
            this.payments = new List<FiscalReceiptPayment>();
        }

        #region Methods

        public void Open()
        {
            items.Clear();
            payments.Clear();
            IKOF = string.Empty;
            JIKR = string.Empty;
            QRCODE_URL = string.Empty;
            // These are reset to DateTime.MinValue and Guid.Empty, the values a freshly reset
            // receipt reports.
            DatumZatvaranjaRacuna = DateTime.MinValue;
            GuidReceipt = Guid.Empty;
        }

        public void Add(FiscalReceiptItem item)
        {
            items.Add(item);
        }

        public void Add(FiscalReceiptPayment payment)
        {
            payments.Add(payment);
        }

        public void Close()
        {
            items.Clear();
            payments.Clear();
            IKOF = string.Empty;
            JIKR = string.Empty;
            QRCODE_URL = string.Empty;
            this.DatumZatvaranjaRacuna = DateTime.MinValue;
            GuidReceipt = Guid.Empty;
        }

        #endregion

        #region Properties

        public IList<FiscalReceiptItem> Items
        {
            get
            {
                return items;
            }
        }

        public IList<FiscalReceiptPayment> Payments
        {
            get
            {
                return payments;
            }
        }

        public decimal GetTotal()
        {
            var total = 0.00M;
            foreach (FiscalReceiptItem item in items)
            {
                total += item.GetAmount();
            }
            // GetAmount has already rounded each item to the configured decimals, and this second
            // round fixes the total at two places. With three configured decimals, amounts 1.005
            // and 2.000 give 3.01. An empty receipt gives 0.
            return Decimal.Round(total, 2, MidpointRounding.AwayFromZero);
        }

        public decimal GetTotalPayments()
        {
            decimal total = 0.00M;
            foreach(FiscalReceiptPayment fiscalReceiptPayment in payments)
            {
                total += fiscalReceiptPayment.Amount;
            }
            return Decimal.Round(total, 2, MidpointRounding.AwayFromZero);
        }
        #endregion

        public string IKOF { get; set; }

        /// <summary>
        /// JIKR
        /// </summary>
        public string JIKR { get; set; }

        public string QRCODE_URL { get; set; }

        public DateTime DatumZatvaranjaRacuna { get; set; }

        public Guid GuidReceipt { get; set; }
    }
}

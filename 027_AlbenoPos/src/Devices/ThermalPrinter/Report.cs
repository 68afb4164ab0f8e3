/*
 * Holds the data for one printed report: title, time, tax and total labels, two byte arrays, a
 * list of TaxRateItem rows and a PaymentItemHelperCollection. The row list and payment collection
 * are created empty in the constructor and exposed as live objects, so callers fill them after
 * construction. Period, Title2 and TitlePosNumber are likewise set later and start at their
 * default values. GetTotalTaxAmount and GetTotalAmount add up TaxAmount and TotalAmount over the
 * rows with no rounding, and return 0 for an empty report.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class Report
    {
        private readonly string title;

        private readonly DateTime time;

        private readonly string taxLabel;

        private readonly string totalLabel;

        /// <summary>
        /// These arrays are stored as given and their references are not copied, so later changes
        /// to them show through TitleMode and RegularMode.
        /// </summary>
        private readonly byte[] titleMode;

        private readonly byte[] regularMode;

        private readonly IList<TaxRateItem> items;

        private Period period;

        /// <summary>
        /// Its Total is the running sum of the payment amounts added, which the collection keeps
        /// itself.
        /// </summary>
        private PaymentItemHelperCollection paymentItems;

        public Report(string title, DateTime time, string taxLabel, string totalLabel, byte[] titleMode, byte[] regularMode)
        {
            this.title = title;
            this.time = time;
            this.taxLabel = taxLabel;
            this.totalLabel = totalLabel;
            this.titleMode = titleMode;
            this.regularMode = regularMode;
            this.items = new List<TaxRateItem>();
            this.paymentItems = new PaymentItemHelperCollection();
        }

        public string Title
        {
            get
            {
                return this.title;
            }
        }

        public byte[] TitleMode
        {
            get
            {
                return titleMode;
            }
        }

        public byte[] RegularMode
        {
            get
            {
                return this.regularMode;   
            }
        }

        public Period Period
        {
            get
            {
                return this.period;
            }
            set
            {
                this.period = value;   
            }
        }

        public string Title2 { get; set; }

        public string TitlePosNumber { get; set; }

        public PaymentItemHelperCollection PaymentItems
        {
            get
            {
                return this.paymentItems;
            }
        }

        public IList<TaxRateItem> Items
        {
            get
            {
                return items;
            }
        }

        public string TaxLabel
        {
            get
            {
                return taxLabel;
            }
        }

        public string TotalLabel
        {
            get
            {
                return totalLabel;
            }
        }

        public DateTime Time
        {
            get
            {
                return time;
            }
        }

        /// <summary>
        /// Sums the amounts as each row already holds them, so the result carries whatever decimals
        /// the rows were built with.
        /// </summary>
        public decimal GetTotalTaxAmount()
        {
            var totalTaxAmount = 0M;
            foreach (TaxRateItem item in Items)
            {
                totalTaxAmount += item.TaxAmount;
            }
            return totalTaxAmount;
        }

        public decimal GetTotalAmount()
        {
            var totalAmount = 0M;
            foreach (TaxRateItem item in Items)
            {
                totalAmount += item.TotalAmount;
            }
            return totalAmount;
        }
    }
}

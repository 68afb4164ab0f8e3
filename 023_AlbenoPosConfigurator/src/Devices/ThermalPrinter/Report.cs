/*
 * Describes a tax report to be printed: a title with its printer modes, a timestamp, an optional
 * Period, two labels and a list of tax items. Callers fill Items through the returned list. The
 * totals are summed again on every call, so they always match the current items.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.Devices.ThermalPrinter
{
    internal class Report
    {
        private readonly string title;
        private readonly DateTime time;
        private readonly string taxLabel;
        private readonly string totalLabel;
        private readonly byte[] titleMode;
        private readonly byte[] regularMode;
        private readonly IList<TaxRateItem> items;
        /// <summary>
        /// Optional and settable after construction; while it is null, FormatReport prints no date
        /// range.
        /// </summary>
        private Period period;

        public Report(string title, DateTime time, string taxLabel, string totalLabel, byte[] titleMode, byte[] regularMode)
        {
            this.title = title;
            this.time = time;
            this.taxLabel = taxLabel;
            this.totalLabel = totalLabel;
            this.titleMode = titleMode;
            this.regularMode = regularMode;

            this.items = new List<TaxRateItem>();
        }

        public string Title
        {
            get { return this.title; }
        }

        public byte[] TitleMode
        {
            get { return this.titleMode; }
        }

        public byte[] RegularMode
        {
            get { return this.regularMode; }
        }

        public Period Period
        {
            get { return period; }
            set { period = value; }
        }

        /// <summary>
        /// Returns the live list, so adding items here is how a report is filled.
        /// </summary>
        public IList<TaxRateItem> Items
        {
            get { return items; }
        }

        public string TaxLabel
        {
            get { return taxLabel; }
        }

        public string TotalLabel
        {
            get { return totalLabel; }
        }

        public DateTime Time
        {
            get { return time; }
        }

        /// <summary>
        /// An empty list gives 0. Items with tax 10.00 and 2.50 give 12.50.
        /// </summary>
        public decimal GetTotalTaxAmount()
        {
            var result = 0M;

            foreach (var item in this.Items)
            {
                result += item.TaxAmount;
            }

            return result;
        }

        public decimal GetTotalAmount()
        {
            var result = 0M;

            foreach (var item in this.Items)
            {
                result += item.TotalAmount;
            }

            return result;
        }
    }
}

/*
 * Builds display rows and totals for a list of ItemPreview entries, in three IItemsPreviewManager
 * variants: plain prices, prices with discounts, and stock differences. Each constructor creates
 * the ResultCollection and fills it in one Populate pass, numbering rows from 1 and adding to the
 * totals that the properties later return. Rounding precision and the price format come from
 * RoundDecimalsConfiguration, read once per pass.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Collections.Generic;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Formats;
using static Albeno.Pos.Search;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos.UI.Forms
{
	internal class ItemsPreviewBasic: IItemsPreviewManager
	{
		private readonly ResultCollection results;
        /// <summary>
        /// Sum of the per-line rounded amounts, so it equals the sum of the line totals shown, not
        /// a rounding of the unrounded sum.
        /// </summary>
        private decimal totalPrice;

        internal ItemsPreviewBasic(IList<ItemPreview> list)
        {
            this.results = new ResultCollection();

            this.Populate(list);
        }

        private void Populate(IList<ItemPreview> list)
        {
            int numberOfDecimals = RoundDecimalsConfiguration.NumberOfDecimals;
            string stringFormatter = RoundDecimalsConfiguration.StringFormatter;
            for (int i = 0; i < list.Count; i++)
            {
                // The extra array holds the quantity text, the unit price text, two null slots for
                // original price and discount, and the rounded line amount as a decimal. Example
                // with 2 decimals: quantity 2.5 at 1.99 gives 4.975, and decimal.Round rounds half
                // to even, giving 4.98.
                this.results.Add(new Result(0, i + 1, list[i].Name, (decimal.Round(list[i].Quantity * list[i].Price, numberOfDecimals)).ToString(stringFormatter, Digits.LocalFull), new object[] { " x " + list[i].Quantity.ToString("N3", Digits.LocalFull), list[i].Price.ToString(stringFormatter, Digits.LocalFull), null, null, decimal.Round(list[i].Quantity * list[i].Price, numberOfDecimals) }));
                this.totalPrice += decimal.Round(list[i].Quantity * list[i].Price, numberOfDecimals);
            }
        }

        public decimal TotalPrice
        {
            get { return this.totalPrice; }
        }

        public decimal TotalOriginalPrice
        {
            // This variant keeps no original prices, so the total is always 0.
            get { return 0; }
        }

        public ResultCollection Results
        {
            get { return results; }
        }
	}

    internal class ItemsPreviewDiscount : IItemsPreviewManager
    {
        private readonly ResultCollection results;
        /// <summary>
        /// Totals at the charged price and at the original price, both summed from per-line rounded
        /// values.
        /// </summary>
        private decimal totalPrice, totalOriginalPrice;

        internal ItemsPreviewDiscount(IList<ItemPreview> list)
        {
            this.results = new ResultCollection();

            this.Populate(list);
        }

        private void Populate(IList<ItemPreview> list)
        {
            int numberOfDecimals = RoundDecimalsConfiguration.NumberOfDecimals;
            string stringFormatter = RoundDecimalsConfiguration.StringFormatter;
            for (int i = 0; i < list.Count; i++)
            {
                // The original price and discount slots are filled only when Price differs from
                // OriginalPrice; otherwise they stay null, as in the basic variant. Example:
                // quantity 3, original 2.50 and price 2.00 give line text 6.00 and discount text
                // "(- 1.50)".
                this.results.Add(new Result(0, i + 1, list[i].Name, decimal.Round(list[i].Quantity * list[i].Price, numberOfDecimals).ToString(stringFormatter, Digits.LocalFull), new object[] { " x " + list[i].Quantity.ToString("N3", Digits.LocalFull), list[i].Price.ToString(stringFormatter, Digits.LocalFull), list[i].Price != list[i].OriginalPrice ? list[i].OriginalPrice.ToString(stringFormatter, Digits.LocalFull) : null, list[i].Price != list[i].OriginalPrice ? "(- " + decimal.Round((list[i].Quantity * (list[i].OriginalPrice - list[i].Price)), numberOfDecimals).ToString(stringFormatter, Digits.LocalFull) + ")" : null, decimal.Round(list[i].Quantity * list[i].Price, numberOfDecimals) }));
                this.totalPrice += decimal.Round(list[i].Quantity * list[i].Price, numberOfDecimals);
                this.totalOriginalPrice += decimal.Round(list[i].Quantity * list[i].OriginalPrice, numberOfDecimals);
            }
        }

        public decimal TotalPrice
        {
            get { return this.totalPrice; }
        }

        public decimal TotalOriginalPrice
        {
            get { return this.totalOriginalPrice; }
        }

        public ResultCollection Results
        {
            get { return results; }
        }
    }

    internal class ItemsPreviewDifference : IItemsPreviewManager
    {
        private readonly ResultCollection results;
        private decimal totalPrice;

        internal ItemsPreviewDifference(IList<ItemPreview> list)
        {
            this.results = new ResultCollection();

            this.Populate(list);
        }

        private void Populate(IList<ItemPreview> list)
        {
            int numberOfDecimals = RoundDecimalsConfiguration.NumberOfDecimals;
            string stringFormatter = RoundDecimalsConfiguration.StringFormatter;
            for (int i = 0; i < list.Count; i++)
            {
                // Here Price is the whole line amount, not a unit price, so the unit column is
                // Price / Quantity and Quantity must be nonzero. The status is "MANjAK" for a
                // negative quantity and "VIŠAK" otherwise, and the last slot holds that sign test
                // as a bool. Example: quantity -2 with Price -5.00 shows unit 2.50 and amount
                // -5.00.
                this.results.Add(new Result(0, i + 1, list[i].Name, list[i].Quantity < 0 ? "MANjAK" : "VIŠAK", new object[] { " x " + list[i].Quantity.ToString("N3", Digits.LocalFull), decimal.Round((list[i].Price / list[i].Quantity), numberOfDecimals).ToString(stringFormatter, Digits.LocalFull), null, decimal.Round((list[i].Price), numberOfDecimals).ToString(stringFormatter, Digits.LocalFull), list[i].Quantity < 0 }));
                // Absolute values are summed, so negative and positive lines both raise the total;
                // the example above adds 5.00.
                this.totalPrice += decimal.Round(Math.Abs((list[i].Price)), numberOfDecimals);
            }
        }

        public decimal TotalPrice
        {
            get { return this.totalPrice; }
        }

        public decimal TotalOriginalPrice
        {
            get { return 0; }
        }

        public ResultCollection Results
        {
            get { return results; }
        }
    }
}

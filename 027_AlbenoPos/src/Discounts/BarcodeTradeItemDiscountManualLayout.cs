/*
 * Builds the grid rows for the trade-item barcode discount dialog. The constructor fills the rows
 * at once, so later changes to the discount list or the coupon list are not reflected. The first
 * row is a header. Each detail of each discount then gets its own row, numbered from 1. The row
 * shows the value in a form chosen by its application kind and marks whether its barcode is among
 * the scanned coupons.
 */
using System;
using System.Collections.Generic;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Formats;
using Digits = Albeno.Pos.Formats.Digits;

namespace Albeno.Pos.Discounts
{
    internal class BarcodeTradeItemDiscountManualLayout : IDiscountBarCodeDManualLayout
    {
        private readonly Search.ResultCollection results;

        private readonly IList<IDiscountBarCode> listOfDiscounts;

        private readonly IList<string> coupons;



        internal BarcodeTradeItemDiscountManualLayout(IList<IDiscountBarCode> listOfDiscounts, IList<string> coupons)
        {
            this.results = new Search.ResultCollection();
            this.listOfDiscounts = listOfDiscounts;
            this.coupons = coupons;
            this.Show();
        }

        private void Show()
        {
            // Index 0 is the header row, and data rows take 1, 2, … in the order the details are
            // walked.
            int index = 0;

            // The header's object slots line up with the data rows' slots below, with labels only
            // in slots 1 and 5.
            this.results.Add(new Search.Result(index, index, "Naziv akcije", "Naziv artikla",
                new object[] { string.Empty, "Vrednost", string.Empty, false, string.Empty, "Važi za" + Environment.NewLine + "količinu", string.Empty, false }));
            string value;

            foreach (IDiscountBarCode discount in this.listOfDiscounts)
            {
                foreach (DiscountBarCodeDetail product in discount.DiscountBarCodeDetails)
                {
                    // The default text assumes a percent. The two checks below overwrite it for a
                    // fixed price or a fixed reduction. For example, a value of 10 with
                    // PriceAmount ends as 10 with two decimals followed by " (cena)".
                    value = product.DiscountValue.ToString("N2", Digits.LocalFull) + " %";
                    bool couponApplied = false;

                    if (product.ValueApplication == ValueApplicationType.PriceAmount) { value = product.DiscountValue.ToString("N2", Digits.LocalFull) + " (cena)"; }
                    if (product.ValueApplication == ValueApplicationType.DiscountAmount) { value = "- " + product.DiscountValue.ToString("N2", Digits.LocalFull) + " (umanjenje)"; }

                    // The row is flagged when this detail's barcode was among the scanned coupons
                    // passed in.
                    if (this.coupons.Contains(product.BarCode))
                    {
                        couponApplied = true;
                    }

                    index++;

                    // Slot order: discount code, display value, barcode, coupon flag, raw value
                    // with two decimals, "x" plus quantity, then barcode and coupon flag again.
                    this.results.Add(new Search.Result(index, index, discount.Name, product.NameItem,
                        new object[] { discount.DiscountCode, value, product.BarCode, couponApplied, product.DiscountValue.ToString("N2", Digits.LocalFull), "x" + product.Count.ToString("N2", Digits.LocalFull),
                            product.BarCode, couponApplied}));
                }
            }
        }

        public Search.ResultCollection Results
        {
            get
            {
                return this.results;
            }
        }

        public ResultExtendedPreviewModel PreviewModel
        {
            get
            {
                return ResultExtendedPreviewModel.BarcodeTradeItemDiscounts;
            }
        }

        public string HeaderInfo
        {
            get
            {
                return Strings.List[967];
            }
        }
    }
}

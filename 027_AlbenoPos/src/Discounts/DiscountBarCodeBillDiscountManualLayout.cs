/*
 * Builds the grid rows for the bill barcode discount dialog, filling them in the constructor from
 * the given discounts and scanned coupons. A header row at index 0 is followed by one row per
 * discount detail. Each row shows the discount's name and value, its validity dates, its loyalty
 * flag and whether its barcode was scanned. The rows are fixed once construction ends.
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
    internal class DiscountBarCodeBillDiscountManualLayout : IDiscountBarCodeDManualLayout
    {
        private readonly Search.ResultCollection results;

        private readonly IList<IDiscountBarCode> listOfDiscounts;

        private readonly IList<string> coupons;


        internal DiscountBarCodeBillDiscountManualLayout(IList<IDiscountBarCode> listOfDiscounts, IList<string> coupons)
        {
            this.results = new Search.ResultCollection();
            this.listOfDiscounts = listOfDiscounts;
            this.coupons = coupons;
            this.Show();
        }

        private void Show()
        {
            int index = 0;
            // The variable first holds the header label for the value column and is reused for
            // each row's display value.
            string value = "% popusta";

            // The header's object slots match the data-row slots below; the flag slots are false
            // and the number slot is 0.
            this.results.Add(new Search.Result(index, index, "Naziv akcije", value,
                new object[] { string.Empty, string.Empty, "Važi OD", "Važi DO", false, index, "Kupci", false }));

            foreach (IDiscountBarCode discount in this.listOfDiscounts)
            {

                foreach (DiscountBarCodeDetail product in discount.DiscountBarCodeDetails)
                {
                    value = product.DiscountValue.ToString("N2", Digits.LocalFull) + " %";
                    bool couponApplied = false;
                    // The percent text is replaced for a fixed price or a fixed reduction. A bill
                    // discount built by DiscountBarCodeBillDiscount always uses Percent, so its
                    // rows keep the percent form.
                    if (product.ValueApplication == ValueApplicationType.PriceAmount) { value = product.DiscountValue.ToString("N2", Digits.LocalFull) + " (cena)"; }
                    if (product.ValueApplication == ValueApplicationType.DiscountAmount) { value = "- " + product.DiscountValue.ToString("N2", Digits.LocalFull) + " (umanjenje)"; }

                    // A row is flagged when its barcode appears in the scanned coupon list.
                    if (this.coupons.Contains(product.BarCode))
                    {
                        couponApplied = true;
                    }

                    index++;

                    // Slot order: code, raw value with two decimals, start and end dates as
                    // day.month.year, loyalty flag, 0, barcode, coupon flag.
                    this.results.Add(new Search.Result(index, index, discount.Name, value,
                        new object[] { discount.DiscountCode, product.DiscountValue.ToString("N2", Digits.LocalFull), Converter.Convert2DatumShort(discount.DateFrom).ToString("dd.MM.yyyy"),
                            Converter.Convert2DatumShort(discount.DateUntil).ToString("dd.MM.yyyy"), discount.IsLoyalty,
                            0,product.BarCode, couponApplied}));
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
                return ResultExtendedPreviewModel.BarcodeBillDiscounts;
            }
        }

        public string HeaderInfo
        {
            get
            {
                return Strings.List[966];
            }
        }
    }
}

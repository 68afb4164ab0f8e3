/*
 * Records how much discount almost-expired items received and reports the total to the draft's
 * applied-discount analytics. ModifyDraft considers lines with no user date, User 0, origin 25 or
 * 27 and a 19-digit original barcode starting with 8. For each such line it adds the difference
 * between the original and current fiscal line values. When ProcPopustaPreTip4 is positive, it
 * measures from CenaPreTip4 instead and logs two entries on the line: one with origin 11 from
 * OriginalPrice to CenaPreTip4, and one with the line's own origin from CenaPreTip4 to the fiscal
 * price.
 */
namespace Albeno.Pos.Discounts
{
    using System;

    using Albeno.Pos.Devices.ThermalPrinter;

    /// <summary>
    /// Ovaj se modifier koristi za evidentiranje popusta na artikle kojima istice rok.
    /// </summary>
    class RecordAlmostExpiredDiscountDraftReceiptModifier : IReceiptModifier
    {

        /// <summary>
        /// Vraca koji je tip modifiera.
        /// </summary>
        public DiscountType Discount
        {
            get { return DiscountType.AlmostExpiredDiscount; }
        }

        public void Modify()
        {
        }

        public void Reverse()
        {
        }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        {
        }

        public void ReverseReceipt(Receipt receipt)
        {
        }

        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            // Everything sits in one try block: an exception ends processing, no analytics entry
            // is added, and log entries already written remain.
            try
            {
                decimal totalSum = 0;
                foreach (DraftItem item in draft.Items)
                {
                    if (item.DateUser == DateTime.MinValue && item.User == 0)
                    {
                        if (item.OriginOff == 25 || item.OriginOff == 27)
                        {
                            // Requires exactly 19 digits with 8 first; any other barcode skips the
                            // line.
                            if (System.Text.RegularExpressions.Regex.IsMatch(item.BarcodeOriginal, "^8[0-9]{18}$"))
                            {
                                // The two digits at zero-based positions 10 and 11 are read as an
                                // integer and later logged as Off and DiscountPercent of the
                                // second entry.
                                int days = Convert.ToInt32(item.BarcodeOriginal.Substring(10, 2));

                                // Each side is rounded to the configured decimals, away from zero,
                                // before subtracting: an original price of 3.99 and a price of
                                // 2.99 for 3 units give 11.97 minus 8.97, which is 3.00.
                                decimal totals = decimal.Round(item.Fiscal.OriginalPrice * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) - decimal.Round(item.Fiscal.Price * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                                decimal afterPretip4 = item.ProcPopustaPreTip4;

                                if (afterPretip4 > 0)
                                {
                                    decimal originalPrice = item.OriginalPrice;
                                    decimal price = item.CenaPreTip4;
                                    // The total now covers only the reduction below CenaPreTip4.
                                    totals = decimal.Round(price * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) - decimal.Round(item.Fiscal.Price * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                                    
                                    var daftItemDiscount = item.Copy();

                                    // The first entry takes origin 11 and the id from
                                    // FkAkcijaModel11_PreTip4, and runs from OriginalPrice down to
                                    // CenaPreTip4 with ProcPopustaPreTip4 as its percentage.
                                    daftItemDiscount.OriginOff = 11;

                                    daftItemDiscount.DiscountId = (int)item.FkAkcijaModel11_PreTip4;
                                    daftItemDiscount.Off = afterPretip4;
                                    daftItemDiscount.OriginalPrice = originalPrice;
                                    daftItemDiscount.Fiscal.Price = price;
                                    daftItemDiscount.Fiscal.OriginalPrice = originalPrice;
                                    daftItemDiscount.DiscountPercent = afterPretip4;
                                    daftItemDiscount.Fiscal.DiscountPercent = afterPretip4;
                                    item.AddDaftItemDiscountLog(daftItemDiscount, originalPrice, String.Empty);

                                    // The second entry, built from another Copy of the line, keeps
                                    // the line's origin and runs from CenaPreTip4 to the current
                                    // fiscal price, with the barcode digits as Off and
                                    // DiscountPercent and the full barcode as AdditionalData.
                                    daftItemDiscount = item.Copy();
                                    daftItemDiscount.OriginOff = item.OriginOff;
                                    daftItemDiscount.Off = days;
                                    daftItemDiscount.OriginalPrice = price;
                                    daftItemDiscount.Fiscal.Price = item.Fiscal.Price;
                                    daftItemDiscount.Fiscal.OriginalPrice = price;
                                    daftItemDiscount.DiscountPercent = days;
                                    daftItemDiscount.Fiscal.DiscountPercent = days;
                                    daftItemDiscount.AdditionalData = item.BarcodeOriginal;
                                    item.AddDaftItemDiscountLog(daftItemDiscount, price, String.Empty);
                                }

                                totalSum += totals;
                            }
                        }
                    }
                }
                // One analytics entry is added per call, even when the sum is 0.
                draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.AlmostExpiredDiscount, totalSum, false));
            }
            catch
            {}
        }
    }
}

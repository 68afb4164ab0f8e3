/*
 * Totals the discount given on almost-expired draft lines and records it as applied-discount
 * analytics, with separate entries for the plain and scalable variants. ModifyDraft takes only
 * lines with DateUser at DateTime.MinValue, User 0, an almost-expired action model or 27, and an
 * original barcode of 8 followed by 18 digits. A line's discount is its rounded original-price
 * total minus its rounded fiscal-price total. Lines with a positive ProcPopustaPreTip4 instead
 * count only the step below CenaPreTip4 and also get two discount log entries. The Discount
 * property reports the variant of the last line processed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.Discounts
{
    internal class RecordAlmostExpiredDiscountDraftReceiptModifier : IReceiptModifier
    {

        #region IReceiptModifier Members

        public DiscountType Discount
        {
            get { return discountType; }
        }

        /// <summary>
        /// Starts as the plain variant and is overwritten for each qualifying line.
        /// </summary>
        private DiscountType discountType = DiscountType.AlmostExpiredDiscount;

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
            // Any exception is swallowed; log entries written before it stay on their lines.
            try
            {
                decimal totalDiscountAlmostExpired = 0;
                decimal totalDiscountAlmostExpiredScalable = 0;
                foreach (DraftItem draftItem in draft.Items)
                {
                    if (draftItem.DateUser == DateTime.MinValue && draftItem.User == 0)
                    {
                        // Action model 27 is handled exactly like the two almost-expired numbers.
                        if (DiscountAcModelHelper.IsAlmostExpiredDiscount(draftItem.OriginOff) || draftItem.OriginOff == 27)
                        {
                            if (Regex.IsMatch(draftItem.BarcodeOriginal, @"^8[0-9]{18}$"))
                            {
                                // The percentage is the two characters at index 10 and 11 of the
                                // barcode; it is used only in the second log entry.
                                int discountPercent = Convert.ToInt32(draftItem.BarcodeOriginal.Substring(10, 2));

                                // Each side is rounded before subtracting: with two decimals,
                                // original 2.49 and fiscal 1.74 over 3 units give 7.47 minus 5.22,
                                // a discount of 2.25.
                                decimal totalDiscount = decimal.Round(draftItem.Fiscal.OriginalPrice * draftItem.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) -
                                                        decimal.Round(draftItem.Fiscal.Price * draftItem.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);

                                decimal procPopustaPreTip4 = draftItem.ProcPopustaPreTip4;
                                discountType = DiscountAcModelHelper.GetAlmostExpiredDiscount(draftItem.OriginOff);

                                // Two log entries split the price path. The first records the
                                // regular discount from OriginalPrice to CenaPreTip4 under the
                                // FkAkcijaModel11_PreTip4 id. The second records the
                                // almost-expired step from CenaPreTip4 to the fiscal price, with
                                // the barcode percentage and the barcode as additional data.
                                if (procPopustaPreTip4 > 0)
                                {
                                    decimal originalPrice = draftItem.OriginalPrice;
                                    decimal pretip4Price = draftItem.CenaPreTip4;

                                    // Only the part below CenaPreTip4 counts toward the
                                    // almost-expired total; the earlier step is logged as a
                                    // regular discount instead.
                                    totalDiscount = decimal.Round(pretip4Price * draftItem.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) -
                                                    decimal.Round(draftItem.Fiscal.Price * draftItem.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);

                                    DraftItem logItem = draftItem.Copy();
                                    logItem.OriginOff = (int)DiscountType.RegularDiscount;
                                    logItem.DiscountId = (int)draftItem.FkAkcijaModel11_PreTip4;
                                    logItem.Off = procPopustaPreTip4;
                                    logItem.OriginalPrice = originalPrice;
                                    logItem.Fiscal.Price = pretip4Price;
                                    logItem.Fiscal.OriginalPrice = originalPrice;
                                    logItem.DiscountPercent = procPopustaPreTip4;
                                    logItem.Fiscal.DiscountPercent = procPopustaPreTip4;

                                    draftItem.AddDaftItemDiscountLog(logItem, originalPrice, string.Empty);

                                    logItem = draftItem.Copy();
                                    logItem.OriginOff = draftItem.OriginOff;
                                    logItem.Off = discountPercent;
                                    logItem.OriginalPrice = pretip4Price;
                                    logItem.Fiscal.Price = draftItem.Fiscal.Price;
                                    logItem.Fiscal.OriginalPrice = pretip4Price;
                                    logItem.DiscountPercent = discountPercent;
                                    logItem.Fiscal.DiscountPercent = discountPercent;
                                    logItem.AdditionalData = draftItem.BarcodeOriginal;

                                    draftItem.AddDaftItemDiscountLog(logItem, pretip4Price, string.Empty);
                                }
                                // The totals are kept apart by variant so that each becomes its
                                // own analytics entry.
                                if (discountType == DiscountType.AlmostExpiredDiscount)
                                {
                                    totalDiscountAlmostExpired = (totalDiscountAlmostExpired + totalDiscount);
                                }

                                else if (discountType == DiscountType.AlmostExpiredDiscountScalable)
                                {
                                    totalDiscountAlmostExpiredScalable = (totalDiscountAlmostExpiredScalable + totalDiscount);
                                }
                            }
                        }
                    }
                }

                // Entries are added only for positive totals, so a draft with no qualifying lines
                // gets none.
                if (totalDiscountAlmostExpired > 0)
                {
                    draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.AlmostExpiredDiscount, totalDiscountAlmostExpired, false));
                }
                if (totalDiscountAlmostExpiredScalable > 0)
                {
                    draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.AlmostExpiredDiscountScalable, totalDiscountAlmostExpiredScalable, false));
                }
            }
            catch
            { }
        }

        #endregion
    }
}

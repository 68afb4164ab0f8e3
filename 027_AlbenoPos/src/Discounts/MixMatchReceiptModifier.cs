/*
 * Applies a mix-and-match percent discount to a draft once enough qualifying units of the listed
 * trade items are on it. ModifyDraft is the only entry point that does anything; the receipt-level
 * members are empty. ModifyDraft calls Validate to count qualifying quantity, then Apply to
 * reprice qualifying lines and lower the draft total, then AddReport to record analytics and
 * possibly add a printed slip. Apply marks each repriced line with OriginOff 13.
 * CalculateTotalDiscount and the slip builder select lines by that mark, so these steps only work
 * in this order. The discount, the slip configuration and the host are fixed at construction.
 */
using System;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Discounts
{
    [Serializable]
    internal class MixMatchReceiptModifier : IReceiptModifier
    {
        private readonly MixMatchDiscount discount;
        private readonly NonFiscalReceiptConfiguration configuration;
        private readonly Host host;

        public MixMatchReceiptModifier(MixMatchDiscount discount, NonFiscalReceiptConfiguration configuration, Host host)
        {
            this.discount = discount;
            this.configuration = configuration;
            this.host = host;
        }

        #region IReceiptModifier Members

        public DiscountType Discount
        {
            get { return DiscountType.MixMatch; }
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
            if (!Validate(draft))
                return;
            Apply(draft);
            AddReport(draft);
        }

        #endregion

        /// <summary>
        /// Sums Count over draft lines that match a listed trade item by Ptr, have a positive count
        /// and a DateUser still at DateTime.MinValue, and carry either no earlier discount origin
        /// or an exception that allows stacking. The outer loop runs over trade items, so a trade
        /// item listed twice counts its lines twice. Example: with a minimal quantity of 3, lines
        /// of 2 and 1 units give 3 and pass, while 2 and 0.5 give 2.5 and fail.
        /// </summary>
        private bool Validate(Draft draft)
        {
            decimal count = 0;
            foreach (TradeItem item in discount.TradeItems)
            {
                foreach (DraftItem draftItem in draft.Items)
                {
                    if (draftItem.Ptr == item.Id && draftItem.Count > 0
                        && draftItem.DateUser == DateTime.MinValue)
                    {
                        if (draftItem.OriginOff == 0 || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(draftItem))
                        {
                            count += draftItem.Count;
                        }
                    }
                }
            }
            if (Logger.Log.IsDebugEnabled)
                Logger.Log.DebugFormat("Found quantity: {0}", count);
            return count >= discount.MinimalValidQuantity;
        }

        /// <summary>
        /// Uses the same test as Validate plus three exclusions: forced discount, online-price
        /// origin and loyalty-card discount. A line that counted toward the minimum may therefore
        /// still be left unpriced.
        /// </summary>
        private void Apply(Draft draft)
        {
            foreach (TradeItem item in discount.TradeItems)
            {
                foreach (DraftItem draftItem in draft.Items)
                {
                    if (!draftItem.ForcedDiscountApplied && draftItem.OriginOff != (int)FiscalRecordModifierType.OnlinePrice && !draftItem.LoyaltyCardNumberDiscountApplied
                        && draftItem.Ptr == item.Id && draftItem.Count > 0 && draftItem.DateUser == DateTime.MinValue)
                    {
                        if (draftItem.OriginOff == 0 || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(draftItem))
                        {
                            if (Logger.Log.IsDebugEnabled)
                                Logger.Log.DebugFormat("draftItem.Ptr == item.Id = {0}", item.Id);
                            Apply(draftItem);
                        }
                    }
                }
            }
            // The total drops by the discount summed over every eligible line marked 13, not only
            // the lines changed in this pass; the host then rounds the total for payment.
            draft.Items.Total -= CalculateTotalDiscount(draft);
            host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);
        }

        private void Apply(DraftItem draftItem)
        {
            decimal price = 0;
            decimal discountPercent = 0;
            // A nonzero OriginOff here means an earlier discount is already on the line, which is
            // reached only through the stacking exception. The state before the change is logged,
            // and the current Price is kept for the percent recalculation below.
            if (draftItem.OriginOff != 0)
            {
                draftItem.AddDaftItemDiscountLog(draftItem, draftItem.OriginalPrice, string.Empty);
                price = draftItem.Price;
            }
            // The fiscal price always starts from OriginalPrice and is rounded to whole cents
            // through an int. Example: 199.99 at 15% gives 169.9915, which is 16999.15 cents,
            // rounded to 16999, so 169.99. Math.Round on decimal rounds midpoints to even, and a
            // cent value outside the int range throws OverflowException.
            decimal fiscalPrice = (decimal)((int)System.Math.Round((draftItem.OriginalPrice - draftItem.OriginalPrice * discount.DiscountPercent / 100) * 100));
            draftItem.PersistDiscount = true;
            // 13 is the mark that CalculateTotalDiscount and AddReport look for.
            draftItem.OriginOff = 13;
            draftItem.DiscountId = discount.Id;//Ovo mi i ne treba, ali je dobro za izvestaje :) 
            draftItem.DiscountPercent = discount.DiscountPercent;
            draftItem.Off = discount.DiscountPercent;
            draftItem.Fiscal.DiscountPercent = discount.DiscountPercent;
            draftItem.Fiscal.Price = fiscalPrice / 100;
            if (price > 0)
            {
                try
                {
                    // Restates the discount against the earlier discounted price. Example: an
                    // earlier price of 180 and a new fiscal price of 169.99 give 100 - 16999/180 ≈
                    // 5.56. A result of zero or less, which happens when the earlier price was
                    // already lower, leaves the mix-match percent in place. A swallowed exception
                    // has the same effect.
                    discountPercent = 
                            100 - (draftItem.Fiscal.Price * 100) / (price);
                    if (discountPercent > 0)
                    { 
                        draftItem.Off = discountPercent; 
                        draftItem.DiscountPercent = discountPercent; 
                        draftItem.Fiscal.DiscountPercent = discountPercent; 
                    }
                }
                catch { }
                draftItem.AddDaftItemDiscountLog(draftItem, price, string.Empty);
            }
        }

        /// <summary>
        /// Always records the total discount as analytics. The slip is built only when both the
        /// discount and the configuration ask for mix-match printing and cumulative reporting is
        /// off. The slip is a list of text lines added to draft.Documents: a formatted header and
        /// fixed strings, one line per marked item, then the total with the currency short name.
        /// </summary>
        private void AddReport(Draft draft)
        {
            draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.MixMatch, this.CalculateTotalDiscount(draft), false));
            if (!discount.PrintNonFiscalReceipt || !configuration.PrintMixMatch)
                return;
            if (!configuration.PrintReportCummulativeDiscount)
            {
                // Serbian (Latin) fixes the culture used to format the slip, whatever the machine's
                // locale (sr-Latn-RS: Mono does not know LCID 2074, sr-Latn-CS).
                System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("sr-Latn-RS");
                System.Collections.Specialized.StringCollection documents = new System.Collections.Specialized.StringCollection();
                documents.Add(string.Format(cultureInfo, Strings.List[528], discount.DiscountPercent));
                documents.Add(Strings.List[529]);
                documents.Add(Strings.List[530]);
                documents.Add(string.Empty);
                int itemLines = 0;
                foreach (DraftItem draftItem in draft.Items)
                {
                    if (draftItem.Count < 0)
                    {
                        // A line with a negative count for a listed item drops the last item line
                        // added so far, if there is one.
                        bool listed = false;
                        foreach (TradeItem item in discount.TradeItems)
                        {
                            if (draftItem.Ptr == item.Id)
                                listed = true;
                        }
                        if (listed && itemLines > 0)
                        {
                            documents.RemoveAt(documents.Count - 1);
                            itemLines--;
                        }
                    }
                    else
                        foreach (TradeItem item in discount.TradeItems)
                        {
                            if (draftItem.Ptr == item.Id && draftItem.OriginOff == 13)
                            {
                                // The name is padded or cut to 19 characters, then the line's
                                // saving is right-aligned in 9 characters with two decimals.
                                // Example: price 200, fiscal price 170 and count 2 print 60.00. A
                                // line matching a trade item that is listed twice is printed
                                // twice.
                                documents.Add(string.Format(cultureInfo, "{0,-19}  {1,9:#.00}", Truncate(draftItem.Fiscal.Name, 19), draftItem.Price * draftItem.Count - draftItem.Fiscal.Price * draftItem.Count));
                                itemLines++;
                            }
                        }
                }
                documents.Add(string.Empty);
                documents.Add(string.Format(cultureInfo, Strings.List[531], this.CalculateTotalDiscount(draft), discount.CurrencyDisplayShortName));
                draft.Documents.Add(documents);
            }
        }

        /// <summary>
        /// Only lines marked 13 change the result, because an unmarked eligible line adds the same
        /// Price*Count to both sums. Count is not filtered, so a negative-count line marked 13
        /// would lower the result. Example: lines of 2 and -1 units at price 200 with fiscal price
        /// 170 give 60 - 30 = 30.
        /// </summary>
        private decimal CalculateTotalDiscount(Draft draft)
        {
            decimal total = 0;
            decimal totalAfterDiscount = 0;
            foreach (DraftItem draftItem in draft.Items)
            {
                foreach (TradeItem item in discount.TradeItems)
                {
                    if (!draftItem.ForcedDiscountApplied && draftItem.OriginOff != (int)FiscalRecordModifierType.OnlinePrice && !draftItem.LoyaltyCardNumberDiscountApplied
                        && draftItem.Ptr == item.Id)
                    {
                        total += draftItem.Price * draftItem.Count;
                        if (draftItem.OriginOff == 13)
                        {
                            totalAfterDiscount += draftItem.Fiscal.Price * draftItem.Count;
                        }
                        else
                        {
                            totalAfterDiscount += draftItem.Price * draftItem.Count;
                        }
                    }
                }
            }
            return total - totalAfterDiscount;
        }

        /// <summary>
        /// Trims string to maxLength.
        /// </summary>
        private string Truncate(string input, int maxLength)
        {
            if (input.Length <= maxLength)
                return input;
            return input.Substring(0, maxLength);
        }
    }
}

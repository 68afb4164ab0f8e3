/*
 * Decides whether a coupon discount applies to a draft and, when it does, computes loyalty points
 * and publishes the coupon text to printed documents, screen messages and voucher issue text. Of
 * the IReceiptModifier members, only ModifyDraft does work: it checks the amount range, the
 * loyalty activation and any mandatory additional condition, then runs the main part, the
 * additional part and the slip code in that order. The order matters because the additional part
 * reads the mainPartApplied flag set by the main part, and the slip code goes onto the last
 * document. Activate and Deactivate set the active flag that loyalty-conditioned coupons require.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.Discounts
{
    internal class CouponReceiptModifier : IReceiptModifier, IModifierActivator
    {
        private readonly CouponDiscount discount;
        private readonly ILoyaltySeriesComparator loyaltyComparator;
        private readonly IDiscountPointItemsExtension extension;
        /// <summary>
        /// Set to true only by Activate and back to false only by Deactivate; CheckLoyalty reads it
        /// through IsActive.
        /// </summary>
        private bool active;
        /// <summary>
        /// Tells AppendAdditionalText whether the main part already added a document and a screen
        /// message to extend; ApplyMainPart resets it at the start of each call.
        /// </summary>
        private bool mainPartApplied;
        /// <summary>
        /// Kept from the last Activate call that found no matching series; Deactivate clears it.
        /// </summary>
        private ILoyaltyCardValidator loyaltyCardValidator;
        private readonly Albeno.Pos.Hosts.Host host;

        public CouponReceiptModifier(CouponDiscount discount, ILoyaltySeriesComparator loyaltyComparator, IDiscountPointItemsExtension extension, Albeno.Pos.Hosts.Host host)
        {
            this.discount = discount;
            this.loyaltyComparator = loyaltyComparator;
            this.extension = extension;
            this.host = host;
           
        }

        #region IReceiptModifier Members

        public DiscountType Discount
        {
            get { return DiscountType.Coupon; }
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

        /// <summary>
        /// With ItemGroupByValue, the points come only from the value of the additional-condition
        /// items and no additional part runs; otherwise the draft total drives the main part and
        /// the additional part adds to it.
        /// </summary>
        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            if (discount.ItemGroupByValue)
            {

                // GetAmount dereferences AdditionalCondition, so the subtotal is computed only
                // when one exists; without one, this branch does nothing.
                decimal subTotal = discount.AdditionalCondition != null ? GetAmount(draft) : 0;
                if (discount.AdditionalCondition != null && CheckLoyalty() &&
                      subTotal >= discount.AmountRange.Minimum &&
                      subTotal <= discount.AmountRange.Maximum)
                {
                    int points = ApplyMainPartItemGroupByValue(draft, subTotal);
                    ApplyCodeOnSlip(draft);
                    // TotalPoints is replaced, not added to, on every pass that gets this far.
                    draft.TotalPoints = points;
                    draft.AddTotalPointsByCouponDiscount(discount, points);
                    AskForPointItems(points, draft);
                }
            }
            else
            {
                // Any failed check returns before the draft is touched.
                if (!CheckTotalAmount(draft))
                    return;
                if (!CheckLoyalty())
                    return;
                if (!CheckAdditionalCondition(draft))
                    return;

                // ApplyMainPart must run first: it sets mainPartApplied, which decides whether the
                // additional text extends the main text or starts its own.
                int points = ApplyMainPart(draft);
                points += ApplyAdditionalPart(draft);
                // Runs after both parts so the code is appended to whichever document was added
                // last.
                ApplyCodeOnSlip(draft);
                draft.TotalPoints = points;
                draft.AddTotalPointsByCouponDiscount(discount, points);
                AskForPointItems(points, draft);
            }
        }

        #endregion

        private bool CheckTotalAmount(Draft draft)
        {
            return draft.Items.Total >= discount.AmountRange.Minimum && draft.Items.Total <= discount.AmountRange.Maximum;
        }

        private bool CheckLoyalty()
        {
            // Coupons without a loyalty condition always pass; loyalty ones need an earlier
            // Activate that set active.
            return !discount.LoyaltyConditioned || IsActive;
        }

        private bool CheckAdditionalCondition(Draft draft)
        {
            // In the total-driven branch, an optional or absent additional condition never blocks
            // the coupon; it may still add points in ApplyAdditionalPart.
            if (!MustCheckAdditionalCondition())
                return true;
            if (GetAmount(draft) < discount.AdditionalCondition.MinimalAmount)
                return false;
            if(discount.AdditionalCondition.Type == AdditionalConditionType.TradeItem)
                return CheckAdditionalTradeItemsCondition(draft);
            return CheckAdditionalTradeItemGroupsCondition(draft);
        }
        private bool MustCheckAdditionalCondition()
        {
            return discount.AdditionalCondition != null && discount.AdditionalCondition.MandatoryCondition;
        }

        private bool CheckAdditionalTradeItemsCondition(Draft draft)
        {
            foreach (CouponDiscountAdditionalTradeItem tradeItem in discount.AdditionalCondition.TradeItems)
            {
                // One qualifying trade item is enough. With AmountValueControlOnly, the first item
                // passes without a quantity check, and an empty list fails.
                if (discount.AdditionalCondition.AmountValueControlOnly || GetQuantity(draft, tradeItem.Id, tradeItem.MinimalQuantity) >= tradeItem.MinimalQuantity)
                    return true;
            }
            return false;
        }

        private bool CheckAdditionalTradeItemGroupsCondition(Draft draft)
        {
            // Quantities are summed within a group and compared with that group's minimum, and any
            // one group reaching it passes. With AmountValueControlOnly, the first item in any
            // group passes.
            foreach (CouponDiscountAdditionalTradeItemGroup tradeItemGroup in discount.AdditionalCondition.TradeItemGroups)
            {
                decimal qtyTotal = 0;
                foreach (CouponDiscountAdditionalTradeItem tradeItem in tradeItemGroup.TradeItems)
                {
                    if (discount.AdditionalCondition.AmountValueControlOnly)
                        return true;
                    qtyTotal += GetQuantity(draft, tradeItem.Id, tradeItem.MinimalQuantity);
                }
                if (qtyTotal >= tradeItemGroup.MinimalQuantity)
                    return true;
            }
            return false;
        }

        private decimal GetQuantity(Draft draft, int id, decimal quantityMin)
        {
            decimal quantity = 0;
            foreach (DraftItem item in draft.Items)
            {
                if (item.Ptr == id)
                {
                    // A line with both flag bits 2 and 4 set makes the result exactly quantityMin,
                    // replacing what was summed so far. Other lines count only when their count is
                    // whole, so counts 2, 1.5 and 3 give 5.
                    if ((item.Flags & 2L) == 2L && (item.Flags & 4L) == 4L ||
                        item.Count == (int)item.Count)
                    {
                        if ((item.Flags & 2L) == 2L && (item.Flags & 4L) == 4L)
                            quantity = quantityMin;
                        else
                            quantity += item.Count;
                    }
                }
            }
            return quantity;
        }

        private decimal GetAmount(Draft draft, int id)
        {
            decimal amount = 0;
            foreach (DraftItem item in draft.Items)
            {
                if (item.Ptr == id)
                {
                    // Uses the line's Price, so 2 units at 3.50 add 7.00.
                    amount += item.Count * item.Price;
                }
            }
            return amount;
        }

        private decimal GetAmount(Draft draft)
        {
            // Requires a non-null AdditionalCondition. Sums the value of the listed trade items,
            // or of every item in every listed group.
            if (discount.AdditionalCondition.Type == AdditionalConditionType.TradeItem)
                return GetAmountTradeItems(draft);
            return GetAmountTradeItemGroups(draft);
        }

        private decimal GetAmountTradeItems(Draft draft)
        {
            decimal amount = 0;
            foreach (CouponDiscountAdditionalTradeItem tradeItem in discount.AdditionalCondition.TradeItems)
            {
                amount += GetAmount(draft, tradeItem.Id);
            }
            return amount;
        }

        private decimal GetAmountTradeItemGroups(Draft draft)
        {
            decimal amount = 0;
            foreach (CouponDiscountAdditionalTradeItemGroup tradeItemGroup in discount.AdditionalCondition.TradeItemGroups)
            {
                foreach (CouponDiscountAdditionalTradeItem tradeItem in tradeItemGroup.TradeItems)
                {
                    amount += GetAmount(draft, tradeItem.Id);
                }
            }
            return amount;
        }

        /// <summary>Method applies main part discount on the value of the additional condition items.</summary>
        private int ApplyMainPartItemGroupByValue(Draft draft, decimal subTotalItemGroup)
        {
            int points = 0;
            if (discount.PointValue > 0)
            {
                // Takes the floor of the subtotal over PointValue, capped by MaximumPoints: 47.80
                // with PointValue 10 gives 4, or 3 if MaximumPoints is 3. A PointValue of zero or
                // less leaves 0 points.
                points = (int)decimal.Floor(subTotalItemGroup / discount.PointValue);
            }
            if (discount.MaximumPoints != null)
            {
                if (points > discount.MaximumPoints)
                    points = (int)discount.MaximumPoints;
            }

            // With ShowMainTextOnlyIfGainedPoints set, zero points publish no text at all.
            if (discount.ShowMainTextOnlyIfGainedPoints && points == 0)
                return 0;

            string text = GetText(discount.Text, points, false);
            if (discount.Print)
                draft.Documents.Add(FormatForPrinting(text));
            if (discount.ShowOnScreen)
                draft.ShowCouponMessages.Add(text);
            if (discount.IssueCoupon)
            {
                draft.VoucherIssueText = text;
                draft.MultipleVouchers = discount.IssueMultipleCoupons;
            }
            return points;
        }

        /// <summary>Method applies main part discount on the draft total.</summary>
        private int ApplyMainPart(Draft draft)
        {
            // Reset first so that a pass returning early leaves the additional text to start its
            // own document and message.
            mainPartApplied = false;
            int points = 0;
            if (discount.PointValue > 0)
                points = (int)decimal.Floor(draft.Items.Total / discount.PointValue);

            if (discount.MaximumPoints != null)
            {
                if (points > discount.MaximumPoints)
                    points = (int)discount.MaximumPoints;
            }

            if (discount.ShowMainTextOnlyIfGainedPoints && points == 0)
                return 0;

            string text = GetText(discount.Text, points, false);
            if (discount.Print)
                draft.Documents.Add(FormatForPrinting(text));
            if (discount.ShowOnScreen)
                draft.ShowCouponMessages.Add(text);
            if (discount.IssueCoupon)
            {
                draft.VoucherIssueText = text;
                draft.MultipleVouchers = discount.IssueMultipleCoupons;
            }
            // Set only after the text has been published, so that the additional part extends it.
            mainPartApplied = true;
            return points;
        }

        private void ApplyCodeOnSlip(Draft draft)
        {
            try
            {
                // Requires Print, PrintingCode and more than one document. Any exception inside is
                // swallowed and leaves the slip without a code.
                if (discount.Print && discount.PrintingCode && draft.Documents.Count > 1)
                {
                    string code;
                    int idSector = host.User.Point.Sector.Id;
                    // The sector id, POS number and receipt number are padded to at least 5, 5 and
                    // 7 digits, so sector 12, POS 3 and receipt 4567 give 00012000030004567.
                    // PromoLuhner's result is then appended, and Strings.List[702] plus a space is
                    // prefixed.
                    code = idSector.ToString("D5") + host.PosNumber.ToString("D5") + host.User.Point.Receipt.ToString("D7");
                    code += SCO.Configuration.PromoLuhner(code);
                    code = Albeno.Pos.UI.Strings.List[702] + " " + code;
                    // Skipped when the last document already holds the same code, so repeated
                    // ModifyDraft calls do not duplicate it.
                    if (draft.Documents[draft.Documents.Count - 1].Contains(code) == false)
                        draft.Documents[draft.Documents.Count - 1].Add(code);
                }
            }
            catch
            { }
        }
        private int ApplyAdditionalPart(Draft draft)
        {
            int points = 0;

            // The additional part gives no points without a condition, or when the listed items'
            // value is below MinimalAmount.
            if (discount.AdditionalCondition == null || GetAmount(draft) < discount.AdditionalCondition.MinimalAmount)
                return 0;
            if (discount.AdditionalCondition.Type == AdditionalConditionType.TradeItem)
                points += ApplyAdditionalTradeItems(draft);
            else
                points += ApplyAdditionalTradeItemGroups(draft);
            return points;            
        }

        private int ApplyAdditionalTradeItems(Draft draft)
        {
            int points = 0;
            bool hasAmountValueControlOnly = false;
            decimal amount = 0;

            foreach (CouponDiscountAdditionalTradeItem tradeItem in discount.AdditionalCondition.TradeItems)
            {
                hasAmountValueControlOnly = discount.AdditionalCondition.AmountValueControlOnly;
                if (hasAmountValueControlOnly)
                {
                    amount += GetAmount(draft, tradeItem.Id);
                }
                else
                {
                    decimal quantity = GetQuantity(draft, tradeItem.Id, tradeItem.MinimalQuantity);
                    if (quantity >= tradeItem.MinimalQuantity)
                    {
                        try
                        {
                            // Each qualifying item earns whole multiples of its minimum times
                            // PointCount: quantity 7, minimum 3 and PointCount 2 give 2 × 2 = 4. A
                            // zero minimum throws, and the catch leaves that item at no points.
                            points += ((int)quantity / (int)tradeItem.MinimalQuantity) * tradeItem.PointCount;
                        }
                        catch
                        { }       
                    }
                }
            }
            // In amount mode, points are whole units of value over whole units of MinimalAmount,
            // so 25.90 against 10 gives 2.
            if (amount > 0 && (int)discount.AdditionalCondition.MinimalAmount > 0)
                points += (int)amount / (int)discount.AdditionalCondition.MinimalAmount;

            // In amount mode, the text is added even with zero points; otherwise zero points add
            // nothing.
            if (points == 0 && !hasAmountValueControlOnly)
                return 0;
            AppendAdditionalText(draft, points);
            return points;
        }

        private int ApplyAdditionalTradeItemGroups(Draft draft)
        {
            int points = 0;
            bool hasAmountValueControlOnly = false;
            decimal amount = 0;

            foreach (CouponDiscountAdditionalTradeItemGroup tradeItemGroup in discount.AdditionalCondition.TradeItemGroups)
            {
                decimal qtyTotal = 0;
                foreach (CouponDiscountAdditionalTradeItem tradeItem in tradeItemGroup.TradeItems)
                {
                    
                    hasAmountValueControlOnly = discount.AdditionalCondition.AmountValueControlOnly;
                    if (hasAmountValueControlOnly)
                    {
                        amount += GetAmount(draft, tradeItem.Id);
                    }
                    else
                    {
                        qtyTotal += GetQuantity(draft, tradeItem.Id, tradeItem.MinimalQuantity);
                    }
                }
                if (qtyTotal >= tradeItemGroup.MinimalQuantity)
                {
                    try
                    {
                        // Group points are qtyTotal truncated to whole units, divided by the group
                        // minimum, times its PointCount: 5 units with minimum 2 and PointCount 3
                        // give 2 × 3 = 6.
                        points += ((int)qtyTotal / tradeItemGroup.MinimalQuantity) * tradeItemGroup.PointCount;
                    }
                    catch
                    { }     
                }
            }
            if (amount > 0 && (int)discount.AdditionalCondition.MinimalAmount > 0)
                points += (int)amount / (int)discount.AdditionalCondition.MinimalAmount;

            if (points == 0 && !hasAmountValueControlOnly)
                return 0;
            AppendAdditionalText(draft, points);
            return points;
        }

        private void AppendAdditionalText(Draft draft, int points)
        {
            string text = string.Empty;
            // The two newlines become two empty lines in FormatForPrinting, separating this text
            // from the main text on the last document; on screen the text is appended to the last
            // message.
            if (mainPartApplied)
                text += "\n\n";
            text += GetText(discount.AdditionalCondition.Text, points, true);
            if (discount.Print)
            {
                if (!mainPartApplied)
                {
                    draft.Documents.Add(FormatForPrinting(text));
                }
                else
                {
                    foreach (string line in FormatForPrinting(text))
                        draft.Documents[draft.Documents.Count - 1].Add(line);
                }
            }
            if (discount.ShowOnScreen)
            {
                if (!mainPartApplied)
                {
                    draft.ShowCouponMessages.Add(text);
                }
                else
                {
                    draft.ShowCouponMessages[draft.ShowCouponMessages.Count - 1] += text;
                }
            }
            
            if (discount.IssueCoupon)
            {
                draft.VoucherIssueText += text;
                draft.MultipleVouchers = discount.IssueMultipleCoupons;
            }
        }

        private string GetText(string text, int points, bool pointsPrintCondition)
        {
            // Points are appended after a space when non-zero. For additional text this happens
            // only if it ends with a colon after trimming, so "Points:" with 3 gives "Points: 3"
            // while "Thanks" stays unchanged.
            if (points == 0 || (pointsPrintCondition && !text.Trim().EndsWith(":")))
                return text;
            return text + " " + points;
        }

        private static StringCollection FormatForPrinting(string message)
        {
            StringCollection doc = new StringCollection();
            // Produces one collection entry per line; text without newlines gives a single entry.
            foreach (string line in message.Split('\n'))
                doc.Add(line);
            return doc;
        }

        private void AskForPointItems(int points, Draft draft)
        {
            // The extension is asked for point items only when RecordItems is set and points were
            // earned.
            if (discount.RecordItems == false || points == 0)
                return;

            extension.Extend(points, draft, discount);
        }

        #region IModifierActivator Members

        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            // Non-loyalty coupons never activate. With neither series nor club cards configured,
            // any identifier activates.
            if (!discount.LoyaltyConditioned)
                return;
            if (discount.LoyaltySeries.Count == 0 && discount.LoyaltyClubCards.Count == 0)
                active = true;

            foreach (string series in discount.LoyaltySeries)
            {
                // A series match activates and returns before the validator is stored.
                if (loyaltyComparator.Compare(identifier, series))
                {
                    active = true;
                    return;
                }
            }
            // Stored even when active was just set because no series or club cards are configured.
            this.loyaltyCardValidator = loyaltyCardValidator;

            if (active == true)
                return;
            // Club membership is checked only when the validator has a response with clubs; the
            // first matching club card activates.
            if (this.loyaltyCardValidator == null)
                return;
            if (this.loyaltyCardValidator.LoyaltyCardInfoResponse == null)
                return;
            if (this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs == null)
                return;
            foreach (string clubCard in discount.LoyaltyClubCards)
            {
                if (loyaltyComparator.CompareCardClub(this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, clubCard))
                {
                    active = true;
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by CouponReceiptModifier for discount id {1}",
                          clubCard, discount.IdDiscount);
                    }
                    break;
                }
            }
        }

        public void Deactivate()
        {
            // The only place active returns to false; Activate never clears it.
            active = false;
            loyaltyCardValidator = null;
        }

        public bool IsActive { get { return active; } }

        #endregion
    }
}

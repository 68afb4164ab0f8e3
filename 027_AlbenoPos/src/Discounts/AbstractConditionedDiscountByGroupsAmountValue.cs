/*
 * Base class for a discount that applies across groups of trade items once a draft meets its
 * conditions. ModifyDraft checks, in order, three things: the draft total against MinimalAmount,
 * activation when the discount is loyalty-conditioned, and that every condition group's eligible
 * amount reaches its threshold. Only after all three pass does it call the subclass's Apply and
 * print a report of the amount. Activate and Deactivate manage the active flag and validator used
 * as the loyalty gate. The protected helpers sum eligible amounts, count how many times all
 * conditions are met, and collect eligible lines sorted by original price.
 */
using System.Collections.Specialized;
using System.Collections.Generic;
using System;
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Discounts
{
    abstract class AbstractConditionedDiscountByGroupsAmountValue
    {
        protected readonly ConditionedDiscountByGroups discount;
        private readonly ILoyaltySeriesComparator loyaltyComparator;
        protected readonly Albeno.Pos.Hosts.Host host;
        private readonly bool printNonFiscalReceipt;
        private readonly string currencyDisplayShortName;
        private readonly NonFiscalReceiptConfiguration configuration;
        protected readonly DraftItemComparerByOriginalPrice comparer;

        protected AbstractConditionedDiscountByGroupsAmountValue(ConditionedDiscountByGroups discount, ILoyaltySeriesComparator loyaltyComparator, Albeno.Pos.Hosts.Host host, bool printNonFiscalReceipt, string currencyDisplayShortName, NonFiscalReceiptConfiguration configuration)
        {
            this.discount = discount;
            this.loyaltyComparator = loyaltyComparator;
            this.host = host;
            this.printNonFiscalReceipt = printNonFiscalReceipt;
            this.currencyDisplayShortName = currencyDisplayShortName;
            this.configuration = configuration;
            comparer = new DraftItemComparerByOriginalPrice();
        }
        #region protected methods

        /// <summary>
        /// Subclasses change the draft and return the total amount discounted; a return of zero or
        /// less prints no report.
        /// </summary>
        protected abstract decimal Apply(Draft draft);

        #endregion

        #region IModificationDraft Members

        public DiscountType Discount
        {
            get
            {
                return DiscountType.ConditionedDiscountByGroups;
            }
        }

        public bool IsActive
        {
            get
            {
                return active;
            }
        }

        /// <summary>
        /// Modify, Reverse, ModifyReceipt and ReverseReceipt do nothing; all the work happens in
        /// ModifyDraft.
        /// </summary>
        public void Modify()
        {

        }

        public void Reverse()
        {

        }

        public void ModifyReceipt(BillClosingType billClosing, Albeno.Pos.Receipt receipt)
        {
        }

        public void ReverseReceipt(Albeno.Pos.Receipt receipt)
        {
        }

        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            // The cheapest check runs first: a draft below MinimalAmount ends here, before any
            // loyalty or condition test.
            if (draft.Items.Total < discount.MinimalAmount)
            {
                return;
            }
            // Discounts that are not loyalty-conditioned skip this gate, whatever the active flag
            // holds.
            if (discount.LoyaltyConditioned && !IsActive)
            {
                return;
            }
            if (!CheckCondition(draft))
            {
                return;
            }
            decimal appliedAmount = Apply(draft);
            AddReport(draft, appliedAmount);
        }

        /// <summary>
        /// Every group must reach its AmountFromQuantityHelper, and the first group that falls
        /// short returns false; with no conditions the check passes. For example, groups needing
        /// 100 and 50 with eligible amounts 120 and 40 fail on the second group.
        /// </summary>
        private bool CheckCondition(Draft draft)
        {
            decimal amount;
            foreach (ConditionedDiscountGroup condition in discount.Conditions)
            {
                amount = GetAmount(draft, condition);
                if (amount < condition.AmountFromQuantityHelper)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A trade item listed twice in the group is summed twice.
        /// </summary>
        protected decimal GetAmount(Draft draft, ConditionedDiscountGroup condition)
        {
            decimal amount = 0;
            foreach (ConditionedDiscountTradeItem tradeItem in condition.TradeItems)
            {
                amount = amount + GetAmount(draft, tradeItem.Id);
            }
            return amount;
        }

        protected decimal GetAmount(Draft draft, int tradeItemId)
        {
            decimal amount = 0;
            foreach (DraftItem draftItem in draft.Items)
            {
                if (draftItem.Ptr == tradeItemId && draftItem.DateUser == DateTime.MinValue)
                {
                    if (draftItem.OriginOff == 0 || IsAllowedDiscountOnRegulaDiscount(draftItem))
                    {
                        amount = amount + draftItem.Count * draftItem.Price;
                    }
                }
            }
            return amount;
        }

        private bool IsAllowedDiscountOnRegulaDiscount(DraftItem item)
        {
            // OriginOff 11 passes only under the AmountValueOnCondition application; any other
            // nonzero OriginOff depends on DiscountExceptionManager.
            return (item.OriginOff == 11 && discount.Application == ConditionedDiscountByGroupsApplicationType.AmountValueOnCondition) || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item);
        }

        /// <summary>
        /// Counts how many whole times all conditions are met together: each group's amount is
        /// divided by its threshold, and the smallest quotient is truncated to int. Amounts 250 and
        /// 130 against thresholds 100 and 50 give 2.5 and 2.6, so the result is 2. No conditions
        /// give 0, and every threshold must be nonzero or the decimal division throws.
        /// </summary>
        protected int GetConditionApplicationCount(Draft draft)
        {
            int count = 0;
            bool first = true;
            decimal amount;
            foreach (ConditionedDiscountGroup condition in discount.Conditions)
            {
                amount = GetAmount(draft, condition);
                if (first)
                {
                    count = (int)(amount / condition.AmountFromQuantityHelper);
                }
                else
                {
                    // Math.Min compares in decimal, and the cast truncates toward zero.
                    count = (int)Math.Min(count, amount / condition.AmountFromQuantityHelper);
                }
                first = false;
            }
            return count;
        }

        private void AddReport(Draft draft, decimal appliedAmount)
        {
            // Both the constructor flag and the configuration switch must be on.
            if (!printNonFiscalReceipt || !configuration.PrintConditionedDiscountByGroups)
            {
                return;
            }

            if (appliedAmount > 0)
            {
                // Builds a six-line block: an upper-cased heading, a second string, a blank line,
                // a label, the amount formatted N2 with the currency short name, and a closing
                // blank line. The block is appended to the draft's documents.
                StringCollection strings = new StringCollection();
                strings.Add(Albeno.Pos.UI.Strings.List[552].ToUpper());
                strings.Add(Albeno.Pos.UI.Strings.List[185]);
                strings.Add(string.Empty);
                strings.Add(Albeno.Pos.UI.Strings.List[440]);
                strings.Add(string.Format(Albeno.Pos.UI.Strings.List[441], appliedAmount.ToString("N2", Formats.Digits.LocalFull), this.currencyDisplayShortName));
                strings.Add(string.Empty);
                draft.Documents.Add(strings);
            }
        }

        /// <summary>
        /// Collects lines that may receive the discount. A line qualifies when DateUser is unset,
        /// it has no forced or loyalty-card-number discount already, and it is not an online-price
        /// line. OriginOff must be 0 or pass the exception check, and the block type must be zero
        /// when the unit uses discount block types. Unlike GetAmount, OriginOff 11 gets no special
        /// pass here.
        /// </summary>
        protected IList<DraftItem> GetDraftItemsSortedByPrice(Draft draft, IEnumerable<ConditionedDiscountTradeItem> discountTradeItems)
        {
            List<DraftItem> items = new List<DraftItem>();
            // The outer loop runs over trade items, so a draft line is added once per matching
            // entry; duplicate ids in the list add it twice.
            foreach (ConditionedDiscountTradeItem discountTradeItem in discountTradeItems)
            {
                foreach (DraftItem draftItem in draft.Items)
                {
                    if (draftItem.Ptr == discountTradeItem.Id && draftItem.DateUser == DateTime.MinValue)
                    {
                        if (draftItem.OriginOff == 0 || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(draftItem))
                        {
                            if (!draftItem.ForcedDiscountApplied && draftItem.OriginOff != (int)FiscalRecordModifierType.OnlinePrice && !draftItem.LoyaltyCardNumberDiscountApplied)
                            {
                                if (!host.User.Point.Sector.Unit.UseDiscountBlockType || draftItem.DiscountBlockType == 0)
                                {
                                    items.Add(draftItem);
                                }
                            }
                        }
                    }
                }
            }
            items.Sort(comparer);
            return items;
        }
        #endregion

        #region IModificationDraft Members

        private bool active;
        private ILoyaltyCardValidator loyaltyCardValidator;

        /// <summary>
        /// Stores the validator on every call, even when the discount is not loyalty-conditioned.
        /// It sets active when no series or club cards are configured, when the identifier matches
        /// a series, or when the validator's club list matches a club card. Activate never clears
        /// active, so a true value from an earlier call stays until Deactivate.
        /// </summary>
        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            this.loyaltyCardValidator = loyaltyCardValidator;
            if (!discount.LoyaltyConditioned)
            {
                return;
            }
            // With no series and no club cards, any identifier activates; the empty series loop
            // then ends at the active return.
            if (discount.LoyaltySeries.Count == 0 && discount.LoyaltyClubCards.Count == 0)
            {
                active = true;
            }
            foreach (string loyaltySeries in discount.LoyaltySeries)
            {
                if (loyaltyComparator.Compare(identifier, loyaltySeries))
                {
                    active = true;
                    return;
                }
            }

            if (active)
            {
                return;
            }

            // Each null along the validator chain ends club matching and leaves active unchanged.
            if (this.loyaltyCardValidator == null)
            {
                return;
            }

            if (this.loyaltyCardValidator.LoyaltyCardInfoResponse == null)
            {
                return;
            }

            if (this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs == null)
            {
                return;
            }

            foreach (string loyaltyClubCard in discount.LoyaltyClubCards)
            {
                if (loyaltyComparator.CompareCardClub(this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, loyaltyClubCard))
                {
                    active = true;
                    if (Albeno.Pos.Logger.Log.IsDebugEnabled)
                    {
                        Albeno.Pos.Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by AbstractConditionedDiscountByGroupsAmountValue for discount id {1}", loyaltyClubCard, discount.Id);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Clears both the flag and the validator, so the next Activate starts from false.
        /// </summary>
        public void Deactivate()
        {
            active = false;
            loyaltyCardValidator = null;
        }


        #endregion
    }
}

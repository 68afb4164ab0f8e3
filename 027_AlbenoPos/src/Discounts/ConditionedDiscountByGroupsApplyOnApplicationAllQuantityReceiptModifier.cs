/*
 * Applies a conditioned group discount to the full quantity of every matching draft item. For each
 * application group, an applicator is chosen by the group's value-application kind. The group's
 * value is applied to each item found among the group's trade items, and the per-unit result is
 * multiplied by the item's count. Each group's sum is taken off the draft total. The draft is then
 * rounded through the host helper, the total is recorded in the draft's discount analytics, and it
 * is returned. Items with a nonzero OriginOff get discount-log entries before and after, and their
 * percent fields are recomputed against their price before this discount.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
    internal class ConditionedDiscountByGroupsApplyOnApplicationAllQuantityReceiptModifier : AbstractConditionedDiscountByGroups, IReceiptModifier, IModifierActivator
    {
        private readonly DiscountApplicatorFactory applicatorFactory;

        public ConditionedDiscountByGroupsApplyOnApplicationAllQuantityReceiptModifier(ConditionedDiscountByGroups discount, ILoyaltySeriesComparator loyaltyComparator, Hosts.Host host, bool printNonFiscalReceipt, string currencyDisplayShortName, NonFiscalReceiptConfiguration configuration)
            : base(discount, loyaltyComparator, host, printNonFiscalReceipt, currencyDisplayShortName, configuration)
        {
            this.applicatorFactory = new DiscountApplicatorFactory();
        }

        protected override decimal Apply(Draft draft, DiscountType discountType)
        {
            decimal totalAppliedDiscount = 0.0M;

            foreach (ConditionedDiscountApplicationGroup applicationGroup in this.discount.Applications)
            {
                decimal appliedDiscount = 0.0M;
                // A new applicator is made per group, because each group can use a different
                // value-application kind.
                IDiscountApplicator applicator = this.applicatorFactory.Create(applicationGroup.ValueApplication);
                IList<ConditionedDiscountByGroupsApplicationItem> applicationItems = this.GetApplicationItems(draft, applicationGroup.TradeItems);
                foreach (ConditionedDiscountByGroupsApplicationItem applicationItem in applicationItems)
                {
                    decimal currectOriginalPrice = 0, off = 0;
                    // For an item that already carries an origin discount, the original price is
                    // logged and the current price is kept. That price becomes the base for the
                    // percent recomputed below.
                    if (applicationItem.DraftItem.OriginOff != 0)
                    {
                        applicationItem.DraftItem.AddDaftItemDiscountLog(applicationItem.DraftItem, applicationItem.DraftItem.OriginalPrice, string.Empty);
                        currectOriginalPrice = applicationItem.DraftItem.Price;
                    }

                    // The applicator's return is multiplied by the item count, so 2.50 off per
                    // unit on a count of 3 adds 7.50.
                    appliedDiscount += applicator.Apply(applicationItem.DraftItem, (int)this.Discount, this.discount.Id, applicationGroup.DiscountValue, allowDiscountOnRegularDiscount: false) * applicationItem.DraftItem.Count;
                    if (currectOriginalPrice > 0)
                    {
                        try
                        {
                            // For example, a fiscal price of 80 against a price of 100 before this
                            // discount gives off = 20. The fields are only written when the result
                            // is positive, and any exception here leaves them unchanged.
                            off = 100 - ((applicationItem.DraftItem.Fiscal.Price * 100) / currectOriginalPrice);
                            if (off > 0)
                            {
                                applicationItem.DraftItem.Off = off;
                                applicationItem.DraftItem.DiscountPercent = off;
                                applicationItem.DraftItem.Fiscal.DiscountPercent = off;
                            }
                        }
                        catch { }
                        applicationItem.DraftItem.AddDaftItemDiscountLog(applicationItem.DraftItem, currectOriginalPrice, string.Empty);

                    }
                }
                // The draft total is reduced per group, so each group's discount is taken off as
                // soon as that group is done.
                draft.Items.Total -= appliedDiscount;
                totalAppliedDiscount += appliedDiscount;
            }

            // Rounding happens once, after all groups have been applied.
            this.host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);

            draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(discountType, totalAppliedDiscount, this.discount.LoyaltyConditioned));

            return totalAppliedDiscount;
        }

        /// <summary>
        /// Wraps each draft item that matches the trade items, in the order the base class sorts
        /// them by price. ApplicationQuantity is the count truncated to an integer, so a count of
        /// 2.7 gives 2.
        /// </summary>
        private IList<ConditionedDiscountByGroupsApplicationItem> GetApplicationItems(Draft draft, IEnumerable<ConditionedDiscountTradeItem> tradeItems)
        {
            IList<ConditionedDiscountByGroupsApplicationItem> instance = new List<ConditionedDiscountByGroupsApplicationItem>();
            foreach (DraftItem draftItem in this.GetDraftItemsSortedByPrice(draft, tradeItems))
            {
                ConditionedDiscountByGroupsApplicationItem discountConditionedItem = new ConditionedDiscountByGroupsApplicationItem(draftItem);

                discountConditionedItem.ApplicationQuantity = (int)draftItem.Count;

                instance.Add(discountConditionedItem);
            }

            return instance;
        }
    }
}

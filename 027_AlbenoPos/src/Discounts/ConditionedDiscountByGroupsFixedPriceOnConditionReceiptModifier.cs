/*
 * Sets a fixed price on a limited quantity of items per condition group. The quota for a group is
 * the number of times the condition is met on the draft, multiplied by the group's quantity. Items
 * are walked in the base class's price order, and lines with a forced discount, an online-price
 * origin or a loyalty-card discount are skipped. A line that fits within the quota is priced whole
 * and reduces the quota. A line bigger than the quota has the quota split off into a new item,
 * which gets the price and is added to the draft after the walk. Group discounts come off the
 * draft total, and then rounding and analytics follow as in the other conditioned modifiers.
 */
using System.Collections.Generic;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Discounts
{
    internal class ConditionedDiscountByGroupsFixedPriceOnConditionReceiptModifier : AbstractConditionedDiscountByGroups, IReceiptModifier, IModifierActivator
    {
        private readonly DraftItemSplitter splitter;
        private readonly IDiscountApplicator applicator;

        public ConditionedDiscountByGroupsFixedPriceOnConditionReceiptModifier(ConditionedDiscountByGroups discount, ILoyaltySeriesComparator loyaltyComparator, Hosts.Host host, bool printNonFiscalReceipt, string currencyDisplayShortName, NonFiscalReceiptConfiguration configuration)
            : base(discount, loyaltyComparator, host, printNonFiscalReceipt, currencyDisplayShortName, configuration)
        {
            this.splitter = new DraftItemSplitter(host);

            // A single PriceAmount applicator is used for every group. The value it receives is
            // discount.Percent.
            this.applicator = new DiscountApplicatorFactory().Create(ValueApplicationType.PriceAmount);
        }

        protected override decimal Apply(Draft draft, DiscountType discountType)
        {
            decimal totalAppliedDiscount = 0.0M;

            // Computed once before the loop and shared by every condition group.
            int conditionApplicationCount = this.GetConditionApplicationCount(draft);
            foreach (ConditionedDiscountGroup group in this.discount.Conditions)
            {
                decimal appliedDiscount = 0.0M;

                // For example, a condition met 2 times with a group quantity of 3 gives a quota of
                // 6 units.
                int quantitySum = conditionApplicationCount * group.Quantity;
                IList<DraftItem> itemsSortedByPrice = this.GetDraftItemsSortedByPrice(draft, group.TradeItems);

                DraftItem partialDraftItem = null;
                foreach (DraftItem item in itemsSortedByPrice)
                {
                    // Lines already priced by a forced, online-price or loyalty-card discount are
                    // not touched and use none of the quota.
                    if (!item.ForcedDiscountApplied && item.OriginOff != (int)FiscalRecordModifierType.OnlinePrice && !item.LoyaltyCardNumberDiscountApplied)
                    {
                        decimal currectOriginalPrice = 0, off = 0;

                        // If a line holds more units than are left, for example 10 against a quota
                        // of 6, the remaining quota is split off. Only the split result's NewItem
                        // is discounted, and its discount is multiplied by quantitySum.
                        if (item.Count > quantitySum)
                        {
                            DraftItemSplitResult result = this.splitter.Split(item, quantitySum);
                            // At most one split item exists per group, because a split empties the
                            // quota and the loop then breaks.
                            partialDraftItem = result.NewItem;

                            if (partialDraftItem.OriginOff != 0)
                            {
                                partialDraftItem.AddDaftItemDiscountLog(partialDraftItem, partialDraftItem.OriginalPrice, string.Empty);
                                currectOriginalPrice = partialDraftItem.Price;
                            }

                            // The per-unit discount times the quantity is rounded to the
                            // configured number of decimals, with midpoints going away from zero.
                            appliedDiscount += decimal.Round(this.applicator.Apply(partialDraftItem, (int)this.Discount, this.discount.Id, this.discount.Percent, allowDiscountOnRegularDiscount: false) * quantitySum, RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);

                            if (currectOriginalPrice > 0)
                            {
                                try
                                {
                                    off = 100 - ((partialDraftItem.Fiscal.Price * 100) / currectOriginalPrice);
                                    if (off > 0)
                                    {
                                        partialDraftItem.Off = off;
                                        partialDraftItem.DiscountPercent = off;
                                        partialDraftItem.Fiscal.DiscountPercent = off;
                                    }

                                }
                                catch { }
                                partialDraftItem.AddDaftItemDiscountLog(partialDraftItem, currectOriginalPrice, string.Empty);
                            }

                            // A split always uses up the whole remaining quota.
                            quantitySum = 0;
                        }
                        else
                        {
                            if (item.OriginOff != 0)
                            {
                                item.AddDaftItemDiscountLog(item, item.OriginalPrice, string.Empty);
                                currectOriginalPrice = item.Price;
                            }

                            appliedDiscount += decimal.Round(this.applicator.Apply(item, (int)this.Discount, this.discount.Id, this.discount.Percent, allowDiscountOnRegularDiscount: false) * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);

                            if (currectOriginalPrice > 0)
                            {
                                try
                                {
                                    off = 100 - ((item.Fiscal.Price * 100) / currectOriginalPrice);
                                    if (off > 0)
                                    {
                                        item.Off = off;
                                        item.DiscountPercent = off;
                                        item.Fiscal.DiscountPercent = off;
                                    }

                                }
                                catch { }
                                item.AddDaftItemDiscountLog(item, currectOriginalPrice, string.Empty);
                            }

                            // A fractional count is rounded up, so each line uses at least one
                            // whole unit of the quota.
                            quantitySum -= (int)System.Math.Ceiling(item.Count);
                        }

                        // The walk stops as soon as the quota is exactly used up. Otherwise the
                        // next, differently priced item is considered.
                        if (quantitySum == 0)
                        {
                            break;
                        }
                    }
                }

                // The split-off item joins the draft only after the walk over this group's items
                // has finished.
                if (partialDraftItem != null)
                {
                    draft.Items.Add(partialDraftItem);
                }

                // The group's rounded discount is taken off the draft total before the next group
                // is processed.
                draft.Items.Total -= appliedDiscount;
                totalAppliedDiscount += appliedDiscount;
            }

            this.host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);

            draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(discountType, totalAppliedDiscount, this.discount.LoyaltyConditioned));

            return totalAppliedDiscount;
        }
    }
}

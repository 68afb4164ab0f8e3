/*
 * Applies a card percentage discount to the eligible items of a draft and lowers the draft total
 * by the amount saved. It records the total before the discount and the accumulated discount
 * amount for later reading.
 */
using System;
using System.Linq;
using Albeno.Pos.Discounts;

namespace Albeno.Pos
{
    class InternalCardDiscountManager
    {
        readonly IDiscountApplicator applicator;

        decimal totalBefore;
        decimal appliedTotal;

        public InternalCardDiscountManager()
        {
            // Uses the percent applicator from the factory, but Apply computes prices itself and
            // does not call it.
            applicator = new DiscountApplicatorFactory().Create(ValueApplicationType.Percent);
        }

        public void Apply(Draft draft, decimal percent, bool higher, int cardId)
        {
            // Recorded even when percent is 0, so TotalBefore reflects the latest call.
            totalBefore = draft.Items.Total;

            if (percent == 0)
                return;

            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Applying card discount using percent = {0}, higher = {1}, cardId = {2}", percent, higher, cardId);
            decimal tmpPrice = 0;
            foreach (DraftItem draftItem in draft.Items)
            {
                if (draftItem.DiscountBlockType == DiscountBlockType.None)
                {
                    // Items qualify only when no discount block is set and either no discount
                    // origin is recorded (OriginOff 0) or DiscountExceptionManager allows it.
                    if (draftItem.OriginOff == 0 || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(draftItem))
                    {
                        // With higher set, the card percent replaces an existing discount only
                        // when it is strictly larger.
                        if (!higher || percent > draftItem.DiscountPercent)
                        {
                            // decimal.Round with two places uses banker's rounding. For example,
                            // 9.99 at 10 percent gives 8.991 and then 8.99.
                            tmpPrice =  decimal.Round(draftItem.OriginalPrice * (1 - percent / 100), 2);
                            // A price that would drop to zero or below (percent 100 or more)
                            // leaves the item unchanged.
                            if (tmpPrice > 0)
                            {
                                draftItem.PersistDiscount = true;
                                draftItem.OriginOff = 4;
                                draftItem.DiscountId = cardId;
                                draftItem.DiscountPercent = percent;
                                draftItem.Off = percent;
                                draftItem.Fiscal.DiscountPercent = percent;
                                draftItem.Fiscal.Price = tmpPrice;

                                // Adds the per-line saving, rounded with the printer's decimal
                                // setting. With two decimals and Count 2, 19.98 minus 17.98 adds
                                // 2.00. Apply never zeroes appliedTotal, so repeated calls add to
                                // the earlier sum.
                                appliedTotal += decimal.Round(draftItem.OriginalPrice * draftItem.Count,
                                        Albeno.Pos.Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) -
                                           decimal.Round(draftItem.Fiscal.Price * draftItem.Count,
                                        Albeno.Pos.Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                                if (Logger.Log.IsDebugEnabled)
                                    Logger.Log.DebugFormat("Discount has been applied on {0}", draftItem);
                            }
                            else if (Logger.Log.IsDebugEnabled)
                                Logger.Log.DebugFormat("Discount has not been applied (price was {0}) on {1}", tmpPrice, draftItem);
                        }
                    }
                }
            }

            if (Logger.Log.IsDebugEnabled)
                Logger.Log.DebugFormat("Card discount has been applied with amount {0}", appliedTotal);

            draft.Items.Total -= appliedTotal;
        }

        public decimal TotalBefore
        {
            get { return totalBefore; }
        }

        public decimal AppliedTotal
        {
            get { return appliedTotal; }
            set { appliedTotal = value; }
        }
    }
}

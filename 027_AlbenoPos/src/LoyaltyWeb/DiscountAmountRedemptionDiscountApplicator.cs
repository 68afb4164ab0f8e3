/*
 * Applies a fixed-amount redemption to a draft item. It marks the discount for persisting and
 * records its origin and id. It turns the amount into a percentage of item.Price for all three
 * percent fields, sets the fiscal price to item.Price minus the amount, and returns the amount.
 */
using Albeno.Pos.Discounts;

namespace Albeno.Pos.LoyaltyWeb
{
    class DiscountAmountRedemptionDiscountApplicator : IDiscountApplicator
    {
        public decimal Apply(DraftItem item, int discountOrigin, int discountId, decimal discountValue, bool allowDiscountOnRegularDiscount)
        {
            item.PersistDiscount = true;
            item.OriginOff = discountOrigin;
            item.DiscountId = discountId;
            // Example: price 200 and amount 50 give 25 percent. A zero price throws
            // DivideByZeroException.
            item.DiscountPercent = 100 * discountValue / item.Price;
            item.Off = 100 * discountValue / item.Price;
            item.Fiscal.DiscountPercent = 100 * discountValue / item.Price;
            item.Fiscal.Price = item.Price - discountValue;

            return discountValue;
        }
    }
}

/*
 * Applies a discount to a DraftItem and returns a decimal.
 */
namespace Albeno.Pos.Discounts {
    internal interface IDiscountApplicator {
        decimal Apply(DraftItem item, int discountOrigin, int discountId, decimal discountValue, bool allowDiscountOnRegularDiscount);
    }
}

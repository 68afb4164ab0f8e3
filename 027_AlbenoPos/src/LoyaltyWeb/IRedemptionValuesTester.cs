/*
 * Redemption tester price and value, an IsRedemtionPossible flag, the value before, the
 * before-discount values and a RedemptionType. DifferenceDiscountAmount alone is get-only.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    interface IRedemptionValuesTester
    {
        decimal RedemptionPriceTester { get; set; }
        decimal RedemptionValueTester { get; set; }
        bool IsRedemtionPossible { get; set; }
        decimal RedemptionValueBefore { get; set; }

        decimal DifferenceDiscountAmount { get; }

        IRedemptionValuesBeforeDiscount RedemptionValuesBeforeDiscount { get; set; }
        RedemptionType RedemptionType { get; set; }
    }
}

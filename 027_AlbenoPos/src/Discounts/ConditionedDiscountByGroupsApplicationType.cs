/*
 * Explicit, non-contiguous values with no zero member, so the default value names nothing; by
 * value, ApplyOnApplicationAllQuantity (3989) sorts after ApplyOnApplication (3602).
 */
namespace Albeno.Pos.Discounts {
    internal enum ConditionedDiscountByGroupsApplicationType {
        PercentOnCondition              = 3600,
        ScalableOnCondition             = 3601,
        ApplyOnApplication              = 3602,
        ApplyOnApplicationAllQuantity   = 3989,
        AmountValueOnCondition          = 5875,
        FixedPriceOnCondition           = 5876,
    }
}

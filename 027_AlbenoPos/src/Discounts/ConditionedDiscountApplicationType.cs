/*
 * Percent is 0 and the default; Amount is 1.
 */
namespace Albeno.Pos.Discounts {
    public enum ConditionedDiscountApplicationType {
        Percent,
        Amount
    }
}

/*
 * Implicit values 0 to 2; Unknown is the default.
 */
namespace Albeno.Pos.Discounts {
    internal enum AdditionalConditionType {
        Unknown,
        TradeItem,
        TradeItemGroup,
    }
}

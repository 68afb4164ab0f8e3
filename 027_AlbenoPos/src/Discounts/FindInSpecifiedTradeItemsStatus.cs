/*
 * Explicit values 0 to 2; StatusFalse is the default.
 */
namespace Albeno.Pos.Discounts {
    internal enum FindInSpecifiedTradeItemsStatus {
        StatusFalse = 0,
        StatusTrue = 1,
        StatusFalseQuantity = 2,
    }
}

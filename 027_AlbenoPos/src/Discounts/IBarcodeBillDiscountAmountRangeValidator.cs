/*
 * NotValid returns a bool and Message a string; neither takes input.
 */
namespace Albeno.Pos.Discounts {
    internal interface IBarcodeBillDiscountAmountRangeValidator {
        bool NotValid();

        string Message { get; }
    }
}

/*
 * Contract that maps one byte input to a computed byte result.
 */
namespace Albeno.Pos.Validation {
    internal interface IDigitCalculator {
        byte Calculate(byte input);
    }
}

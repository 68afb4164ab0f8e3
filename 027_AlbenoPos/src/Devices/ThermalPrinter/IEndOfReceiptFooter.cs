/*
 * Read-only item count and two POS number strings.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    internal interface IEndOfReceiptFooter {
        int ItemsCount { get; }
        string InternalPosNumber { get; }
        string FiscalPosNumber { get; }
    }
}

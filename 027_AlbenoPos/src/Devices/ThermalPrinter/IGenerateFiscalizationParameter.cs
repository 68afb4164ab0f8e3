/*
 * Exposes the receipt id generator to use.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    internal interface IGenerateFiscalizationParameter{
        IGenerateFiscalizationReceiptId GenerateReceipt { get; }

    }
}

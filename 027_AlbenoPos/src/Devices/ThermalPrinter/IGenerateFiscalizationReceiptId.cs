/*
 * Generate returns a string id and GetFiscalReceipt an int; both take a suggest flag.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    using Albeno.Pos.Hosts;

    internal interface IGenerateFiscalizationReceiptId {
        string Generate(bool suggest);
        int GetFiscalReceipt(bool suggest);

    }
}

/*
 * Thermal is 0 and the default; FiscalMNE is 1.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    internal enum ReceiptFormatSectionType {
        Thermal = 0,

        FiscalMNE = 1,

    }

}

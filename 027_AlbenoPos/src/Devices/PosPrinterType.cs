/*
 * Implicit values 0 to 2; Fiscal is the default.
 */
namespace Albeno.Pos.Devices {
    internal enum PosPrinterType {
        Fiscal,
        Thermal,
        ThermalSerial
    }
}

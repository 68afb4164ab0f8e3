/*
 * Maps a printer configuration to a POS printer type by the interface it implements, falling back
 * to Thermal.
 */
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
    internal class PosPrinterTypeFactory
    {
        internal PosPrinterType GetPosPrinterType(IPrinterConfiguration printerConfiguration)
        {
            // This is tested first, so a configuration that implements both interfaces counts as
            // ThermalSerial.
            if (printerConfiguration is IThermalPrinterSerialConfiguration)
            {
                return PosPrinterType.ThermalSerial;
            }
            if (printerConfiguration is IFiscalPrinterConfiguration)
            {
                return PosPrinterType.Fiscal;
            }

            return PosPrinterType.Thermal;
        }
    }
}

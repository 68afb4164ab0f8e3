/*
 * Do-nothing fiscalizer: ValidateInitialization always returns null, so initialization reports no
 * errors and contacts no device.
 */
using ESIR_API.Hosts;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
    internal class PrinterFiscalizatiorNull : IThermalPrinterSerialFiscalizatior
    {
        #region Interface IThermalPrinterSerialFiscalizatior
        public Errors ValidateInitialization()
        {
            return null;
        }
        #endregion
    }
}

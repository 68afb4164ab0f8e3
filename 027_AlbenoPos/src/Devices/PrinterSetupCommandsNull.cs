/*
 * Setup commands for printers that need none: SetDens and SetCodePageCyr always return null. Only
 * SetAline can yield bytes, passed through from the wrapped alignment object, which may itself
 * return null.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Devices
{
    class PrinterSetupCommandsNull : IPrinterSetupCommands
    {
        private IPrinterSetupCommandsAlign58 printerSetupCommandsAlign58;
        
        internal PrinterSetupCommandsNull(IPrinterSetupCommandsAlign58 printerSetupCommandsAlign58)
        {
            this.printerSetupCommandsAlign58 = printerSetupCommandsAlign58;
        }

        #region IPrinterSetupCommands Members

        public byte[] SetDens()
        {
            return null;
        }

        public byte[] SetCodePageCyr()
        {
            return null;
        }

        public byte[] SetAline()
        {
            return this.printerSetupCommandsAlign58.SetAline();
        }

        #endregion
    }
}

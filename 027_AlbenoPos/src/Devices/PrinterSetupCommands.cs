/*
 * Printer setup command set for real printers. Density and Cyrillic code-page bytes come from
 * PrinterCommands, with the code page chosen by protocolType, while alignment is left to the
 * wrapped IPrinterSetupCommandsAlign58.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Devices
{
    class PrinterSetupCommands : IPrinterSetupCommands
    {
        private readonly IPrinterSetupCommandsAlign58 printerSetupCommandsAlign58;
        private readonly ProtocolType protocolType;

        internal PrinterSetupCommands(IPrinterSetupCommandsAlign58 printerSetupCommandsAlign58, ProtocolType protocolType)
        {
            this.printerSetupCommandsAlign58 = printerSetupCommandsAlign58;
            this.protocolType = protocolType;
        }

        #region IPrinterSetupCommands Members

        public byte[] SetDens()
        {
            return PrinterCommands.SetDens();
        }

        public byte[] SetCodePageCyr()
        {
            return PrinterCommands.SetCodePageCyr(protocolType);
        }

        /// <summary>
        /// Returns null when the wrapped object was built without a command, which is what the
        /// factory does for widths other than Size57.
        /// </summary>
        public byte[] SetAline()
        {
            return this.printerSetupCommandsAlign58.SetAline();
        }

        #endregion
    }
}

/*
 * Fallback QR generator for protocols other than Ncr and Epson. Symbol bytes come from the
 * injected command and the left margin from the injected IPadStringMargin. Printer setup comes
 * from a PrinterSetupCommandsNull around the alignment object, so density and code page are always
 * null.
 */
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Devices
{
    class QrCodeBase : IQrCodeGenerator
    {
        private IQrCodeCommand qrCodeCommand;
        private IPadStringMargin padStringMargin;
        private IPrinterSetupCommands printerSetupCommands;

        internal QrCodeBase(IQrCodeCommand qrCodeCommand, IPadStringMargin padStringMargin, IPrinterSetupCommandsAlign58 printerSetupCommandsAlign58)
        {
            this.qrCodeCommand = qrCodeCommand;
            this.padStringMargin = padStringMargin;
            this.printerSetupCommands = new PrinterSetupCommandsNull(printerSetupCommandsAlign58);
        }

        #region IQrCodeGenerator

        public void Append(IByteArrayBuilder builder, string buffer)
        {
            qrCodeCommand.Append(builder, buffer);
        }

        /// <summary>
        /// Adds nothing to the builder, unlike the Epson and Ncr generators, which write the row as
        /// given.
        /// </summary>
        public void AppendAdditionalRow(IByteArrayBuilder builder, string buffer)
        {
        }

        public CodePageCyrillicType CodePageType
        {
            get { return CodePageCyrillicType.Base; }
        }

        public string PadStringMargin
        {
            get { return padStringMargin.PadStringMargin; }
        }

        public IPrinterSetupCommands PrinterSetupCommands
        {
            get { return printerSetupCommands; }
        }

        #endregion
    }
}

/*
 * QR generator for Ncr printers: symbol bytes come from the injected command and the margin is
 * always empty. The setup commands return null for density, code page and alignment, since the
 * alignment object is built without a command.
 */
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;


namespace Albeno.Pos.Devices
{
    class QrCodeNcr : IQrCodeGenerator
    {
        private IQrCodeCommand qrCodeCommand;
        private IPadStringMargin padStringMargin;
        private IPrinterSetupCommands printerSetupCommands;

        internal QrCodeNcr(IQrCodeCommand qrCodeCommand)
        {
            this.qrCodeCommand = qrCodeCommand;
            this.padStringMargin =  new PadStringMarginCenter(0);
            this.printerSetupCommands = new PrinterSetupCommandsNull(new PrinterSetupCommandsAlign58());
        }

        #region IQrCodeGenerator

        public void Append(IByteArrayBuilder builder, string buffer)
        {
            qrCodeCommand.Append(builder, buffer);
        }

        /// <summary>
        /// Writes the row unchanged, leaving any line break to the caller.
        /// </summary>
        public void AppendAdditionalRow(IByteArrayBuilder builder, string buffer)
        {
            builder.Append(buffer);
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

/*
 * QR generator for Epson printers, configured by paper width and protocol. The margin is four
 * spaces on Size80 and empty on other widths. The setup commands give real density and code-page
 * bytes for protocolType, with the alignment bytes from PrinterCommands.SetCodeEpsonAline58 used
 * only on Size57 paper and null on other widths.
 */
using System.IO;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Devices
{
    class QrCodeEpson : IQrCodeGenerator
    {
        private IQrCodeCommand qrCodeCommand;
        private IPadStringMargin padStringMargin;
        private IPrinterSetupCommands printerSetupCommands;

        internal QrCodeEpson(IQrCodeCommand qrCodeCommand, ThermalPrinterPaperWidth paperSize, ProtocolType protocolType)
        {
            this.qrCodeCommand = qrCodeCommand;
            this.padStringMargin = new PadStringMarginFactory().Create(paperSize);

            this.printerSetupCommands = new PrinterSetupCommands(new PrinterSetupCommandsAlign58Factory().Create(
                paperSize, PrinterCommands.SetCodeEpsonAline58()), protocolType);
        }

        #region IQrCodeGenerator

        public void Append(IByteArrayBuilder builder, string buffer)
        {
            qrCodeCommand.Append(builder, buffer);
        }

        /// <summary>
        /// Writes the row as given, with no line break added.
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

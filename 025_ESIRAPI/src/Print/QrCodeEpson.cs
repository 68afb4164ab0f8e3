/*
 * Builds the QR generator for Epson printers. The injected command writes the symbol, the margin
 * follows the paper size, and the setup commands are the real density and code page arrays. The
 * alignment command is the Epson one on Size32 paper and null otherwise. Extra rows are appended
 * to the builder as plain text.
 */
namespace ESIR_API.Print
{
    internal class QrCodeEpson : IQrCodeGenerator
    {
        private IQrCodeCommand qrCodeCommand;
        private IPadStringMargin padStringMargin;
        private IPrinterSetupCommands printerSetupCommands;

        internal QrCodeEpson(IQrCodeCommand qrCodeCommand, Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum paperSize)
        {
            this.qrCodeCommand = qrCodeCommand;
            // For example, Size32 gives no margin and a SetAline that returns the Epson array,
            // while Size42 gives a four-space margin and a null SetAline.
            padStringMargin = new PadStringMarginFactory().Create(paperSize);
            printerSetupCommands = new PrinterSetupCommands(new PrinterSetupCommandsAlign58Factory().Create(paperSize, PrinterCommands.SetCodeEpsonAline58()));
        }
        public void Append(IByteArrayBuilder builder, string buffer)
        {
            qrCodeCommand.Append(builder, buffer);
        }
        public void AppendAdditionalRow(IByteArrayBuilder builder, string buffer)
        {
            builder.Append(buffer);
        }

        public CodePageCyrillicType CodePageType
        {
            get 
            {
                return CodePageCyrillicType.Base;
            }
        }

        public string PadStringMargin
        {
            get
            {
                return padStringMargin.PadStringMargin;
            }
        }

        public IPrinterSetupCommands PrinterSetupCommands
        {
            get
            {
                return printerSetupCommands;
            }
        }
    }
}

/*
 * Holds the fallback QR generator, used for any type other than Ncr and Epson, and the command
 * that writes its QR bytes. QrCodeBase forwards Append to the injected command and adds nothing
 * for extra rows. It always exposes PrinterSetupCommandsNull, so density and code page come back
 * null. QrCodeCommandBase writes an initialize block, two fixed blocks, the data behind a header
 * that carries its pL/pH, and a print block, and it centers the symbol only on Size42 paper.
 */
namespace ESIR_API.Print
{
    internal class QrCodeBase : IQrCodeGenerator
    {
        private IQrCodeCommand qrCodeCommand;
        private IPadStringMargin padStringMargin;
        private IPrinterSetupCommands printerSetupCommands;

        internal QrCodeBase(IQrCodeCommand qrCodeCommand, IPadStringMargin padStringMargin, IPrinterSetupCommandsAlign58 printerSetupCommandsAlign58)
        {
            this.qrCodeCommand = qrCodeCommand;
            this.padStringMargin = padStringMargin;
            printerSetupCommands = new PrinterSetupCommandsNull(printerSetupCommandsAlign58);
        }

        public void Append(IByteArrayBuilder builder, string buffer)
        {
            qrCodeCommand.Append(builder, buffer);
        }

        /// <summary>
        /// Unlike the Epson and Ncr generators, this one drops extra rows instead of appending them
        /// as text.
        /// </summary>
        public void AppendAdditionalRow(IByteArrayBuilder builder, string buffer) { }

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

    internal class QrCodeCommandBase : IQrCodeCommand
    {
        /// <summary>
        /// The constructor always replaces this initializer value.
        /// </summary>
        private Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum paperSize = Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum.Size32;

        internal QrCodeCommandBase(Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum paperSize)
        {
            this.paperSize = paperSize;
        }

        public void Append(IByteArrayBuilder builder, string buffer)
        {
            AsciiThermalPrinterChar printerBuffer = new AsciiThermalPrinterChar(buffer);
            // pL and pH go into the header right before the data, so they are computed from the
            // same string that is appended below.
            byte pL = printerBuffer.BufferpL();
            byte pH = printerBuffer.BufferpH();

            builder.Append(new byte[]{
                        0x1B, 0x40,         //ESC @ Initialize printer (for OsTeh printer)
                        0x0A,               // print
                            0x1D, 0x28, 0x6B, 0x30, 0x67, 0x04        //GS ( k pL pH 67 n0 n1 n2 n3 (setting barcode)
                        });
            builder.Append(new byte[]{
                        29, 40, 107, 48, 105, 72           // GS ( k 48, 105, 
                        });

            byte[] qCodeSetup = new byte[] { 
                                            0x1D, 0x28, 0x6B, (byte)pL, (byte)pH,		// GS "(","k" pL pH cn fn
                                            0x31,                                 //Function 165 Number of setting
                                            0x50, 0x30
                                        };

            // On Size42 paper the symbol is centered; other sizes, such as Size32, get no
            // alignment bytes at all.
            if(paperSize == Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum.Size42)
            {
                builder.Append(new byte[] { 0x1B, 0x61, 0x01 });// ESC a n, up aline center
            }

            // qCodeSetup is built above but appended only after the optional centering, so the
            // header and the data stay next to each other.
            builder.Append(qCodeSetup);
            builder.Append(buffer);
            builder.Append(new byte[]{
                        0x1D, 0x28, 0x6B, 0x30, 0x81, 0x1B, 0x4A, 0xC8     //Function 81 Print QR Code
                        });

            // Uses the same condition as the centering, so the alignment set for Size42 is always
            // undone after the print block.
            if (paperSize == Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum.Size42)
                builder.Append(new byte[] { 0x1B, 0x61, 0x00 });// ESC a n, resetujem aline center
        }
    }
}

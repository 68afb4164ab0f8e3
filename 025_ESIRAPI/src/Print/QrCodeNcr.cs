/*
 * Provides the Ncr QR generator and the QR command that the Ncr and Epson generators share.
 * QrCodeNcr has an empty margin and setup commands that are all null; it forwards Append to the
 * injected command and appends extra rows as text. QrCodeCommandNcr writes, in order: optional
 * centering, the cancelDoupleStruck bytes, three fixed setting blocks, the store header with the
 * data, the print block, the alignment reset, and cancelDoupleStruck again.
 */
namespace ESIR_API.Print
{
    internal class QrCodeNcr : IQrCodeGenerator
    {
        private IQrCodeCommand qrCodeCommand;
        private IPadStringMargin padStringMargin;
        private IPrinterSetupCommands printerSetupCommands;

        internal QrCodeNcr(IQrCodeCommand qrCodeCommand)
        {
            this.qrCodeCommand = qrCodeCommand;
            // Unlike QrCodeEpson, the margin and alignment here do not depend on paper size.
            padStringMargin = new PadStringMarginCenter(0);
            printerSetupCommands = new PrinterSetupCommandsNull(new PrinterSetupCommandsAlign58());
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

    internal class QrCodeCommandNcr : IQrCodeCommand
    {
        /// <summary>
        /// When true, the symbol is wrapped in the center and reset-alignment commands;
        /// QrCodeGeneratorFactory passes true for both Ncr and Epson.
        /// </summary>
        private bool center = false;

        internal QrCodeCommandNcr(bool center)
        {
            this.center = center;
        }

        public void Append(IByteArrayBuilder builder, string buffer)
        {
            AsciiThermalPrinterChar printerBuffer = new AsciiThermalPrinterChar(buffer);
            // Only the data block takes its pL and pH from the buffer, because its length varies;
            // every other block has them fixed.
            byte pL = printerBuffer.BufferpL();
            byte pH = printerBuffer.BufferpH();

            // In each fixed block, the byte in the pL position equals the number of bytes after
            // pH. Here it is 4, for 0x31, 0x41, 0x32 and 0x00; the size, error-correction and
            // print blocks use 3. Adding a parameter byte to a block therefore means raising that
            // block's value.
            byte[] qCodeSetupQR = new byte[] { 
                                            0x1D, 0x28, 0x6B, 0x04, 0x00,		// GS "(","k" pL pH cn fn
                                            0x31,                               //Function 165 Number of setting
                                            0x41, 0x32, 0x00
                                        };


            byte[] qCodeSize = new byte[] { 
                                            0x1D, 0x28, 0x6B, 0x03, 0x00,		// GS "(","k" pL pH cn fn
                                            0x31,                               //Function 165 Number of setting
                                            0x43, 0x03		                    //size 01-15 (BirchPrinter Size=14 is max)
                                        };

            byte[] qCodeErrorCor = new byte[] { 
                                            0x1D, 0x28, 0x6B, 0x03, 0x00,		// GS "(","k" pL pH cn fn
                                            0x31,                               //Function 165 Number of setting
                                            0x45, 0x31	                        //Correction level 31 = M - 15%-25% correction
                                        };

            byte[] qCodeSetup = new byte[] { 
                                            0x1D, 0x28, 0x6B, (byte)pL, (byte)pH,		// GS "(","k" pL pH cn fn
                                            0x31,                                 //Function 165 Number of setting
                                            0x50, 0x30
                                        };

            byte[] qPrint = new byte[] { 
                                            0x1D, 0x28, 0x6B, 0x03, 0x00,		// GS "(","k" pL pH cn fn
                                            0x31,                                 //Function 165 Number of setting
                                            0x51, 0x30	                        //Print of symbol 80 = 05 (0.05in) bar
                                        };

            if (center)
            {
                builder.Append(PrinterCommands.SetPrintAllignCenter());
            }

            // Appended both before the settings and at the very end, so the same bytes frame the
            // symbol on each side.
            byte[] cancelDoupleStruck = { 0x1B, 0x3D, 0x01 };

            builder.Append(cancelDoupleStruck);
            builder.Append(qCodeSetupQR);
            builder.Append(qCodeSize);
            builder.Append(qCodeErrorCor);

            // The data follows its store header with nothing in between, and qPrint is appended
            // only after the data.
            builder.Append(qCodeSetup);
            builder.Append(buffer);
            builder.Append(qPrint);

            // Uses the same condition as the centering, so the alignment is always reset whenever
            // it was set.
            if (center)
            {
                builder.Append(PrinterCommands.ResetPrintAllign());
            }

            builder.Append(cancelDoupleStruck);
        }
    }
}

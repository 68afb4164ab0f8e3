/*
 * Writes the QR sequence used by both the Ncr and Epson generators: optional centring, fixed
 * parameter commands, a store header with length bytes taken from the buffer, the buffer itself,
 * then a closing command. The symbol size byte is chosen per buffer by the injected
 * IQrCodeSizeByte. The cmdNcrSetFullSize bytes are sent both first and last.
 */
using AsciiThermalPrinterChar = ESIR_API.Print.AsciiThermalPrinterChar;
using System.Linq;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Devices
{
    class QrCodeCommandNcr : IQrCodeCommand
    {
        private bool center;
        private readonly IQrCodeSizeByte qrCodeSize;

        internal QrCodeCommandNcr(bool center, IQrCodeSizeByte qrCodeSize)
        {
            this.center = center;
            this.qrCodeSize = qrCodeSize;
        }

        #region IQrCodeCommand

        public void Append(IByteArrayBuilder builder, string buffer)
        {
            AsciiThermalPrinterChar asciiPrinterChar = new AsciiThermalPrinterChar(buffer);
			byte pL = asciiPrinterChar.BufferpL();
            byte pH = asciiPrinterChar.BufferpH();

            // In each fixed command the pL pH pair equals the count of bytes after it: 4 here and
            // 3 in the commands that follow.
            byte[] cmdQrCodeSetSize = new byte[] { 0x1D, 0x28, 0x6B, // GS  (  k
                                                  0x04, 0x00, // pL pH
			                                      0x31, 0x41, 
			                                      0x32, 0x00 }; // size 

            byte[] cmdNcrQrCodeSymbol = new byte[] { 0x1D, 0x28, 0x6B, 
			                                      0x03, 0x00, // pL pH
			                                      0x31, 0x43,  
			                                      0x00 }; // size

            // Only byte 7 varies, so a different QR size needs only a different IQrCodeSizeByte.
            cmdNcrQrCodeSymbol[7] = qrCodeSize.SetSize(buffer);

            byte[] cmdNcrQrCodeErrorCorrectionLevel = new byte[] { 0x1D, 0x28, 0x6B, 
                                                                   0x03, 0x00, // p1 p2
                                                                   0x31, 0x45, 
                                                                   0x31 };

            byte[] cmdQrCodeSymbol = new byte[] { 0x1D, 0x28, 0x6B, 
			                                      0x03, 0x00, // pL pH
			                                      0x31, 0x50, 
                                                  0x30 };

            byte[] cmdQrCodeAdditional = new byte[] { 0x1D, 0x28, 0x6B, 
			                                          0x03, 0x00, // PL pH
			                                          0x31, 0x51, 
                                                      0x30 };

            // Only the store header gets length bytes from the buffer; the other commands keep
            // their fixed pairs.
            cmdQrCodeSymbol[3] = pL;
            cmdQrCodeSymbol[4] = pH;

            // The centre command and ResetPrintAllign depend on the same flag, so a reset is sent
            // only when centring was set.
            if(center)
            {
                builder.Append(PrinterCommands.SetPrintAllignCenter());
            }

            byte[] cmdNcrSetFullSize = new byte[] { 0x1B, 0x3D, 0x01 };
			builder.Append(cmdNcrSetFullSize);
            builder.Append(cmdQrCodeSetSize);
            builder.Append(cmdNcrQrCodeSymbol);
            builder.Append(cmdNcrQrCodeErrorCorrectionLevel);
            // Order matters: the parameter commands precede the store header, the data must follow
            // that header directly, and cmdQrCodeAdditional comes after the data.
            builder.Append(cmdQrCodeSymbol);
            builder.Append(buffer);
            builder.Append(cmdQrCodeAdditional);

            if(center)
            {
                builder.Append(PrinterCommands.ResetPrintAllign());
            }

            builder.Append(cmdNcrSetFullSize);
        }
        #endregion
    }
}

/*
 * Writes the QR command sequence for generic printers: fixed setup and parameter bytes, a store
 * header carrying length bytes derived from the buffer, the raw buffer text, then a closing
 * trailer. Only Size80 paper adds the three-byte commands before and after the symbol data.
 */
using AsciiThermalPrinterChar = ESIR_API.Print.AsciiThermalPrinterChar;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Devices
{
    class QrCodeCommandBase : IQrCodeCommand
    {
        /// <summary>
        /// The Size57 default never survives, since the only constructor overwrites it.
        /// </summary>
        ThermalPrinterPaperWidth paperSize = ThermalPrinterPaperWidth.Size57;

        internal QrCodeCommandBase(ThermalPrinterPaperWidth paperSize)
        {
            this.paperSize = paperSize;
        }

        #region IQrCodeCommand

        public void Append(IByteArrayBuilder builder, string buffer)
        {
            AsciiThermalPrinterChar asciiPrinterChar = new AsciiThermalPrinterChar(buffer);
            byte pL = asciiPrinterChar.BufferpL();
            byte pH = asciiPrinterChar.BufferpH();

            builder.Append(new byte[]
                                           { 0x1B, 0x40, 0x0A, 0x1D, 0x28, 0x6B,
                                           0x30, 0x67, 0x04 });
            builder.Append(new byte[] { 0x1D, 0x28, 0x6B, 0x30, 0x69, 0x48 });

            byte[] cmdQrCodeSymbol = new byte[] { 0x1D, 0x28, 0x6B, 0x00, 0x00,
                                           0x31, 0x50, 0x30 };
            // pL and pH replace the two zero placeholders at positions 3 and 4, and the buffer
            // must be appended straight after this header for the count to match.
            cmdQrCodeSymbol[3] = pL;
            cmdQrCodeSymbol[4] = pH;

            if (paperSize == ThermalPrinterPaperWidth.Size80)
            {
                builder.Append(new byte[]
                               { 0x1B, 0x61, 0x01 });
            }
            builder.Append(cmdQrCodeSymbol);
            builder.Append(buffer);
            builder.Append(new byte[] { 0x1D, 0x28, 0x6B, 0x30, 0x81, 0x1B, 0x4A, 0xC8 });

            if (paperSize == ThermalPrinterPaperWidth.Size80)
            {
                builder.Append(new byte[]
                                { 0x1B, 0x61, 0x00 });
            }
        }

        #endregion
    }
}

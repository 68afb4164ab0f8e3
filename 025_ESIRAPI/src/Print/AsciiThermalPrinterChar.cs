
namespace ESIR_API.Print
{
    /// <summary>
    /// HXP-A58 thermal printer
    /// Se koristi za generisanje qr koda na ESIR uredjajima
    /// </summary>
    public class AsciiThermalPrinterChar  
    {
        /// <summary>
        /// A QR command starts with GS ( k, which is 0x1D 0x28 0x6B.
        /// </summary>
        public const byte GroupSeparator = 0x1D;
        public const byte SecondByte = 0x28;
        public const byte ThirdByte = 0x6B;
        public const byte EndOfTransmission = 0x04;
        public const byte Null = 0x00;
        public const byte ByteThirtyOne = 0x31;
        public const byte ByteThree = 0x03;
        public const byte ByteThirty = 0x30;
        public const byte ByteThirtyTwo = 0x32;
        public const byte ByteForthyOne = 0x41; //QR code, model
        public const byte ByteForthyThree = 0x43; //QR code, size
        public const byte ByteForthyFive = 0x45; //QR code, error
        public const byte ByteFifthy = 0x50; // I. QR code
        public const byte ByteFifthyOne = 0x51; // II. QR code

        private int bufferLen;
        /// <summary>
        /// The command length counts the data plus 3 header bytes. It is sent as a low byte and a
        /// high byte.
        /// </summary>
        private int offset = 3;
        private int divider = 256;

        public AsciiThermalPrinterChar(string buffer)
        {
            // Length counts chars, so it equals the byte count only for text that encodes to one
            // byte per char.
            bufferLen = buffer.Length + offset;
        }
        
        /// <summary>
        /// Example: a 300-char buffer gives 303, so pL = 47 and pH = 1. Above 65535, pH wraps when
        /// cast to byte.
        /// </summary>
        public byte BufferpL()
        {
            return (byte) (bufferLen % this.divider);
        }
        
        public byte BufferpH()
        {
            return (byte)(bufferLen / this.divider);
        }
    }
}

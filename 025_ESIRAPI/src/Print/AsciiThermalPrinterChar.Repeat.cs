namespace ESIR_API.Print
{
    public class AsciiThermalPrinterChar
    {
        /// <summary>
        /// Funkcija za štampu QR koda
        /// </summary>
        public const byte GroupSeparator = 29; // GS -> "<GS>"
        public const byte SecondByte = 40;     // '(' -> "("
        public const byte ThirdByte = 107;     // 'k' -> "k"
        public const byte EndOfTransmission = 04; // EOT -> "<EOT>" - Četvrta funkcija - pFn = 4
        public const byte Null = 0;       // NUL -> <NUL>()
        public const byte ByteThirtyOne = 49; // '1'
        public const byte ByteThree = 03;
        public const byte ByteThirty = 48;  // '0'
        public const byte ByteForthyOne = 65;  // 'A'
        public const byte ByteThirtyTwo = 50; // '2'
        public const byte ByteForthyThree = 67;  // C
        public const byte ByteForthyFive = 69; // E
        public const byte ByteFifthy = 80; // P
        public const byte ByteFifthyOne = 81; // Q
        private int bufferLen = 0;
        /// <summary>
        /// Adds the three bytes that precede the data in the QR store command.
        /// </summary>
        private int offset = 3;
        private int divider = 256;

        /// <summary>
        /// Klasa za štampu QR koda
        /// </summary>
        /// <param name="buffer">URL koji će biti štampan</param>
        public AsciiThermalPrinterChar(string buffer)
        {
            // Length counts UTF-16 chars, so it matches the byte count only for single-byte text.
            // A null buffer throws here.
            bufferLen = buffer.Length + offset;
        }
        public byte BufferpL()
        {
            // Low byte first. A 300-char URL gives 303, so pL = 47 and pH = 1.
            return (byte)(bufferLen % divider);
        }

        public byte BufferpH()
        {
            // The cast drops bits above 255, so the pair holds lengths only up to 65535.
            return (byte)(bufferLen / divider);
        }

    }
}

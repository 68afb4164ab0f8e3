/*
 * Names each of the 32 ASCII control codes, 0 through 31, as a byte constant; because each is
 * const, its value is copied into any code that uses it when that code is compiled.
 */
namespace ESIR_API.Print
{
    public class AsciiTable
    {
        public const byte ACK = 6;
        public const byte BEL = 7;
        public const byte BS = 8;
        public const byte CAN = 24;
        /// <summary>
        /// CR followed by LF is the EOL pair that GenerateSlip puts between journal lines.
        /// </summary>
        public const byte CR = 0x0D;
        public const byte DC1 = 17;
        public const byte DC2 = 18;
        public const byte DC3 = 19;
        public const byte DC4 = 20;
        public const byte DLE = 16;
        public const byte EM = 25;
        public const byte ENQ = 5;
        public const byte EOT = 4;
        public const byte ESC = 27;
        public const byte ETB = 23;
        public const byte ETX = 3;
        public const byte FF = 12;
        public const byte FS = 28;
        /// <summary>
        /// 0x1D is the same byte that GenerateSlip.CutPaper writes as a literal instead of using
        /// this constant.
        /// </summary>
        public const byte GS = 29;
        public const byte LF = 0x0A;
        public const byte NAK = 21;
        public const byte NUL = 0;
        public const byte RS = 30;
        public const byte SI = 15;
        public const byte SO = 14;
        public const byte SOH = 1;
        public const byte STX = 2;
        public const byte SUB = 26;
        public const byte SYN = 22;
        public const byte TAB = 9;
        public const byte US = 31;
        public const byte VT = 11;
    }
}

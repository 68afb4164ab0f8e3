/*
 * Names the ASCII control characters as byte constants with their standard values, for building
 * printer command sequences. GS equals 29, the value CutPaper casts to char in GenerateSlip and
 * PrinterAction, and ESC equals 27, the value EpsonResetCommand uses.
 */
namespace ESIR_API.Print
{
    public class AsciiTable 
    {
        #region Control Codes
        
        /// <summary>
        /// These are const fields, so their values are copied into each assembly that uses them at
        /// compile time; changing one needs those assemblies rebuilt.
        /// </summary>
        public const byte ACK = 0x06;

        public const byte BEL = 0x07;

        public const byte BS = 0x08;

        public const byte CAN = 0x18;

        public const byte CR = 0x0D;

        public const byte DC1 = 0x11;

        public const byte DC2 = 0x12;

        public const byte DC3 = 0x13;

        public const byte DC4 = 0x14;

        public const byte DLE = 0x10;

        public const byte EM = 0x19;

        public const byte ENQ = 0x05;

        public const byte EOT = 0x04;

        public const byte ESC = 0x1B;

        public const byte ETB = 0x17;

        public const byte ETX = 0x03;

        public const byte FF = 0x0C;

        public const byte FS = 0x1C;

        public const byte GS = 0x1D;

        public const byte LF = 0x0A;

        public const byte NAK = 0x15;

        public const byte NUL = 0x00;

        public const byte RS = 0x1E;

        public const byte SI = 0x0F;

        public const byte SO = 0x0E;

        public const byte SOH = 0x01;

        public const byte STX = 0x02;

        public const byte SUB = 0x1A;

        public const byte SYN = 0x16;

        public const byte TAB = 0x09;

        public const byte US = 0x1F;

        public const byte VT = 0x0B;

        #endregion
    }
}

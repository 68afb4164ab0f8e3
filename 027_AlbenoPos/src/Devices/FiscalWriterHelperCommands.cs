namespace Albeno.Pos.Devices
{
    /// <summary>
    /// class to manage FiscalWriter
    /// </summary>
    public class FiscalWriterHelperCommands
    {
        /// <summary>
        /// id for bar code command
        /// </summary>
        public static byte BarCodeCommand = 0x54;

        /// <summary>
        /// id for additional text command
        /// </summary>
        public static byte TextCommand = 0x2a;
    }
}

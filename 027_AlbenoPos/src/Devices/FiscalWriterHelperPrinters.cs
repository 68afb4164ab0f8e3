namespace Albeno.Pos.Devices
{
    /// <summary>
    /// class to provide helper data
    /// set the Printer name 
    /// </summary>
    public class FiscalWriterHelperPrinters
    {
        /// <summary>
        /// printer model
        /// </summary>
        public static string FP600 = "fp600";

        /// <summary>
        /// printer model
        /// </summary>
        public static string GP550 = "gp550";

        /// <summary>
        /// printer model
        /// </summary>
        public static string NCR7199 = "ncr7199";

        /// <summary>
        /// printer model
        /// </summary>
        public static string ONLINEFISC_RS = "tmsrb";
    }
}

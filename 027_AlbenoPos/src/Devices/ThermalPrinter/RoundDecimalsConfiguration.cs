namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// How many decimals the till rounds and prints amounts to: two by default, four once on-line
    /// fiscalization is set up (Initialization). Read everywhere amounts are rounded or formatted.
    /// </summary>
    public static class RoundDecimalsConfiguration
    {
        private static RoundDecimals roundDecimals = RoundDecimals.Default;

        public static void Initialization(RoundDecimals value)
        {
            roundDecimals = value;
        }

        public static int NumberOfDecimals
        {
            get { return (int)roundDecimals; }
        }

        /// <summary>
        /// The numeric format for ToString, for example "N2".
        /// </summary>
        public static string StringFormatter
        {
            get { return "N" + NumberOfDecimals; }
        }

        /// <summary>
        /// The composite format of an amount column on the receipt, for example "{0:N2}".
        /// </summary>
        public static string ReceiptFormatterColumn
        {
            get { return "{0:" + StringFormatter + "}"; }
        }
    }
}

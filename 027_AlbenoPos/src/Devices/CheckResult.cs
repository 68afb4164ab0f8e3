namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Error codes Fp700mk answers with: entries of UI.Strings.List, the same numbers the sibling
    /// drivers (Fp550mk, Fp700cg, FpFX1300mk) write out as literals.
    /// </summary>
    internal static class CheckResult
    {
        /// <summary>Port not open or an argument rejected ("Error").</summary>
        public const int None = 0;
        /// <summary>Start on a printer already started, or the port could not be set up ("Serial comunication initialisation failure").</summary>
        public const int DeviceBusy = 20;
        /// <summary>The printer does not hold the item asked for.</summary>
        public const int Checked = 23;
        /// <summary>Sending or parsing a frame failed ("Fiscal printer communication error").</summary>
        public const int MessagingError = 25;
        /// <summary>No complete reply arrived ("Fiscal printer unavailable").</summary>
        public const int MessagingErrorNoResponse = 27;
        /// <summary>Firmware older than the driver needs ("Inapproproate fiscal printer firmware detected").</summary>
        public const int NotSupportedFunctionality = 28;
        /// <summary>Status byte 2 bit 0 set: paper missing.</summary>
        public const int WarningsFromFiscalPrinter = 30;
        /// <summary>The printer refused the command ("Fiscal printer didn’t perform necessary command").</summary>
        public const int ErrorsFromFiscalPrinter = 31;
        /// <summary>Start date after end date of a periodic report.</summary>
        public const int PeriodInvalid = 40;
        /// <summary>Cancel is not done on this printer.</summary>
        public const int Fp700mkCancelPayment = 222;
    }
}

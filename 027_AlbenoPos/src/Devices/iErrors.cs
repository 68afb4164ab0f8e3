namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Error codes Fp550mk_V2 answers with: entries of UI.Strings.List, the same numbers Fp550mk
    /// writes out as literals.
    /// </summary>
    internal static class iErrors
    {
        /// <summary>Port not open or an argument rejected ("Error").</summary>
        public const int ConnectionNotSetupOrDisconnected = 0;
        /// <summary>Start on a printer already started ("Serial comunication initialisation failure").</summary>
        public const int FiscalPrinterAlreadyConnected = 20;
        /// <summary>The printer does not hold the item asked for.</summary>
        public const int ItemNotProgramed = 23;
        /// <summary>Sending or parsing a frame failed ("Fiscal printer communication error").</summary>
        public const int ErrorTransmitting = 25;
        /// <summary>No complete reply arrived ("Fiscal printer unavailable").</summary>
        public const int ErrorReading = 27;
        /// <summary>Firmware older than the driver needs ("Inapproproate fiscal printer firmware detected").</summary>
        public const int FiscalPrinterSoftwareVersionNotCompatible = 28;
        /// <summary>Status byte 2 bit 0 set: paper missing.</summary>
        public const int FiscalMemoryNotFRMOrCorrupted = 30;
        /// <summary>The printer refused the command ("Fiscal printer didn’t perform necessary command").</summary>
        public const int FiscalMemoryProgramFlashError = 31;
        /// <summary>Start date after end date of a periodic report.</summary>
        public const int FiscalPrinterStatisticalPeriodProgramFailed = 40;
    }
}

namespace Albeno.Pos.Configurator.Devices.ThermalPrinter {
    using System.Globalization;

    /// <summary>
    /// Builds the bytes of the printer's non-fiscal documents and reports.
    /// </summary>
    internal interface IReceiptFormatter {
        CultureInfo Culture { get; set; }
        byte[] FormatNonFiscalReceiptHeader(NonFiscalReceiptHeader header);
        byte[] FormatEndOfNonFiscalReceipt(EndOfNonFiscalReceipt end);
        byte[] FormatReport(Headers headers, Report report);
    }
}

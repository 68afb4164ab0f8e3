/*
 * Shares four string signatures with IReceiptFormatter and adds AppendHeadersHeader, which writes
 * into an IByteArrayBuilder instead of returning a string.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    internal interface IReceiptFormatSection{
        string FormatHeaders(Headers headers);
        string FormatHeadersHeader(Headers headers);
        string FormatPrePayments(PrePayments prePayments);

        string FormatEndOfFiscalReceipt(EndOfFiscalReceipt end, bool isVoid);

        void AppendHeadersHeader(Headers headers, IByteArrayBuilder builder);
    }
}

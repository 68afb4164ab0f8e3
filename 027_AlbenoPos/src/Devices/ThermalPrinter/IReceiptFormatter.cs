/*
 * Turns receipt parts into printable output. Fiscal parts (headers, items, item discounts,
 * prepayments, payments, end of receipt, deposits) come back as strings, while non-fiscal headers
 * and ends, voids and reports come back as byte arrays. Culture is settable and PaperWidth
 * read-only.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    using System.Globalization;

    internal interface IReceiptFormatter {

        CultureInfo Culture { get; set; }

        int PaperWidth { get; }

        string FormatHeaders(Headers headers);
        string FormatHeadersHeader(Headers headers);
        string FormatReceiptItemDiscount(TradeItem item, decimal quantity, bool useDiscount, FiscalItemDiscountDisplay fiscalItemDiscountDisplay);
        string FormatReceiptItem(FiscalReceiptItem item);
        string FormatReceiptItemDefaultQuantity(FiscalReceiptItem item);

        string FormatPrePayments(PrePayments prePayments);
        /// <summary>
        /// The only method here that receives the IFiscal, so payment output can draw on device
        /// properties.
        /// </summary>
        string FormatPayment(FiscalReceiptPayment payment, IFiscal fiscal);
        string FormatEndOfFiscalReceipt(EndOfFiscalReceipt end, bool isVoid);
        byte[] FormatNonFiscalReceiptHeader(NonFiscalReceiptHeader header);
        byte[] FormatEndOfNonFiscalReceipt(EndOfNonFiscalReceipt end);
        byte[] FormatVoid(EndVoid end);

        byte[] FormatReport(Headers headers, Report report);
        string FormatDeposit(Deposit deposit, string user);

    }
}

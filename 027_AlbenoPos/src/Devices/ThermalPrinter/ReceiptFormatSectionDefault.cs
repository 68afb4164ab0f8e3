/*
 * Receipt layout chosen for the Thermal section type. It builds the header blocks, the per-rate
 * tax summary and the fiscal closing block, each composed from IFormatter primitives, with amounts
 * and times formatted in the injected culture. Header lines Line3 and Line4 sit between an '='
 * rule and a '-' rule. That short header has two twin writers: a StringBuilder helper shared by
 * FormatHeaders and FormatHeadersHeader, and a byte-builder version used for reports.
 */
using System.Text;
using System.Globalization;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class ReceiptFormatSectionDefault : IReceiptFormatSection
    {
        private IFormatter formatter;
        private CultureInfo culture;

        public ReceiptFormatSectionDefault(IFormatter formatter, CultureInfo culture)
        {
            this.formatter = formatter;
            this.culture = culture;
        }

        /// <summary>
        /// Extends the short header with Line6 to Line9, each passed through FormatLineIfNotEmpty,
        /// and ends with a dash rule. FormatHeadersHeader stops after the short header.
        /// </summary>
        public string FormatHeaders(Headers headers)
        {
            StringBuilder builder = new StringBuilder();
            AppendHeadersHeader(headers, builder);
            builder.Append(formatter.FormatLineIfNotEmpty(headers.Line6));
            builder.Append(formatter.FormatLineIfNotEmpty(headers.Line7));
            builder.Append(formatter.FormatLineIfNotEmpty(headers.Line8));
            builder.Append(formatter.FormatLineIfNotEmpty(headers.Line9));
            builder.Append(formatter.FormatFullLine('-'));
            return builder.ToString();
        }

        public string FormatHeadersHeader(Headers headers)
        {
            StringBuilder builder = new StringBuilder();
            AppendHeadersHeader(headers, builder);
            return builder.ToString();
        }

        private void AppendHeadersHeader(Headers headers, StringBuilder builder)
        {
            builder.Append(formatter.FormatFullLine('='));
            // AlignCenter output gets its own "\n" here, while FormatFullLine output is appended
            // as returned.
            builder.AppendFormat("{0}\n", formatter.AlignCenter(headers.Line3));
            builder.AppendFormat("{0}\n", formatter.AlignCenter(headers.Line4));
            builder.Append(formatter.FormatFullLine('-'));
        }

        /// <summary>
        /// Writes the same lines as the private helper, but into a byte builder. Changing one
        /// without the other makes report headers differ from receipt headers.
        /// </summary>
        public void AppendHeadersHeader(Headers headers, IByteArrayBuilder builder)
        {
            builder.Append(formatter.FormatFullLine('='));
            builder.Append(string.Format("{0}\n", formatter.AlignCenter(headers.Line3)));
            builder.Append(string.Format("{0}\n", formatter.AlignCenter(headers.Line4)));
            builder.Append(formatter.FormatFullLine('-'));
        }

        public string FormatPrePayments(PrePayments prePayments)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(formatter.FormatFullLine('-'));
            foreach (var taxRate in prePayments.TaxRates)
            {
                // Writes one row per rate: the rate name truncated to LeftColumnWidth - 8 so ":
                // 21.00%" still fits, then the tax amount right-aligned. For example, 1234.5
                // prints as "1,234.50" in an English culture.
                builder.Append(formatter.AlignLeftLeftColumn(string.Format("{0}: {1:f2}%", formatter.Truncate(taxRate.Name, formatter.LeftColumnWidth - 8), taxRate.Rate)));
                builder.Append(formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", taxRate.AmountTax)));
                builder.Append(formatter.EmptyLines(1));
            }
            builder.Append(formatter.FormatFullLine('-'));
            builder.Append(formatter.FormatAmountLine(prePayments.TotalDescription, prePayments.TotalAmount));
            return builder.ToString();
        }

        public string FormatEndOfFiscalReceipt(EndOfFiscalReceipt end, bool isVoid)
        {
            StringBuilder builder = new StringBuilder();
            // Prints payments and cashback as amount lines, then the time in the injected culture
            // and an '=' rule, followed by the cashier line.
            builder.Append(formatter.FormatAmountLine(end.TotalPaymentsDescription, end.TotalPayments));
            builder.Append(formatter.FormatAmountLine(end.CashbackDescription, end.Cashback));
            builder.Append(formatter.FormatLine(end.Time.ToString(culture)));
            builder.Append(formatter.FormatFullLine('='));
            // Ptr is zero-padded to five digits ({0:d5} turns 42 into "00042"). The name is
            // truncated to PaperWidth - 7, since five digits plus two spaces take 7 characters.
            builder.Append(formatter.FormatLine(string.Format("{0:d5}  {1}", end.User.Ptr, formatter.Truncate(end.User.Name, formatter.PaperWidth - 7))));
            builder.Append(formatter.FormatFullLine('-'));
            return builder.ToString();
        }
    }
}

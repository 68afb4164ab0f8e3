/*
 * Receipt layout chosen for every section type other than Thermal. The header centres Line0 to
 * Line3 between rules, then adds Line4 to Line7. Line9 to Line12 go into a two-row, two-column
 * block. The tax summary is handed to a FormatPrePaymentsMne built in the constructor with the
 * same formatter and culture. The closing block is shortened for void receipts.
 */
using System.Globalization;
using System.Text;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class ReceiptFormatSectionMne : IReceiptFormatSection
    {
        private IFormatter formatter;
        private CultureInfo culture;
        /// <summary>
        /// Created once per section, and it shares this section's formatter and culture.
        /// </summary>
        private IFormatPrePayments formatPrePayments;

        public ReceiptFormatSectionMne(IFormatter formatter, CultureInfo culture)
        {
            this.formatter = formatter;
            this.culture = culture;
            formatPrePayments = new FormatPrePaymentsMne(formatter, culture);
        }

        public string FormatHeaders(Headers headers)
        {
            StringBuilder builder = new StringBuilder();
            AppendHeadersHeader(headers, builder);
            builder.Append(formatter.FormatLineIfNotEmpty(headers.Line4));
            builder.Append(formatter.FormatLineIfNotEmpty(headers.Line5));
            builder.Append(formatter.FormatLineIfNotEmpty(headers.Line6));
            builder.Append(formatter.FormatLineIfNotEmpty(headers.Line7));

            builder.Append(formatter.FormatFullLine('-'));
            // Line9 goes on the left, truncated to LeftColumnWidth + 10 characters. Line11,
            // right-aligned to 12 characters, fills a fixed 12-character right part. This lets the
            // left text run 10 characters past the normal left column.
            builder.Append(formatter.AlignLineLeftColumnTruncateRightColumn(headers.Line9, formatter.LeftColumnWidth + 10, formatter.AlignRight(headers.Line11, 12), 12));
            builder.Append(formatter.EmptyLines(1));
            // Line10 and Line12 share the next row, using the standard left and right columns.
            builder.Append(formatter.AlignLeftLeftColumn(headers.Line10));
            builder.Append(formatter.AlignRightRightColumn(headers.Line12));
            builder.Append(formatter.EmptyLines(1));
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
            builder.AppendFormat("{0}\n", formatter.AlignCenter(headers.Line0));
            builder.AppendFormat("{0}\n", formatter.AlignCenter(headers.Line1));
            builder.AppendFormat("{0}\n", formatter.AlignCenter(headers.Line2));
            builder.AppendFormat("{0}\n", formatter.AlignCenter(headers.Line3));
            builder.Append(formatter.FormatFullLine('-'));
        }

        /// <summary>
        /// The byte-builder version centres Line0 to Line5, two more lines than the StringBuilder
        /// helper. In FormatHeaders, Line4 and Line5 go through FormatLineIfNotEmpty instead. So
        /// report headers always give Line4 and Line5 a centred row of their own.
        /// </summary>
        public void AppendHeadersHeader(Headers headers, IByteArrayBuilder builder)
        {
            builder.Append(formatter.FormatFullLine('='));
            builder.Append(string.Format("{0}\n", formatter.AlignCenter(headers.Line0)));
            builder.Append(string.Format("{0}\n", formatter.AlignCenter(headers.Line1)));
            builder.Append(string.Format("{0}\n", formatter.AlignCenter(headers.Line2)));
            builder.Append(string.Format("{0}\n", formatter.AlignCenter(headers.Line3)));
            builder.Append(string.Format("{0}\n", formatter.AlignCenter(headers.Line4)));
            builder.Append(string.Format("{0}\n", formatter.AlignCenter(headers.Line5)));
            builder.Append(formatter.FormatFullLine('-'));
        }

        public string FormatPrePayments(PrePayments prePayments)
        {
            // The layout of this block is defined entirely by FormatPrePaymentsMne.
            return formatPrePayments.FormatPrePayments(prePayments);
        }

        public string FormatEndOfFiscalReceipt(EndOfFiscalReceipt end, bool isVoid)
        {
            StringBuilder builder = new StringBuilder();
            // A void receipt gets only the timestamp and an '=' rule, with no payment or cashback
            // amounts.
            if (isVoid)
            {
                builder.Append(formatter.FormatLine(end.Time.ToString(culture)));
                builder.Append(formatter.FormatFullLine('='));
                return builder.ToString();
            }

            // A regular receipt prints payments and cashback, then the time and an '=' rule.
            // Unlike the default layout, it prints no cashier line.
            builder.Append(formatter.FormatAmountLine(end.TotalPaymentsDescription, end.TotalPayments));
            builder.Append(formatter.FormatAmountLine(end.CashbackDescription, end.Cashback));
            builder.Append(formatter.FormatLine(end.Time.ToString(culture)));
            builder.Append(formatter.FormatFullLine('='));
            return builder.ToString();
        }
    }
}

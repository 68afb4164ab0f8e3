/*
 * Turns headers, non-fiscal receipt blocks and tax reports into printable output. It uses
 * IFormatter for column layout and ByteArrayBuilder for byte output, and only FormatHeaders and
 * FormatHeadersHeader return strings. Setting Culture also sets it on the formatter, so dates and
 * amounts use one culture. Because ByteArrayBuilder encodes text as ASCII, text that has not first
 * been reduced to ASCII prints with '?'.
 */
using System.Globalization;
using System.Linq;
using System.Text;

namespace Albeno.Pos.Configurator.Devices.ThermalPrinter
{
    internal class ReceiptFormatter : IReceiptFormatter
    {
        private readonly IFormatter formatter;
        private CultureInfo culture;

        public ReceiptFormatter(IFormatter formatter)
        {
            this.formatter = formatter;
        }

        public CultureInfo Culture
        {
            get { return this.culture; }
            set
            {
                this.culture = value;
                // Until this is set, the culture is null, so DateTime.ToString and number
                // formatting fall back to the thread's current culture.
                this.formatter.Culture = this.culture;
            }
        }

        public string FormatHeaders(Headers headers)
        {
            var sb = new StringBuilder();

            this.AppendHeadersHeader(headers, sb);
            sb.Append(this.formatter.FormatLineIfNotEmpty(headers.Line6));
            sb.Append(this.formatter.FormatLineIfNotEmpty(headers.Line7));
            sb.Append(this.formatter.FormatLineIfNotEmpty(headers.Line8));
            sb.Append(this.formatter.FormatLineIfNotEmpty(headers.Line9));
            sb.Append(this.formatter.FormatFullLine('-'));

            return sb.ToString();
        }

        public string FormatHeadersHeader(Headers headers)
        {
            var sb = new StringBuilder();

            this.AppendHeadersHeader(headers, sb);

            return sb.ToString();
        }

        private void AppendHeadersHeader(Headers headers, StringBuilder builder)
        {
            builder.Append(this.formatter.FormatFullLine('='));
            builder.AppendFormat("{0}\n", this.formatter.AlignCenter(headers.Line0));
            builder.AppendFormat("{0}\n", this.formatter.AlignCenter(headers.Line1));
            builder.AppendFormat("{0}\n", this.formatter.AlignCenter(headers.Line2));
            builder.AppendFormat("{0}\n", this.formatter.AlignCenter(headers.Line3));
            builder.AppendFormat("{0}\n", this.formatter.AlignCenter(headers.Line4));
            builder.AppendFormat("{0}\n", this.formatter.AlignCenter(headers.Line5));
            builder.Append(this.formatter.FormatFullLine('-'));
        }

        /// <summary>
        /// Produces the same layout as the StringBuilder overload above, for byte output; the two
        /// must be changed together to keep text and printed headers identical.
        /// </summary>
        private void AppendHeadersHeader(Headers headers, IByteArrayBuilder builder)
        {
            builder.Append(this.formatter.FormatFullLine('='));
            builder.Append(string.Format("{0}\n", this.formatter.AlignCenter(headers.Line0)));
            builder.Append(string.Format("{0}\n", this.formatter.AlignCenter(headers.Line1)));
            builder.Append(string.Format("{0}\n", this.formatter.AlignCenter(headers.Line2)));
            builder.Append(string.Format("{0}\n", this.formatter.AlignCenter(headers.Line3)));
            builder.Append(string.Format("{0}\n", this.formatter.AlignCenter(headers.Line4)));
            builder.Append(string.Format("{0}\n", this.formatter.AlignCenter(headers.Line5)));
            builder.Append(this.formatter.FormatFullLine('-'));
        }

        public byte[] FormatNonFiscalReceiptHeader(NonFiscalReceiptHeader header)
        {
            IByteArrayBuilder builder = new ByteArrayBuilder();

            // Setting regular mode first makes sure the '=' rule prints at normal width whatever
            // mode the printer was left in.
            builder.Append(header.RegularMode);

            builder.Append(this.formatter.FormatFullLine('='));
            builder.Append(header.TitleMode);
            builder.Append(string.Format("{0}\n", this.formatter.AlignCenterDoubleWidth(header.Title)));
            // Switching back right after the title keeps later lines from printing in the title
            // mode.
            builder.Append(header.RegularMode);
            builder.Append(this.formatter.EmptyLines(1));

            return builder.ToArray();
        }

        public byte[] FormatEndOfNonFiscalReceipt(EndOfNonFiscalReceipt end)
        {
            IByteArrayBuilder builder = new ByteArrayBuilder();

            builder.Append(this.formatter.EmptyLines(1));
            builder.Append(end.TitleMode);
            builder.Append(string.Format("{0}\n", this.formatter.AlignCenterDoubleWidth(end.Title)));
            builder.Append(end.RegularMode);
            builder.Append(this.formatter.FormatFullLine('-'));
            builder.Append(this.formatter.FormatLine(end.Time.ToString(this.culture)));
            builder.Append(this.formatter.FormatFullLine('='));

            return builder.ToArray();
        }

        public byte[] FormatReport(Headers headers, Report report)
        {
            IByteArrayBuilder builder = new ByteArrayBuilder();

            this.AppendHeadersHeader(headers, builder);
            builder.Append(report.TitleMode);
            builder.Append(string.Format("{0}\n", this.formatter.AlignCenterDoubleWidth(report.Title)));
            builder.Append(report.RegularMode);
            
            // Period is optional; when present, each date goes on its own uncentred line.
            if (report.Period != null)
            {
                builder.Append(report.Period.From.ToString(this.culture));
                builder.Append(this.formatter.EmptyLines(1));
                builder.Append(report.Period.To.ToString(this.culture));
                builder.Append(this.formatter.EmptyLines(1));
            }

            builder.Append(this.formatter.FormatFullLine('-'));

            foreach (var item in report.Items)
            {
                // Rate is formatted without this.culture, so its decimal separator follows the
                // thread's current culture; a rate of 20 prints as "20%".
                builder.Append(string.Format("{0} {1}%\n", item.Name, item.Rate));
            }

            builder.Append(this.formatter.FormatFullLine('-'));


            // The items are listed three times in this order: rates, tax amounts, then totals.
            // Each amount list ends with a summed label line. For example, an item "A" with tax
            // 16.67 and total 100 prints "A:" in the left column and "16.67", and later "100.00",
            // right-aligned.
            foreach (var item in report.Items)
            {
                builder.Append(this.formatter.AlignLeftLeftColumn(string.Format("{0}:", item.Name)));
                builder.Append(string.Format("{0}\n", this.formatter.AlignRightRightColumn(string.Format(this.culture, "{0:#,##0.00}", item.TaxAmount))));
            }

            // Unlike the item names, the labels get no ':' appended, so any colon must already be
            // in TaxLabel and TotalLabel.
            builder.Append(this.formatter.AlignLeftLeftColumn(report.TaxLabel));
            builder.Append(string.Format("{0}\n", this.formatter.AlignRightRightColumn(string.Format(this.culture, "{0:#,##0.00}", report.GetTotalTaxAmount()))));
            builder.Append(this.formatter.FormatFullLine('-'));

            foreach (var item in report.Items)
            {
                builder.Append(this.formatter.AlignLeftLeftColumn(string.Format("{0}:", item.Name)));
                builder.Append(string.Format("{0}\n", this.formatter.AlignRightRightColumn(string.Format(this.culture, "{0:#,##0.00}", item.TotalAmount))));
            }

            builder.Append(this.formatter.AlignLeftLeftColumn(report.TotalLabel));
            builder.Append(string.Format("{0}\n", this.formatter.AlignRightRightColumn(string.Format(this.culture, "{0:#,##0.00}", report.GetTotalAmount()))));
            builder.Append(this.formatter.FormatFullLine('-'));
            builder.Append(this.formatter.FormatLine(report.Time.ToString(this.culture)));
            builder.Append(this.formatter.FormatFullLine('='));

            return builder.ToArray();
        }
    }
}

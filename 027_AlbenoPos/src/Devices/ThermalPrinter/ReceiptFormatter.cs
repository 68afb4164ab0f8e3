/*
 * Turns receipt, report and deposit data into printable text or printer byte streams for a
 * fixed-width paper. Low-level alignment, truncation and rules come from IFormatter. Headers, the
 * tax summary and the fiscal closing block are delegated to a section layout chosen once in the
 * constructor. Byte-returning methods assemble plain text and raw mode bytes in ByteArrayBuilder
 * with its default ASCII encoding, so any non-ASCII character becomes '?'. String-returning
 * methods leave encoding to the caller.
 */
using System;
using System.Text;
using System.Globalization;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class ReceiptFormatter : IReceiptFormatter
    {
        private readonly IFormatter formatter;
        /// <summary>
        /// Not readonly, because the Culture setter replaces it.
        /// </summary>
        private CultureInfo culture;
        /// <summary>
        /// Fixed for the object's lifetime; there is no way to switch layouts afterwards.
        /// </summary>
        private readonly IReceiptFormatSection receiptFormatSection;

        public ReceiptFormatter(IFormatter formatter, ReceiptFormatSectionType receiptFormatSectionType, CultureInfo culture)
        {
            this.formatter = formatter;
            this.culture = culture;
            // Only Thermal selects the default layout; every other section type falls through to
            // the regional layout.
            switch (receiptFormatSectionType)
            {
                case ReceiptFormatSectionType.Thermal:
                    receiptFormatSection = new ReceiptFormatSectionDefault(formatter, culture);
                    break;
                default:
                    receiptFormatSection = new ReceiptFormatSectionMne(formatter, culture);
                    break;
            }
        }

        /// <summary>
        /// The setter pushes the new culture to the formatter as well. The section layout keeps the
        /// culture it was built with, so its amounts and times do not follow this change.
        /// </summary>
        public CultureInfo Culture
        {
            get { return culture; }
            set
            {
                culture = value;
                formatter.Culture = culture;
            }
        }

        public int PaperWidth
        {
            get { return formatter.PaperWidth; }
        }

        public string FormatHeaders(Headers headers)
        {
            return receiptFormatSection.FormatHeaders(headers);
        }

        public string FormatHeadersHeader(Headers headers)
        {
            return receiptFormatSection.FormatHeadersHeader(headers);
        }

        /// <summary>
        /// With useDiscount set, the whole item text comes from a builder picked by the factory for
        /// the chosen discount display. Otherwise it writes two rows: the name with its unit, then
        /// quantity times price with the line amount.
        /// </summary>
        public string FormatReceiptItemDiscount(TradeItem item, decimal quantity, bool useDiscount, FiscalItemDiscountDisplay fiscalItemDiscountDisplay)
        {
            if (useDiscount)
            {
                var parametersBuilder = RegisterReceiptItemParametersBuilderFactoryOnLine.Create(fiscalItemDiscountDisplay, formatter, culture);
                return parametersBuilder.Build(item, quantity);
            }

            var builder = new StringBuilder();
            // The name is truncated to PaperWidth - 10 on the left, and Jme goes in a 5-character
            // right part.
            builder.Append(formatter.AlignLineLeftColumnTruncateRightColumn(item.NameItemScreenDisplay, formatter.PaperWidth - 10, item.Jme, 5));
            builder.Append(formatter.EmptyLines(1));
            // Quantity shows up to three decimals with trailing zeros dropped, so 2.5 and 3.99
            // print "2.5x 3.99".
            builder.Append(formatter.AlignRightLefColumn(string.Format(culture, "{0:0.###}x {1:#,##0.00}", quantity, item.Price)));
            // The amount is rounded to the configured decimals with midpoints going away from
            // zero. At two decimals, 0.5 × 0.25 = 0.125 prints 0.13 rather than the banker's 0.12.
            builder.Append(formatter.AlignRightRightColumn(string.Format(culture, RoundDecimalsConfiguration.ReceiptFormatterColumn,
                Math.Round(item.Price * quantity, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero))));
            builder.Append(formatter.EmptyLines(1));
            return builder.ToString();
        }

        /// <summary>
        /// Same two-row shape as the plain item path, but the amount comes from item.GetAmount()
        /// instead of being recomputed from quantity and price.
        /// </summary>
        public string FormatReceiptItem(FiscalReceiptItem item)
        {
            var builder = new StringBuilder();
            builder.Append(formatter.Truncate(item.Name));
            builder.Append(formatter.EmptyLines(1));
            builder.Append(formatter.AlignRightLefColumn(string.Format(culture, "{0:0.###}x {1:#,##0.00}", item.Quantity, item.Price)));
            builder.Append(formatter.AlignRightRightColumn(string.Format(culture, RoundDecimalsConfiguration.ReceiptFormatterColumn, item.GetAmount())));
            builder.Append(formatter.EmptyLines(1));
            return builder.ToString();
        }

        /// <summary>
        /// A single row holding the name in the left column and the amount on the right, with no
        /// quantity shown.
        /// </summary>
        public string FormatReceiptItemDefaultQuantity(FiscalReceiptItem item)
        {
            var builder = new StringBuilder();
            builder.Append(formatter.AlignLeftLeftColumn(formatter.TruncateLeftColumn(item.Name)));
            builder.Append(formatter.AlignRightRightColumn(string.Format(culture, RoundDecimalsConfiguration.ReceiptFormatterColumn, item.GetAmount())));
            builder.Append(formatter.EmptyLines(1));
            return builder.ToString();
        }

        public string FormatPrePayments(PrePayments prePayments)
        {
            return receiptFormatSection.FormatPrePayments(prePayments);
        }

        public string FormatPayment(FiscalReceiptPayment payment, IFiscal fiscal)
        {
            // The label is whatever NameLanguageDisplay returns for the given fiscal device.
            return formatter.FormatAmountLine(payment.NameLanguageDisplay(fiscal), payment.Amount);
        }

        public string FormatEndOfFiscalReceipt(EndOfFiscalReceipt end, Boolean isVoid)
        {
            return receiptFormatSection.FormatEndOfFiscalReceipt(end, isVoid);
        }

        public byte[] FormatNonFiscalReceiptHeader(NonFiscalReceiptHeader header)
        {
            IByteArrayBuilder builder = new ByteArrayBuilder();
            // The RegularMode bytes go first, so the rule that follows prints in regular mode.
            builder.Append(header.RegularMode);
            builder.Append(formatter.FormatFullLine('='));
            builder.Append(formatter.EmptyLines(1));
            return builder.ToArray();
        }

        public byte[] FormatEndOfNonFiscalReceipt(EndOfNonFiscalReceipt end)
        {
            IByteArrayBuilder builder = new ByteArrayBuilder();
            // Blank line, dash rule, closing time, then an '=' rule.
            builder.Append(formatter.EmptyLines(1));
            builder.Append(formatter.FormatFullLine('-'));
            builder.Append(formatter.FormatLine(end.Time.ToString(culture)));
            builder.Append(formatter.FormatFullLine('='));
            return builder.ToArray();
        }

        public byte[] FormatVoid(EndVoid end)
        {
            IByteArrayBuilder builder = new ByteArrayBuilder();
            builder.Append(formatter.EmptyLines(1));
            // The order matters. TitleMode switches the printer before the double-width text, and
            // RegularMode switches back before the rules and time. Without it the rest of the slip
            // would print in title mode.
            builder.Append(end.TitleMode);
            builder.Append(string.Format("{0}\n", formatter.AlignCenterDoubleWidth(end.Text)));
            builder.Append(end.RegularMode);
            builder.Append(formatter.FormatFullLine('='));
            builder.Append(formatter.FormatLine(end.Time.ToString(culture)));
            builder.Append(formatter.FormatFullLine('-'));
            return builder.ToArray();
        }

        public byte[] FormatReport(Headers headers, Report report)
        {
            IByteArrayBuilder builder = new ByteArrayBuilder();
            // The header comes from the section layout's byte version, so the regional layout
            // prints Line0 to Line5 here.
            receiptFormatSection.AppendHeadersHeader(headers, builder);
            builder.Append(report.TitleMode);
            // Paper narrower than 40 characters gets plain centring; 40 or wider gets double-width
            // centring.
            if (formatter.PaperWidth < 40)
            {
                builder.Append(string.Format("{0}\n", formatter.AlignCenter(report.Title)));
            }
            else
            {
                builder.Append(string.Format("{0}\n", formatter.AlignCenterDoubleWidth(report.Title)));
            }
            builder.Append(report.RegularMode);
            if (!string.IsNullOrEmpty(report.Title2))
            {
                if (formatter.PaperWidth < 40)
                {
                    // On narrow paper Title2 is split at each ':' and each piece is centred on its
                    // own line, so "A:B" becomes "A" and "B" and the colon is dropped.
                    string[] title2Splited = report.Title2.Split(':');
                    foreach (var line in title2Splited)
                    {
                        builder.Append(string.Format("{0}\n", formatter.AlignCenter(line)));
                    }
                }
                else
                {
                    builder.Append(string.Format("{0}\n", formatter.AlignCenter(report.Title2)));
                }
            }
            if (!string.IsNullOrEmpty(report.TitlePosNumber))
            {
                builder.Append(string.Format("{0}\n", formatter.AlignCenter(report.TitlePosNumber)));
            }
            // From and To are printed without alignment, each followed by one empty line.
            if (report.Period != null)
            {
                builder.Append(report.Period.From.ToString(culture));
                builder.Append(formatter.EmptyLines(1));
                builder.Append(report.Period.To.ToString(culture));
                builder.Append(formatter.EmptyLines(1));
            }
            builder.Append(formatter.FormatFullLine('-'));
            // The three passes over Items keep the same order: rates list, per-item tax, per-item
            // total.
            foreach (var item in report.Items)
            {
                // If the name already reads as the rate plus " %" (Rate 21 with Name "21 %"), the
                // name prints alone. Otherwise "Name 21%" is built. Rate is formatted in the
                // current thread culture for this comparison.
                if (string.Format("{0} %", item.Rate) == item.Name)
                {
                    builder.Append(item.Name + "\n");
                }
                else
                {
                   builder.Append(string.Format("{0} {1}%\n", item.Name, item.Rate));
                }
            }
            builder.Append(formatter.FormatFullLine('-'));
            foreach (var item in report.Items)
            {
                builder.Append(formatter.AlignLeftLeftColumn(string.Format("{0}:", item.Name)));
                builder.Append(string.Format("{0}\n", formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", item.TaxAmount))));
            }
            builder.Append(formatter.AlignLeftLeftColumn(report.TaxLabel));
            // The totals come from the report's own GetTotalTaxAmount and GetTotalAmount, not from
            // summing the rows above.
            builder.Append(string.Format("{0}\n", formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", report.GetTotalTaxAmount()))));
            builder.Append(formatter.FormatFullLine('-'));
            foreach (var item in report.Items)
            {
                builder.Append(formatter.AlignLeftLeftColumn(string.Format("{0}:", item.Name)));
                builder.Append(string.Format("{0}\n", formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", item.TotalAmount))));
            }
            builder.Append(formatter.AlignLeftLeftColumn(report.TotalLabel));
            builder.Append(string.Format("{0}\n", formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", report.GetTotalAmount()))));
            builder.Append(formatter.FormatFullLine('-'));
            // AlignCenter output gets no "\n", so the EmptyLines call that follows ends this row.
            builder.Append(formatter.AlignCenter("VRSTE PLACANJA"));
            builder.Append(formatter.EmptyLines(1));
            builder.Append(formatter.FormatFullLine('-'));
            // Each payment type prints its Tag and amount in the left and right columns.
            foreach (PaymentItemHelper item in report.PaymentItems)
            {
                builder.Append(formatter.AlignLeftLeftColumn(string.Format("{0}:", item.Tag)));
                builder.Append(string.Format("{0}\n", formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", item.Amount))));
            }
            // The report closes with the time between two '=' rules.
            builder.Append(formatter.FormatFullLine('='));
            builder.Append(formatter.FormatLine(report.Time.ToString(culture)));
            builder.Append(formatter.FormatFullLine('='));
            return builder.ToArray();
        }

        /// <summary>
        /// Writes the deposit amount and total rows, then a full line of spaces as a spacer, then a
        /// KASIR row with the user name right-aligned. It ends with a dash rule, the time and an
        /// '=' rule.
        /// </summary>
        public string FormatDeposit(Deposit deposit, string user)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(formatter.AlignLeftLeftColumn(deposit.AmountLabel));
            builder.AppendFormat("{0}\n", formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", deposit.Amount)));
            builder.Append(formatter.AlignLeftLeftColumn(deposit.TotalLabel));
            builder.AppendFormat("{0}\n", formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", deposit.Total)));
            builder.Append(formatter.FormatFullLine(' '));
            builder.Append(formatter.AlignLeftLeftColumn("KASIR"));
            builder.AppendFormat("{0}\n", formatter.AlignRightRightColumn(user));
            builder.Append(formatter.FormatFullLine('-'));
            builder.Append(formatter.FormatLine(deposit.Time.ToString(culture)));
            builder.Append(formatter.FormatFullLine('='));
            return builder.ToString();
        }
    }
}

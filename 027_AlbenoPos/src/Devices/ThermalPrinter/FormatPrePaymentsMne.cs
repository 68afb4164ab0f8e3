/*
 * Builds the tax summary printed before payments. For each tax rate it writes a total-with-tax row
 * and a tax row while summing the tax. It then writes a total VAT row, a dash rule and the
 * grand-total line. All rows come from IFormatter column helpers and are returned as one string.
 */
using System.Text;
using System.Globalization;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class FormatPrePaymentsMne : IFormatPrePayments
    {
        private IFormatter formatter;
        private CultureInfo culture;

        internal FormatPrePaymentsMne(IFormatter formatter, CultureInfo culture)
        {
            this.formatter = formatter;
            this.culture = culture;
        }

        public string FormatPrePayments(PrePayments prePayments)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(formatter.FormatFullLine('-'));

            // Running sum of AmountTax over all rates. With no rates it stays 0.00, so only the
            // UKUPAN PDV row prints, showing 0.00.
            decimal pdv = 0.00M;
            foreach (var taxRate in prePayments.TaxRates)
            {
                // The label is truncated to LeftColumnWidth - 8 so that ": " and the rate fit in
                // the left column. The rate uses two decimals in the current thread culture, so 21
                // prints as "21.00%". Amounts use the injected culture instead.
                builder.Append(formatter.AlignLeftLeftColumn(string.Format("{0}: {1:f2}%", formatter.Truncate("UKUPNO ZA", formatter.LeftColumnWidth - 8), taxRate.Rate)));
                builder.Append(formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", taxRate.AmountWithTax)));
                builder.Append(formatter.EmptyLines(1));

                // Here the rate is shown with no decimals inside brackets, so a rate of 21 prints
                // "[21%]".
                builder.Append(formatter.AlignLeftLeftColumn(string.Format("{0}: [{1:f0}%]", formatter.Truncate("POREZ", formatter.LeftColumnWidth - 8), taxRate.Rate)));
                builder.Append(formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", taxRate.AmountTax)));
                builder.Append(formatter.EmptyLines(1));

                pdv = pdv + taxRate.AmountTax;
            }
            builder.Append(formatter.AlignLeftLeftColumn(string.Format("{0}:", formatter.Truncate("UKUPAN PDV", formatter.LeftColumnWidth - 8))));
            builder.Append(formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", pdv)));
            builder.Append(formatter.EmptyLines(1));


            builder.Append(formatter.FormatFullLine('-'));


            builder.Append(formatter.FormatAmountLine(prePayments.TotalDescription, prePayments.TotalAmount));
            return builder.ToString();
        }
    }
}

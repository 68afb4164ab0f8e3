/*
 * Tax-free variant of the pre-payment block. It writes no per-rate rows and never reads TaxRates.
 * It prints only a total VAT row, a dash rule and the grand-total line.
 */
using System.Text;
using System.Globalization;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class FormatPrePaymentsMneTaxFree : IFormatPrePayments
    {
        private IFormatter formatter;
        private CultureInfo culture;

        internal FormatPrePaymentsMneTaxFree(IFormatter formatter, CultureInfo culture)
        {
            this.formatter = formatter;
            this.culture = culture;
        }

        public string FormatPrePayments(PrePayments prePayments)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(formatter.FormatFullLine('-'));

            // pdv is never changed, so the VAT row always prints zero. Its format follows the
            // injected culture, giving "0.00" or "0,00".
            decimal pdv = 0.00M;
            builder.Append(formatter.AlignLeftLeftColumn(string.Format("{0}:", formatter.Truncate("UKUPAN PDV", formatter.LeftColumnWidth - 8))));
            builder.Append(formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", pdv)));
            builder.Append(formatter.EmptyLines(1));


            builder.Append(formatter.FormatFullLine('-'));


            builder.Append(formatter.FormatAmountLine(prePayments.TotalDescription, prePayments.TotalAmount));
            return builder.ToString();
        }
    }
}

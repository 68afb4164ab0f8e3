/*
 * Builds the on-line receipt text for a discounted item shown as an amount. It writes the name
 * line, quantity times the charged price with its rounded total, and a discount-amount line. The
 * amount is (original price - price) times quantity, rounded. So a price above the original prints
 * a negative amount, and an undiscounted item prints zero.
 */
using Albeno.Pos.Devices.ThermalPrinter;
using System;
using System.Globalization;
using System.Text;

namespace Albeno.Pos.Devices
{
    internal class RegisterReceiptItemDiscountWithoutPercentageParametersBuilderOnLine : IRegisterReceiptItemParametersBuilderOnLine
    {
        private readonly IFormatter formatter;
        private CultureInfo culture;

        internal RegisterReceiptItemDiscountWithoutPercentageParametersBuilderOnLine(IFormatter formatter, CultureInfo culture)
        {
            this.formatter = formatter;
            this.culture = culture;
            this.formatter.Culture = culture;
        }

        public string Build(TradeItem tradeItem, decimal quantity)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(formatter.AlignLineLeftColumnTruncateRightColumn(tradeItem.NameItemScreenDisplay, formatter.PaperWidth - 10, tradeItem.Jme, 5));

            builder.Append(formatter.EmptyLines(1));

            builder.Append(
                formatter.AlignRightLefColumn(
                        string.Format(culture, "{0:0.###}x {1:#,##0.00}", quantity, tradeItem.Price)));

            builder.Append(
                formatter.AlignRightRightColumn(
                    string.Format(culture, RoundDecimalsConfiguration.ReceiptFormatterColumn,
                            decimal.Round((tradeItem.Price) * quantity, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero)
                    )));
            builder.Append(formatter.EmptyLines(1));

            // Example: original 10, price 8, quantity 3 gives 6. The line is written even when the
            // difference is zero.
            var amountPriceDiscountLeft = string.Format(culture, RoundDecimalsConfiguration.ReceiptFormatterColumn,
                            decimal.Round((tradeItem.OriginalPrice - tradeItem.Price) * quantity, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero));

            // The label is left-aligned as a column, and the amount is appended straight after it
            // rather than right-aligned.
            builder.Append(formatter.AlignLeftLeftColumn("IZNOS POPUSTA: ") +
              amountPriceDiscountLeft);
            builder.Append(formatter.EmptyLines(1));

            return builder.ToString();
        }
    }
}

/*
 * Builds the text block for one discounted item on an on-line receipt. It writes a name-and-unit
 * line, then quantity times original price with its rounded total. When the price differs from the
 * original, it adds a discount-percentage line followed by the discounted total. The formatter
 * supplies alignment and paper width, and the constructor gives it the culture used for the number
 * formats here.
 */
using Albeno.Pos.Devices.ThermalPrinter;
using System;
using System.Globalization;
using System.Text;

namespace Albeno.Pos.Devices
{
    internal class RegisterReceiptItemDiscountParametersBuilderOnLine : IRegisterReceiptItemParametersBuilderOnLine
    {
        private readonly IFormatter formatter;
        private CultureInfo culture;
        
        internal RegisterReceiptItemDiscountParametersBuilderOnLine(IFormatter formatter, CultureInfo culture)
        {
            this.formatter = formatter;
            this.culture = culture;
            // This changes the formatter that was passed in rather than a copy, so anyone else
            // holding that instance also gets this culture.
            this.formatter.Culture = culture;
        }

        public string Build(TradeItem tradeItem, decimal quantity)
        {
            StringBuilder builder = new StringBuilder();

            // The name column gets the paper width less 10 characters, and the unit column gets 5.
            builder.Append(formatter.AlignLineLeftColumnTruncateRightColumn(tradeItem.NameItemScreenDisplay, formatter.PaperWidth - 10, tradeItem.Jme, 5));

            builder.Append(formatter.EmptyLines(1));

            builder.Append(
                 formatter.AlignRightLefColumn(
                         string.Format(culture, "{0:0.###}x {1:#,##0.00}", quantity, tradeItem.OriginalPrice)));
            builder.Append(
                formatter.AlignRightRightColumn(
                        string.Format(culture, "{0:#,##0.00}",
                            decimal.Round((tradeItem.OriginalPrice) * quantity, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero)
                )));
            builder.Append(formatter.EmptyLines(1));
            // Example: price 8 against original 10 gives 20. A zero original price gives no percentage line.
            decimal discountPercentage = tradeItem.OriginalPrice != 0 ? (100 - (tradeItem.Price * 100 / tradeItem.OriginalPrice)) : 0;
            // The test is for a non-zero percentage, so a price above the original gives a
            // negative percentage and still prints this line.
            if(discountPercentage != 0)
            {
                 var stringFormat = string.Format(culture, RoundDecimalsConfiguration.ReceiptFormatterColumn,
                        decimal.Round(discountPercentage, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero));
            
                builder.Append(formatter.AlignLeftLeftColumn("PROCENAT POPUSTA:"));

                // The formatted percentage becomes part of the format string. The discounted
                // total, price times quantity rounded, then fills the ReceiptFormatterColumn slot
                // after "%   ".
                string priceColumn = string.Format(culture, stringFormat + "%   " + RoundDecimalsConfiguration.ReceiptFormatterColumn,
                             decimal.Round(tradeItem.Price * quantity, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero));

                builder.Append(formatter.AlignRightRightColumn(priceColumn));
                builder.Append(formatter.EmptyLines(1));
            }
            return builder.ToString();
        }
    }
}

/*
 * Builds the on-line receipt text for an item that may carry a redemption. It writes a name line,
 * then quantity times a base price with its total. A discount-percentage line follows only when
 * the item price is below the original. The base is the original price, or the redemption's
 * original price when redemption values differ from the current price. When the price is above the
 * original, the item price itself is the base.
 */
using Albeno.Pos.Devices.ThermalPrinter;
using System;
using System.Globalization;
using System.Text;

namespace Albeno.Pos.Devices
{
    internal class RegisterReceiptItemDiscountRedemptionIfAnyParametersBuilderOnLine : IRegisterReceiptItemParametersBuilderOnLine
    {
        private readonly IFormatter formatter;
        private CultureInfo culture;
        
        internal RegisterReceiptItemDiscountRedemptionIfAnyParametersBuilderOnLine(IFormatter formatter, CultureInfo culture)
        {
            this.formatter = formatter;
            this.culture = culture;
            // This sets the culture on the formatter that was passed in, so other holders of that
            // same instance see the change too.
            this.formatter.Culture = culture;
        }

        public string Build(TradeItem tradeItem, decimal quantity)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(formatter.AlignLineLeftColumnTruncateRightColumn(tradeItem.NameItemScreenDisplay, formatter.PaperWidth - 10, tradeItem.Jme, 5));

            builder.Append(formatter.EmptyLines(1));

            // The percentage is against the original price, so a zero original price gives
            // no percentage.
            decimal discountPercentage = tradeItem.OriginalPrice == 0 ? 0 : (100 - (tradeItem.Price * 100 / tradeItem.OriginalPrice));
            decimal priceBeforeRedemption = tradeItem.OriginalPrice;
            if (tradeItem.RedemptionValuesBeforeDiscount != null
                && tradeItem.RedemptionValuesBeforeDiscount.PriceBeforeRedeption != tradeItem.Price)
            {
                priceBeforeRedemption = tradeItem.RedemptionValuesBeforeDiscount.PriceBeforeRedeptionOriginal;
            }

            // A negative percentage means the price is above the original. The item price then
            // becomes the base, and no percentage line follows.
            if(discountPercentage < 0)
            { 
                priceBeforeRedemption = tradeItem.Price;
            }

            builder.Append(
                 formatter.AlignRightLefColumn(
                         string.Format(culture, "{0:0.###}x {1:#,##0.00}", quantity, priceBeforeRedemption)));
            builder.Append(
                formatter.AlignRightRightColumn(
                string.Format(culture, RoundDecimalsConfiguration.ReceiptFormatterColumn,
                        decimal.Round(priceBeforeRedemption * quantity, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero)
                )));
            builder.Append(formatter.EmptyLines(1));
            // Unlike the plain discount builder, only a positive percentage prints this line.
            // Example: price 8 against original 10 prints 20 and a total of 8 times the quantity.
            if(discountPercentage > 0)
            {
                var stringFormat = string.Format(culture, RoundDecimalsConfiguration.ReceiptFormatterColumn,
                        decimal.Round(discountPercentage, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero));
                builder.Append(formatter.AlignLeftLeftColumn("PROCENAT POPUSTA:"));
                string priceColumn = string.Format(culture, stringFormat + "%   " + RoundDecimalsConfiguration.ReceiptFormatterColumn,
                      decimal.Round(tradeItem.Price*quantity, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero));
                builder.Append(formatter.AlignRightRightColumn(priceColumn));
                builder.Append(formatter.EmptyLines(1));
            }
            return builder.ToString();
        }

    }
}

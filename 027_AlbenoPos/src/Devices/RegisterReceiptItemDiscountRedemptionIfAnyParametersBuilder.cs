/*
 * Produces the item command text for a fiscal device, plus an optional free-text line, for items
 * that may carry a discount or a redemption. Build writes "ptr#base*qty", where the base is the
 * price the discount is measured from. When the item price differs from that base, Build appends
 * ";" and the difference. SetFreeText formats a title, percentage and discounted amount, padded to
 * the device's paper width.
 */
using System;
using System.Globalization;
using System.Text;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Devices
{
    internal class RegisterReceiptItemDiscountRedemptionIfAnyParametersBuilder : IRegisterReceiptItemParametersBuilder
    {
        public string Build(TradeItem tradeItem, decimal quantity)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(tradeItem.Ptr.ToString(CultureInfo.InvariantCulture));
            stringBuilder.Append("#");
            // A price equal to the fixed discount price is its own base, so no discount part is
            // written. Otherwise the original price is the base.
            var defaultPriceForDiscountCalc = tradeItem.Price == tradeItem.FixedPriceDiscount
                ? tradeItem.Price
                : tradeItem.OriginalPrice;
            // When redemption values exist and their price differs from the current price, the
            // base comes from them instead, using the same fixed-price test.
            if (tradeItem.RedemptionValuesBeforeDiscount != null
                && tradeItem.RedemptionValuesBeforeDiscount.PriceBeforeRedeption != tradeItem.Price)
            {
                defaultPriceForDiscountCalc = (tradeItem.RedemptionValuesBeforeDiscount.PriceBeforeRedeption == tradeItem.FixedPriceDiscount)
                ? tradeItem.RedemptionValuesBeforeDiscount.PriceBeforeRedeption
                : tradeItem.RedemptionValuesBeforeDiscount.PriceBeforeRedeptionOriginal;
            }
            stringBuilder.Append(decimal.Round(defaultPriceForDiscountCalc, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero).ToString(Formats.Digits.Neutral));
            stringBuilder.Append("*");
            stringBuilder.Append(quantity.ToString(Formats.Digits.Neutral));
            decimal discount;
            if (tradeItem.Price != defaultPriceForDiscountCalc)
            {
                // Both sides are rounded before subtracting, so the difference matches the rounded
                // totals. Example: base 10, price 8, quantity 3 gives 30 - 24 = 6, written after
                // ";" with a leading minus. A price above the base gives a negative difference,
                // which is written without a sign.
                discount = decimal.Round(defaultPriceForDiscountCalc * quantity, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) - decimal.Round(tradeItem.Price * quantity, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                stringBuilder.Append(";");
                stringBuilder.Append((discount > 0 ? "-" : string.Empty));
                stringBuilder.Append(Math.Abs(discount).ToString(Formats.Digits.Neutral));
            }
            return stringBuilder.ToString();
        }

        public decimal GetPriceForProgramming(TradeItem tradeItem)
        {
            // do not touch because this is fiscal price for program in FPU 
            return tradeItem.Price;
        }

        public string SetFreeText(TradeItem tradeItem, decimal quantity, IFiscal fiscal)
        {
            // When the fixed discount price is the item price, no free text is needed.
            if (tradeItem.FixedPriceDiscount > 0 &&
                tradeItem.FixedPriceDiscount == tradeItem.Price)
            {
                return string.Empty;
            }

            var amount = (tradeItem.Price * quantity);
            var freeTextTitle = "IZNOS UZ POPUST";
            var percentString = string.Empty;
            amount = decimal.Round(amount, 2);
            // The percentage is measured against the fixed discount price when that is positive,
            // else against the original price.
            var originalPriceDiscountCalc = tradeItem.FixedPriceDiscount > 0
                ? tradeItem.FixedPriceDiscount
                : tradeItem.OriginalPrice;
            decimal discountPercentage = (100 - (tradeItem.Price * 100 / originalPriceDiscountCalc));
            percentString = discountPercentage.ToString("N2", Formats.Digits.LocalFull) + "%";
            int padLeftPosition = 7;
            int padRightPosition = 23;
            // A paper width of 45 gets the longer title and pads of 30 and 15. Any other width
            // pads the title part to 23 and the amount to 7.
            if (((FiscalBase)fiscal).PaperWidth == 45)
            {
                freeTextTitle = "IZNOS SA POPUSTOM";
                padLeftPosition = 15;
                padRightPosition = 30;
            }
            return string.Format("{0} {1}:", freeTextTitle.ToUpper(), percentString).PadRight(padRightPosition) + amount.ToString("N2", Formats.Digits.Local).PadLeft(padLeftPosition);
        }
    }
}

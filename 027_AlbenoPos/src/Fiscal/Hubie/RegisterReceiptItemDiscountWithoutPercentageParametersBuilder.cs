/*
 * Builds the fiscal device line for a discounted item as an amount rather than a percent, plus a
 * free-text line showing the discounted total. Build writes the pointer, the original price and
 * the quantity, then ';-' and the total discount amount. Both amounts are rounded to the
 * configured number of decimals, with midpoints rounded away from zero. The item is programmed at
 * its original price.
 */
using System;
using System.Globalization;
using System.Text;
using Albeno.Pos.Formats;
using Albeno.Pos.Devices;

namespace Albeno.Pos.Fiscal.Hubie
{
    class RegisterReceiptItemDiscountWithoutPercentageParametersBuilder : IRegisterReceiptItemParametersBuilder
    {
        #region IRegisterReceiptItemParametersBuilder Members
        public string Build(TradeItem tradeItem, decimal quantity)
        {
            StringBuilder linePartsString = new StringBuilder();

            linePartsString.Append(tradeItem.Ptr.ToString(CultureInfo.InvariantCulture));
            linePartsString.Append("#");
            linePartsString.Append(Decimal.Round(tradeItem.OriginalPrice, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero).ToString(Digits.Neutral));
            linePartsString.Append("*");
            linePartsString.Append(quantity.ToString(Digits.Neutral));
            linePartsString.Append(";");
            linePartsString.Append("-");
            // The discount is the per-unit difference times the quantity: original 10.00, price
            // 8.50 and quantity 3 give 4.50. Midpoints round away from zero here (0.125 becomes
            // 0.13 at 2 decimals), unlike the banker's rounding in SetFreeText.
            linePartsString.Append(Decimal.Round((tradeItem.OriginalPrice - tradeItem.Price) * quantity, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero).ToString(Digits.Neutral));

            return linePartsString.ToString();
        }

        public decimal GetPriceForProgramming(TradeItem tradeItem)
        {
            return tradeItem.OriginalPrice;
        }

        public string SetFreeText(TradeItem tradeItem, decimal quantity, IFiscal fiscal)
        {
            // This is the discounted line total (price × quantity), rounded
            // below to 2 decimals with banker's rounding.
            decimal discountedAmount = tradeItem.Price * quantity;

            string freeTextTitle = "IZNOS UZ POPUST";
            string percentString = String.Empty;
            discountedAmount = Decimal.Round(discountedAmount, 2);
            percentString = tradeItem.DiscountPercent.ToString("N2",Formats.Digits.LocalFull) + "%";
            int amountWidth = 7;
            int labelWidth = 23;
            // fiscal must be a FiscalBase or the cast throws InvalidCastException. 45-column paper
            // gets a 30-wide label and a 15-wide amount; any other width gets 23 and 7.
            if (((FiscalBase)fiscal).PaperWidth == 45)
            {
                amountWidth = 15;
                labelWidth = 30;
            }

            // PadRight and PadLeft never truncate, so a longer label or a wider amount pushes the
            // line past its usual width. Example at the default widths: a label with "10.00%"
            // fills exactly 23 columns and 25.50 is right-aligned in 7, for 30 columns in total.
            return String.Format("{0} {1}:", freeTextTitle.ToUpper(), percentString).PadRight(labelWidth) +
                discountedAmount.ToString("N2", Albeno.Pos.Formats.Digits.Local).PadLeft(amountWidth);
        }
        #endregion
    }
}

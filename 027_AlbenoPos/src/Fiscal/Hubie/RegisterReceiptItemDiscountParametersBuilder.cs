/*
 * Builds the fiscal device line for an item whose discount is given as a percentage. Build writes
 * tradeItem.Ptr, '#', the original price, '*', the quantity, then ',-' and the discount percent,
 * with the numbers formatted by Digits.Neutral. Example: Ptr 5, price 100, quantity 2 and 10
 * percent give a line shaped like 5#100*2,-10. The item is programmed at its original price, and
 * no extra free-text line is produced.
 */
using System.Globalization;
using System.Text;
using Albeno.Pos.Devices;
using Albeno.Pos.Formats;

namespace Albeno.Pos.Fiscal.Hubie
{
    class RegisterReceiptItemDiscountParametersBuilder : IRegisterReceiptItemParametersBuilder
    {
        #region IRegisterReceiptItemParametersBuilder Members
        public string Build(TradeItem tradeItem, decimal quantity)
        {
            StringBuilder paramsString = new StringBuilder();

            paramsString.Append(tradeItem.Ptr.ToString(CultureInfo.InvariantCulture));
            paramsString.Append("#");
            paramsString.Append(tradeItem.OriginalPrice.ToString(Digits.Neutral));
            paramsString.Append("*");
            paramsString.Append(quantity.ToString(Digits.Neutral));
            paramsString.Append(",-");
            paramsString.Append(tradeItem.DiscountPercent.ToString(Digits.Neutral));

            return paramsString.ToString();
        }

        public decimal GetPriceForProgramming(TradeItem tradeItem)
        {
            return tradeItem.OriginalPrice;
        }

        public string SetFreeText(TradeItem tradeItem, decimal quantity, IFiscal fiscal)
        {
            return string.Empty;
        }
        #endregion
    }
}

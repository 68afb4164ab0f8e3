/*
 * Builds the plain item command "ptr#price*quantity" with neutral number formats. It uses the item
 * price unchanged for programming and adds no free text. The factory returns it when discounts are
 * off.
 */
using System.Text;

namespace Albeno.Pos.Devices
{
    internal class RegisterReceiptItemParametersBuilder : IRegisterReceiptItemParametersBuilder
    {
        public string Build(TradeItem tradeItem, decimal quantity)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append((tradeItem.Ptr).ToString(Formats.Digits.Neutral));
            builder.Append("#");
            // No discount is applied here: the charged price goes straight into the command.
            builder.Append((tradeItem.Price).ToString(Formats.Digits.Neutral));
            builder.Append("*");
            builder.Append(quantity.ToString(Formats.Digits.Neutral));
            return builder.ToString();
        }

        public decimal GetPriceForProgramming(TradeItem tradeItem)
        {
            return tradeItem.Price;
        }

        public string SetFreeText(TradeItem tradeItem, decimal quantity, IFiscal fiscal)
        {
            return string.Empty;
        }
    }
}

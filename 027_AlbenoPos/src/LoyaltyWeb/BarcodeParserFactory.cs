/*
 * Turns barcode text into a BillDiscountBarcode. Codes of 28 characters starting with 9, 31 or 32
 * each go to their own parser; anything else is wrapped unparsed.
 */
using Albeno.Pos.Discounts;

namespace Albeno.Pos.LoyaltyWeb
{
    public class BarcodeParserFactory
    {
        public static BillDiscountBarcode Create(string input)
        {
            // The length must be exactly 28, so a 27-character code starting with 9 falls through
            // to the plain wrapper. Null input throws.
            if (input.StartsWith("9") && input.Length == 28)
                return new BillDiscountBarcodeParser().Parse(input);
            if (input.StartsWith("31") && input.Length == 28)
                return new TradeItemChoiceBarcodeParser().Parse(input);
            if (input.StartsWith("32") && input.Length == 28)
                return new BillDiscountBarcodeTradeItemFinalPriceParser().Parse(input);
            return new BillDiscountBarcode(input);
        }
    }
}

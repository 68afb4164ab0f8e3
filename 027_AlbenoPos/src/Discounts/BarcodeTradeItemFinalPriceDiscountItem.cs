/*
 * A read-only line of a barcode final-price discount that ties a trade item id to a quantity, a
 * discount value and a minimum quantity. All four values are fixed at construction and returned
 * unchanged. No argument is checked, so a zero or negative quantity, or a minimum above the
 * quantity, is stored as given.
 */
namespace Albeno.Pos.Discounts
{
    class BarcodeTradeItemFinalPriceDiscountItem
    {
        private readonly int tradeItemId;
        private readonly decimal quantity;
        private readonly decimal discountValue;
        private readonly decimal quantityMinimum;

        public BarcodeTradeItemFinalPriceDiscountItem(int tradeItemId, decimal quantity, decimal discountValue, decimal quantityMinimum)
        {
            this.tradeItemId = tradeItemId;
            this.quantity = quantity;
            this.discountValue = discountValue;
            this.quantityMinimum = quantityMinimum;
        }

        public int TradeItemId
        {
            get
            {
                return tradeItemId;
            }
        }
        public decimal Quantity
        {
            get
            {
                return quantity;
            }
        }
        public decimal DiscountValue
        {
            get
            {
                return discountValue;
            }
        }
        public decimal QuantityMinimum
        {
            get
            {
                return quantityMinimum;
            }
        }
    }
}

/*
 * Describes one trade item covered by a barcode discount: its id, barcode, quantity, discount
 * value and name, all fixed at construction.
 */
namespace Albeno.Pos.Discounts
{
    internal class BarcodeTradeItemDiscountItem
    {
        private readonly int tradeItemId;
        private readonly string barcode;
        private readonly decimal quantity;
        private ValueApplicationType valueApplication;
        private readonly string nameItem;
        private readonly decimal discountValue;

        public BarcodeTradeItemDiscountItem(int tradeItemId, string barcode, decimal quantity, decimal discountValue, string nameItem)
        {
            this.tradeItemId = tradeItemId;
            this.barcode = barcode;
            this.quantity = quantity;
            // Every item starts as a percent discount. ValueApplication is the only member that
            // can be changed after construction, through its setter.
            valueApplication = ValueApplicationType.Percent;
            this.nameItem = nameItem;
            this.discountValue = discountValue;
        }

        public int TradeItemId
        {
            get { return tradeItemId; }
        }

        public string Barcode
        {
            get { return barcode; }
        }

        public decimal Quantity
        {
            get { return quantity; }
        }

        public ValueApplicationType ValueApplication
        {
            get { return valueApplication; }
            set { valueApplication = value; }
        }

        public decimal DiscountValue
        {
            get { return discountValue; }
        }

        public string NameItem { get { return nameItem; } }
    }
}

/*
 * One entry of a quantity discount: the trade item id, the number of units the discount covers,
 * and the value to apply. ValueApplication starts as Percent and is the only settable member.
 * TradeItemReceiptModifier uses it to pick the applicator and caps the discounted units at
 * Quantity.
 */
namespace Albeno.Pos.Discounts
{
    internal class TradeItemDiscountItem
    {
        private readonly int tradeItemId;
        private readonly decimal quantity;
        private ValueApplicationType valueApplication;
        private readonly decimal discountValue;

        public TradeItemDiscountItem(int tradeItemId, decimal quantity, decimal discountValue)
        {
            this.tradeItemId = tradeItemId;
            this.quantity = quantity;
            this.valueApplication = ValueApplicationType.Percent;
            this.discountValue = discountValue;
        }

        public int TradeItemId
        {
            get { return this.tradeItemId; }
        }

        public decimal Quantity
        {
            get { return this.quantity; }
        }

        public ValueApplicationType ValueApplication
        {
            get { return this.valueApplication; }
            set { this.valueApplication = value; }
        }

        public decimal DiscountValue
        {
            get { return this.discountValue; }
        }
    }
}

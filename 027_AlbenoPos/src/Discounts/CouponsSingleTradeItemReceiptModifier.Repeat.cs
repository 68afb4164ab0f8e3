/*
 * Counts the coupons earned by the listed trade items, each with its own per-unit CouponValue, and
 * adds one display item with that count to the draft. The receipt-level members do nothing.
 */
namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// Ovaj se modifier koristi za popuste sa kuponima za vise trgovackih artikala.
    /// </summary>
    class CouponsSingleTradeItemReceiptModifier : IReceiptModifier
    {
        private readonly CouponsSingleTradeItemDiscount discount;

        public CouponsSingleTradeItemReceiptModifier(CouponsSingleTradeItemDiscount discount)
        {
            this.discount = discount;
        }

        /// <summary>
        /// Vraca koji je tip modifiera.
        /// </summary>
        public DiscountType Discount
        {
            get { return DiscountType.CouponsSingleTradeItem; }
        }

        public void Modify()
        {
        }

        public void Reverse()
        {
        }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        {
        }

        public void ReverseReceipt(Receipt receipt)
        {
        }

        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            decimal couponsValue = 0;

            // Every draft line that matches a listed item adds Count times that item's
            // CouponValue; an id listed twice counts twice.
            foreach (TradeItem tradeItem in discount.TradeItems)
            {
                foreach (DraftItem draftItem in draft.Items)
                {
                    if (draftItem.Ptr == tradeItem.Id)
                    {
                        couponsValue += draftItem.Count * tradeItem.CouponValue;
                    }
                }
            }

            // The cast truncates: 2 units at 0.5 plus 1 unit at 0.75 give 1.75, which makes 1
            // coupon.
            int couponsCount = (int)couponsValue;

            if (couponsCount == 0)
            {
                return;
            }

            // Descriptions longer than 24 characters are cut to 24.
            string description = discount.Description;
            if (description.Length > 24)
            {
                description = description.Substring(0, 24);
            }

            draft.AddCouponDisplayItem(new CouponsDisplayItem(description, couponsCount));
        }
    }
}

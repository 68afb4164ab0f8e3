/*
 * Adds a coupon display line whose number is the sum, over the discount's trade items, of each
 * matching draft line's count times that item's CouponValue. The total is truncated toward zero to
 * an int, so 3 units at 0.5 plus 1 unit at 1 give 2.5 and show 2. A zero result adds nothing, and
 * the description is cut to 24 characters.
 */
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.Discounts
{
    internal class CouponsSingleTradeItemReceiptModifier : IReceiptModifier
    {
        private readonly CouponsSingleTradeItemDiscount discount;

        public CouponsSingleTradeItemReceiptModifier(CouponsSingleTradeItemDiscount discount)
        {
            this.discount = discount;
        }

        #region IReceiptModifier Members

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
            decimal total = 0;
            foreach (TradeItem tradeItem in discount.TradeItems)
            {
                foreach (DraftItem draftItem in draft.Items)
                {
                    // A trade item listed twice counts its draft lines twice.
                    if (draftItem.Ptr == tradeItem.Id)
                    {
                        total += draftItem.Count * tradeItem.CouponValue;
                    }
                }
            }
            int value = (int)total;
            if (value == 0)
                return;
            string description = discount.Description;
            if (description.Length > 24)
                description = description.Substring(0, 24);
            draft.AddCouponDisplayItem(new CouponsDisplayItem(description, value));
        }

        #endregion
    }
}

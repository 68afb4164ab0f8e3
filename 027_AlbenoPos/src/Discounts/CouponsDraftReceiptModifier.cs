/*
 * Adds a coupon display line to a draft showing how many whole coupons its total earns. Only
 * ModifyDraft does work: the count is the draft total divided by CouponValue and floored, so 57.40
 * with a value of 20 gives 2. Zero coupons add nothing, a zero CouponValue makes the division
 * throw, and the description is cut to its first 24 characters.
 */
using System;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.Discounts
{
    internal class CouponsDraftReceiptModifier : IReceiptModifier
    {
        private readonly CouponsDraftDiscount discount;

        public CouponsDraftReceiptModifier(CouponsDraftDiscount discount)
        {
            this.discount = discount;
        }

        #region IReceiptModifier Members

        public DiscountType Discount 
        {
            get { return DiscountType.CouponsDraft; }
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
            int count = (int)Math.Floor(draft.Items.Total / discount.CouponValue);
            if (count == 0)
                return;
            string description = discount.Description;
            if (description.Length > 24)
                description = description.Substring(0, 24);
            draft.AddCouponDisplayItem(new CouponsDisplayItem(description, count));
        }

        #endregion
    }
}

/*
 * Adds a coupon display item whose count is the number of whole multiples of CouponValue in the
 * draft total. The receipt-level members do nothing.
 */
namespace Albeno.Pos.Discounts
{
    using System;

    /// <summary>
    /// Ovaj se modifier koristi za popuste koji stavljaju kuponske stavke u draft.
    /// </summary>
    class CouponsDraftReceiptModifier : IReceiptModifier
    {
        private readonly CouponsDraftDiscount discount;

        public CouponsDraftReceiptModifier(CouponsDraftDiscount discount)
        {
            this.discount = discount;
        }

        /// <summary>
        /// Vraca koji je tip modifiera.
        /// </summary>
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
            // Floors total over CouponValue, so 95.00 with a value of 20 gives 4; the decimal
            // quotient passes through double before flooring.
            int couponsCount = (int)Math.Floor((double)(draft.Items.Total / discount.CouponValue));

            if (couponsCount == 0)
            {
                return;
            }

            string description = discount.Description;
            // The display item gets at most the first 24 characters of the description.
            if (description.Length > 24)
            {
                description = description.Substring(0, 24);
            }

            draft.AddCouponDisplayItem(new CouponsDisplayItem(description, couponsCount));
        }
    }
}

/*
 * Holds a coupon value and a description, both set in the constructor and read-only.
 * CouponsDraftReceiptModifier divides the draft total by the value.
 */
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.Discounts
{
    public class CouponsDraftDiscount
    {
        private decimal couponValue;
        private string description;

        public CouponsDraftDiscount(decimal couponValue, string description)
        {
            this.couponValue = couponValue;
            this.description = description;
        }

        public decimal CouponValue { get { return couponValue; } }
        public string Description { get { return description; } }
    }
}

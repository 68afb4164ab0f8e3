namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// Ovaj se model koristi za popuste koji stavljaju kuponske stavke u draft.
    /// </summary>
    public class CouponsDraftDiscount
    {
        private decimal couponValue;
        private string description;

        public CouponsDraftDiscount(decimal couponValue, string description)
        {
            this.couponValue = couponValue;
            this.description = description;
        }

        public decimal CouponValue
        {
            get { return couponValue; }
        }

        public string Description
        {
            get { return description; }
        }
    }
}

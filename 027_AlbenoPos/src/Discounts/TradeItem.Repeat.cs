/*
 * Trade item configuration: Id is fixed at construction, while CouponValue, Minimum and Factor are
 * settable and stay zero until assigned.
 */
namespace Albeno.Pos.Discounts
{
    public class TradeItem
    {
        private readonly int id;
        private decimal couponValue;
        private decimal minimum;

        public TradeItem(int id)
        {
            this.id = id;
        }

        public int Id { get { return id; } }
        public decimal CouponValue { get { return couponValue; } set { couponValue = value; } }
        public decimal Minimum { get { return minimum; } set { minimum = value; } }
        public decimal Factor { get; set; }
    }
}

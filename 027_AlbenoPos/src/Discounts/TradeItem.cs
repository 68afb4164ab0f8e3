/*
 * Identifies a trade item by an Id set once in the constructor and carries settable CouponValue,
 * Minimum and Factor values, all zero until assigned. CouponsSingleTradeItemReceiptModifier
 * multiplies draft counts by CouponValue.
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

        public int Id
        {
            get
            {
                return id;
            }
        }

        public decimal CouponValue
        {
            get { return couponValue; }
            set { couponValue = value; }
        }

        public decimal Minimum
        {
            get { return minimum; }
            set { minimum = value; }
        }

        public decimal Factor { get; set; }
    }
}

/*
 * Names one trade item of a coupon's additional condition by Id, with the minimal quantity
 * required and a point count. The quantity here is decimal, unlike the integer one of a trade item
 * group.
 */
namespace Albeno.Pos.Discounts
{
    internal class CouponDiscountAdditionalTradeItem
    {
        #region Fields

        private int id;
        private decimal minimalQuantity;
        private int pointCount;

        #endregion
        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public decimal MinimalQuantity
        {
            get
            {
                return minimalQuantity;
            }

            set
            {
                minimalQuantity = value;
            }
        }

        public int PointCount
        {
            get
            {
                return pointCount;
            }

            set
            {
                pointCount = value;
            }
        }
    }

}

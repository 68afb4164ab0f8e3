/*
 * Carries a coupon group discount's configuration. The coupon value and description are fixed at
 * construction, while the trade item list starts empty and is filled by callers through
 * TradeItems, since the property returns the list itself.
 */
namespace Albeno.Pos.Discounts
{
    using System.Collections.Generic;

    /// <summary>
    /// Ovaj se model koristi za popuste koji daju kupone za grupu trgovackih artikala.
    /// </summary>
    public class CouponsTradeItemsGroupDiscount
    {
        private readonly decimal couponValue;
        private readonly string description;
        private readonly IList<TradeItem> tradeItems;

        public CouponsTradeItemsGroupDiscount(decimal couponValue, string description)
        {
            this.couponValue = couponValue;
            this.description = description;
            this.tradeItems = new List<TradeItem>();
        }

        public decimal CouponValue
        {
            get { return couponValue; }
        }

        public string Description
        {
            get { return description; }
        }

        public IList<TradeItem> TradeItems
        {
            get { return tradeItems; }
        }
    }
}

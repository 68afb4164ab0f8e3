/*
 * Holds the coupon value and description, plus an initially empty, mutable trade item list.
 * CouponsTradeItemsGroupReceiptModifier requires every listed item on the draft and divides their
 * combined value by the coupon value.
 */
using System.Collections.Generic;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.Discounts
{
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

        public decimal CouponValue { get { return couponValue; } }
        public string Description { get { return description; } }
        public IList<TradeItem> TradeItems { get { return tradeItems; } }

    }
}

/*
 * Holds a description and an initially empty, mutable list of trade items.
 * CouponsSingleTradeItemReceiptModifier adds up their coupon values over matching draft lines.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
    public class CouponsSingleTradeItemDiscount
    {
        private readonly string description;
        private readonly IList<TradeItem> tradeItems;

        public CouponsSingleTradeItemDiscount(string description)
        {
            this.description = description;
            this.tradeItems = new List<TradeItem>();
        }

        public IList<TradeItem> TradeItems { get { return tradeItems; } }
        public string Description { get { return description; } }
    }
}

namespace Albeno.Pos.Discounts
{
    using System.Collections.Generic;

    /// <summary>
    /// Ovaj se model koristi za popuste koji daju kupone za vise trgovackih artikala.
    /// </summary>
    public class CouponsSingleTradeItemDiscount
    {
        private readonly string description;
        private readonly IList<TradeItem> tradeItems;

        public CouponsSingleTradeItemDiscount(string description)
        {
            this.description = description;
            this.tradeItems = new List<TradeItem>();
        }

        public IList<TradeItem> TradeItems
        {
            get { return tradeItems; }
        }

        public string Description
        {
            get { return description; }
        }
    }
}

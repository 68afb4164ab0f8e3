/*
 * Holds the trade items that earn loyalty points in a mutable list created empty in the
 * constructor.
 */
using System.Collections.Generic;
namespace Albeno.Pos.Discounts
{
	internal class LoyaltyTradeItemsDiscount
	{
		private readonly IList<TradeItem> tradeItems;

		public IList<TradeItem> TradeItems
		{
			get
			{
				return tradeItems;
			}
		}

		public LoyaltyTradeItemsDiscount()
		{
			tradeItems = new List<TradeItem>();
		}
	}
}

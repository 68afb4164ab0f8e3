/*
 * Groups trade items with a required quantity for conditioned discounts; the application subtype
 * adds how the discount value is applied and the value itself.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
	internal class ConditionedDiscountGroup
	{
		private int id;
		private int quantity;
		private readonly IList<ConditionedDiscountTradeItem> tradeItems;

		public ConditionedDiscountGroup()
		{
			tradeItems = new List<ConditionedDiscountTradeItem>();
		}

		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		public int Quantity
		{
			get { return quantity; }
			set { quantity = value; }
		}

		public decimal AmountFromQuantityHelper
		{
			get
			{
				// Reads the integer quantity as hundredths, so 250 gives 2.50.
				return quantity / 100m;
			}
		}

		public IList<ConditionedDiscountTradeItem> TradeItems
		{
			get { return tradeItems; }
		}
	}

	internal class ConditionedDiscountApplicationGroup : ConditionedDiscountGroup
	{
		private ValueApplicationType valueApplication;
		private decimal discountValue;

		public ValueApplicationType ValueApplication
		{
			get { return valueApplication; }
			set { valueApplication = value; }
		}

		public decimal DiscountValue
		{
			get { return discountValue; }
			set { discountValue = value; }
		}
	}
}

/*
 * Describes a discount tied to one trade item and quantity, with an application type, a discount
 * value and a loyalty flag, all fixed at construction. Only the list of conditional trade items
 * can change afterwards: it starts empty and callers add to it through the returned reference.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
	internal class ConditionedDiscount
	{
		private readonly int id;
		private readonly int tradeItemId;
		private readonly decimal quantity;
		private readonly ConditionedDiscountApplicationType apply;
		private readonly decimal discountValue;
		private readonly IList<ConditionedDiscountCondition> conditionalTradeItems;
		private readonly bool loyaltyConditioned;

		public ConditionedDiscount(int id, int tradeItemId, decimal quantity, ConditionedDiscountApplicationType apply, decimal discountValue, bool loyaltyConditioned)
		{
			this.id = id;
			this.tradeItemId = tradeItemId;
			this.quantity = quantity;
			this.apply = apply;
			this.discountValue = discountValue;
			this.loyaltyConditioned = loyaltyConditioned;
			conditionalTradeItems = new List<ConditionedDiscountCondition>();
		}

		public int Id
		{
			get { return id; }
		}

		public int TradeItemId
		{
			get { return tradeItemId; }
		}

		public decimal Quantity
		{
			get { return quantity; }
		}

		public ConditionedDiscountApplicationType Apply
		{
			get { return apply; }
		}

		public decimal DiscountValue
		{
			get { return discountValue; }
		}

		/// <summary>
		/// Returns the live list, so additions through it change this discount's conditions.
		/// </summary>
		public IList<ConditionedDiscountCondition> ConditionalTradeItems
		{
			get { return conditionalTradeItems; }
		}

		public bool LoyaltyConditioned
		{
			get { return loyaltyConditioned; }
		}
	}
}

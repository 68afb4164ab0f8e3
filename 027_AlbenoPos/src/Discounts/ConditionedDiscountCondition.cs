/*
 * Immutable pair of a trade item id and the quantity of it that one fulfilment of a conditioned
 * discount requires; both are fixed in the constructor.
 */
namespace Albeno.Pos.Discounts
{
  public class ConditionedDiscountCondition
  {
    private readonly decimal quantity;
    private readonly int tradeItemId;

    public ConditionedDiscountCondition(int tradeItemId, decimal quantity)
    {
      this.tradeItemId = tradeItemId;
      this.quantity = quantity;
    }

    public int TradeItemId
    {
      get { return this.tradeItemId; }
    }

    public decimal Quantity
    {
      get { return this.quantity; }
    }
  }
}

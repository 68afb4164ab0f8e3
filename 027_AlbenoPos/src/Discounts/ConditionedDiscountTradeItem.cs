/*
 * Identifies one trade item of a discount condition by its Id.
 */
namespace Albeno.Pos.Discounts
{
  internal class ConditionedDiscountTradeItem
  {
    private int id;

    public int Id
    {
      get { return id; }
      set { id = value; }
    }
  }
}

/*
 * Holds one tier of a scalable discount: the inclusive quantity bounds MiminalQuantity and
 * MaximalQuantity, and the percent used when a summed quantity falls within them.
 */
namespace Albeno.Pos.Discounts
{
  internal class ConditionedDiscountScaleItem
  {
    private int miminalQuantity;
    private int maximalQuantity;
    private decimal percent;

    public int MiminalQuantity
    {
      get { return miminalQuantity; }
      set { miminalQuantity = value; }
    }

    public int MaximalQuantity
    {
      get { return maximalQuantity; }
      set { maximalQuantity = value; }
    }

    public decimal Percent
    {
      get { return percent; }
      set { percent = value; }
    }
  }
}

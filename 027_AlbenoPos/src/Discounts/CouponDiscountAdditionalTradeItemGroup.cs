/*
 * Groups trade items for a coupon's additional condition, with an Id, an integer minimal quantity
 * and a point count. The trade item list is created in the constructor, has no setter and is never
 * null.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
    internal class CouponDiscountAdditionalTradeItemGroup
  {
    private int id;
    private int minimalQuantity;
    private int pointCount;
    private readonly IList<CouponDiscountAdditionalTradeItem> tradeItems;

    public CouponDiscountAdditionalTradeItemGroup()
    {
      this.tradeItems = new List<CouponDiscountAdditionalTradeItem>();
    }

    public int Id
    {
      get { return this.id; }
      set { this.id = value; }
    }

    public int MinimalQuantity
    {
      get { return this.minimalQuantity; }
      set { this.minimalQuantity = value; }
    }

    public int PointCount
    {
      get { return this.pointCount; }
      set { this.pointCount = value; }
    }

    public IList<CouponDiscountAdditionalTradeItem> TradeItems
    {
      get { return this.tradeItems; }
    }
  }
}

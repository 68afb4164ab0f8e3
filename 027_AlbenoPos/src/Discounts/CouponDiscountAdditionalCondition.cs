/*
 * Describes an extra requirement for a coupon discount: whether it is mandatory, a minimal amount,
 * a text, a condition type, an amount-only control flag, and the trade item groups and single
 * trade items it is built from.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
  internal class CouponDiscountAdditionalCondition
  {
    private bool mandatoryCondition;
    private decimal minimalAmount;
    private string text;
    private AdditionalConditionType type;
    /// <summary>
    /// Both lists are created in the constructor and have no setters, so they are never null and
    /// callers add groups and items to them in place.
    /// </summary>
    private readonly IList<CouponDiscountAdditionalTradeItemGroup> tradeItemGroups;
    private readonly IList<CouponDiscountAdditionalTradeItem> tradeItems;
    private bool amountValueControlOnly;

    public CouponDiscountAdditionalCondition()
    {
      this.tradeItemGroups = new List<CouponDiscountAdditionalTradeItemGroup>();
      this.tradeItems = new List<CouponDiscountAdditionalTradeItem>();
    }

    public bool MandatoryCondition
    {
      get { return this.mandatoryCondition; }
      set { this.mandatoryCondition = value; }
    }

    public decimal MinimalAmount
    {
      get { return this.minimalAmount; }
      set { this.minimalAmount = value; }
    }

    public string Text
    {
      get { return this.text; }
      set { this.text = value; }
    }

    public bool AmountValueControlOnly
    {
      get { return amountValueControlOnly; }
      set { amountValueControlOnly = value; }
    }

    public AdditionalConditionType Type
    {
      get { return this.type; }
      set { this.type = value; }
    }

    public IList<CouponDiscountAdditionalTradeItemGroup> TradeItemGroups
    {
      get { return this.tradeItemGroups; }
    }

    public IList<CouponDiscountAdditionalTradeItem> TradeItems
    {
      get { return this.tradeItems; }
    }
  }
}

/*
 * Applies one tiered percent discount to the condition trade items of a grouped conditioned
 * discount. Apply adds up the draft quantity over all conditions and picks the first scale entry
 * whose inclusive bounds hold that sum. It returns 0 when no entry does. Otherwise the chosen
 * percent fans out per condition and per trade item to the draft lines with that Ptr. Each of
 * those passes lowers draft.Items.Total by what it took off and rounds the total again, and the
 * returned value is the sum of all those reductions.
 */
using System;

namespace Albeno.Pos.Discounts
{
  using Albeno.Pos.Hosts;
  using Albeno.Pos.Devices.ThermalPrinter;

  internal class ConditionedDiscountByGroupsScalableOnConditionReceiptModifier : AbstractConditionedDiscountByGroups, IReceiptModifier, IModifierActivator
  {
    private readonly IDiscountApplicator applicator;
    public ConditionedDiscountByGroupsScalableOnConditionReceiptModifier(
      ConditionedDiscountByGroups discount,
      ILoyaltySeriesComparator loyaltyComparator,
      Host host,
      bool printNonFiscalReceipt,
      string currencyDisplayShortName,
      NonFiscalReceiptConfiguration configuration)
      : base(discount, loyaltyComparator, host, printNonFiscalReceipt, currencyDisplayShortName, configuration)
    {
      this.applicator = new DiscountApplicatorFactory().Create(ValueApplicationType.Percent);
    }

    protected override decimal Apply(Draft draft, DiscountType discountType)
    {
      // The quantity is summed across all conditions, so units of different condition groups count
      // together toward one tier.
      int quantity = this.GetQuantity(draft);
      ConditionedDiscountScaleItem range = this.FindRange(quantity);
      if (range == null)
      {
        return 0;
      }

      return this.Apply(draft, range.Percent);
    }

    private decimal Apply(Draft draft, decimal percent)
    {
      decimal result = 0;

      foreach (var condition in this.discount.Conditions)
      {
        result += this.Apply(draft, condition, percent);
      }

      return result;
    }

    private decimal Apply(Draft draft, ConditionedDiscountGroup condition, decimal percent)
    {
      decimal result = 0;
      foreach (var conditionTradeItem in condition.TradeItems)
      {
        result += this.Apply(draft, conditionTradeItem.Id, percent);
      }

      return result;
    }

    /// <summary>
    /// Skips lines with a DateUser set and lines with an earlier discount origin that the rule
    /// below does not allow. It also skips lines carrying a forced, online-price or loyalty-card
    /// discount, and blocked lines when the unit uses block types.
    /// </summary>
    private decimal Apply(Draft draft, int tradeItemId, decimal percent)
    {
      decimal result = 0M;

      foreach (DraftItem draftItem in draft.Items)
      {
        if (draftItem.Ptr != tradeItemId || draftItem.DateUser != DateTime.MinValue)
          continue;

        if (draftItem.OriginOff != 0 && !this.IsAllowedDiscountOnRegulaDiscount(draftItem))
          continue;

        // ne diramo artikle na koje je vec primijenjen popust
        if (draftItem.ForcedDiscountApplied || draftItem.OriginOff == (int)FiscalRecordModifierType.OnlinePrice || draftItem.LoyaltyCardNumberDiscountApplied)
          continue;

        if (this.host.User.Point.Sector.Unit.UseDiscountBlockType && draftItem.DiscountBlockType != 0)
          continue;

        // The applicator's result is multiplied by Count, so it is treated as a per-unit amount
        // and scaled by the line's quantity.
        result += this.applicator.Apply(draftItem, (int)this.Discount, this.discount.Id, percent, true) * draftItem.Count;
      }

      draft.Items.Total -= result;
      this.host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);

      return result;
    }

    /// <summary>
    /// A line that already has OriginOff set may still be discounted when OriginOff is 11 and this
    /// discount applies on condition as percent or scalable, or when the exception manager permits
    /// it.
    /// </summary>
    private bool IsAllowedDiscountOnRegulaDiscount(DraftItem item)
    {
      return (item.OriginOff == 11 && (this.discount.Application == ConditionedDiscountByGroupsApplicationType.PercentOnCondition || this.discount.Application == ConditionedDiscountByGroupsApplicationType.ScalableOnCondition)) ||
          DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item);
    }

    private int GetQuantity(Draft draft)
    {
      var result = 0;

      foreach (var condition in this.discount.Conditions)
      {
        result += this.GetQuantity(draft, condition);
      }

      return result;
    }

    /// <summary>
    /// Returns the first scale entry, in list order, whose range from MiminalQuantity to
    /// MaximalQuantity contains quantity, with both ends inclusive. For example, with 1–4 at 5% and
    /// 5–9 at 10%, a quantity of 6 picks 10%, while 10 matches nothing and yields null.
    /// </summary>
    private ConditionedDiscountScaleItem FindRange(int quantity)
    {
      ConditionedDiscountScaleItem range = null;
      foreach (var item in this.discount.Scale)
      {
        if (quantity >= item.MiminalQuantity && quantity <= item.MaximalQuantity)
        {
          range = item;
          break;
        }
      }

      return range;
    }
  }
}

/*
 * Applies a conditioned discount to one trade item in a draft, and does its work only in
 * ModifyDraft; the other receipt-modifier members are empty. CalculateApplicationCount finds how
 * many times every condition is met. Apply then spends that count over the draft lines of the
 * discount's trade item, splitting a line when only part of it qualifies. Discounted lines get a
 * new fiscal price, percent and discount id, and split-off copies are appended after the pass.
 * CalculateTotal then rebuilds the draft total from all lines, and the amount taken off is
 * recorded in the draft's applied-discount analytics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Discounts
{
  internal class ConditionedDiscountReceiptModifier : IReceiptModifier
  {
    private readonly ConditionedDiscount discount;
    private readonly Host host;

    public ConditionedDiscountReceiptModifier(ConditionedDiscount discount, Host host)
    {
      this.discount = discount;
      this.host = host;
    }

    #region IReceiptModifier methods and properties

    public DiscountType Discount
    {
      get { return DiscountType.ConditionedDiscount; }
    }

    public void Modify()
    {
    }

    public void Reverse()
    {
    }

    public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
    {
    }

    public void ReverseReceipt(Receipt receipt)
    {
    }

    public void ModifyDraft(BillClosingType billClosing, Draft draft)
    {
      Logger.Log.Info("Modifying draft in order to apply conditioned discount.");
      Apply(draft, CalculateApplicationCount(draft));
    }

    #endregion

    /// <summary>
    /// The count is the smallest number of whole fulfilments over all conditions, with -1 as a
    /// not-yet-set marker. For example, needing 2 of A with 5 in the draft gives 2, and needing 3
    /// of B with 7 gives 2, so the discount applies 2 times. With no conditions the result stays
    /// -1, and Apply then finds no line with a positive applied count.
    /// </summary>
    private int CalculateApplicationCount(Draft draft)
    {
      Logger.Log.Debug("Calculating application count.");

      int count = -1;
      foreach (ConditionedDiscountCondition condition in discount.ConditionalTradeItems)
      {
        if (count == -1)
        {
          count = this.GetApplicationCount(draft, condition);
          continue;
        }

        count = Math.Min(count, this.GetApplicationCount(draft, condition));
      }

      if (Logger.Log.IsDebugEnabled)
        Logger.Log.DebugFormat("Calculated application count is {0}.", count);

      return count;
    }

    private int GetApplicationCount(Draft draft, ConditionedDiscountCondition condition)
    {
      // The cast to int truncates, so leftover units that do not complete a condition are dropped:
      // 7 units against a quantity of 3 give 2.
      return (int)(this.GetQuantity(draft, condition.TradeItemId) / condition.Quantity);
    }

    /// <summary>
    /// Only lines with a whole count add to the quantity; a line with a fractional count
    /// contributes nothing. Lines already carrying a forced, online-price or loyalty-card discount
    /// are skipped.
    /// </summary>
    private decimal GetQuantity(Draft draft, int tradeItemId)
    {
      decimal quantity = 0;
      foreach (DraftItem item in draft.Items)
        if (!item.ForcedDiscountApplied && item.OriginOff != (int)FiscalRecordModifierType.OnlinePrice && !item.LoyaltyCardNumberDiscountApplied
          && item.Ptr == tradeItemId && ((item.Count - (int)item.Count) == 0))
        {
          quantity += (int)item.Count;
        }

      return quantity;
    }

    /// <summary>
    /// Spends the application count over matching lines in draft order, lowering count by what each
    /// line takes, so later lines only get the remainder.
    /// </summary>
    private void Apply(Draft draft, int count)
    {
      if (Logger.Log.IsInfoEnabled)
        Logger.Log.DebugFormat("Applying conditioned discount {0} times.", count);

      DraftItem newItem = null;
      List<DraftItem> newItems = new List<DraftItem>();
      decimal discountValue = 0;

      foreach (DraftItem item in draft.Items)
      {
        if (item.ForcedDiscountApplied || item.OriginOff == (int)FiscalRecordModifierType.OnlinePrice || item.LoyaltyCardNumberDiscountApplied)
          continue;

        // Example: with discount.Quantity 2, count 3 and a line of 5 units, appliedCount is min(3,
        // (int)2.5) = 2, covering 4 units.
        decimal appliedCount = Math.Min(count, (int)(item.Count / discount.Quantity));
        decimal originalPrice = 0;
        decimal originalPersistPercent = 0;

        // Artikli koje je potrebno vagnuti se ne smiju detektirati kao kolicinski artikli
        if (item.Ptr == discount.TradeItemId && ((item.Count - Math.Floor(item.Count)) == 0) && appliedCount > 0
          && item.DateUser == DateTime.MinValue)
        {
          // Only lines without an earlier discount origin, or ones the exception manager allows,
          // are discounted.
          if (item.OriginOff == 0 || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item))
          {
            if (Logger.Log.IsDebugEnabled)
              Logger.Log.DebugFormat("Applying conditioned discount to trade item {0}, quantity {1}.", discount.TradeItemId, count);

            // primjenjujemo popust
            if (item.Count > appliedCount * discount.Quantity)
            {
              // dodajemo novi item za drugi dio u draft koji ce se poslije ispisati na fiskalni
              newItem = item.Copy();
              // When the line holds more units than the discount covers, a copy takes the covered
              // units at the discounted price and the original keeps the rest. In the example
              // above the copy gets 4 units and the original is left with 1.
              host.SetFiscalTradeItemPlu(newItem.Fiscal, newItem.Ptr);
              newItem.Count = appliedCount * discount.Quantity;
              newItems.Add(newItem);

              // For a line that already had a discount, the earlier original price is logged and
              // its current price is kept, so the percent can be restated against it below.
              if (newItem.OriginOff != 0)
              {
                newItem.AddDaftItemDiscountLog(newItem, newItem.OriginalPrice, string.Empty);
                originalPrice = newItem.Price;
              }

              newItem.Fiscal.Price = CalculatePrice(item.Price);
              newItem.PersistDiscount = true;
              newItem.OriginOff = 14;
              newItem.DiscountId = this.discount.Id;
              newItem.DiscountPercent = this.CalculatePercent(newItem);
              newItem.Off = newItem.DiscountPercent;
              newItem.Fiscal.DiscountPercent = newItem.DiscountPercent;

              // The discount amount is the rounded line value at OriginalPrice minus the rounded
              // line value at the new fiscal price, with each side rounded separately.
              discountValue += decimal.Round(newItem.OriginalPrice * newItem.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) -
                  decimal.Round(newItem.Fiscal.Price * newItem.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);

              // When the line was already discounted, the percent is recomputed against the price
              // before this discount. For example, a previous price of 8.00 and a new fiscal price
              // of 6.00 give 100 − 75 = 25. Only a positive result replaces the percent set above.
              if (originalPrice > 0)
              {
                try
                {
                  originalPersistPercent = 100 - (newItem.Fiscal.Price * 100 / originalPrice);

                  if (originalPersistPercent > 0)
                  {
                    newItem.Off = originalPersistPercent;
                    newItem.DiscountPercent = originalPersistPercent;
                    newItem.Fiscal.DiscountPercent = originalPersistPercent;
                  }
                }
                catch
                {
                }

                newItem.AddDaftItemDiscountLog(newItem, originalPrice, string.Empty);
              }

              // izbacujemo dio na kojeg je primjenjen popust
              item.Count -= appliedCount * discount.Quantity;
            }
            else
            {
              // The whole line qualifies here, so it is changed in place with the same steps as
              // the split copy above.
              if (item.OriginOff != 0)
              {
                item.AddDaftItemDiscountLog(item, item.OriginalPrice, string.Empty);
                originalPrice = item.Price;
              }

              // samo primjenjujemo na cijeli artikl
              this.host.SetFiscalTradeItemPlu(item.Fiscal, item.Ptr);
              item.Fiscal.Price = CalculatePrice(item.Price);
              item.PersistDiscount = true;
              item.OriginOff = 14;
              item.DiscountId = this.discount.Id;
              item.DiscountPercent = this.CalculatePercent(item);
              item.Off = item.DiscountPercent;
              item.Fiscal.DiscountPercent = item.DiscountPercent;

              discountValue += decimal.Round(item.OriginalPrice * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) -
                  decimal.Round(item.Fiscal.Price * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);

              if (originalPrice > 0)
              {
                try
                {
                  originalPersistPercent = 100 - (item.Fiscal.Price * 100 / originalPrice);

                  if (originalPersistPercent > 0)
                  {
                    item.Off = originalPersistPercent;
                    item.DiscountPercent = originalPersistPercent;
                    item.Fiscal.DiscountPercent = originalPersistPercent;
                  }
                }
                catch
                {
                }

                item.AddDaftItemDiscountLog(item, originalPrice, string.Empty);
              }
            }

            // appliedCount is deducted from count rather than the number of units, so count stays
            // measured in fulfilments of discount.Quantity.
            count -= (int)appliedCount;
          }
        }
      }

      // dodajemo popusceni item u draft
      foreach (DraftItem addedItem in newItems)
        draft.Items.Add(addedItem);

      // New lines are appended only after the loop, so the pass over draft.Items sees just the
      // lines present at the start. The total is rebuilt afterwards so that it includes them.
      CalculateTotal(draft);
      draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.ConditionedDiscount, discountValue, discount.LoyaltyConditioned));
    }

    /// <summary>
    /// In Amount mode the percent is derived from the new fiscal price, so a price of 10.00 with a
    /// fiscal price of 8.00 gives 20.00. In Percent mode it is DiscountValue, and any other type
    /// gives 0.
    /// </summary>
    private decimal CalculatePercent(DraftItem item)
    {
      switch (this.discount.Apply)
      {
        case ConditionedDiscountApplicationType.Amount:
          return decimal.Round(100 * (item.Price - item.Fiscal.Price) / item.Price, 2);

        case ConditionedDiscountApplicationType.Percent:
          return this.discount.DiscountValue;

        default:
          return 0;
      }
    }

    /// <summary>
    /// In Amount mode DiscountValue becomes the new unit price outright rather than an amount
    /// subtracted from it. In Percent mode a price of 10.00 with DiscountValue 20 gives 8.00,
    /// rounded to two decimals. Any other type yields 0.
    /// </summary>
    private decimal CalculatePrice(decimal originalPrice)
    {
      decimal price = 0;

      switch (this.discount.Apply)
      {
        case ConditionedDiscountApplicationType.Amount:
          price = this.discount.DiscountValue;
          break;

        case ConditionedDiscountApplicationType.Percent:
          price = decimal.Round(originalPrice - ((originalPrice * this.discount.DiscountValue) / 100), 2);
          break;
      }

      return price;
    }

    /// <summary>
    /// Rebuilds the total from scratch as the sum of each line's Count times its fiscal price. Each
    /// product is rounded with the configured decimals and midpoint away from zero, and the host
    /// helper then rounds the total for payment.
    /// </summary>
    private void CalculateTotal(Draft draft)
    {
      decimal value = 0;

      foreach (DraftItem item in draft.Items)
      {
        value += decimal.Round(item.Count * item.Fiscal.Price, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
      }

      draft.Items.Total = value;
      host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);
    }
  }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Discounts
{
  /// <summary>
  /// Applies the discount percent to the cheapest-first listed items of each condition group, up to
  /// the quantity the draft qualifies for, splitting a line when it holds more than is needed.
  /// </summary>
  internal class ConditionedDiscountByGroupsPercentOnConditionReceiptModifier : AbstractConditionedDiscountByGroups, IReceiptModifier, IModifierActivator
  {
    private readonly DraftItemSplitter splitter;
    private readonly IDiscountApplicator applicator;

    public ConditionedDiscountByGroupsPercentOnConditionReceiptModifier(ConditionedDiscountByGroups discount, ILoyaltySeriesComparator loyaltyComparator, Hosts.Host host, bool printNonFiscalReceipt, string currencyDisplayShortName, NonFiscalReceiptConfiguration configuration)
      : base(discount, loyaltyComparator, host, printNonFiscalReceipt, currencyDisplayShortName, configuration)
    {
      splitter = new DraftItemSplitter(host);
      applicator = new DiscountApplicatorFactory().Create(ValueApplicationType.Percent);
    }

    protected override decimal Apply(Draft draft, DiscountType discountType)
    {
      decimal result = 0M;

      int count = GetConditionApplicationCount(draft);

      foreach (ConditionedDiscountGroup condition in discount.Conditions)
      {
        decimal discountValue = 0M;
        // Quantity to discount in this group, e.g. 2 qualifying applications times a condition
        // quantity of 3 gives 6 units.
        int quantityTotal = count * condition.Quantity;
        // dohvacamo sve trazene artikle
        IList<DraftItem> items = GetDraftItemsSortedByPrice(draft, condition.TradeItems);

        DraftItem newItem = null;

        // primijenjujemo popust na sve artikle
        foreach (DraftItem item in items)
        {
          // ne diramo artikle na koje je vec primijenjen popust
          if (item.ForcedDiscountApplied || item.OriginOff == (int)FiscalRecordModifierType.OnlinePrice || item.LoyaltyCardNumberDiscountApplied)
            continue;

          // A line bigger than the remaining quantity is split so only the needed units get the
          // discount; after this branch the quantity is fully used.
          if (item.Count > quantityTotal)
          {
            // koristimo draft item splitter za rezanje jedne grupe na dvije dijelove kako bi popust primijenili samo na potrebni dio i razlikovali stari
            // od novog dijela koji popust treba dobiti
            DraftItemSplitResult split = splitter.Split(item, quantityTotal);

            newItem = split.NewItem;

            // The per-unit discount is multiplied by the split quantity and rounded per line, so
            // the group total is a sum of rounded line values.
            discountValue += decimal.Round(applicator.Apply(newItem, (int)Discount, discount.Id, discount.Percent, true) * quantityTotal, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
            quantityTotal = 0;
          }
          else
          {
            discountValue += decimal.Round(applicator.Apply(item, (int)Discount, discount.Id, discount.Percent, true) * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
            // A fractional count is rounded up, so each line uses at least one whole unit of the
            // remaining quantity.
            quantityTotal -= (int)Math.Ceiling(item.Count);
          }

          // Stops once the group quantity is used up, so lines beyond it keep their price.
          if (quantityTotal == 0)
            break;
        }

        // dodajemo novi item koji je izrezan sa popustom na draft
        if (newItem != null)
          draft.Items.Add(newItem);

        // The draft total is lowered by the sum of rounded line discounts, not recomputed from
        // lines.
        draft.Items.Total -= discountValue;

        result += discountValue;
      }

      // Total rounding for payment runs once after all groups are applied.
      host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);
      draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(discountType, result, discount.LoyaltyConditioned));

      return result;
    }
  }
}

/*
 * Spreads a loyalty redemption amount over the eligible items of a draft. Most methods use the
 * same filter: an item is skipped when its DateUser year is after 2000 and it does not allow
 * discounts on external items, or when it has a forced discount or a protected price.
 * GetTotalNonProtectedPriceReceipt sums the eligible line totals.
 * GetPlacanjeBodovimaMaximumAllowedDrafts subtracts each item's floor from that sum.
 * PlacanjeBodovimaValidator then places an amount on the items by storing an
 * IRedemptionValuesTester and round differences on each one, and the receipt modifier reads those
 * item fields afterwards.
 */
using System;
using System.Collections.Generic;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;

using Albeno.Pos.Discounts;

using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Formats;






namespace Albeno.Pos.LoyaltyWeb
{

    /// <summary>
    /// Holds only static helpers with no state of their own; every result is either returned or
    /// written onto the DraftItem objects passed in.
    /// </summary>
    internal class SuperCardRedemption
    {
        #region SuperCards  






        /// <summary>
        /// Returns the part of Total that may be redeemed: Total minus the amount that must stay on
        /// each eligible item. A zero or negative Total returns 0 at once. The result can be zero
        /// or negative when the floors reach Total, and the modifier treats a result of 0 as no
        /// redemption.
        /// </summary>
        internal static decimal GetPlacanjeBodovimaMaximumAllowedDrafts(Draft draft, decimal Total, RedemptionBorderBottom redemptionBorderBottomLineIndex, RedemptionType redemptionType)
        {
            if (Total <= 0)
            {
                return 0;
            }
            else
            {
                decimal maximumRedemptionAllowed = 0;
                // These items are already filtered (no protected price, and no user date unless
                // external discounts are allowed) and sorted, and the loop below filters them
                // again.
                IList<DraftItem> orderedByPrice = GetToApplyDraftReorder(draft);
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("{0} applicable items have been found.", orderedByPrice.Count);
                }
                for (int i = 0; i < orderedByPrice.Count; i++)
                {
                    DraftItem ri = orderedByPrice[i];

                    if (ri.DateUser.Year > 2000 && ri.AllowDiscountOnExternalItem == false) { continue; };
                    if (ri.ForcedDiscountApplied || ri.ProtectedPrice)
                    {
                        continue;
                    }
                    decimal riFiscalPrice = ri.Fiscal.Price;


                    // When redemption is possible for this price and count, the tester's
                    // RedemptionValueTester is what this item keeps out of the redeemable sum.
                    IRedemptionValuesTester redemptionValuesTester = RedemptionSniff.GetRedemptionMaximumAllowed(riFiscalPrice, ri.Count, redemptionBorderBottomLineIndex, redemptionType);

                    if (redemptionValuesTester.IsRedemtionPossible)
                    {
                        maximumRedemptionAllowed += redemptionValuesTester.RedemptionValueTester;
                    }
                    else
                    {
                        // Otherwise the item keeps its floor: 0.01 times the border's integer
                        // value per unit, times Count. With an integer value of 1 and Count 3 it
                        // keeps 0.03.
                        decimal priceDecrement = 0.01m;
                        maximumRedemptionAllowed += priceDecrement * (int)redemptionBorderBottomLineIndex * ri.Count;
                    }
                }
                return Total - maximumRedemptionAllowed;
            }

        }

        /// <summary>
        /// Clears the allocation an earlier PlacanjeBodovimaValidator run left on each item, so
        /// later passes read Fiscal.Price instead of an old tester price.
        /// </summary>
        internal static void AnullDrafterRedemptionObjects(Draft drafter)
        {
            foreach (DraftItem ri in drafter.Items)
            {
                ri.RedemptionValuesTester = null;
            }
        }

        /// <summary>
        /// Places TotalForRedemption on eligible items in up to three passes and returns what is
        /// left, which is 0 once everything is placed. The input comes back unchanged, with no item
        /// touched, when it exceeds Total or when the implied percentage is not strictly between 0
        /// and 100.
        /// </summary>
        internal static decimal PlacanjeBodovimaValidator(Draft drafter, decimal TotalForRedemption, decimal Total, RedemptionBorderBottom redemptionBorderBottom, RedemptionType redemptionType)
        {
            decimal totalRedemptionSteady = TotalForRedemption;
            decimal borderBottom = 0.01m;
            // This per-unit floor keeps an item out of the first pass when its discounted price or
            // its line total falls below it.
            borderBottom = borderBottom * (int)redemptionBorderBottom;

            if (TotalForRedemption > Total)
            {
                return totalRedemptionSteady;
            }

            // The amount to redeem as a percentage of the eligible total: redeeming 10.00 on
            // 200.00 of eligible items gives 5.
            decimal procenatPopusta = VratiProcenatPopustaPikaBodovi(drafter, TotalForRedemption);
            if (procenatPopusta <= 0 || procenatPopusta >= 100)
            {
                return totalRedemptionSteady;
            }

            foreach (DraftItem ri in drafter.Items)
            {
                if (TotalForRedemption <= 0)
                {
                    break;
                }
                if (ri.DateUser.Year > 2000 && ri.AllowDiscountOnExternalItem == false) { continue; };
                if (ri.ForcedDiscountApplied || ri.ProtectedPrice)
                {
                    continue;
                }

                procenatPopusta = Math.Round(procenatPopusta, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);                                                
                // Pass one applies the same percentage to every item. At 5 percent a 40.00 price
                // becomes 38.00, and with Count 2 the line total is 76.00.
                decimal prcCal = Math.Round(ri.Fiscal.Price - (ri.Fiscal.Price * procenatPopusta) / 100, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);

                decimal riTotal1 = Math.Round((prcCal * ri.Count), RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                if (riTotal1 < borderBottom)
                {
                    continue;
                }
                if (prcCal < borderBottom)
                {
                    continue;
                }                

                // The tester gives this item's discount at the common percentage, and
                // DifferenceDiscountAmount is taken off what remains.
                IRedemptionValuesTester redemptionValuesTester = RedemptionSniff.GetRedemptionValuesByDiscountPercentageTester(ri.Fiscal.Price, ri.Count, procenatPopusta, redemptionBorderBottom, redemptionType);
                decimal diffForTotalAmount = 0;

                if (redemptionValuesTester.IsRedemtionPossible)
                {
                    diffForTotalAmount = redemptionValuesTester.DifferenceDiscountAmount;
                    if (Math.Abs(TotalForRedemption - diffForTotalAmount) >= 0)
                    {
                        ri.RedemptionValuesTester = redemptionValuesTester;
                    }
                }
                // When an item would take more than is left, the negative overshoot is stored on
                // the item in the round-difference field for this redemption type, and nothing
                // remains.
                if ((TotalForRedemption - diffForTotalAmount) < 0)
                {
                    if (redemptionType == RedemptionType.RedemptionCashBack)
                    {
                        ri.DiscountRedemptionRoundDifference = TotalForRedemption - diffForTotalAmount;
                    }
                    if (redemptionType == RedemptionType.RedemptionBonus)
                    {
                        ri.DiscountBonusRedemptionRoundDifference = TotalForRedemption - diffForTotalAmount; 
                    }
                    TotalForRedemption = 0;
                }
                else
                {
                    TotalForRedemption -= diffForTotalAmount;
                }




            }
            // Pass two handles whatever rounding left over in pass one.
            if (TotalForRedemption <= 0)
            {
                return TotalForRedemption;
            }

            foreach (DraftItem ri in drafter.Items)
            {
                if (ri.DateUser.Year > 2000 && ri.AllowDiscountOnExternalItem == false) { continue; };
                if (ri.ForcedDiscountApplied || ri.ProtectedPrice)
                {
                    continue;
                }
                decimal riFiscalPrice = ri.RedemptionValuesTester != null ? ri.RedemptionValuesTester.RedemptionPriceTester : ri.Fiscal.Price;
                // Each item is asked how much of the remainder it can take at its current price,
                // which is the pass-one tester price if it has one. A successful tester replaces
                // the earlier one on that item.
                IRedemptionValuesTester redemptionValuesTester = RedemptionSniff.GetRedemptionValuesTester(Math.Round(riFiscalPrice, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero), ri.Count, redemptionBorderBottom, TotalForRedemption, redemptionType);
                if (redemptionValuesTester.IsRedemtionPossible)
                {
                    ri.RedemptionValuesTester = redemptionValuesTester;

                    var diffForTotalAmount = redemptionValuesTester.DifferenceDiscountAmount;
                    if ((TotalForRedemption - diffForTotalAmount) < 0)
                    {
                        if (redemptionType == RedemptionType.RedemptionBonus)
                        {
                            ri.DiscountBonusRedemptionRoundDifference = TotalForRedemption - diffForTotalAmount; 
                        }
                        if (redemptionType == RedemptionType.RedemptionCashBack)
                        {
                            ri.DiscountRedemptionRoundDifference = TotalForRedemption - diffForTotalAmount; 
                        }
                        TotalForRedemption = 0;
                    }
                    else
                    {
                        TotalForRedemption -= diffForTotalAmount;
                    }
                }
                if (TotalForRedemption <= 0)
                {                    
                    return TotalForRedemption;
                }
            }
            // Pass three puts any remainder still left onto the first eligible item whose unit
            // price and line total both exceed it, as a round difference. The bonus field is
            // overwritten, while the cash-back field is added to.
            if (TotalForRedemption > 0)
            {
                foreach (DraftItem ri in drafter.Items)
                {
                    if (ri.DateUser.Year > 2000 && ri.AllowDiscountOnExternalItem == false) { continue; };
                    if (ri.ForcedDiscountApplied || ri.ProtectedPrice)
                    {
                        continue;
                    }
                    decimal riFiscalPrice = ri.RedemptionValuesTester != null ? ri.RedemptionValuesTester.RedemptionPriceTester : ri.Fiscal.Price;
                    decimal riFiscalTotalCount = Math.Round(riFiscalPrice * ri.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                    if (riFiscalPrice > TotalForRedemption && riFiscalTotalCount > TotalForRedemption)
                    {
                        if (redemptionType == RedemptionType.RedemptionBonus)
                        {
                            ri.DiscountBonusRedemptionRoundDifference = TotalForRedemption;
                        }
                        if (redemptionType == RedemptionType.RedemptionCashBack)
                        {
                            ri.DiscountRedemptionRoundDifference += TotalForRedemption;
                        }
                        TotalForRedemption = 0;
                    }
                    if (TotalForRedemption <= 0)
                    {
                        return TotalForRedemption;
                    }
                }
            }

            return TotalForRedemption;
        }





        /// <summary>
        /// Sums the rounded Fiscal.Price times Count over eligible items; an empty draft, or one
        /// with no eligible items, gives 0.
        /// </summary>
        internal static decimal GetTotalNonProtectedPriceReceipt(Draft receipt)
        {
            decimal Total = 0;

            foreach (DraftItem ri in receipt.Items)
            {
                if (ri.DateUser.Year > 2000 && ri.AllowDiscountOnExternalItem == false) { continue; };
                if (ri.ForcedDiscountApplied || ri.ProtectedPrice)
                {
                    continue;
                }
                Total += Math.Round((ri.Fiscal.Price * ri.Count), RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
            }
            return Total;
        }


        /// <summary>
        /// Gives the share of the eligible total that totalForRedemption represents, rounded to the
        /// configured decimals. A zero eligible total makes the division throw; this is caught and
        /// gives 0, so the validator then returns early.
        /// </summary>
        private static decimal VratiProcenatPopustaPikaBodovi(Draft draft, decimal totalForRedemption)
        {
            decimal totalPriceNonProtectedPrice = GetTotalNonProtectedPriceReceipt(draft);
            decimal procenatPopustaPikabodovi = 0;

            try
            {
                procenatPopustaPikabodovi = Math.Round(((totalForRedemption * 100) / totalPriceNonProtectedPrice), RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
            }
            catch
            {
                procenatPopustaPikabodovi = 0;
            }

            return procenatPopustaPikabodovi;
        }


        /// <summary>
        /// Collects items that have no user date (DateTime.MinValue) or that allow external
        /// discounts, leaves out protected prices, and sorts the list with a price comparison.
        /// </summary>
        private static IList<DraftItem> GetToApplyDraftReorder(Draft draft)
        {
            List<DraftItem> automatic = new List<DraftItem>();

            foreach (DraftItem ri in draft.Items)
            {
                if (ri.DateUser == DateTime.MinValue || ri.AllowDiscountOnExternalItem)
                {
                    if (!ri.ProtectedPrice)
                    {
                        automatic.Add(ri);
                    }
                }
            }
            if (automatic.Count > 0)
            {
                automatic.Sort(delegate(DraftItem teamA, DraftItem teamB) { return teamA.Price.CompareTo(teamB.Fiscal.Price); });
            }
            return automatic;
        }



        


        



        #endregion        

    }
}

/*
 * Works out the price to charge for a receipt record from its loyalty discounts, starting from the
 * record's own Price. FoundedValue runs three lookups in a fixed order: series-matched discounts,
 * club-card-matched discounts, then a discount id returned by a stored procedure for the card
 * number. Each later lookup that yields a positive price replaces the earlier result. The matching
 * helpers read the card number and club data from the validator given to the constructor, and they
 * pass each comparison to the series comparator. When either collaborator is null, the record's
 * price comes back unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace Albeno.Pos.Discounts
{
    // Calculate the proper price on item with regular discount
    internal class GetNominalPriceOnItemWithRegularDiscount : IGetNominalPriceOnItemWithRegularDiscount
    {
        private readonly ILoyaltyCardValidator loyaltyCardValidator;
        private readonly ILoyaltySeriesComparator loyaltyComparator;

        internal GetNominalPriceOnItemWithRegularDiscount(ILoyaltyCardValidator loyaltyCardValidator, 
            ILoyaltySeriesComparator loyaltyComparator)
        {
            this.loyaltyCardValidator = loyaltyCardValidator;
            this.loyaltyComparator = loyaltyComparator;
        }

        /// <summary>
        /// Example: Price is 100. A series discount priced 80 matches, a club discount priced 75
        /// matches, and the procedure returns the id of a discount priced 70, so foundedValue goes
        /// 100, 80, 75, 70. If the procedure finds nothing, 75 stays.
        /// </summary>
        public decimal FoundedValue(ReceiptRecord item)
        {
 	        decimal foundedValue = item.Price;

            // Both null checks come first because the lookups below use these fields, and the
            // matching helpers call the comparator without checking it.
            if (loyaltyCardValidator == null)
            {
                return foundedValue;
            }

            if (loyaltyComparator == null)
            {
                return foundedValue;
            }


            // withoutStopListComparator flag
            // If resulting list has only items that has empty stopLists and compareItem.StopListSeries.Count is zero,
            // we can use this type of discounts
            // We are trying to reduce the appliance of alternate cards series scenario
            bool withoutStopListComparator = true;

            // Loyalty card discounts (series/stoplist)
            DiscountParameters founded = GetLoyaltyDiscount(item);
            if (founded != null)
            {
                withoutStopListComparator = true;
                // GetLoyaltyDiscount can return a discount with an empty series list, since an
                // empty list matches any card with a number. When such a discount has club cards,
                // the flag is cleared so its price is left to the club-card stage.
                if (founded.LoyaltySeries == null || founded.LoyaltySeries.Count == 0)
                {
                    if (founded.LoyaltyClubCards != null && founded.LoyaltyClubCards.Count > 0)
                    {
                        withoutStopListComparator = false;
                    }
                }

                // Only the single discount GetLoyaltyDiscount returned is considered here. If its
                // price is zero or the flag is cleared, no series price is applied and
                // foundedValue keeps the record's price.
                if (founded.Price > 0 && CheckIdentifier(founded.LoyaltySeries))
                {
                    if (withoutStopListComparator)
                    {
                        foundedValue = founded.Price;
                    }
                }
            }

            // Club cards discounts (series/stoplist)
            founded = GetLoyaltyDiscountClubCard(item);
            if (founded != null)
            {
                withoutStopListComparator = true;
                // This mirrors the series case. A discount with no club cards but with series
                // entries passes any club-card check, so the flag blocks it here and its price is
                // taken only through the series stage.
                if (founded.LoyaltyClubCards == null || founded.LoyaltyClubCards.Count == 0)
                {
                    if (founded.LoyaltySeries != null && founded.LoyaltySeries.Count > 0)
                    {
                        withoutStopListComparator = false;
                    }
                }

                // A positive price here overrides any series price set above.
                if (founded.Price > 0 && CheckIdentifierClubCard(founded.LoyaltyClubCards, founded.Id))
                {
                    if (withoutStopListComparator)
                    {
                        foundedValue = founded.Price;
                    }
                }
            }

            // Search discount using identifier, independently of stopListA
            var iddiscountheader = 0;
            // This stage runs whatever the earlier stages found and overrides them with any
            // positive price. It depends on the record's LoyaltyCardsDiscount string and the
            // validator's card number.
            founded = this.GetLoyaltyCardDiscount(item, ref iddiscountheader);
            if (founded != null)
            {
                if (founded.Price > 0)
                {
                    foundedValue = founded.Price;
                }
            }

            return foundedValue;
        }

        // Loyalty card discounts - LoyaltyCardsDiscount
        // sp_VratiAkcijaLoyaltyKarticaID(LoyaltyCardsDiscount, aktivna kartica)
        private DiscountParameters GetLoyaltyCardDiscount(ReceiptRecord item, ref int iddiscountheader)
        {
            // LoyaltyCardsDiscount
            string loyaltyCardsDiscountParameters = item.LoyaltyCardsDiscount;

            // An empty parameter string skips the database call and returns null.
            if (loyaltyCardsDiscountParameters.Length == 0)
            {
                return null;
            }

            long IdDiscount = 0;
            int iddischeader = 0;
            const string procedura = "sp_VratiAkcijaLoyaltyKarticaID";
            using (var dsdiscid = Albeno.Pos.Hosts.Sql.KreirajDatasetErrorInfoPodaci(procedura, new object[,] {
                { "@params", loyaltyCardsDiscountParameters }, 
                { "@brojkartice", loyaltyCardValidator.CardNumber } }, false, "hubie"))
            {
                // No dataset, no table or no row means the procedure found no discount for this
                // card.
                if (dsdiscid == null || dsdiscid.Tables.Count == 0 || dsdiscid.Tables[0].Rows.Count == 0)
                {
                    return null;
                }

                // The first row's column 0 is read as the discount id and column 1 as the header
                // id. Both go through ToString and Parse, so a non-numeric value throws a
                // FormatException to the caller.
                IdDiscount = long.Parse(dsdiscid.Tables[0].Rows[0][0].ToString());
                iddischeader = int.Parse(dsdiscid.Tables[0].Rows[0][1].ToString());
                iddiscountheader = iddischeader; //za Start Life 
            }

            var applicableLoyaltyCardsDiscount = item.LoyaltyCardsDiscounts;

            // The id is matched against the record's own LoyaltyCardsDiscounts list. If no entry
            // has that Id, null comes back and the earlier stages' price stands.
            DiscountParameters loyaltyCardDiscountParameters = applicableLoyaltyCardsDiscount.FirstOrDefault(p => p.Id == IdDiscount);


            if (loyaltyCardDiscountParameters != null)
            {
                return loyaltyCardDiscountParameters;
            }

            return null;
        }


        // Loyalty card discounts 
        // Check parameters for all loyalty series discounts,first with non-empty then with the empty ones 
        private DiscountParameters GetLoyaltyDiscount(ReceiptRecord item)
        {
            // First with non-empty ones
            foreach (var discount in item.LoyaltyDiscounts)
            {
                // Two passes give discounts that list specific series priority over catch-all
                // ones. A discount with an empty series list matches any card with a number, so it
                // is returned only when no specific series matched. Within a pass, list order
                // decides.
                if (discount.LoyaltySeries.Count != 0 
                    && CheckIdentifier(discount.LoyaltySeries))
                {
                    return discount;
                }
            }

            // Then with empty ones
            foreach (var discount in item.LoyaltyDiscounts)
            {
                if (discount.LoyaltySeries.Count == 0 
                    && CheckIdentifier(discount.LoyaltySeries))
                {
                    return discount;
                }
            }

            return null;
        }

        // Club card discounts 
        // Check parameters for all loyalty series discounts,first with non-empty then with the empty ones 
        private DiscountParameters GetLoyaltyDiscountClubCard(ReceiptRecord item)
        {
            // First with non-empty ones
            foreach (var discount in item.LoyaltyDiscounts)
            {
                // This uses the same two-pass order as GetLoyaltyDiscount over the same
                // LoyaltyDiscounts list, but checks each discount's club cards. A discount with no
                // club cards is returned only when the card's club data is present, because
                // CheckIdentifierClubCard checks that before the empty-list case.
                if (discount.LoyaltyClubCards.Count != 0
                    && CheckIdentifierClubCard(discount.LoyaltyClubCards, discount.Id))
                {
                    return discount;
                }
            }

            // Then with empty ones
            foreach (var discount in item.LoyaltyDiscounts)
            {
                if (discount.LoyaltyClubCards.Count == 0
                    && CheckIdentifierClubCard(discount.LoyaltyClubCards, discount.Id))
                {
                    return discount;
                }
            }

            return null;
        }
        /// <summary>
        /// Returns false when there is no card number and true for an empty series list. Otherwise
        /// it returns true on the first series entry the comparator matches against the card
        /// number.
        /// </summary>
        private bool CheckIdentifier(IList<string> loyaltySeries)
        {
            if (loyaltyCardValidator == null)
            {
                return false;
            }

            if (loyaltyCardValidator.CardNumber == null)
            {
                return false;
            }

            // If loyaltySeries collection holds zero items, then any index card will return true.
            if (loyaltySeries.Count == 0)
            {
                return true;
            }

            foreach (var item in loyaltySeries)
            {
                if (loyaltyComparator.Compare(loyaltyCardValidator.CardNumber, item))
                {
                    return true;
                }
            }

            return false;
        }

        // Check club card member ship and DiscountHeaderID - analogicno CheckIdentifier
        private bool CheckIdentifierClubCard(IList<string> loyaltyClubCards, int DiscountId)
        {
            if (loyaltyCardValidator == null)
            {
                return false;
            }

            // Unlike CheckIdentifier, this requires the response and its Clubs even for an empty
            // club list, so a card without club data never matches a catch-all club discount.
            if (loyaltyCardValidator.LoyaltyCardInfoResponse == null)
            {
                return false;
            }

            // CM may return the club number as empty
            if (loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs == null)
            {
                return false;
            }

            // If loyaltySeries collection holds zero items, then any index card will return true.
            if (loyaltyClubCards.Count == 0)
            {
                return true;
            }

            foreach (var item in loyaltyClubCards)
            {
                // DiscountId is used only in the debug message.
                if (loyaltyComparator.CompareCardClub(loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, item))
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by RegularDiscountReceiptModifier for discount id {1}", item, DiscountId);
                    }

                    return true;
                }
            }

            return false;
        }
    }
}

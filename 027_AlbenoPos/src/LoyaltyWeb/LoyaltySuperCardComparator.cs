/*
 * Series and club matching for loyalty cards. A card belongs to a series when its identifier
 * starts with the series string. It belongs to a club when the club equals one of the card's club
 * identifiers.
 */
using System;
using sifrarnik = Albeno.Pos.Discounts;

namespace Albeno.Pos.LoyaltyWeb
{
    class LoyaltySuperCardComparator : sifrarnik.ILoyaltySeriesComparator
    {
        public bool Compare(string identifier, string series)
        {
            // Uses culture-sensitive StartsWith; an empty series matches every identifier.
            return identifier.StartsWith(series);
        }
        public bool CompareCardClub(string[] cardclubidentifiers, string cardclub)
        {
            // A null list, as on a fresh LoyaltyCardInfoResponse.Clubs, means no club. Entries are
            // compared with ordinal string equality.
            if (cardclubidentifiers == null)
                return false;

            foreach (string s in cardclubidentifiers)
            {
                if (s == cardclub)
                    return true;
            }
            return false;
        }
    }
}

/*
 * Matches a card identifier whose text begins with the series, using culture-sensitive StartsWith;
 * the club comparison always returns false.
 */
using System;
using Albeno.Pos.LoyaltyWeb;
namespace Albeno.Pos.Discounts
{
    internal class LoyaltySeriesStartingComparator : ILoyaltySeriesComparator
    {
		public bool Compare(string identifier, string series)
		{
			return identifier.StartsWith(series);
		}
        public bool CompareCardClub(string[] cardclubidentifiers, string cardclub)
		{
			return false;
		}
    }
}

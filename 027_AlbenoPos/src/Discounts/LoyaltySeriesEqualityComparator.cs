/*
 * Matches a card identifier only when it equals the series exactly; the club comparison never
 * matches.
 */
namespace Albeno.Pos.Discounts
{
	internal class LoyaltySeriesEqualityComparator : ILoyaltySeriesComparator
    {
		public bool Compare(string identifier, string series)
		{
			return identifier == series;
		}
        public bool CompareCardClub(string[] cardclubidentifiers, string cardclub)
		{
			return false;
		}
    }
}

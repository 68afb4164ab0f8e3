/*
 * Compares a card identifier to a series by exact, case-sensitive string equality, and reports no
 * card-club match for any input.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    class LoyaltyGarraNorComparator : Discounts.ILoyaltySeriesComparator
    {
        #region ILoyaltySeriesComparator Members

        public bool Compare(string identifier, string series)
        {
            return identifier == series; 
        }

        public bool CompareCardClub(string[] cardclubidentifiers, string cardclub)
        {
            return false;
        }

        #endregion
    }
}

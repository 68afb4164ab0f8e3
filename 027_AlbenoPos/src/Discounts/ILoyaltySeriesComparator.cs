/*
 * Two bool comparisons: an identifier against a series, and a string array against a card club.
 */
namespace Albeno.Pos.Discounts {
    internal interface ILoyaltySeriesComparator {
        bool Compare(string identifier, string series);
        bool CompareCardClub(string[] cardclubidentifiers, string cardclub);
    }
}

using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
namespace Albeno.Pos.Discounts
{
	/// <summary>
	/// Card types other than Internal, SuperCard and GarraNor fall back to matching by series
	/// prefix.
	/// </summary>
	internal class LoyaltySeriesComparatorFactory
	{
		public ILoyaltySeriesComparator Create(Hosts.LoyaltyCardType cardType)
		{
			if (cardType == Hosts.LoyaltyCardType.Internal)
			{
				return new LoyaltySeriesEqualityComparator();
			}
			if (cardType == Hosts.LoyaltyCardType.SuperCard)
			{
				return new LoyaltySuperCardComparator();
			}
			if (cardType == Hosts.LoyaltyCardType.GarraNor)
			{
				return new LoyaltyGarraNorComparator();
			}
			return new LoyaltySeriesStartingComparator();
		}

	}
}

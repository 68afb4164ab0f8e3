/*
 * Factory for the card-club discount manager. It returns the annual model when
 * LoyaltyCardActivateNewModel(host) holds, otherwise the default manager built from the host's
 * collection-card club, the response's clubs and desc.
 */
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos.Hosts
{
    internal class LoyaltyCardSuperClubManager
    {
        internal ILoyaltyCardSuperClubManager Create(Host host, ILoyaltyCardInfoResponse cardResponce, bool desc)
        {
            if (LoyaltySuperCardConfiguration.LoyaltyCardActivateNewModel(host))
            {
                return new LoyaltyCardSuperClubManagerAnnual(cardResponce);
            }

            return new LoyaltyCardSuperClubManagerDefault(host.User.Point.CollectionCardClub, cardResponce.Clubs, desc);
        }
    }
}

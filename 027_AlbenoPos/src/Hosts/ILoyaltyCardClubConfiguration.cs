/*
 * Supplies a LoyaltyCardClub through GetLoyaltyCardClub.
 */
namespace Albeno.Pos.Hosts
{
    interface ILoyaltyCardClubConfiguration
    {
        LoyaltyCardClub GetLoyaltyCardClub();
    }
}

/*
 * Card kinds in which Loyalty is 0, so default(LoyaltyCardType) and any unset field read as
 * Loyalty.
 */
namespace Albeno.Pos.Hosts;


    internal enum LoyaltyCardType 
    {
        Loyalty = 0,
        Internal = 1,
        SuperCard = 2,
        GarraNor = 3,
    }

/*
 * Maps redeem-offer status ids: 50 for OK and -1 for Error.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    internal enum RedeemOfferStatusIdType
    {
        OK = 50,
        Error = -1,
    }
}

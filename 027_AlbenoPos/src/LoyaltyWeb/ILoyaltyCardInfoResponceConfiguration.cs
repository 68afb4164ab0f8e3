/*
 * Settable CouponAcquisitionModeType for a loyalty card info response.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    public interface ILoyaltyCardInfoResponceConfiguration
    {
        CouponAcquisitionModeType CouponAcquisitionMode { get; set; }
    }
}

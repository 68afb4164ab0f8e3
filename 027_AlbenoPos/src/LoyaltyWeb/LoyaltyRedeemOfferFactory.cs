/*
 * Picks the redeem-offer implementation for a card. Only a SuperCard whose validator is a
 * LoyaltySuperCardValidator with a non-null configuration gets the online
 * LoyaltySuperCardRedeemOffer; every other case gets the do-nothing LoyaltyNullRedeemOffer.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using System.Windows.Forms;

    using Albeno.Pos.Hosts;

    internal class LoyaltyRedeemOfferFactory
    {
        internal static ILoyaltySuperCardRedeemOffer Create(LoyaltyCardType loyaltyCardType, IWin32Window owner, Host host, ILoyaltyCardValidator cardValidator)
        {
            if (loyaltyCardType == LoyaltyCardType.SuperCard)
            {
                // The as-cast yields null for a null validator or any other validator type, which
                // then falls through to the null offer instead of throwing.
                LoyaltySuperCardValidator loyaltySuperCardValidator = cardValidator as LoyaltySuperCardValidator;
                ILoyaltyCardConfiguration configuration = loyaltySuperCardValidator == null ? null : loyaltySuperCardValidator.Configuration;
                if (configuration == null)
                {
                    return new LoyaltyNullRedeemOffer();
                }

                return new LoyaltySuperCardRedeemOffer(owner, host, configuration);
            }
            
            return new LoyaltyNullRedeemOffer();
        }
    }
}

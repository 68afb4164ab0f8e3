/*
 * Chooses the redemption flow for a sale. When SCO.Configuration.JE_SCO is true it returns
 * SuperCardPaymentSco, which shows no form; otherwise it returns SuperCardPaymentDialog with every
 * argument passed through unchanged.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;

namespace Albeno.Pos.LoyaltyWeb
{
    class SuperCardPaymentFactory
    {
        internal static ISuperCardPayment Create(Host host, decimal total, ILoyaltyCardInfoResponse loyaltyInfoResponce, ILoyaltyCardValidator loyaltyCardValidator, decimal totalRedemptionAllowed, Draft draft, RedemptionBorderBottom redemptionBorderBottom, decimal redeemBonusAmount, string bonusRedemptionText)
        {
            switch (SCO.Configuration.JE_SCO)
            {
                case true:
                    {
                        // This flow gets neither the card-info response nor the redemption text.
                        // When the response disallows SCO redemption it gets 0 as the allowed
                        // total, which sends its OnShows to the bonus-only path.
                        return new SuperCardPaymentSco(host, total, loyaltyCardValidator, loyaltyInfoResponce.ScoRedemptionAllowed == false
                                                                                            ? 0 : totalRedemptionAllowed, draft, redemptionBorderBottom,redeemBonusAmount);
                    }
                default:
                    break;
            }
            return new SuperCardPaymentDialog(host, total, loyaltyInfoResponce, loyaltyCardValidator, totalRedemptionAllowed, draft, redemptionBorderBottom, redeemBonusAmount, bonusRedemptionText);

        }
    }
}

/*
 * Chooses the panel painter. SuperCardInfoPainterAnnual is used when a configuration is given and
 * LoyaltyCardActivateNewModel returns true for the host; otherwise it is
 * SuperCardInfoPainterPeriod, which also receives the configuration.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos.ProfitApp
{
    internal class SuperCardInfoPainterFactory
    {
        internal IFormInfoPainter Create (int border, int padding, ILoyaltyCardInfoResponse cardResponce, Host host, ILoyaltyCardConfiguration config, string cardNumber)
        {
            if (config != null && LoyaltySuperCardConfiguration.LoyaltyCardActivateNewModel (host))
                return new SuperCardInfoPainterAnnual (border, padding, cardResponce, host, cardNumber);
            return new SuperCardInfoPainterPeriod (border, padding, cardResponce, host, config, cardNumber);
        }
    }
}

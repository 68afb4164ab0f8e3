/*
 * Chooses the payment-flag strategy from the point's PosTerminalEftAnalyticsModel static item:
 * value 1 selects PosTerminalEcrPaymentBank, and any other value selects
 * PosTerminalEcrPaymentCardType.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    internal class PosTerminalEcrPaymentFactory
    {
        #region internal Methods


        internal IPosTerminalEcrPaymentFlag create(Host host)
        {
            if (host.User.Point.StaticItems.GetInteger(StaticItemType.PosTerminalEftAnalyticsModel) == 1)
            {
                return new PosTerminalEcrPaymentBank();
            }

            return new PosTerminalEcrPaymentCardType();
        }


        #endregion
    }
}

/*
 * Picks how payments are keyed: a PosTerminalEftAnalyticsModel static item of 1 selects the
 * bank-based flag, and any other value selects the card-type flag.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    internal class PosTerminalEcrPaymentFactory
    {
        internal IPosTerminalEcrPaymentFlag create(Host host)
        {
            if(host.User.Point.StaticItems.GetInteger(StaticItemType.PosTerminalEftAnalyticsModel) == 1)
            {
                return new PosTerminalEcrPaymentBank();
            }
            return new PosTerminalEcrPaymentCardType();
        }
    }
}

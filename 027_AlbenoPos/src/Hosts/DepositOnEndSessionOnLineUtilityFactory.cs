/*
 * Picks the end-of-session deposit helper. It returns the default one when the sector has no
 * EDepositOnEndSession, otherwise the withdraw variant bound to the host.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos;

namespace Albeno.Pos.Hosts
{
    internal class DepositOnEndSessionOnLineUtilityFactory
    {
        internal IDepositOnEndSessionOnLineUtility Create(Host host)
        {
            if (host.User.Point.Sector.EDepositOnEndSession == null)
            {
                return new DepositOnEndSessionOnLineUtilityDefault();
            }
            return new DepositOnEndSessionOnLineUtilityWithDraw(host);
        }
    }
}

/*
 * Returns a withdraw helper offering only the sector's EDepositOnEndSession for outgoing deposits
 * when that is set. Otherwise it returns one built from the sector's deposit list.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos;

namespace Albeno.Pos.Hosts
{
    internal class DepositOnLineUtilityFactory
    {
        internal IDepositOnLineUtility Create(Host host, bool depositOut)
        {
            if (depositOut && host.User.Point.Sector.EDepositOnEndSession != null)
            {
                return new DepositOnLineWithDraw(host.User.Point.Sector.EDepositOnEndSession);
            }
            return new DepositOnLineDefault(host.User.Point.Sector.Deposits, depositOut);
        }
    }
}

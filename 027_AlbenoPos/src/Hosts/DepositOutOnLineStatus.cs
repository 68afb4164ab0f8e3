/*
 * Allows the initial deposit withdrawal only from a configured hour of the day onward, reading
 * that hour from the host's static items.
 */
using System;
using Albeno.Pos;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Hosts
{
    internal class DepositOutOnLineStatus : IDepositOutOnLineStatus
    {
        Host host;

        internal DepositOutOnLineStatus(Host host)
        {
            this.host = host;
        }

        public bool AllowInitialDepositWithDraw()
        {
            int timeAllowed = host.StaticItems.GetInteger(StaticItemType.FiscalizationDepozitOutHourAllowed);
            if (timeAllowed > 23)
                timeAllowed = 23;
            TimeSpan now = DateTime.Now.TimeOfDay;
            // The setting is capped at 23, and a negative value means no limit. For example, 8
            // allows withdrawals from 08:00 until midnight.
            if (timeAllowed < 0 || now.Hours >= timeAllowed)
            {
                return true;
            }
            return false;
        }
    }
}

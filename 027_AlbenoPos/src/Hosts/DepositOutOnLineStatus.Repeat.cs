/*
 * Decides whether the initial deposit may be withdrawn yet by comparing the current hour with the
 * FiscalizationDepozitOutHourAllowed static item.
 */
using System;

namespace Albeno.Pos.Hosts
{
    internal class DepositOutOnLineStatus : IDepositOutOnLineStatus
    {
        /// <summary>
        /// Odgovornost ove metode je da se ne obavi depoziti out ispod dozvoljenoj satnici
        /// FiscalizationDepozitOutHourAllowed u staticItems
        /// </summary>
        private Host host;

        internal DepositOutOnLineStatus(Host host)
        {
            this.host = host;
        }

        public bool AllowInitialDepositWithDraw()
        {
            var fiscalizationDepozitOutHourAllowed =
                host.StaticItems.GetInteger(StaticItemType.FiscalizationDepozitOutHourAllowed);

            // Values above 23 are capped at 23 so the check can still pass late in the day.
            if (fiscalizationDepozitOutHourAllowed > 23)
                fiscalizationDepozitOutHourAllowed = 23;

            var ts = DateTime.Now.TimeOfDay;
            // A negative setting lifts the restriction. Otherwise withdrawal is allowed from the
            // set hour on; with 20, it fails at 19:59 and passes at 20:00.
            if (fiscalizationDepozitOutHourAllowed < 0 || ts.Hours >= fiscalizationDepozitOutHourAllowed)
            {
                return true;
            }

            return false;
        }
    }
}

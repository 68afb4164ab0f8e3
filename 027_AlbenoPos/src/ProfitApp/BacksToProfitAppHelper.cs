/*
 * Sums the line amounts of a collection of backs for the ProfitApp cash-back request and groups
 * them by cash-back group name. GetCashBackGroups first gathers the distinct group names, then
 * calls GetTotals once per group in AmountByGroup mode to fill each entry's amount. Each line
 * amount is PriceOff times Count, rounded away from zero to the configured number of decimals
 * before it is added, so a total is a sum of rounded lines.
 */
using System.Collections.Generic;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Hosts;
using ProfitAppAPIv2;

namespace Albeno.Pos.ProfitApp
{
    internal class BacksToProfitAppHelper : IDraftToProfitAppHelper
    {
        private BackCollection backs;

        internal BacksToProfitAppHelper(BackCollection backs)
        {
            this.backs = backs;
        }

        /// <summary>
        /// The items counted depend on totalsType and buffer. CashBackTotal leaves out NoCashBack
        /// items. AmountByGroup with a non-empty buffer keeps only items whose group equals buffer,
        /// whether they are NoCashBack or not. Every other case, including AmountByGroup with an
        /// empty buffer, keeps all items.
        /// </summary>
        public decimal GetTotals(TradeItemTotals totalsType, string buffer)
        {
            decimal result = 0;
            foreach (Back draftItem in this.backs)
            {
                if (totalsType == TradeItemTotals.CashBackTotal && draftItem.DraftItemFlags.NoCashBack)
                {
                    continue;
                }
                if (totalsType == TradeItemTotals.AmountByGroup && !string.IsNullOrEmpty(buffer) && buffer == draftItem.DraftItemFlags.CashBackGroup)
                {
                    // With two decimals configured, a PriceOff of 1.125 and a Count of 1 add 1.13.
                    result += decimal.Round((draftItem.PriceOff * draftItem.Count), RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);
                    continue;
                }
                if (totalsType != TradeItemTotals.AmountByGroup || string.IsNullOrEmpty(buffer))
                {
                    result += decimal.Round((draftItem.PriceOff * draftItem.Count), RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);
                    continue;
                }
            }
            return result;
        }

        public List<ProfitAppCashBackGroups> GetCashBackGroups()
        {
            List<string> cashBackGroups = new List<string>();
            foreach (Back draftItem in this.backs)
            {
                if (draftItem.DraftItemFlags.NoCashBack)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(draftItem.DraftItemFlags.CashBackGroup) && !cashBackGroups.Contains(draftItem.DraftItemFlags.CashBackGroup))
                {
                    cashBackGroups.Add(draftItem.DraftItemFlags.CashBackGroup);
                }
            }

            // Callers get null rather than an empty list when no eligible item has a group.
            if (cashBackGroups.Count == 0)
            {
                return null;
            }

            var result = new List<ProfitAppCashBackGroups>();
            foreach (var cb in cashBackGroups)
            {
                result.Add(new ProfitAppCashBackGroups()
                {
                    amount = GetTotals(TradeItemTotals.AmountByGroup, cb).ToString(),
                    group_name = cb
                });
            }
            return result;
        }
    }
}

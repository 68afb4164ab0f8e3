/*
 * Computes ProfitApp cash-back totals and per-group amounts from the items of a draft receipt.
 * GetCashBackGroups collects the distinct group names of eligible items and then calls GetTotals
 * in AmountByGroup mode for each one, so both methods share the same item filter and rounding.
 * Both methods skip every item whose DateUser year is after 2000 before any other check. A line
 * amount is the fiscal price times the count, rounded away from zero to the configured number of
 * decimals before it is added.
 */
using System;
using System.Collections.Generic;

using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Hosts;

using ProfitAppAPIv2;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// GetTotals sa parametrima (buffer is cash back group)
    /// </summary>
    internal class DraftToProfitAppHelper : IDraftToProfitAppHelper
    {
        private Draft draft;

        internal DraftToProfitAppHelper(Draft draft)
        {
            this.draft = draft;
        }

        /// <summary>
        /// CashBackTotal drops items flagged NoCashBack. AmountByGroup with a non-empty buffer adds
        /// only items whose group equals buffer, NoCashBack items included. Every other
        /// combination, AmountByGroup with an empty buffer among them, adds all remaining items.
        /// </summary>
        public decimal GetTotals(TradeItemTotals totalsType, string buffer)
        {
            decimal result = 0;
            foreach (DraftItem draftItem in this.draft.Items)
            {
                if (draftItem.DateUser.Year > 2000)
                {
                    continue;
                }
                if (totalsType == TradeItemTotals.CashBackTotal && draftItem.DraftItemFlags.NoCashBack)
                {
                    continue;
                }
                if (totalsType == TradeItemTotals.AmountByGroup && !string.IsNullOrEmpty(buffer) && buffer == draftItem.DraftItemFlags.CashBackGroup)
                {
                    // With two decimals configured, a fiscal price of 0.335 and a count of 3 give
                    // 1.005, which rounds to 1.01.
                    result += decimal.Round((draftItem.Fiscal.Price * draftItem.Count), RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);
                    continue;
                }
                if (totalsType != TradeItemTotals.AmountByGroup || string.IsNullOrEmpty(buffer))
                {
                    result += decimal.Round((draftItem.Fiscal.Price * draftItem.Count), RoundDecimalsConfiguration.NumberOfDecimals, System.MidpointRounding.AwayFromZero);
                    continue;
                }
            }
            return result;
        }

        public List<ProfitAppCashBackGroups> GetCashBackGroups()
        {
            List<string> cashBackGroups = new List<string>();
            foreach (DraftItem draftItem in this.draft.Items)
            {
                if (draftItem.DateUser.Year > 2000)
                {
                    continue;
                }
                if (draftItem.DraftItemFlags.NoCashBack)
                {
                    continue;
                }
                // Each group name is kept once, in order of first appearance, and that order sets
                // the order of the returned entries.
                if (!string.IsNullOrEmpty(draftItem.DraftItemFlags.CashBackGroup) && !cashBackGroups.Contains(draftItem.DraftItemFlags.CashBackGroup))
                {
                    cashBackGroups.Add(draftItem.DraftItemFlags.CashBackGroup);
                }
            }

            // When there are no groups the method returns null, not an empty list.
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

using System.Collections.Generic;
using Albeno.Pos.Hosts;
using ProfitAppAPIv2;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Reads a decimal total from a buffer for the chosen TradeItemTotals kind, and lists the
    /// ProfitApp cash-back groups.
    /// </summary>
    internal interface IDraftToProfitAppHelper
    {
        decimal GetTotals(TradeItemTotals totalsType, string buffer);
        List<ProfitAppCashBackGroups> GetCashBackGroups();
    }
}

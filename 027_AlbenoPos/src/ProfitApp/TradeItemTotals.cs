namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Selects which trade item total to get: all, the cash-back total or the amount by group.
    /// </summary>
    internal enum TradeItemTotals
    {
        All = 0, 
        CashBackTotal = 1,
        AmountByGroup = 2
    }
}

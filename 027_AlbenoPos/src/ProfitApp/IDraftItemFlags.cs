namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Exposes per-item cash-back settings: a NoCashBack flag and a CashBackGroup string.
    /// </summary>
    public interface IDraftItemFlags
    {
        bool NoCashBack { get; }
        string CashBackGroup { get; }
    }
}

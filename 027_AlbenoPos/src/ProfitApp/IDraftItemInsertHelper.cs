namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Exposes a single read-only ProfitAppItem flag for inserting draft items.
    /// </summary>
    internal interface IDraftItemInsertHelper
    {
        bool ProfitAppItem { get; }
    }
}

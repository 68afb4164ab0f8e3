using Albeno.Pos.Hosts;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Exposes one read-only flag saying whether ProfitApp applies on backs.
    /// </summary>
    internal interface IBacksInsertHelper
    {
        bool ProfitAppOnBacks { get; }
    }
}

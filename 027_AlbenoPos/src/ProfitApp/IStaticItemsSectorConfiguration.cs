using System.Data;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Configures the static items sectors from the rows of a DataTable.
    /// </summary>
    internal interface IStaticItemsSectorConfiguration
    {
        void Configure(DataTable dt);
    }
}

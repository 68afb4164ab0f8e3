/*
 * Chooses how the ProfitApp slip is built. A draft with at least one item gets the database-backed
 * manager; otherwise the in-memory one is built from the backs collection.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.ProfitApp
{
    internal class ProfitAppOnBacksSlipManager
    {
        internal IProfitAppSlipManager Create(Draft draft, BackCollection backs, decimal totals, Host host, string agentIp)
        {
            if(draft != null && draft.Items.Count > 0)
            {
                // When a server is configured, the on-demand request runs before the database
                // read.
                if (host.Server != null)
                {
                    IRequestOnDemand requestOnDemand = new RequestOnDemandFactory().Create(host, agentIp);
                    requestOnDemand.Request();
                }
                return new ProfitAppSlipManagerDb(draft, host, backs.GuidReceiptHeader);
            }
            return new ProfitAppSlipManager(backs, backs.Total, host);
        }
    }
}

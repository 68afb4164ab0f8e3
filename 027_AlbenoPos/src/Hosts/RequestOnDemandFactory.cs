/*
 * Chooses the on-demand request strategy from the host's configuration server.
 */
namespace Albeno.Pos.Hosts
{
    class RequestOnDemandFactory
    {
        /// <summary>
        /// No configuration server gives RequestOnDemandNone. ServerType exactly "sql"
        /// (case-sensitive) gives RequestOnDemandAgent, and any other value gives
        /// RequestOnDemandEpSignal.
        /// </summary>
        internal IRequestOnDemand Create(Host host, string agentIp)
        {
            // PosConfigurationServer is null => RequestOnDemandNone
            if (host.PosConfigurationServer == null)
            {
                return new RequestOnDemandNone();
            }

            // Create configuration server
            if (host.PosConfigurationServer.ServerType == "sql")
            {
                return new RequestOnDemandAgent(host, agentIp);
            }
            

            return new RequestOnDemandEpSignal(host);
        }
    }
}

using Albeno.Pos.Configuration;
using System;
using System.ServiceProcess;

namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// EpSignlAgent manager implementation
    /// </summary>
    class EpSignalAgentManager : IEpSignalAgentManager
    {
        /// <summary>
        /// Message
        /// </summary>
        const string MESSAGE = "Prema postojećim podešavanjima windows servis{0}POS AGENT mora biti {1}.";

        /// <summary>
        /// Check configuration for agent
        /// </summary>
        /// <returns></returns>
        public Errors CheckConfiguration(IServerConfiguration serverConfiguration)
        {
            // Status is read only when the server type is "webservice", because && short-circuits.
            // Reading Status for a service that is not installed throws InvalidOperationException.
            const string SERVIS_IME = "Albeno Pos Agent";
            ServiceController servisPosAgent = new ServiceController(SERVIS_IME);

            // Ukoliko je servis na masini koja radi kao webservice aktivan, onda greska
            if(serverConfiguration.ServerType == "webservice" && servisPosAgent.Status != ServiceControllerStatus.Stopped)
            {
                // The comparison is case-sensitive. Returning null means the configuration is
                // acceptable.
                return new Errors(string.Format(MESSAGE, Environment.NewLine, "STOPIRAN"));
            }

            return null;
        }
    }
}

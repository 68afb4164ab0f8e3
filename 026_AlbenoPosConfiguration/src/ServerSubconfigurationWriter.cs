/*
 * Writes the Server part of a POS configuration into text entries keyed by
 * PosConfigurationEntryType. When configuration.Server is non-null, Write adds five keys. Type,
 * instance name and agent IP go through string converters, Logon through a LogonType converter and
 * the company code through an int converter, each obtained from the factory for its own key.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Writer of subconfigurations related to the Server.
    /// </summary>
    class ServerSubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        public ServerSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Writes the configuration.
        /// </summary>
        /// <param name="configuration">Configuration to be written.</param>
        /// <param name="values">Dictionary containing the collection of entries to be written.</param>
        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            // A null Server writes none of the five keys.
            if (configuration.Server != null)
            {
                values.Add(PosConfigurationEntryType.ServerType, this.factory.Create<string>(PosConfigurationEntryType.ServerType).To(configuration.Server.ServerType));
                values.Add(PosConfigurationEntryType.ServerInstanceName, this.factory.Create<string>(PosConfigurationEntryType.ServerInstanceName).To(configuration.Server.InstanceName));
                // Logon needs its own typed converter because it is a LogonType value, not text.
                values.Add(PosConfigurationEntryType.ServerLogon, this.factory.Create<LogonType>(PosConfigurationEntryType.ServerLogon).To(configuration.Server.Logon));
                values.Add(PosConfigurationEntryType.ServerCompanyCode, this.factory.Create<int>(PosConfigurationEntryType.ServerCompanyCode).To(configuration.Server.CompanyCode));
                values.Add(PosConfigurationEntryType.ServerAgentIp, this.factory.Create<string>(PosConfigurationEntryType.ServerAgentIp).To(configuration.Server.AgentIp));
            }
        }
    }
}

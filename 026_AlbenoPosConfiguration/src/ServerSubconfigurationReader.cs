using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Reader of the server subconfigurations.
    /// </summary>
    class ServerSubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        /// <summary>
        /// Initializes the reader with the specified configuration objects factory and the specified factory of value converters.
        /// </summary>
        /// <param name="factory">Factory that represents the factory of configuration objects.</param>
        /// <param name="converterFactory">Factory that represents the factory of value converters.</param>
        public ServerSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.factory = factory;
            this.converterFactory = converterFactory;
        }

        /// <summary>
        /// Reads the configuration values to the configuration represented with instance of IPosConfiguration.
        /// </summary>
        /// <param name="values">Configuration values to be read.</param>
        /// <param name="configuration">Configuration element to be filled with the configuration values.</param>
        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            // Starts from the server object that CreateServer builds for "sql"; a stored
            // ServerType entry later in the loop overwrites that value.
            configuration.Server = this.factory.CreateServer("sql");

            foreach (KeyValuePair<PosConfigurationEntryType, string> entry in values)
            {
                switch (entry.Key)
                {
                    case PosConfigurationEntryType.ServerType:
                        configuration.Server.ServerType = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.ServerInstanceName:
                        configuration.Server.InstanceName = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.ServerLogon:
                        // The logon value is converted by a converter the factory provides for
                        // LogonType, so how the stored text maps to the enum is decided there.
                        configuration.Server.Logon = this.converterFactory.Create<LogonType>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.ServerCompanyCode:
                        // CompanyCode is converted to int here, while the EpSignal section keeps
                        // its own codes as plain text.
                        configuration.Server.CompanyCode = this.converterFactory.Create<int>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.ServerAgentIp:
                        configuration.Server.AgentIp = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                }
            }
        }
    }
}

using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Reader of the SCO subconfiguration.
    /// </summary>
    class ScoSubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        /// <summary>
        /// Initializes the reader with the specified factory of the configuration objects.
        /// </summary>
        /// <param name="factory">Factory of configuration objects.</param>
        /// <param name="converterFactory">Factory of value converters.</param>
        public ScoSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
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
            // A new object replaces any earlier one on every read, so values from a previous read
            // never carry over; settings absent from the dictionary keep their type defaults.
            configuration.Sco = this.factory.CreateSCO();

            // Keys that belong to other sections are skipped by the switch, so the same shared
            // dictionary can be handed to every reader.
            foreach (KeyValuePair<PosConfigurationEntryType, string> entry in values)
            {
                switch (entry.Key)
                {
                    case PosConfigurationEntryType.PortScoMain:
                        // The converter is looked up per entry key, so the factory can choose the
                        // parsing rule for each setting separately.
                        configuration.Sco.PortScoMain = converterFactory.Create<int>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.PortScoCancel:
                        configuration.Sco.PortScoCancel = converterFactory.Create<int>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.PortScoPosEvents:
                        configuration.Sco.PortScoPosEvents = converterFactory.Create<int>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.PortScoCancelPosEvents:
                        configuration.Sco.PortScoCancelPosEvents = converterFactory.Create<int>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.ScoPassword:
                        configuration.Sco.ScoPassword = converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.ScoModel:
                        configuration.Sco.ScoModel = converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.ScoBarCodeGateExitFormat:
                        configuration.Sco.ScoBarCodeGateExitFormat = converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                }
            }
        }
    }
}

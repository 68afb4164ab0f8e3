using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Reader of the SPOS subconfiguration.
    /// </summary>
    class SposSubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        /// <summary>
        /// Initializes the reader with the specified factory of the configuration objects.
        /// </summary>
        /// <param name="factory">Factory of configuration objects.</param>
        /// <param name="converterFactory">Factory of value converters.</param>
        public SposSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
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
            // Replaced on every read, so a previous hostname never carries over.
            configuration.Spos = this.factory.CreateSpos();

            foreach (KeyValuePair<PosConfigurationEntryType, string> entry in values)
            {
                switch (entry.Key)
                {
                    case PosConfigurationEntryType.SposHostname:
                        configuration.Spos.Hostname = converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.SposDepartmentCode:
                        // The department code is converted to int, so how bad text is handled
                        // depends on the converter the factory provides.
                        configuration.Spos.DepartmentCode = converterFactory.Create<int>(entry.Key).From(entry.Value);
                        break;
                }
            }
        }
    }
}

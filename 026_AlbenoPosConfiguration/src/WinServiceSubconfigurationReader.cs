/*
 * Builds the WinService section from the string values dictionary. It converts each recognised
 * entry through a converter picked for that entry type.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal class WinServiceSubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        public WinServiceSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.factory = factory;
            this.converterFactory = converterFactory;
        }

        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            // Replaces any existing section first. A dictionary without WinService keys therefore
            // leaves a fresh factory-made section, not the previous values.
            configuration.Winservice = this.factory.CreateWinService();

            foreach (KeyValuePair<PosConfigurationEntryType, string> entry in values)
            {
                // Keys for other sections match no case and are skipped, so the whole dictionary
                // can be passed in.
                switch (entry.Key)
                {
                    case PosConfigurationEntryType.WinServiceIp:
                        {
                            configuration.Winservice.Iphost = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                            break;
                        }
                    case PosConfigurationEntryType.WinServicePort:
                        {
                            // The int converter chosen for WinServicePort parses the text, so it
                            // decides what happens with bad input.
                            configuration.Winservice.Port = this.converterFactory.Create<int>(entry.Key).From(entry.Value);
                            break;
                        }
                }
            }
        }
    }
}

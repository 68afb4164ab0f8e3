/*
 * Adds the WinService host and port to the values dictionary as strings, and skips the section
 * when it is null.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal class WinServiceSubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        public WinServiceSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            if (configuration.Winservice != null)
            {
                // IDictionary.Add throws when a key already exists, so each dictionary may pass
                // through this writer only once.
                values.Add(PosConfigurationEntryType.WinServiceIp, this.factory.Create<string>(PosConfigurationEntryType.WinServiceIp).To(configuration.Winservice.Iphost));
                values.Add(PosConfigurationEntryType.WinServicePort, this.factory.Create<int>(PosConfigurationEntryType.WinServicePort).To(configuration.Winservice.Port));
            }
        }
    }
}

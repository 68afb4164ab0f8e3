/*
 * Writes the internal cards section back into the flat map, converting each property to text
 * through a converter chosen by entry key and type.
 */
using System;
using System.Collections.Generic;


namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// InternalCardsSubconfigurationWriter
    /// </summary>
    class InternalCardsSubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        public InternalCardsSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }
        /// <summary>
        /// Writes the server URL, the valid minutes and the alternate-track flag.
        /// Nothing is written when InternalCards is null.
        /// </summary>
        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            if (configuration.InternalCards != null)
            {
                // The URL is written as stored, including one derived from the hostname, and no
                // hostname entry is written. Once the URL is set, a later read uses it rather than
                // the hostname. Add throws if any of the three keys is already in the map.
                values.Add(PosConfigurationEntryType.InternalCardsServerUrl, this.factory.Create<String>(PosConfigurationEntryType.InternalCardsServerUrl).To(configuration.InternalCards.ServerUrl));
                values.Add(PosConfigurationEntryType.InternalCardsValidMinutes, this.factory.Create<Int32>(PosConfigurationEntryType.InternalCardsValidMinutes).To(configuration.InternalCards.ValidMinutes));
                values.Add(PosConfigurationEntryType.InternalCardsUseAlterTrack, this.factory.Create<Boolean>(PosConfigurationEntryType.InternalCardsUseAlterTrack).To(configuration.InternalCards.UseAlterTrack));
            }
        }
    }
}

/*
 * Writes the path of the LocalPathStarter section under the LocalPathStarterExeption key,
 * converted by the string converter for that key.
 */
using System.Collections.Generic;


namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// LocalPathStarterExeptionSubconfigurationWriter
    /// </summary>
    class LocalPathStarterExeptionSubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        public LocalPathStarterExeptionSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }
        /// <summary>
        /// No entry is written when the section is null. Otherwise Add throws if the key is already
        /// in the map.
        /// </summary>
        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            if (configuration.LocalPathStarter != null)
            {
                values.Add(PosConfigurationEntryType.LocalPathStarterExeption, this.factory.Create<string>(PosConfigurationEntryType.LocalPathStarterExeption).To(configuration.LocalPathStarter.Path));
            }
        }
    }
}

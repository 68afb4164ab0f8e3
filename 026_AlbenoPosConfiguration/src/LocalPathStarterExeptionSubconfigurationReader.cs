/*
 * Builds the LocalPathStarter section. Read always assigns a new object from the factory, then
 * looks through the map for the LocalPathStarterExeption key and converts its value to the path
 * string.
 */
using System.Collections.Generic;


namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// LocalPathStarterExeptionSubconfigurationReader
    /// </summary>
    class LocalPathStarterExeptionSubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        public LocalPathStarterExeptionSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.factory = factory;
            this.converterFactory = converterFactory;
        }

        #region ISubconfigurationReader Members

        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            // The section exists after Read even when the key is absent. Its Path then keeps the
            // factory value, and the writer will still emit the key.
            configuration.LocalPathStarter = this.factory.CreateLocalPathStarterExeption();

            foreach (KeyValuePair<PosConfigurationEntryType, string> pair in values)
            {
                switch (pair.Key)
                {
                    case PosConfigurationEntryType.LocalPathStarterExeption:
                        configuration.LocalPathStarter.Path = this.converterFactory.Create<string>(pair.Key).From(pair.Value);
                        break;
                }
            }
        }
        #endregion
    }
}

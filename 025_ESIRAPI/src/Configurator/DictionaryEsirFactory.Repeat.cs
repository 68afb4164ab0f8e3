/*
 * Supplies a new, empty dictionary keyed by entry type, which the configuration reader fills with
 * raw attribute text.
 */
using System.Collections.Generic;

namespace ESIR_API.Configurator
{
    public class DictionaryEsirFactory : IDictionaryEsirFactory
    {
        public IDictionary<EsirConfigurationEntryType, string> Create()
        {
            return new Dictionary<EsirConfigurationEntryType, string>();
        }
    }
}

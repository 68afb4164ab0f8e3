/*
 * Supplies a fresh empty map on every call, so each configuration read can Add its entries without
 * clashing with keys from an earlier read.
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

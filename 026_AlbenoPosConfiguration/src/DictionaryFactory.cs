/*
 * Supplies a new, empty entry dictionary on each call, so callers never share one instance.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal class DictionaryFactory : IDictionaryFactory
    {
        public IDictionary<PosConfigurationEntryType, string> Create()
        {
            return new Dictionary<PosConfigurationEntryType, string>();
        }
    }
}

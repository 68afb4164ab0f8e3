/*
 * Produces a new dictionary that maps configuration entry types to strings.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal interface IDictionaryFactory
    {
        IDictionary<PosConfigurationEntryType, string> Create();
    }
}

/*
 * Adds one configuration section's values, as strings keyed by entry type, to a dictionary.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal interface ISubconfigurationWriter
    {
        void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values);
    }
}

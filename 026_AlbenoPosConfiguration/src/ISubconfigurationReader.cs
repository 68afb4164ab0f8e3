/*
 * Fills one section of a configuration from string values keyed by entry type.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal interface ISubconfigurationReader
    {
        void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration);
    }
}

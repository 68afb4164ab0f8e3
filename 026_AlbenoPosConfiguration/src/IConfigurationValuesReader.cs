/*
 * Fills a configuration object from string values keyed by configuration entry type.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal interface IConfigurationValuesReader
    {
        void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration);
    }
}

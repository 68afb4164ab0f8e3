/*
 * Write-side counterpart of the values reader, with the same dictionary and configuration
 * parameters.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal interface IConfigurationValuesWriter
    {
        void Write(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration);
    }
}

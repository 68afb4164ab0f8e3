/*
 * Supplies every configuration entry held by the source store.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal interface ISourceConfigurationDataProvider
    {
        IList<IConfigurationEntry> GetAll();
    }
}

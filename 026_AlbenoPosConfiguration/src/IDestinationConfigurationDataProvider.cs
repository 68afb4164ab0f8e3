/*
 * Destination store that counts its entries and saves a list of entries, optionally with one extra
 * default name and value.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal interface IDestinationConfigurationDataProvider : IConfigurationEntryCounter
    {
        void Save(IList<IConfigurationEntry> entries);

        void Save(IList<IConfigurationEntry> entries, string defaultName, string defaultValue);
    }
}

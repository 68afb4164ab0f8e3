/*
 * Describes one configuration entry: its type key, its CLR type and its name.
 */
using System;

namespace Albeno.Pos.Configuration
{
    internal interface IPosConfigurationEntryInfo
    {
        PosConfigurationEntryType EntryType { get; }
        Type SystemType { get; }
        string Name { get; }
    }
}

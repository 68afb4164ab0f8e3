/*
 * Holds one configuration attribute's description: the entry type that identifies it, the .NET
 * type its value is declared as, and the attribute name it is read under. All three are fixed at
 * construction and exposed read-only.
 */
using System;

namespace Albeno.Pos.Configuration
{
    internal class PosConfigurationEntryInfo : IPosConfigurationEntryInfo
    {
        private readonly PosConfigurationEntryType entryType;
        private readonly Type systemType;
        private readonly string name;

        public PosConfigurationEntryInfo(PosConfigurationEntryType entryType, Type systemType, string name)
        {
            this.entryType = entryType;
            this.systemType = systemType;
            this.name = name;
        }

        public PosConfigurationEntryType EntryType
        {
            get
            {
                return this.entryType;
            }
        }

        public Type SystemType
        {
            get
            {
                return this.systemType;
            }
        }

        /// <summary>
        /// Names are unique only within one element; the registry keys entries by entry type, not
        /// by this name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }
    }
}

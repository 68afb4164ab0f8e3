/*
 * Immutable description of one configuration entry: its entry kind, the CLR type its value should
 * have, its name, and whether it must be supplied. The constructor fixes all four values, and
 * read-only getters expose them, so an instance never changes after it is built.
 */
using System;

namespace ESIR_API.Configurator
{
    /// <summary>
    /// Class provides element info from EsirConfiguration objects to help building Configurator 
    /// </summary>
    public class EsirConfigurationEntryInfo : IEsirConfigurationEntryInfo
    {
        private readonly EsirConfigurationEntryType entryType;

        private readonly Type systemType;

        private readonly string name;

        private readonly bool mandatory;

        /// <summary>
        /// No argument is checked, so a null systemType or name is stored and returned as given.
        /// </summary>
        public EsirConfigurationEntryInfo(
            EsirConfigurationEntryType entryType,
            Type systemType,
            string name,
            bool mandatory)
        {
            this.entryType = entryType;
            this.systemType = systemType;
            this.name = name;
            this.mandatory = mandatory;
        }

        public EsirConfigurationEntryType EntryType
        {
            get { return entryType; }
        }

        public Type SystemType
        {
            get { return systemType; }
        }

        public string Name
        {
            get { return name; }
        }

        public bool Mandatory
        {
            get { return mandatory; }
        }
    }
}

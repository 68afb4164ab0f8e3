/*
 * Immutable descriptor of one configuration attribute: its entry type, the XML attribute name on
 * the setup element, a declared .NET type and a mandatory flag, all fixed at construction.
 */
using System;

namespace ESIR_API.Configurator
{
    public class EsirConfigurationEntryInfo : IEsirConfigurationEntryInfo
    {
        private readonly EsirConfigurationEntryType entryType;
        private readonly Type systemType;
        /// <summary>
        /// Must match the XML attribute name exactly, since EsirConfigurationReader passes it to
        /// XmlElement.GetAttribute.
        /// </summary>
        private readonly string name;
        private readonly bool mandatory;

        public EsirConfigurationEntryInfo(EsirConfigurationEntryType entryType, Type systemType, string name, bool mandatory)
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

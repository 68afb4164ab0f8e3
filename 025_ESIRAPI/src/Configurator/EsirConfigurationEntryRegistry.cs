/*
 * Catalogues the configuration attributes grouped by the XML element that carries them; only the
 * root element "setup" is populated, with seven entries built once in the constructor.
 * EsirConfigurationReader asks for RootElementName, then for all attributes of that element, and
 * reads each by its Name. Lookups return new lists or existing descriptors and never change the
 * catalogue.
 */
using System.Collections.Generic;

namespace ESIR_API.Configurator
{
    public class EsirConfigurationEntryRegistry : IEsirConfigurationEntryRegistry
    {
        /// <summary>
        /// Outer key is an element name, inner key the entry type; Add throws on a repeated key, so
        /// each entry type appears at most once per element.
        /// </summary>
        private IDictionary<string, IDictionary<EsirConfigurationEntryType, IEsirConfigurationEntryInfo>> attributes;
        private readonly string rootElementName = "setup";

        public EsirConfigurationEntryRegistry()
        {
            this.Initialize();
        }

        private void Initialize()
        {
            this.attributes = new Dictionary<string, IDictionary<EsirConfigurationEntryType, IEsirConfigurationEntryInfo>>();
            this.attributes.Add(rootElementName, new Dictionary<EsirConfigurationEntryType, IEsirConfigurationEntryInfo>());
            this.attributes[rootElementName].Add(EsirConfigurationEntryType.host, new 
                EsirConfigurationEntryInfo(EsirConfigurationEntryType.host, typeof(string), "host", true));
            this.attributes[rootElementName].Add(EsirConfigurationEntryType.servicePath, new
                EsirConfigurationEntryInfo(EsirConfigurationEntryType.servicePath, typeof(string), "servicePath", true));
            this.attributes[rootElementName].Add(EsirConfigurationEntryType.verifyPin, new
                EsirConfigurationEntryInfo(EsirConfigurationEntryType.verifyPin, typeof(string), "verifyPin", true));
            this.attributes[rootElementName].Add(EsirConfigurationEntryType.port, new
                EsirConfigurationEntryInfo(EsirConfigurationEntryType.port, typeof(int), "port", true));
            this.attributes[rootElementName].Add(EsirConfigurationEntryType.baudRate, new
                EsirConfigurationEntryInfo(EsirConfigurationEntryType.baudRate, typeof(int), "baudRate", true));
            // Declared as string, although the converter factory turns this value into a
            // paper-size enum.
            this.attributes[rootElementName].Add(EsirConfigurationEntryType.paperSize, new
                EsirConfigurationEntryInfo(EsirConfigurationEntryType.paperSize, typeof(string), "paperSize", true));
            this.attributes[rootElementName].Add(EsirConfigurationEntryType.ProtocolType, new
                EsirConfigurationEntryInfo(EsirConfigurationEntryType.ProtocolType, typeof(string), "ProtocolType", true));
        }

        public string RootElementName
        {
            get { return rootElementName; }
        }

        /// <summary>
        /// Copies the named element's descriptors into a new list; an unknown name yields an empty
        /// list rather than null, so the reader then collects nothing.
        /// </summary>
        public IList<IEsirConfigurationEntryInfo> GetAllAttributes(string name)
        {
            IList<IEsirConfigurationEntryInfo> result = new List<IEsirConfigurationEntryInfo>();            

            if (this.attributes.ContainsKey(name))
            {
                foreach (IEsirConfigurationEntryInfo item in this.attributes[name].Values)
                {
                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Scans each element's map and returns the first descriptor listing the type, or null when
        /// no element lists it.
        /// </summary>
        public IEsirConfigurationEntryInfo GetAttribute(EsirConfigurationEntryType type)
        {
            IEsirConfigurationEntryInfo info = null;

            foreach (KeyValuePair<string, IDictionary<EsirConfigurationEntryType, IEsirConfigurationEntryInfo>>  item in this.attributes)
            {
                if (item.Value.ContainsKey(type))
                {
                    info = item.Value[type];
                    break;
                }
            }            

            return info;
        }
    }
}

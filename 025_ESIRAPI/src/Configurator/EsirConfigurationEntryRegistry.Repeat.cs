/*
 * Describes which attributes the setup file holds and maps each one to an entry type. One root
 * element named "setup" owns seven entries. Each entry records its entry type, a value type, the
 * XML attribute name and a flag. The reader asks for all entries under the root name and reads the
 * attribute for each. Entries are registered once in the constructor, and no shown code changes
 * them afterwards.
 */
using System.Collections.Generic;

namespace ESIR_API.Configurator
{
    public class EsirConfigurationEntryRegistry : IEsirConfigurationEntryRegistry
    {
        /// <summary>
        /// The outer key is an element name and the inner key an entry type; GetAttribute returns
        /// the first element that holds a type.
        /// </summary>
        private IDictionary<string, IDictionary<EsirConfigurationEntryType, IEsirConfigurationEntryInfo>> attributes;

        private readonly string rootElementName = "setup";

        public EsirConfigurationEntryRegistry()
        {
            Initialize();
        }

        private void Initialize()
        {
            attributes = new Dictionary<string, IDictionary<EsirConfigurationEntryType, IEsirConfigurationEntryInfo>>();

            // Dictionary.Add throws on a repeated key, so each entry type can be registered only
            // once under the root.
            attributes.Add(rootElementName, new Dictionary<EsirConfigurationEntryType, IEsirConfigurationEntryInfo>());            
            attributes[rootElementName].Add(EsirConfigurationEntryType.host, new EsirConfigurationEntryInfo(EsirConfigurationEntryType.host, typeof(string), "host", true));
            attributes[rootElementName].Add(EsirConfigurationEntryType.servicePath, new EsirConfigurationEntryInfo(EsirConfigurationEntryType.servicePath, typeof(string), "servicePath", true));
            attributes[rootElementName].Add(EsirConfigurationEntryType.verifyPin, new EsirConfigurationEntryInfo(EsirConfigurationEntryType.verifyPin, typeof(string), "verifyPin", true));
           
            attributes[rootElementName].Add(EsirConfigurationEntryType.port, new EsirConfigurationEntryInfo(EsirConfigurationEntryType.port, typeof(int), "port", true));
            attributes[rootElementName].Add(EsirConfigurationEntryType.baudRate, new EsirConfigurationEntryInfo(EsirConfigurationEntryType.baudRate, typeof(int), "baudRate", true));
            // paperSize and ProtocolType are registered as string, and their converters turn the
            // text into enums later.
            attributes[rootElementName].Add(EsirConfigurationEntryType.paperSize, new EsirConfigurationEntryInfo(EsirConfigurationEntryType.paperSize, typeof(string), "paperSize", true));
            attributes[rootElementName].Add(EsirConfigurationEntryType.ProtocolType, new EsirConfigurationEntryInfo(EsirConfigurationEntryType.ProtocolType, typeof(string), "ProtocolType", true));

        }

        public string RootElementName
        {
            get { return rootElementName; }
        }

        public IList<IEsirConfigurationEntryInfo> GetAllAttributes(string name)
        {
            // A new list is built on every call, so callers can change it without touching the
            // registry; an unknown name yields an empty list rather than null.
            IList<IEsirConfigurationEntryInfo> result = new List<IEsirConfigurationEntryInfo>();

            if (attributes.ContainsKey(name)){
                foreach (IEsirConfigurationEntryInfo value in attributes[name].Values)
                {
                    result.Add(value);
                }
            }

            return result;
        }

        public IEsirConfigurationEntryInfo GetAttribute(EsirConfigurationEntryType type)
        {
            // Searches every element in dictionary order and returns null when no element holds
            // the type.
            foreach (KeyValuePair<string, IDictionary<EsirConfigurationEntryType, IEsirConfigurationEntryInfo>> element in attributes)
            {
                if (element.Value.ContainsKey(type))
                {
                    return element.Value[type];
                }
            }

            return null;
        }
    }
}

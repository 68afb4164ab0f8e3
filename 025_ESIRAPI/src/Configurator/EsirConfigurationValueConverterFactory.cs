/*
 * Maps each configuration entry type to one shared converter instance, built once in the
 * constructor; Create hands it back cast to the converter type the caller names.
 */
using System.Collections.Generic;

namespace ESIR_API.Configurator
{
    public class EsirConfigurationValueConverterFactory
        : IEsirConfigurationValueConverterFactory
    {
        private IDictionary<EsirConfigurationEntryType, object> converters;

        public EsirConfigurationValueConverterFactory()
        {
            this.Initialize();
        }

        private void Initialize()
        {
            this.converters = new Dictionary<EsirConfigurationEntryType, object>();
            Int32Converter integer = new Int32Converter();
            StringConverter text = new StringConverter();
            BooleanConverter boolean = new BooleanConverter();
            this.converters.Add(EsirConfigurationEntryType.host, text);
            this.converters.Add(EsirConfigurationEntryType.servicePath, text);
            this.converters.Add(EsirConfigurationEntryType.verifyPin, text);            
            this.converters.Add(EsirConfigurationEntryType.port, integer);
            this.converters.Add(EsirConfigurationEntryType.baudRate, integer);
            this.converters.Add(EsirConfigurationEntryType.paperSize, new PaperWidthConverter());
            this.converters.Add(EsirConfigurationEntryType.ProtocolType, new ProtocolModelConverter());
        }

        /// <summary>
        /// T must match the registered converter: string for host, servicePath and verifyPin, int
        /// for port and baudRate, the enum types for paperSize and ProtocolType. A wrong T throws
        /// InvalidCastException, and an unregistered type throws KeyNotFoundException.
        /// </summary>
        public IEsirConfigurationValueConverter<T> Create<T>(EsirConfigurationEntryType entryType)
        {
            return (IEsirConfigurationValueConverter<T>)this.converters[entryType];
        }
    }
}

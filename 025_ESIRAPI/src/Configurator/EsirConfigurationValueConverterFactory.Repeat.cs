/*
 * Keeps one converter object per configuration entry kind and returns it typed for the caller. The
 * constructor builds the map once through Initialize, and Create only reads it by entry kind and
 * casts the result to the requested converter interface.
 */
using System.Collections.Generic;
namespace ESIR_API.Configurator
{
    public class EsirConfigurationValueConverterFactory : IEsirConfigurationValueConverterFactory
    {
        private IDictionary<EsirConfigurationEntryType, object> converters;

        public EsirConfigurationValueConverterFactory()
        {
            Initialize();
        }

        private void Initialize()
        {
            converters = new Dictionary<EsirConfigurationEntryType, object>();
            var int32Converter = new Int32Converter();
            var stringConverter = new StringConverter();
            var boolCoverter = new BooleanConverter();

            // Dictionary.Add throws on a repeated key, so each entry kind can be registered only
            // once here.
            converters.Add(EsirConfigurationEntryType.host, stringConverter);
            converters.Add(EsirConfigurationEntryType.servicePath, stringConverter);
            converters.Add(EsirConfigurationEntryType.verifyPin, stringConverter);
            converters.Add(EsirConfigurationEntryType.port, int32Converter);
            converters.Add(EsirConfigurationEntryType.baudRate, int32Converter);
            converters.Add(EsirConfigurationEntryType.paperSize, new PaperWidthConverter());
            converters.Add(EsirConfigurationEntryType.ProtocolType, new ProtocolModelConverter());
        }

        public IEsirConfigurationValueConverter<T> Create<T>(EsirConfigurationEntryType entryType)
        {
            // If the kind was never registered, the indexer throws KeyNotFoundException. If the
            // stored object does not implement the converter interface for the requested T, the
            // cast throws InvalidCastException.
            return (IEsirConfigurationValueConverter<T>)converters[entryType];
        }
    }
}

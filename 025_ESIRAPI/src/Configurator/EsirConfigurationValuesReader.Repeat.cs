/*
 * Copies raw setup values onto a configuration, one dictionary entry at a time. For each entry
 * type it asks the converter factory for a converter of the matching target type. It converts the
 * text and assigns the result to the matching property. Entry types without a case are ignored,
 * and types missing from the dictionary leave their property unchanged. Each entry sets a
 * different property, so the dictionary's enumeration order does not affect the result.
 */
using System.Collections.Generic;
using Albeno.Fiscal.Srb;

namespace ESIR_API.Configurator
{
    public class EsirConfigurationValuesReader : IEsirConfigurationValuesReader
    {
        private readonly IEsirConfigurationValueConverterFactory factory;

        public EsirConfigurationValuesReader(IEsirConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        public void Read(IDictionary<EsirConfigurationEntryType, string> values, IEsirConfiguration configuration)
        {
            foreach (var value in values)
            {
                ReadValue(value, configuration);
            }
        }

        /// <summary>
        /// Picks the target property from the entry type, asks the factory for a converter typed to
        /// that property, and assigns the converted value; a converter is requested again for every
        /// entry read.
        /// </summary>
        private void ReadValue(KeyValuePair<EsirConfigurationEntryType, string> value, IEsirConfiguration configuration)
        {
            switch (value.Key)
            {
                case EsirConfigurationEntryType.host:
                    IEsirConfigurationValueConverter<string> hostConverter = factory.Create<string>(EsirConfigurationEntryType.host);
                    configuration.Host = hostConverter.From(value.Value);
                    break;                
                case EsirConfigurationEntryType.servicePath:
                    IEsirConfigurationValueConverter<string> servicePathConverter = factory.Create<string>(EsirConfigurationEntryType.servicePath);
                    configuration.ServicePath = servicePathConverter.From(value.Value);
                    break;
                case EsirConfigurationEntryType.verifyPin:
                    IEsirConfigurationValueConverter<string> verifyPinConverter = factory.Create<string>(EsirConfigurationEntryType.verifyPin);
                    configuration.VerifyPin = verifyPinConverter.From(value.Value);
                    break;
                // The port entry sets PortPrint, the one case where the property name differs from
                // the entry name.
                case EsirConfigurationEntryType.port:
                    IEsirConfigurationValueConverter<int> portConverter = factory.Create<int>(EsirConfigurationEntryType.port);
                    configuration.PortPrint = portConverter.From(value.Value);
                    break;
                case EsirConfigurationEntryType.baudRate:
                    IEsirConfigurationValueConverter<int> baudRateConverter = factory.Create<int>(EsirConfigurationEntryType.baudRate);
                    configuration.BaudRate = baudRateConverter.From(value.Value);
                    break;
                // Paper size and protocol type arrive as text, and their converters turn them into
                // enums here.
                case EsirConfigurationEntryType.paperSize:
                    IEsirConfigurationValueConverter<AlbenoFiscalHelperSrb.PaperSizeEnum> paperSizeConverter = factory.Create<AlbenoFiscalHelperSrb.PaperSizeEnum>(EsirConfigurationEntryType.paperSize);
                    configuration.PaperSize = paperSizeConverter.From(value.Value);
                    break;
                case EsirConfigurationEntryType.ProtocolType:
                    IEsirConfigurationValueConverter<QrCodeGenerateType> protocolTypeConverter = factory.Create<QrCodeGenerateType>(EsirConfigurationEntryType.ProtocolType);
                    configuration.ProtocolType = protocolTypeConverter.From(value.Value);
                    break;                
                // Entry types with no case here are read without any effect on the configuration.
                default:
                    break;
            }

        }

    }
}

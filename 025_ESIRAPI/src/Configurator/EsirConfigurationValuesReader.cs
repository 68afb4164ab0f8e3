/*
 * Turns the raw text map built by EsirConfigurationReader into typed settings: for each entry it
 * asks the converter factory for that entry type's converter and assigns the result to the
 * matching IEsirConfiguration property. Conversion errors propagate to the caller, so a bad value
 * can leave earlier properties already set.
 */
using System.Collections.Generic;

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
            // Entries are applied in the map's enumeration order; each assignment is independent,
            // so the order only decides which bad value fails first.
            foreach (KeyValuePair<EsirConfigurationEntryType, string> item in values)
            {
                this.ReadValue(item, configuration);
            }
        }

        /// <summary>
        /// The generic argument in each case must match what EsirConfigurationValueConverterFactory
        /// registered for that key, or the cast inside Create fails.
        /// </summary>
        private void ReadValue(KeyValuePair<EsirConfigurationEntryType, string> value, IEsirConfiguration configuration)
        {           
            // A key without a case is skipped, leaving the configuration unchanged.
            switch (value.Key)
            {
                
                case EsirConfigurationEntryType.host:
                    IEsirConfigurationValueConverter<string> host = this.factory.Create<string>(EsirConfigurationEntryType.host);
                    configuration.Host = host.From(value.Value);
                    return;
                case EsirConfigurationEntryType.servicePath:
                    IEsirConfigurationValueConverter<string> servicePath = this.factory.Create<string>(EsirConfigurationEntryType.servicePath);
                    configuration.ServicePath = servicePath.From(value.Value);
                    return;
                case EsirConfigurationEntryType.verifyPin:
                    IEsirConfigurationValueConverter<string> verifyPin = this.factory.Create<string>(EsirConfigurationEntryType.verifyPin);
                    configuration.VerifyPin = verifyPin.From(value.Value);
                    return;
                // Example: "4500" becomes PortPrint 4500, while "" throws FormatException.
                case EsirConfigurationEntryType.port:
                    IEsirConfigurationValueConverter<int> port = this.factory.Create<int>(EsirConfigurationEntryType.port);
                    configuration.PortPrint = port.From(value.Value);
                    return;
                case EsirConfigurationEntryType.baudRate:
                    IEsirConfigurationValueConverter<int> baudRate = this.factory.Create<int>(EsirConfigurationEntryType.baudRate);
                    configuration.BaudRate = baudRate.From(value.Value);
                    return;
                // Example: "Size57" becomes Size32; "Size80" or any other text becomes Size42.
                case EsirConfigurationEntryType.paperSize:
                    IEsirConfigurationValueConverter<Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum> paperSize = 
                        this.factory.Create<Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum>(EsirConfigurationEntryType.paperSize);
                    configuration.PaperSize = paperSize.From(value.Value);
                    return;
                // Example: "Epson" becomes Epson; anything other than "Ncr" or "Epson" becomes
                // Base.
                case EsirConfigurationEntryType.ProtocolType:
                    IEsirConfigurationValueConverter<QrCodeGenerateType> protocolType =
                        this.factory.Create<QrCodeGenerateType>(EsirConfigurationEntryType.ProtocolType);
                    configuration.ProtocolType = protocolType.From(value.Value);
                    return;
            }
        }
    }
}

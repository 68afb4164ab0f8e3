/*
 * Copies typed settings from a dictionary of string entries onto a configuration object. Read
 * hands each entry to ReadValue. ReadValue switches on the key, asks the factory for the converter
 * registered for that key and target type, and assigns the converted value to the matching
 * property. Keys without a case, such as the scale and EFT keys, are ignored.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal class ConfigurationValuesReader : IConfigurationValuesReader
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        public ConfigurationValuesReader(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Entries are handled independently, and dictionary keys are unique, so each property is
        /// set at most once per call. Properties with no entry keep their current values.
        /// </summary>
        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            foreach (KeyValuePair<PosConfigurationEntryType, string> value in values)
            {
                // A converter that cannot parse a value lets its exception leave Read, and
                // properties set from earlier entries stay changed.
                this.ReadValue(value, configuration);
            }
        }

        private void ReadValue(KeyValuePair<PosConfigurationEntryType, string> value, IPosConfiguration configuration)
        {
            // Each case fetches a converter by key, so two keys with the same target type, such as
            // Express and ReprintDisplay, can still be parsed differently.
            switch (value.Key)
            {
                case PosConfigurationEntryType.PosNumber:
                    IPosConfigurationValueConverter<int> posNumberConverter = this.factory.Create<int>(PosConfigurationEntryType.PosNumber);
                    configuration.PosNumber = posNumberConverter.From(value.Value);
                    break;
                case PosConfigurationEntryType.PosMode:
                    IPosConfigurationValueConverter<PosModeType> modeConverter = this.factory.Create<PosModeType>(PosConfigurationEntryType.PosMode);
                    configuration.Mode = modeConverter.From(value.Value);
                    break;
                case PosConfigurationEntryType.Shutdown:
                    IPosConfigurationValueConverter<ShutdownType> shutdownConverter = this.factory.Create<ShutdownType>(PosConfigurationEntryType.Shutdown);
                    configuration.Shutdown = shutdownConverter.From(value.Value);
                    break;
                case PosConfigurationEntryType.SessionClose:
                    IPosConfigurationValueConverter<SessionCloseType> sessionCloseConverter = this.factory.Create<SessionCloseType>(PosConfigurationEntryType.SessionClose);
                    configuration.SessionClose = sessionCloseConverter.From(value.Value);
                    break;
                case PosConfigurationEntryType.Split:
                    IPosConfigurationValueConverter<SplitType> splitConverter = this.factory.Create<SplitType>(PosConfigurationEntryType.Split);
                    configuration.Split = splitConverter.From(value.Value);
                    break;
                case PosConfigurationEntryType.Express:
                    IPosConfigurationValueConverter<bool> expressConverter = this.factory.Create<bool>(PosConfigurationEntryType.Express);
                    // The Express entry feeds LocalDatabaseExpress, and the QuantityWeight entry
                    // below feeds QuantityWeightBarcodes; property names differ from key names
                    // here.
                    configuration.LocalDatabaseExpress = expressConverter.From(value.Value);
                    break;
                case PosConfigurationEntryType.QuantityWeight:
                    IPosConfigurationValueConverter<QuantityWeightBarcodeType> quantityWeightConverter = this.factory.Create<QuantityWeightBarcodeType>(PosConfigurationEntryType.QuantityWeight);
                    configuration.QuantityWeightBarcodes = quantityWeightConverter.From(value.Value);
                    break;
                case PosConfigurationEntryType.ReprintDisplay:
                    IPosConfigurationValueConverter<bool> reprintDisplayConverter = this.factory.Create<bool>(PosConfigurationEntryType.ReprintDisplay);
                    configuration.ReprintDisplay = reprintDisplayConverter.From(value.Value);
                    break;
                case PosConfigurationEntryType.LicenseServer:
                    IPosConfigurationValueConverter<string> licenseServerConverter = this.factory.Create<string>(PosConfigurationEntryType.LicenseServer);
                    // Unlike the writer, the reader accepts any LicenseServer value the converter
                    // returns, including an empty one.
                    configuration.LicenseServer = licenseServerConverter.From(value.Value);
                    break;
                case PosConfigurationEntryType.SecondaryDisplay:
                    IPosConfigurationValueConverter<bool> secondaryDisplayConverter = this.factory.Create<bool>(PosConfigurationEntryType.SecondaryDisplay);
                    configuration.SecondaryDisplay = secondaryDisplayConverter.From(value.Value);
                    break;
            }
        }
    }
}

/*
 * Flattens a configuration object into string entries, the reverse of the values reader. For each
 * setting, it asks the factory for the converter tied to that entry key and adds the converted
 * property to the caller's dictionary. Every setting is written on every call except the license
 * server, which is written only when set.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal class ConfigurationValuesWriter : IConfigurationValuesWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        public ConfigurationValuesWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Entries are added in a fixed order with Add, which throws ArgumentException on a key
        /// already present. The dictionary must therefore not already hold any of these keys, and a
        /// throw part-way leaves the earlier entries in it.
        /// </summary>
        public void Write(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            IPosConfigurationValueConverter<int> posNumberConverter = this.factory.Create<int>(PosConfigurationEntryType.PosNumber);
            values.Add(PosConfigurationEntryType.PosNumber, posNumberConverter.To(configuration.PosNumber));

            IPosConfigurationValueConverter<PosModeType> posModeConverter = this.factory.Create<PosModeType>(PosConfigurationEntryType.PosMode);
            values.Add(PosConfigurationEntryType.PosMode, posModeConverter.To(configuration.Mode));

            IPosConfigurationValueConverter<ShutdownType> shutdownConverter = this.factory.Create<ShutdownType>(PosConfigurationEntryType.Shutdown);
            values.Add(PosConfigurationEntryType.Shutdown, shutdownConverter.To(configuration.Shutdown));

            IPosConfigurationValueConverter<SessionCloseType> sessionCloseConverter = this.factory.Create<SessionCloseType>(PosConfigurationEntryType.SessionClose);
            values.Add(PosConfigurationEntryType.SessionClose, sessionCloseConverter.To(configuration.SessionClose));

            IPosConfigurationValueConverter<SplitType> splitConverter = this.factory.Create<SplitType>(PosConfigurationEntryType.Split);
            values.Add(PosConfigurationEntryType.Split, splitConverter.To(configuration.Split));

            IPosConfigurationValueConverter<bool> expressConverter = this.factory.Create<bool>(PosConfigurationEntryType.Express);
            // LocalDatabaseExpress is stored under the Express key, matching how the reader maps
            // it back.
            values.Add(PosConfigurationEntryType.Express, expressConverter.To(configuration.LocalDatabaseExpress));

            IPosConfigurationValueConverter<QuantityWeightBarcodeType> quantityWeightConverter = this.factory.Create<QuantityWeightBarcodeType>(PosConfigurationEntryType.QuantityWeight);
            values.Add(PosConfigurationEntryType.QuantityWeight, quantityWeightConverter.To(configuration.QuantityWeightBarcodes));

            IPosConfigurationValueConverter<bool> reprintDisplayConverter = this.factory.Create<bool>(PosConfigurationEntryType.ReprintDisplay);
            values.Add(PosConfigurationEntryType.ReprintDisplay, reprintDisplayConverter.To(configuration.ReprintDisplay));

            IPosConfigurationValueConverter<bool> secondaryDisplayConverter = this.factory.Create<bool>(PosConfigurationEntryType.SecondaryDisplay);
            values.Add(PosConfigurationEntryType.SecondaryDisplay, secondaryDisplayConverter.To(configuration.SecondaryDisplay));

            // A null or empty license server adds no entry at all, so a later read leaves
            // LicenseServer untouched rather than clearing it.
            if (!string.IsNullOrEmpty(configuration.LicenseServer))
            {
                IPosConfigurationValueConverter<string> licenseServerConverter = this.factory.Create<string>(PosConfigurationEntryType.LicenseServer);
                values.Add(PosConfigurationEntryType.LicenseServer, licenseServerConverter.To(configuration.LicenseServer));
            }
        }
    }
}

/*
 * Fills a configuration's EFT section from a dictionary of typed string entries. Read installs a
 * fresh EFT object from the configuration factory, then walks every entry. Each EFT key has its
 * text parsed by the converter the converter factory gives for that key, and the result is
 * assigned to the matching property. Other keys are ignored.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal class EftSubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        public EftSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.factory = factory;
            this.converterFactory = converterFactory;
        }

        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            // Replaced on every call, even when the dictionary holds no EFT keys, so values from
            // an earlier read are dropped.
            configuration.Eft = this.factory.CreateEft();
            foreach (KeyValuePair<PosConfigurationEntryType, string> value in values)
            {
                switch (value.Key)
                {
                    case PosConfigurationEntryType.EftName:
                        // Empty or null values are skipped for every EFT key except the port,
                        // leaving the new object's starting value, such as whatever print flag it
                        // was created with.
                        if (String.IsNullOrEmpty(value.Value) == false)
                        {
                            IPosConfigurationValueConverter<String> eftNameConverter = this.converterFactory.Create<String>(value.Key);
                            configuration.Eft.Name = eftNameConverter.From(value.Value);
                        }
                        break;
                    case PosConfigurationEntryType.EftPort:
                        // The port has no empty check, so an empty string goes to the converter as
                        // is, and the result depends on the converter the factory returns.
                        IPosConfigurationValueConverter<Int32> eftPortConverter = this.converterFactory.Create<Int32>(value.Key);
                        configuration.Eft.Port = eftPortConverter.From(value.Value);
                        break;
                    case PosConfigurationEntryType.EftInstallmentsCapability:
                        if (String.IsNullOrEmpty(value.Value) == false)
                        {
                            IPosConfigurationValueConverter<bool> eftInstallmentsCapabilityConverter = this.converterFactory.Create<bool>(value.Key);
                            configuration.Eft.InstallmentsCapability = eftInstallmentsCapabilityConverter.From(value.Value);
                        }
                        break;
                    // The print flag stays text and, like the name, passes through a string
                    // converter fetched for its own key.
                    case PosConfigurationEntryType.EftPrintFlag:
                        if (String.IsNullOrEmpty(value.Value) == false)
                        {
                            IPosConfigurationValueConverter<String> eftInstallmentsCapabilityConverter = this.converterFactory.Create<String>(value.Key);
                            configuration.Eft.PrintFlag = eftInstallmentsCapabilityConverter.From(value.Value);
                        }
                        break;
                    // Login repeat and transaction timeout each get their own int converter by
                    // key, so they can be parsed differently from the port.
                    case PosConfigurationEntryType.EftLoginRepeat:
                        if (String.IsNullOrEmpty(value.Value) == false)
                        {
                            IPosConfigurationValueConverter<Int32> converter = this.converterFactory.Create<Int32>(value.Key);
                            configuration.Eft.LoginRepeat = converter.From(value.Value);
                        }
                        break;
                    case PosConfigurationEntryType.EftTransactionTimeout:
                        if (String.IsNullOrEmpty(value.Value) == false)
                        {
                            IPosConfigurationValueConverter<Int32> converter = this.converterFactory.Create<Int32>(value.Key);
                            configuration.Eft.TransactionTimeout = converter.From(value.Value);
                        }
                        break;
                    // A converter exception on this or any earlier key stops Read, with properties
                    // from earlier entries already set.
                    case PosConfigurationEntryType.EftLanCommunication:
                        if (String.IsNullOrEmpty(value.Value) == false)
                        {
                            IPosConfigurationValueConverter<bool> converter = this.converterFactory.Create<bool>(value.Key);
                            configuration.Eft.LanCommunication = converter.From(value.Value);
                        }
                        break;
                }
            }
        }
    }
}

/*
 * Turns the EFT section of a configuration into text entries in the flat key-to-text map. For each
 * of the seven EFT settings, it asks the converter factory for a converter chosen by entry key and
 * property type, then stores the converter's text under that key. The section is optional, so a
 * null Eft adds nothing.
 */
using System;
using System.Collections.Generic;


namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// EftSubconfigurationWriter
    /// </summary>
    class EftSubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPosConfigurationValueConverterFactory factory;

        public EftSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }
        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            // Add throws on a key that is already present. The map must therefore hold none of the
            // EFT keys yet, and calling this twice on the same map fails.
            if (configuration.Eft != null)
            {
                values.Add(PosConfigurationEntryType.EftName, this.factory.Create<string>(PosConfigurationEntryType.EftName).To(configuration.Eft.Name));
                values.Add(PosConfigurationEntryType.EftPort, this.factory.Create<Int32>(PosConfigurationEntryType.EftPort).To(configuration.Eft.Port));
                values.Add(PosConfigurationEntryType.EftInstallmentsCapability, this.factory.Create<Boolean>(PosConfigurationEntryType.EftInstallmentsCapability).To(configuration.Eft.InstallmentsCapability));
                values.Add(PosConfigurationEntryType.EftLoginRepeat, this.factory.Create<Int32>(PosConfigurationEntryType.EftLoginRepeat).To(configuration.Eft.LoginRepeat));
                values.Add(PosConfigurationEntryType.EftTransactionTimeout, this.factory.Create<Int32>(PosConfigurationEntryType.EftTransactionTimeout).To(configuration.Eft.TransactionTimeout));
                values.Add(PosConfigurationEntryType.EftPrintFlag, this.factory.Create<String>(PosConfigurationEntryType.EftPrintFlag).To(configuration.Eft.PrintFlag));
                values.Add(PosConfigurationEntryType.EftLanCommunication, this.factory.Create<Boolean>(PosConfigurationEntryType.EftLanCommunication).To(configuration.Eft.LanCommunication));
            }
        }
    }
}

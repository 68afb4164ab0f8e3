/*
 * Turns the EpSignal part of a POS configuration back into text entries keyed by
 * PosConfigurationEntryType, mirroring EpSignalSubconfigurationReader. Write does nothing when
 * configuration.EpSignal is null. Otherwise it adds all thirteen EpSignal keys to the caller's
 * dictionary, converting each property with the To side of a string converter requested for that
 * key.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Writer of subconfigurations related to the EpSignal.
    /// </summary>
    class EpSignalSubconfigurationWriter : ISubconfigurationWriter
    {
        /// <summary>
        /// Converter factory, queried once for each key that is written.
        /// </summary>
        private readonly IPosConfigurationValueConverterFactory factory;

        public EpSignalSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Writes the configuration.
        /// </summary>
        /// <param name="configuration">Configuration to be written.</param>
        /// <param name="values">Dictionary containing the collection of entries to be written.</param>
        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            // A missing EpSignal part writes no keys at all, so a later Read of this dictionary
            // would create an EpSignal object with none of its properties taken from entries.
            if (configuration.EpSignal != null)
            {
                // IDictionary.Add throws if the key is already present. The dictionary passed in
                // must therefore not hold any EpSignal key yet, and this writer may run only once
                // per dictionary. A null property value is handed to the converter as it is.
                values.Add(PosConfigurationEntryType.Sifra_Preduzeca, this.factory.Create<string>(PosConfigurationEntryType.Sifra_Preduzeca).To(configuration.EpSignal.Sifra_Preduzeca));
                values.Add(PosConfigurationEntryType.Jezik_Id, this.factory.Create<string>(PosConfigurationEntryType.Jezik_Id).To(configuration.EpSignal.Jezik_Id));
                values.Add(PosConfigurationEntryType.DB_Server, this.factory.Create<string>(PosConfigurationEntryType.DB_Server).To(configuration.EpSignal.DB_Server));
                values.Add(PosConfigurationEntryType.DB_Username, this.factory.Create<string>(PosConfigurationEntryType.DB_Username).To(configuration.EpSignal.DB_Username));
                values.Add(PosConfigurationEntryType.DB_Password, this.factory.Create<string>(PosConfigurationEntryType.DB_Password).To(configuration.EpSignal.DB_Password));
                values.Add(PosConfigurationEntryType.Sifra_OJ, this.factory.Create<string>(PosConfigurationEntryType.Sifra_OJ).To(configuration.EpSignal.Sifra_OJ));
                values.Add(PosConfigurationEntryType.Broj_Kase, this.factory.Create<string>(PosConfigurationEntryType.Broj_Kase).To(configuration.EpSignal.Broj_Kase));
                values.Add(PosConfigurationEntryType.Ip_Adresa, this.factory.Create<string>(PosConfigurationEntryType.Ip_Adresa).To(configuration.EpSignal.Ip_Adresa));
                values.Add(PosConfigurationEntryType.Port, this.factory.Create<string>(PosConfigurationEntryType.Port).To(configuration.EpSignal.Port));
                values.Add(PosConfigurationEntryType.Interval_Slanja_Racuna, this.factory.Create<string>(PosConfigurationEntryType.Interval_Slanja_Racuna).To(configuration.EpSignal.Interval_Slanja_Racuna));
                values.Add(PosConfigurationEntryType.Interval_Provera_Konekcije, this.factory.Create<string>(PosConfigurationEntryType.Interval_Provera_Konekcije).To(configuration.EpSignal.Interval_Provera_Konekcije));
                values.Add(PosConfigurationEntryType.Interval_AgentBackup, this.factory.Create<string>(PosConfigurationEntryType.Interval_AgentBackup).To(configuration.EpSignal.Interval_AgentBackup));
                values.Add(PosConfigurationEntryType.TimeOutKonekcije, this.factory.Create<string>(PosConfigurationEntryType.TimeOutKonekcije).To(configuration.EpSignal.TimeOutKonekcije));
            }
        }
    }
}

/*
 * Fills the EpSignal part of a POS configuration from a dictionary of text entries keyed by
 * PosConfigurationEntryType. Read first replaces configuration.EpSignal with a fresh object from
 * the configuration factory. It then walks every entry and, for each of the thirteen EpSignal
 * keys, passes the raw text through a string converter requested for that key and stores the
 * result in the matching property. Keys it does not know are ignored, so the same dictionary can
 * carry entries meant for other subconfigurations.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Reader of the EpSignal subconfigurations.
    /// </summary>
    class EpSignalSubconfigurationReader : ISubconfigurationReader
    {
        /// <summary>
        /// Supplies the empty EpSignal object that Read attaches before filling it.
        /// </summary>
        private readonly IPosConfigurationFactory factory;
        /// <summary>
        /// Queried once per matched entry, each time for a string converter tied to that entry's
        /// key.
        /// </summary>
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        /// <summary>
        /// Initializes the reader with the specified configuration objects factory and the specified factory of value converters.
        /// </summary>
        /// <param name="factory">Factory that represents the factory of configuration objects.</param>
        /// <param name="converterFactory">Factory that represents the factory of value converters.</param>
        public EpSignalSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.factory = factory;
            this.converterFactory = converterFactory;
        }

        /// <summary>
        /// Reads the configuration values to the configuration represented with instance of IPosConfiguration.
        /// </summary>
        /// <param name="values">Configuration values to be read.</param>
        /// <param name="configuration">Configuration element to be filled with the configuration values.</param>
        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            // Replacing the object first keeps values from an earlier Read out of this one. A key
            // absent from the dictionary leaves its property as the newly created object has it,
            // not at the old value.
            configuration.EpSignal = this.factory.CreateEpSignal();

            // A dictionary holds each key at most once, so every property is assigned at most once
            // per Read, and the order of iteration does not change the result.
            foreach (KeyValuePair<PosConfigurationEntryType, string> entry in values)
            {
                // Only EpSignal keys have cases and there is no default branch, so entries for
                // other subconfigurations pass through without effect or error.
                switch (entry.Key)
                {
                    case PosConfigurationEntryType.Sifra_Preduzeca:
                        // Every case follows the same pattern: fetch a string converter for the
                        // key, convert the stored text with From, then assign it. A new EpSignal
                        // setting needs a property, a case here and a matching Add in
                        // EpSignalSubconfigurationWriter.
                        configuration.EpSignal.Sifra_Preduzeca = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.Jezik_Id:
                        configuration.EpSignal.Jezik_Id = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.DB_Server:
                        configuration.EpSignal.DB_Server = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.DB_Username:
                        configuration.EpSignal.DB_Username = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.DB_Password:
                        configuration.EpSignal.DB_Password = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.Sifra_OJ:
                        configuration.EpSignal.Sifra_OJ = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.Broj_Kase:
                        configuration.EpSignal.Broj_Kase = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.Ip_Adresa:
                        configuration.EpSignal.Ip_Adresa = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.Port:
                        configuration.EpSignal.Port = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.Interval_Slanja_Racuna:
                        configuration.EpSignal.Interval_Slanja_Racuna = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.Interval_Provera_Konekcije:
                        configuration.EpSignal.Interval_Provera_Konekcije = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.Interval_AgentBackup:
                        configuration.EpSignal.Interval_AgentBackup = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                    case PosConfigurationEntryType.TimeOutKonekcije:
                        configuration.EpSignal.TimeOutKonekcije = this.converterFactory.Create<string>(entry.Key).From(entry.Value);
                        break;
                }
            }
        }
    }
}

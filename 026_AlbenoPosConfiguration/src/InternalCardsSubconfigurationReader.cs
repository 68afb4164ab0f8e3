/*
 * Builds the InternalCards section from the flat map. Read always creates a new section through
 * the factory, then scans every entry and converts only the three internal cards keys, ignoring
 * all others. An empty URL is derived from the hostname entry, and an empty validity period leaves
 * the factory value.
 */
using System;
using System.Collections.Generic;


namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// InternalCardsSubconfigurationReader
    /// </summary>
    class InternalCardsSubconfigurationReader : ISubconfigurationReader
    {
        private readonly IPosConfigurationFactory factory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        public InternalCardsSubconfigurationReader(IPosConfigurationFactory factory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.factory = factory;
            this.converterFactory = converterFactory;
        }

        #region ISubconfigurationReader Members

        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            configuration.InternalCards = this.factory.CreateInternalCards();

            foreach (KeyValuePair<PosConfigurationEntryType, string> pair in values)
            {
                switch (pair.Key)
                {
                    case PosConfigurationEntryType.InternalCardsServerUrl:
                        // If both the URL and the hostname are empty, ServerUrl is never assigned.
                        if (String.IsNullOrEmpty(pair.Value))
                        {
                            //  tai yra papildoma apsauga tuo atveju, kai InternalCardsServerUrl gramatoje nera nurodyta, tad jis perrasomas is hostname'o
                            if (!String.IsNullOrEmpty(values[PosConfigurationEntryType.InternalCardsHostname]))
                            {
                                String url;
                                if (values[PosConfigurationEntryType.InternalCardsHostname].StartsWith("http://"))
                                {
                                    url = values[PosConfigurationEntryType.InternalCardsHostname];
                                }
                                else
                                {
                                    url = String.Format("http://{0}/Albeno.Pos.Cards.Server.9/Service.asmx", values[PosConfigurationEntryType.InternalCardsHostname]);
                                }

                                configuration.InternalCards.ServerUrl = this.converterFactory.Create<String>(pair.Key).From(url);
                            }
                        }
                        else
                        {
                            configuration.InternalCards.ServerUrl = this.converterFactory.Create<String>(pair.Key).From(pair.Value);
                        }
                        break;
                    case PosConfigurationEntryType.InternalCardsValidMinutes:
                        // An empty validity value is skipped rather than converted, so the
                        // property keeps whatever the factory set.
                        if (!String.IsNullOrEmpty(pair.Value))
                        {
                            configuration.InternalCards.ValidMinutes = this.converterFactory.Create<Int32>(pair.Key).From(pair.Value);
                        }
                        break;
                    case PosConfigurationEntryType.InternalCardsUseAlterTrack:
                        // The flag is converted even when its text is empty; the Boolean converter
                        // decides what empty text means.
                        configuration.InternalCards.UseAlterTrack = this.converterFactory.Create<Boolean>(pair.Key).From(pair.Value);
                        break;
                }
            }
        }
        #endregion
    }
}

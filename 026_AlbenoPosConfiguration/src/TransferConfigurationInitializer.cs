/*
 * Seeds an empty destination store by copying every entry from the source store. Initialize does
 * nothing when the destination already holds any entry, so repeated calls copy only while the
 * destination count is zero. The domain decides which extra default name goes to Save along with
 * the entries.
 */
namespace Albeno.Pos.Configuration
{
    internal class TransferConfigurationInitializer: IConfigurationInitializer
    {
        /// <summary>
        /// Used only to choose the default name passed to Save: Agent on one side, every other
        /// domain (including Unknown) on the other.
        /// </summary>
        private readonly ConfigurationDomainType domain;
        private readonly ISourceConfigurationDataProvider sourceProvider;
        private readonly IDestinationConfigurationDataProvider destinationProvider;

        public TransferConfigurationInitializer(ConfigurationDomainType domain, ISourceConfigurationDataProvider sourceProvider, IDestinationConfigurationDataProvider destinationProvider)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Instantiating TransferconfigurationInitializer with sourceProvider {0} and destinationProvider {1}", sourceProvider, destinationProvider);
            }

            this.domain = domain;
            this.sourceProvider = sourceProvider;
            this.destinationProvider = destinationProvider;
        }

        public void Initialize()
        {
            Logger.Log.Info("Initializing configuration by performing transfer.");

            // Even one existing entry skips the whole transfer; source and destination are never
            // merged.
            if (this.destinationProvider.GetCount() == 0)
            {
                Logger.Log.Debug("Zero configuration entries have been found at destination location.");

                // This method does not check for an empty source list itself and passes it
                // straight to Save.
                var entries = this.sourceProvider.GetAll();

                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("{0} entries have been found at source location.", entries.Count);
                }

                // klasifikovanje agenta i poa parametara konfiguracije
                if (domain == ConfigurationDomainType.Agent)
                {
                    this.destinationProvider.Save(entries, "005", "0");
                }
                else
                {
                    // Pos and Unknown both reach this branch with default name "pos.cursor" and
                    // value "0".
                    this.destinationProvider.Save(entries, "pos.cursor", "0");
                }
            }
        }
    }
}

/*
 * Configuration holding whatever type and delete flag were given at construction.
 * InputManagerFactory picks the database manager unless the type is File, and in that case
 * DeleteFiles decides whether processed files are deleted or archived.
 */
namespace ESIR_API
{
    public class WatcherDataBaseConfiguration : IWatcherConfiguration
    {
        WatcherConfigurationType type;
        bool delete;

        public WatcherDataBaseConfiguration(WatcherConfigurationType type, bool delete)
        {
            this.type = type;
            this.delete = delete;
        }

        public WatcherConfigurationType ConfigurationType
        {
            get { return this.type; }
        }

        public bool DeleteFiles
        {
            get { return this.delete; }
        }
    }
}

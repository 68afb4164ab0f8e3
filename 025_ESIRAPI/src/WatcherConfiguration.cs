/*
 * Two IWatcherConfiguration variants. The file variant always reports File and no deletion. The
 * database variant returns whatever type and delete flag it was constructed with. If the database
 * variant is given File as its type, the factory creates FileWatcherManager and never uses the
 * delete flag.
 */
namespace ESIR_API
{
    public class WatcherFileConfiguration : IWatcherConfiguration
    {
        public WatcherConfigurationType ConfigurationType
        {
            get { return WatcherConfigurationType.File; }
        }

        public bool DeleteFiles
        {
            get { return false; }
        }
    }

    public class WatcherDataBaseConfiguration : IWatcherConfiguration
    {
        private WatcherConfigurationType type;
        private bool delete;

        public WatcherDataBaseConfiguration(WatcherConfigurationType type, bool delete)
        {
            this.type = type;
            this.delete = delete;
        }
        public WatcherConfigurationType ConfigurationType
        {
            get { return type; }
        }

        public bool DeleteFiles
        {
            get { return delete; }
        }
    }
}

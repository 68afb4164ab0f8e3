/*
 * Fixed configuration that selects the disk-based manager. DeleteFiles is always false, and the
 * factory passes that flag only to the database manager.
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
}

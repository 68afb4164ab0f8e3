/*
 * Chooses how a processed file is handled. WatcherConfigurationType.File yields the folder-based
 * FileWatcherManager. Any other type yields the database-backed DbWatcherManager, given the
 * configuration's DeleteFiles flag.
 */
using System.IO;

using ESIR_API.Hosts;


namespace ESIR_API
{
    class InputManagerFactory
    {
        internal IInputManager Create(string fileName, string path, FileWatcherLogHeader fileWatcherLog, string fullPath, IServer server, IWatcherConfiguration configuration)
        {
            if (configuration.ConfigurationType == WatcherConfigurationType.File)
                return new FileWatcherManager(fileName, path, fileWatcherLog, fullPath);
            else
                return new DbWatcherManager(fileName, path, fileWatcherLog, fullPath, server, configuration.DeleteFiles);
        }
    }
}

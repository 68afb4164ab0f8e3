/*
 * Chooses how a processed file is handled. Configuration type File gives the disk-based
 * FileWatcherManager. Any other type gives DbWatcherManager, which also receives the server and
 * the DeleteFiles flag.
 */
using ESIR_API.Hosts;

namespace ESIR_API
{
    internal class InputManagerFactory
    {
        internal IInputManager Create(string fileName, string path, FileWatcherLogHeader fileWatcherLogHeader, string fullPath, IServer server, IWatcherConfiguration configuration)
        {
            if (configuration.ConfigurationType == WatcherConfigurationType.File)
                return new FileWatcherManager(fileName, path, fileWatcherLogHeader, fullPath);
            else
                return new DbWatcherManager(fileName, path, fileWatcherLogHeader, fullPath, server, configuration.DeleteFiles);
        }
    }
}

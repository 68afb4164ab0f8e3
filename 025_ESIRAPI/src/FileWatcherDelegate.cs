/*
 * Declares a file-watcher callback signature and a three-state outcome enum.
 */
namespace ESIR_API
{
    public delegate void FileWatcherDelegate(FileWatcherEventArgs args);

    public enum FileWatcherStatus
    {
        ArchiveOk,
        JournalRepeat,
        Error
    }
}

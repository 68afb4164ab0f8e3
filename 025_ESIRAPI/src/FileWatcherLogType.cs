/*
 * Internal severity levels in rising order: Info 0, Warning 1, Error 2.
 */
namespace ESIR_API
{
    internal enum FileWatcherLogType
    {
        Info = 0,
        Warning = 1,
        Error = 2
    }
}

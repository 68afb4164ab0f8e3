/*
 * Fixed message texts that the watcher and the input managers add to the per-file log, so each
 * processing step always reads the same way.
 */
namespace ESIR_API
{
    internal class FileWatcherLogTag
    {
        public FileWatcherLogTag()
        {
        }
        internal static string OpeningFile = "Opening file";

        internal static string ReadingFile = "Reading file";

        internal static string ReadingFinished = "Reading finished";

        internal static string DeserializationStarting = "Starting deserialization of read data";

        internal static string DeserializationFinished = "Deserialization finished";

        internal static string FiscalizationStarting = "Starting fiscalization";

        internal static string FiscalizationFinished = "Fiscalization finished";

        /// <summary>
        /// The ArchiveFile texts are also used by FileWatcherManager.Move when the target is Error
        /// or Journal, not only Archive.
        /// </summary>
        internal static string ArchiveFile = "Archive File";

        internal static string ArchiveFileNotExists = "Archive File /original file does not exist/";

        internal static string ArchiveFileDeleteCopy = "Archive File /copy file exists, it will be deleted/";

        internal static string ArchiveFileMovedFile = "Archive File /name of archived file/";

        internal static string ArchiveFileOriginalFileExists = "Archive File /original file still exists, not been deleted/";

        internal static string ArchiveFileFinished = "Archive File /finished/";

        internal static string ArchiveFileException = "Archive File /error/";

        /// <summary>
        /// Format string: string.Format(GenerateFileResult, "done") gives "Generate File
        /// Result/done/".
        /// </summary>
        internal static string GenerateFileResult = "Generate File Result/{0}/";

        internal static string GenerateFileResultException = "Generate File Result/error/";
    }
}

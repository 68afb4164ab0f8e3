/*
 * Collects each file's processing messages in memory and writes single entries to the Windows
 * Application event log; FileWatcherLogTag supplies the fixed message texts. One header instance
 * is reused for every file: Reset clears it, AddItem appends, and the managers read LogList at the
 * end.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ESIR_API
{
    class FileWatcherLogHeader
    {
        string fileName;
        /// <summary>
        /// LogList hands out this same list instance, so callers see later additions, and Reset
        /// clears the list they hold.
        /// </summary>
        IList<FileWatcherLogItem> log;
        EventLog eventLog;

        internal FileWatcherLogHeader()
        {
            log = new List<FileWatcherLogItem>();

            eventLog = new System.Diagnostics.EventLog("Application");
            eventLog.Source = "Esir";
        }

        internal void Reset(string filename)
        {
            fileName = filename;
            log.Clear();
            // The first item frames the file name with five asterisks on each side; for example,
            // 'a.json' gives '*****  a.json  *****'.
            log.Add(new FileWatcherLogItem(FileWatcherLogType.Info, string.Format("{0}  {1}  {0}", new string('*', 5), fileName)));
        }

        internal void AddItem(FileWatcherLogType logType, string message)
        {
            log.Add(new FileWatcherLogItem(logType, message));
        }

        internal IList<FileWatcherLogItem> LogList { get { return log; } }

        /// <summary>
        /// Writes straight to the event log and skips the in-memory list; event id 101 and category
        /// 1 are fixed.
        /// </summary>
        internal void EventViewreLogEntry(string message, EventLogEntryType eventLogEntryType)
        {
            //Metoda za upis u windows servises logs
            eventLog.WriteEntry(message, eventLogEntryType, 101, 1);
        }
    }

    class FileWatcherLogTag
    {
        internal static string OpeningFile = "Opening file";
        internal static string ReadingFile = "Reading file";
        internal static string ReadingFinished = "Reading finished";
        internal static string DeserializationStarting = "Starting deserialization of read data";
        internal static string DeserializationFinished = "Deserialization finished";
        internal static string FiscalizationStarting = "Starting fiscalization";
        internal static string FiscalizationFinished = "Fiscalization finished";
        internal static string ArchiveFile = "Archive File";
        internal static string ArchiveFileNotExists = "Archive File /original file does not exist/";
        internal static string ArchiveFileDeleteCopy = "Archive File /copy file exists, it will be deleted/";
        internal static string ArchiveFileMovedFile = "Archive File /name of archived file/";
        internal static string ArchiveFileOriginalFileExists = "Archive File /original file still exists, not been deleted/";
        internal static string ArchiveFileFinished = "Archive File /finished/";
        internal static string ArchiveFileException = "Archive File /error/";
        /// <summary>
        /// Contains a {0} placeholder; FileWatcherManager.Save uses it as a format string.
        /// </summary>
        internal static string GenerateFileResult = "Generate File Result/{0}/";
        internal static string GenerateFileResultException = "Generate File Result/error/";        
    }
}

/*
 * Stores a processed input file's outcome in the database through the IServer. Move first inserts
 * the request with its status, and that call fills Fk_Request; it then deletes or archives the
 * file, and finally stores any response under the same key. Log later sends the collected log
 * lines under that key, so Move must run before Log, or the log row goes in with key 0. The log
 * header is shared with the caller, so entries added while archiving are part of the text Log
 * sends.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Diagnostics;
using ESIR_API.Hosts;

namespace ESIR_API
{
    public class DbWatcherManager : IInputManager
    {
        private string fileName;

        private readonly string path;
        private readonly string fullPath;
        private FileWatcherLogHeader fileWatcherLog;
        private IServer server;
        /// <summary>
        /// Key returned through the ref argument of InsertFiscalRequest. It starts at 0 and is
        /// reused by InsertFiscalResponse and InsertFiscalLog.
        /// </summary>
        private long Fk_Request;
        private bool deleteFiles;

        private readonly string errorFdr = "Error";
        private readonly string archiveFdr = "Archive";
        private readonly string logFdr = "Log";
        private readonly string journalFdr = "Journal";
        private readonly string doneFdr = "Done";

        internal DbWatcherManager(string fileName, string path, FileWatcherLogHeader fileWatcherLog, string fullPath, IServer server, bool deleteFiles)
        {
            this.fileName = fileName;
            this.fileWatcherLog = fileWatcherLog;
            this.path = path;
            this.fullPath = fullPath;
            this.server = server;
            this.Fk_Request = 0;
            this.deleteFiles = deleteFiles;
        }

        public void Log()
        {
            try
            {
                string logFile = string.Empty;
                foreach (FileWatcherLogItem item in this.fileWatcherLog.LogList)
                {
                    // Each item adds its formatted line and a newline, so the text ends with a
                    // newline. An empty list sends an empty string.
                    logFile = logFile + item + Environment.NewLine;
                }
                this.server.InsertFiscalLog(this.Fk_Request, logFile);
            }
            catch (Exception ex)
            {
                // A failed insert goes to the Windows event log instead of being thrown, so the
                // caller still finishes processing the file.
                this.fileWatcherLog.EventViewreLogEntry(ex.Message, EventLogEntryType.Error);
            }
        }

        public void Move(FileWatcherStatus fileWatcherStatus, string response, string request)
        {
            // Runs before the file is removed, so the request text the caller already read is
            // stored even if deleting or archiving fails afterwards.
            this.server.InsertFiscalRequest(fileWatcherStatus, request, ref this.Fk_Request);
            if (deleteFiles)
                deleteFile();
            else
                archiveFile();
            // A null or empty response, for example when fiscalization produced no invoice
            // response, stores no response row.
            if (!string.IsNullOrEmpty(response))
                this.server.InsertFiscalResponse(this.Fk_Request, response);
        }

        /// <summary>
        /// Returns true only when the file existed and was deleted. Any exception is swallowed and
        /// gives false, and nothing is logged.
        /// </summary>
        private bool deleteFile()
        {
            bool result = false;
            try
            {
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                    result = true;
                }
            }
            catch { }
            return result;
        }

        private bool archiveFile()
        {
            DateTime dt = DateTime.Now;
            try
            {
                // The stem is day, month and four-digit year, each zero-padded, and path is joined
                // without a separator. So base "C:\W\" and file "a.json" give
                // "C:\W\Archive\DDMMYYYY_a.json".
                string futureFullPath = string.Format(@"{0}{1}\{2}_{3}", path, archiveFdr, dt.Day.ToString("D2") + dt.Month.ToString("D2") + dt.Year.ToString("D4"), fileName);
                
                this.fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.ArchiveFile);
                
                if (!File.Exists(fullPath))
                {
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Error, FileWatcherLogTag.ArchiveFileNotExists);
                    this.fileWatcherLog.EventViewreLogEntry(FileWatcherLogTag.ArchiveFileNotExists, EventLogEntryType.Error);
                    return false;
                }

                // A same-named archive copy from earlier that day is deleted first, because
                // File.Move fails when the target exists.
                if (File.Exists(futureFullPath))
                {
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Warning, FileWatcherLogTag.ArchiveFileDeleteCopy);
                    File.Delete(futureFullPath);
                }

                File.Move(fullPath, futureFullPath);
                
                this.fileWatcherLog.AddItem(FileWatcherLogType.Info, string.Format("{0} -> {1}", FileWatcherLogTag.ArchiveFileMovedFile, futureFullPath));
                
                // Checked after the move, so a source file that is somehow still present is
                // recorded as a warning rather than as finished.
                if (File.Exists(fullPath))
                {
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Warning, FileWatcherLogTag.ArchiveFileOriginalFileExists);
                }
                else
                {
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.ArchiveFileFinished);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are recorded only in the per-file log and reported as false. Move
                // does not look at the result.
                this.fileWatcherLog.AddItem(FileWatcherLogType.Error, string.Format("{0} -> {1}", FileWatcherLogTag.ArchiveFileException, ex.Message));
                return false;
            }
        }
   
    }
}

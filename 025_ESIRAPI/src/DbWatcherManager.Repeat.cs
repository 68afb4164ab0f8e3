/*
 * Records a processed input file in the database through IServer, then removes it from the watched
 * folder by deleting it or by moving it under Archive with a date prefix. Move must run before
 * Log. Move stores the request and passes Fk_Request by reference. Log then stores the collected
 * log text under that same key. While archiving, messages go into the shared FileWatcherLogHeader,
 * and Log sends all of them to the server in one call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

using ESIR_API.Hosts;

namespace ESIR_API
{
    public class DbWatcherManager : IInputManager
    {
        string fileName;
        readonly string path;
        readonly string fullPath;

        FileWatcherLogHeader fileWatcherLog;

        IServer server;

        /// <summary>
        /// Starts at 0 and is passed by reference to InsertFiscalRequest in Move; the response
        /// insert and Log both use whatever value that call leaves here.
        /// </summary>
        long Fk_Request;
        
        /// <summary>
        /// Comes from the configuration. True deletes the input file after it is stored; false
        /// moves it to Archive.
        /// </summary>
        bool deleteFiles;

        readonly string errorFdr = "Error";
        readonly string archiveFdr = "Archive";
        readonly string logFdr = "Log";
        readonly string journalFdr = "Journal";
        readonly string doneFdr = "Done";

        internal DbWatcherManager(string fileName, string path, FileWatcherLogHeader fileWatcherLog, string fullPath, IServer server, bool deleteFiles)
        {
            this.fileName = fileName;
            this.fileWatcherLog = fileWatcherLog;
            this.path = path;
            this.fullPath = fullPath;
            this.server = server;
            Fk_Request = 0;

            this.deleteFiles = deleteFiles;
        }


        /// <summary>
        /// Joins every collected log item into one text, each item followed by a newline, and
        /// stores it under Fk_Request. A failure is written only to the Windows event log, so the
        /// caller never sees it.
        /// </summary>
        public void Log()
        {
            string logMessage = string.Empty;
            try
            {
                IList<FileWatcherLogItem> logItems = fileWatcherLog.LogList;
                foreach (FileWatcherLogItem logItem in logItems)
                {
                    logMessage += logItem + Environment.NewLine;
                }
                server.InsertFiscalLog(Fk_Request, logMessage);
            }
            catch(Exception e)
            {
                fileWatcherLog.EventViewreLogEntry(e.Message, EventLogEntryType.Error);
            }
        }
        
        /// <summary>
        /// The request row is written first, whatever the status; only then is the file deleted or
        /// archived. The status only reaches the database row, because archiving always targets the
        /// Archive folder. The response is stored only when it is non-empty, so nothing is stored
        /// when fiscalization returned no InvoiceResponse.
        /// </summary>
        public void Move(FileWatcherStatus fileWatcherStatus, string response, string request)
        {
            server.InsertFiscalRequest(fileWatcherStatus, request, ref Fk_Request);
            if(deleteFiles) deleteFile(); else archiveFile();
            
            if (!string.IsNullOrEmpty(response))
                server.InsertFiscalResponse(Fk_Request, response);
        }

        /// <summary>
        /// Returns true only when the file existed and was deleted. A missing file or any exception
        /// gives false and logs nothing.
        /// </summary>
        private bool deleteFile()
        {
            bool ret = false;

            try
            {
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                    ret = true;
                }
            }
            catch{}

            return ret;
        }

        private bool archiveFile()
        {
            DateTime now = DateTime.Now;
            try
            {
                // path is joined to the folder name with no separator, so it must end with one.
                // For day 5 of month 3 the prefix is '0503' followed by the four-digit year, then
                // '_' and the original file name.
                string destination = string.Format(@"{0}{1}\{2}_{3}", path, archiveFdr, now.Day.ToString("D2") + now.Month.ToString("D2") + now.Year.ToString("D4"), fileName);
                //logging
                fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.ArchiveFile);

                // Stops with false when the input file is already gone, after logging to both the
                // in-memory log and the event log.
                if (!File.Exists(fullPath)) //prekid izvrsenja
                {
                    fileWatcherLog.AddItem(FileWatcherLogType.Error, FileWatcherLogTag.ArchiveFileNotExists);
                    fileWatcherLog.EventViewreLogEntry(FileWatcherLogTag.ArchiveFileNotExists, EventLogEntryType.Error);
                    return false;
                }

                // A same-day archive copy with the same name is removed first, because File.Move
                // throws when the destination already exists.
                if (File.Exists(destination))
                {
                    fileWatcherLog.AddItem(FileWatcherLogType.Warning, FileWatcherLogTag.ArchiveFileDeleteCopy);
                    File.Delete(destination);
                }

                File.Move(fullPath, destination);
                //logging
                fileWatcherLog.AddItem(FileWatcherLogType.Info, string.Format("{0} -> {1}", FileWatcherLogTag.ArchiveFileMovedFile, destination));
                // Checks that the move removed the original. An original that is still there only
                // adds a warning, and the method still returns true.
                if (File.Exists(fullPath))
                {
                    fileWatcherLog.AddItem(FileWatcherLogType.Warning, FileWatcherLogTag.ArchiveFileOriginalFileExists);
                }
                else
                {
                    fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.ArchiveFileFinished);
                }
                return true;
            }
            catch (Exception e)
            {               
                // A failure is only recorded in the in-memory log and returned as false; Move
                // carries on and stores the response anyway.
                fileWatcherLog.AddItem(FileWatcherLogType.Error, string.Format("{0} -> {1}", FileWatcherLogTag.ArchiveFileException, e.Message));
                return false;
            }
        }
    }
}

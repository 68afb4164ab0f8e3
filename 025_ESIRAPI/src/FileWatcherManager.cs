/*
 * Handles a processed file on disk. Move relocates it into Error, Journal or Archive under a
 * day-stamped name, and for successful files also writes the response JSON into Done. Log writes
 * the collected log lines to a text file in the Log folder. Move adds its steps to the shared
 * header, so Log must run after Move for those lines to be saved. Both methods catch their
 * exceptions and record them instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Diagnostics;

namespace ESIR_API
{
    public class FileWatcherManager : IInputManager
    {
        private string fileName;
        private readonly string path;
        private readonly string fullPath;
        private FileWatcherLogHeader fileWatcherLog;

        private readonly string errorFdr = "Error";
        private readonly string archiveFdr = "Archive";
        private readonly string logFdr = "Log";
        private readonly string journalFdr = "Journal";
        private readonly string doneFdr = "Done";

        internal FileWatcherManager(string fileName, string path, FileWatcherLogHeader fileWatcherLog, string fullPath)
        {
            this.fileName = fileName;
            this.fileWatcherLog = fileWatcherLog;
            this.path = path;
            this.fullPath = fullPath;
        }

        /// <summary>
        /// Error maps to Error and JournalRepeat to Journal. Every other status, including
        /// ArchiveOk, maps to Archive.
        /// </summary>
        private string FolderOnMove(FileWatcherStatus fileWatcherStatus)
        {
            if (fileWatcherStatus == FileWatcherStatus.Error)
                return errorFdr;
            else if (fileWatcherStatus == FileWatcherStatus.JournalRepeat)
                return journalFdr;
            else
                return archiveFdr;
        }

        public void Log()
        {
            try
            {
                // "a.json" becomes "C:\W\Log\a_log.txt" for base "C:\W\". Every ".json" in the
                // name is replaced, and CreateText overwrites an existing log of the same name.
                string logFile = string.Format(@"{0}{1}\{2}", path, logFdr, fileName.Replace(".json", "_log.txt"));
                FileInfo f = new FileInfo(logFile);
                using (StreamWriter w = f.CreateText())
                {
                    foreach (FileWatcherLogItem item in this.fileWatcherLog.LogList)
                    {
                        w.WriteLine(item.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                this.fileWatcherLog.EventViewreLogEntry(ex.Message, EventLogEntryType.Error);
            }
        }

        public void Move(FileWatcherStatus fileWatcherStatus, string response, string request)
        {
            DateTime dt = DateTime.Now;
            try
            {
                string folder = FolderOnMove(fileWatcherStatus);
                // Same naming as archiving: base "C:\W\", JournalRepeat and "a.json" give
                // "C:\W\Journal\DDMMYYYY_a.json".
                string futureFullPath = string.Format(@"{0}{1}\{2}_{3}", path, folder, dt.Day.ToString("D2") + dt.Month.ToString("D2") + dt.Year.ToString("D4"), fileName);

                this.fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.ArchiveFile);

                if (!File.Exists(fullPath))
                {
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Error, FileWatcherLogTag.ArchiveFileNotExists);
                    this.fileWatcherLog.EventViewreLogEntry(FileWatcherLogTag.ArchiveFileNotExists, EventLogEntryType.Error);
                    // Returns from Move entirely, so even an ArchiveOk file gets no Done result
                    // when the source is missing.
                    return;
                }

                if (File.Exists(futureFullPath))
                {
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Warning, FileWatcherLogTag.ArchiveFileDeleteCopy);
                    // Removes a same-day copy with the same name, because File.Move fails when the
                    // target exists.
                    File.Delete(futureFullPath);
                }

                File.Move(fullPath, futureFullPath);

                this.fileWatcherLog.AddItem(FileWatcherLogType.Info, string.Format("{0} -> {1}", FileWatcherLogTag.ArchiveFileMovedFile, futureFullPath));

                if (File.Exists(fullPath))
                {
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Warning, FileWatcherLogTag.ArchiveFileOriginalFileExists);
                }
                else
                {
                    this.fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.ArchiveFileFinished);
                }
            }
            catch (Exception ex)
            {
                // A failed move is only logged, and execution continues, so an ArchiveOk result
                // below is still written.
                this.fileWatcherLog.AddItem(FileWatcherLogType.Error, string.Format("{0} -> {1}", FileWatcherLogTag.ArchiveFileException, ex.Message));
            }

            // Only successful files get a result file in Done. Error and journal cases do not.
            if (fileWatcherStatus == FileWatcherStatus.ArchiveOk)
                Save(response);
        }

        private void Save(string input)
        {
            try
            {
                // "a.json" becomes Done\a_Result.json. File.WriteAllText replaces any earlier
                // result with that name.
                string resultFileName = fileName.Replace(".json", "_Result.json");
                fileWatcherLog.AddItem(FileWatcherLogType.Info, string.Format(FileWatcherLogTag.GenerateFileResult, "file name " + resultFileName));
                File.WriteAllText(
                    string.Format(@"{0}{1}\{2}", path, doneFdr, resultFileName), input);
                fileWatcherLog.AddItem(FileWatcherLogType.Info, string.Format(FileWatcherLogTag.GenerateFileResult, "done"));
            }
            catch (Exception ex)
            {
                // Write failures go to the event log, not the per-file log, so they do not appear
                // in the Log folder file.
                this.fileWatcherLog.EventViewreLogEntry(ex.Message, EventLogEntryType.Error);
            }
        }

    }
}

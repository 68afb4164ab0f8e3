/*
 * Handles a processed input file entirely on disk. Move puts it into Error, Journal or Archive
 * under a date-prefixed name, chosen by status, and on success writes the fiscal response to Done.
 * Log writes the collected messages to a text file under Log. OpenFiles calls Move before Log, so
 * messages from moving and saving reach the log file. Paths are built by appending folder names
 * straight to path, so path must end with a separator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;


namespace ESIR_API
{
    public class FileWatcherManager : IInputManager
    {
        string fileName;
        readonly string path;
        readonly string fullPath;

        FileWatcherLogHeader fileWatcherLog;

        readonly string errorFdr = "Error";
        readonly string archiveFdr = "Archive";
        readonly string logFdr = "Log";
        readonly string journalFdr = "Journal";
        readonly string doneFdr = "Done";

        internal FileWatcherManager(string fileName, string path, FileWatcherLogHeader fileWatcherLog, string fullPath)
        {
            this.fileName = fileName;
            this.fileWatcherLog = fileWatcherLog;
            this.path = path;
            this.fullPath = fullPath;
        }

        /// <summary>
        /// Error maps to Error and JournalRepeat to Journal; every other status, ArchiveOk
        /// included, maps to Archive.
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
                // Every '.json' in the name is replaced, so 'a.json' gives 'a_log.txt' under Log.
                // CreateText overwrites any earlier log for the same file name.
                string logPath = string.Format(@"{0}{1}\{2}", path, logFdr, fileName.Replace(".json", "_log.txt"));
                FileInfo logFileInfo = new FileInfo(logPath);
                using (StreamWriter sw = logFileInfo.CreateText())
                {
                    IList<FileWatcherLogItem> logItems = fileWatcherLog.LogList;
                    foreach (FileWatcherLogItem logItem in logItems)
                    {
                        sw.WriteLine(logItem.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                // A failure to write the log file is reported only in the event log.
                fileWatcherLog.EventViewreLogEntry(e.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Metoda za pomeranje procitanih datoteka u folder prema statusu obrade (Archive, Journal ili Error).
        /// Datoteka se snima pod istim imenom, samo sto se na pocetak dodaje datum u formatu ddMMyyyy_.
        /// Ako je fiskalizacija uspesna, odgovor se snima u folder Done.
        /// </summary>
        /// <param name="fileWatcherStatus">Status obrade datoteke</param>
        public void Move(FileWatcherStatus fileWatcherStatus, string response, string request)
        {
            DateTime now = DateTime.Now;
            try
            {
                string folderInputFiles = FolderOnMove(fileWatcherStatus);
                // For day 5 of month 3 the prefix is '0503' plus the four-digit year and '_',
                // followed by the original file name.
                string destination = string.Format(@"{0}{1}\{2}_{3}", path, folderInputFiles, now.Day.ToString("D2") + now.Month.ToString("D2") + now.Year.ToString("D4"), fileName);
                //logging
                fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.ArchiveFile);

                // Returning here also skips Save, so a missing input file gets no result in Done,
                // even on success.
                if (!File.Exists(fullPath)) //prekid izvrsenja
                {
                    fileWatcherLog.AddItem(FileWatcherLogType.Error, FileWatcherLogTag.ArchiveFileNotExists);
                    fileWatcherLog.EventViewreLogEntry(FileWatcherLogTag.ArchiveFileNotExists, EventLogEntryType.Error);
                    return;
                }

                // A same-day copy with the same name is removed, because File.Move throws when the
                // destination exists.
                if (File.Exists(destination))
                {
                    fileWatcherLog.AddItem(FileWatcherLogType.Warning, FileWatcherLogTag.ArchiveFileDeleteCopy);
                    File.Delete(destination);
                }

                File.Move(fullPath, destination);
                //logging
                fileWatcherLog.AddItem(FileWatcherLogType.Info, string.Format("{0} -> {1}", FileWatcherLogTag.ArchiveFileMovedFile, destination));
                // An original that is still there is logged only as a warning.
                if (File.Exists(fullPath))
                {
                    fileWatcherLog.AddItem(FileWatcherLogType.Warning, FileWatcherLogTag.ArchiveFileOriginalFileExists);
                }
                else
                {
                    fileWatcherLog.AddItem(FileWatcherLogType.Info, FileWatcherLogTag.ArchiveFileFinished);
                }
            }
            catch (Exception e)
            {
                // A failed move is only logged and execution continues, so Save still runs for
                // ArchiveOk.
                fileWatcherLog.AddItem(FileWatcherLogType.Error, string.Format("{0} -> {1}", FileWatcherLogTag.ArchiveFileException, e.Message));
            }

            // Only a successful fiscalization produces a result file; journal and error outcomes
            // keep just the moved input.
            if (fileWatcherStatus == FileWatcherStatus.ArchiveOk)
            {
                Save(response);
            }
        }

        private void Save(string input)
        {
            try
            {
                // 'a.json' becomes 'a_Result.json'. WriteAllText overwrites an existing result
                // with that name, and an empty response gives an empty file.
                string fldr = fileName.Replace(".json", "_Result.json");
                fileWatcherLog.AddItem(FileWatcherLogType.Info, string.Format(FileWatcherLogTag.GenerateFileResult, "file name " + fldr));
                File.WriteAllText(string.Format(@"{0}{1}\{2}", path, doneFdr, fldr), input);
                fileWatcherLog.AddItem(FileWatcherLogType.Info, string.Format(FileWatcherLogTag.GenerateFileResult, "done"));
            }
            catch (Exception e)
            {
                // Errors go only to the event log. Log runs after Move, but these errors are not
                // in the in-memory list, so they never reach the per-file log file.
                fileWatcherLog.EventViewreLogEntry(e.Message, EventLogEntryType.Error);
            }
        }
    }
}

/*
 * Collects the timestamped log lines for the file being processed, and writes single entries to
 * the Windows Application event log under the source "Esir". Reset starts a new file's log,
 * AddItem appends to it, and LogList exposes the live list that the input managers format and
 * store.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ESIR_API
{
    internal class FileWatcherLogHeader
    {
        IList<FileWatcherLogItem> log;
        string fileName;
        EventLog eventLog;

        internal FileWatcherLogHeader()
        {
            this.log = new List<FileWatcherLogItem>();
            this.eventLog = new EventLog("Application");
            this.eventLog.Source = "Esir";
        }

        internal void Reset(string filename)
        {
            this.fileName = filename;
            this.log.Clear();
            // For "a.json" the first line's message is "*****  a.json  *****".
            this.log.Add(new FileWatcherLogItem(FileWatcherLogType.Info, string.Format("{0}  {1}  {0}", new string('*', 5), this.fileName)));
        }

        internal void AddItem(FileWatcherLogType logType, string message)
        {
            this.log.Add(new FileWatcherLogItem(logType, message));
        }

        internal IList<FileWatcherLogItem> LogList
        {
            // Returns the internal list itself, so callers see later additions and can change it.
            get { return this.log; }
        }

        internal void EventViewreLogEntry(string message, EventLogEntryType eventLogEntryType)
        {
            // Every entry uses event id 101 and category 1; only the message and entry type vary.
            this.eventLog.WriteEntry(message, eventLogEntryType, 101, (short)1);
        }
    }
}

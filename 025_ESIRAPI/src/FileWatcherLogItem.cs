/*
 * One log entry: a level, a message, and the local time at which the entry was constructed,
 * formatted by ToString for the per-file log output.
 */
using System;

namespace ESIR_API
{
    internal class FileWatcherLogItem
    {
        FileWatcherLogType fileWatcherLog;
        string message;
        /// <summary>
        /// Set when the item is constructed, not when it is written out.
        /// </summary>
        DateTime created = DateTime.Now;

        internal FileWatcherLogItem(FileWatcherLogType fileWatcherLog, string message)
        {
            this.message = message;
            this.fileWatcherLog = fileWatcherLog;
        }

        internal FileWatcherLogType FileWatcherLog
        {
            get { return this.fileWatcherLog; }
        }

        internal string Message
        {
            get { return this.message; }
        }

        internal string DateTimeLog
        {
            get { return created.ToString("dd.MM.yyyy HH:mm:ss.fff"); }
        }

        public override string ToString()
        {
            // Gives a line such as "[dd.MM.yyyy HH:mm:ss.fff][INFO]  Opening file", with the level
            // name upper-cased.
            return string.Format("[{0}][{1}]  {2}", DateTimeLog, FileWatcherLog.ToString().ToUpper(), Message);
        }

    }
}

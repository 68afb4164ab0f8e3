using System;

namespace ESIR_API
{
    /// <summary>
    /// Object koji predstavlja jednu poruku pri logiranju
    /// </summary>
    internal class FileWatcherLogItem
    {

        private FileWatcherLogType fileWatcherLog;
        private String message;
        private DateTime created = DateTime.Now;



        /// <summary>
        /// Konstruktor objekta poruke
        /// </summary>
        /// <param name="fileWatcherLog">Tip poruke</param>
        /// <param name="message">Sadržaj poruke</param>
        internal FileWatcherLogItem(FileWatcherLogType fileWatcherLog, String message)
        {
            this.message = message;
            this.fileWatcherLog = fileWatcherLog;
        }

        /// <summary>
        /// Tip poruke
        /// </summary>
        internal FileWatcherLogType FileWatcherLog
        {
            get { return fileWatcherLog; }

        }

        /// <summary>
        /// Sadržaj poruke
        /// </summary>
        internal String Message
        {
            get { return message; }
        }

        /// <summary>
        /// Datum i vrijeme logiranja
        /// </summary>
        internal String DateTimeLog
        {
            // Stored when the entry is created, so the stamp is the creation time, not the time
            // the entry is rendered. Example: 05.03.2024 14:07:09.042.
            get { return created.ToString("dd.MM.yyyy HH:mm:ss.fff"); }
        }

        /// <summary>
        /// ToString override
        /// </summary>
        /// <returns>Vraća properly formatiran log</returns>
        public override string ToString()
        {

            // Two spaces separate the type from the message. ToUpper uses the current culture, so
            // the rendered type name can vary with locale. A null message renders as empty text.
            return String.Format("[{0}][{1}]  {2}", DateTimeLog, FileWatcherLog.ToString().ToUpper(), Message);

        }
    }
}

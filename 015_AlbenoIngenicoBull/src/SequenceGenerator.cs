/*
 * Hands out sequence numbers that cycle from the persisted start value up to 9999 and then back to
 * 0. The next value is saved after every call so that a restart can resume where it stopped.
 */
namespace Albeno.IngenicoBull
{
    internal class SequenceGenerator : ISequenceGenerator
    {
        private const uint boundary = 9999;
        private readonly ISequencePersister persister;

        private ushort sequenceNumber;

        public SequenceGenerator(ISequencePersister persister)
        {
            this.persister = persister;
            sequenceNumber = persister.Load();
        }


        #region ISequenceGenerator Members

        /// <summary>
        /// Returns the current value and then advances, so the first call after loading 5 returns 5
        /// and leaves 6 stored.
        /// </summary>
        public ushort Next()
        {
            Logger.Log.Debug("Getting the next sequence number.");
            var currentSequenceNumber = sequenceNumber;
            Increase();
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Returning current sequence number {0}.", currentSequenceNumber);
            }
            return currentSequenceNumber;
        }
        #endregion

        private void Increase()
        {
            Logger.Log.Debug("Increasing the next sequence number.");
            sequenceNumber++;
            // Saved before the boundary check. When 9999 is handed out, 10000 is saved first and
            // then Reset overwrites it with 0.
            persister.Save(sequenceNumber);
            if (sequenceNumber > boundary)
            {
                Logger.Log.Debug("The next sequence number has gone beyond the boundary. Resetting.");
                Reset();
            }
        }

        private void Reset()
        {
            Logger.Log.Debug("Resetting the next sequence number to 0.");
            sequenceNumber = 0;
            persister.Save(sequenceNumber);
        }

        /// <summary>
        /// Returns what the persister last stored. After a Next call this is the value the
        /// following Next will return, provided the persister returns what it saved. With
        /// NullSequencePersister it is always 0.
        /// </summary>
        public ushort GetPreviousSequenceNumber
        {
            get { return persister.Load(); }
        }
    }
}

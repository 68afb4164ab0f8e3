/*
 * Hands out request numbers from 0 to 9999 and wraps back to 0. After every step it saves the next
 * number to the persister, so a persistent store resumes where it stopped.
 */
namespace PriteRio
{
    internal class SequenceGenerator : ISequenceGenerator
    {

        private const uint boundary = 9999;
        private readonly ISequencePersister persister;
        private ushort sequenceNumber;

        public SequenceGenerator(ISequencePersister persister)
        {
            this.persister = persister;
            // Starts from whatever the persister holds; a stored value above 9999 is returned once
            // and then wraps to 0.
            this.sequenceNumber = persister.Load();
        }

        /**
         * Get next sequence and increase sequence number.
         */
        public ushort Next()
        {
            Logger.Log.Debug("Getting the next sequence number.");
            // Returns the value from before the increment: with 9999 stored, Next returns 9999,
            // Increase saves 10000, and then Reset saves 0.
            ushort current = sequenceNumber;

            Increase();

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Returning current sequence number {0}.", current);
            }

            return current;
        }

        private void Increase()
        {
            Logger.Log.Debug("Increasing the next sequence number.");
            sequenceNumber++;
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
    }
}

/*
 * Hands out request sequence numbers 0–9999 that survive restarts: the counter is loaded once from
 * the persister and saved after every step. Next returns the current value and only then advances,
 * so a loaded value is itself used before any increment.
 */
namespace Albeno.HypercomAsseco
{
    internal class SequenceGenerator : ISequenceGenerator
    {
        /// <summary>
        /// Highest number handed out; past 9999 the counter wraps to 0, which fits the four-digit
        /// SeqNumber format.
        /// </summary>
        private const uint boundary = 9999;
        private readonly ISequencePersister persister;
        private ushort sequenceNumber;

        public SequenceGenerator(ISequencePersister persister)
        {
            this.persister = persister;
            this.sequenceNumber = persister.Load();
        }

        public ushort Next()
        {
            Logger.Log.Debug("Getting the next sequence number.");
            // Captured before increasing: with a stored 9999 this call returns 9999 and leaves 0
            // as the next value.
            ushort current = sequenceNumber;
            this.Increase();

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Returning current sequence number {0}.", current);
            }

            return current;
        }

        private void Increase()
        {
            Logger.Log.Debug("Increasing the next sequence number.");
            this.sequenceNumber++;
            // Saved before the boundary check, so on a wrap the persister receives 10000 and then
            // 0.
            this.persister.Save(this.sequenceNumber);
            if (this.sequenceNumber > boundary)
            {
                Logger.Log.Debug("The next sequence number has gone beyond the boundary. Resetting.");
                this.Reset();
            }
        }

        private void Reset()
        {
            Logger.Log.Debug("Resetting the next sequence number to 0.");
            this.sequenceNumber = 0;
            this.persister.Save(this.sequenceNumber);
        }
    }
}

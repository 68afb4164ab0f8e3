/*
 * Keeps the sequence number only in a field, so it starts at 0 and is lost when the process ends.
 */
namespace PriteRio
{
    public class MemorySequencePersister : ISequencePersister
    {
        private ushort sequence;

        public ushort Load()
        {
            return sequence;
        }

        public void Save(ushort sequence)
        {
            this.sequence = sequence;
        }
    }
}

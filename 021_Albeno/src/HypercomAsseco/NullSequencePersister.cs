/*
 * Sequence persister that stores nothing: Load always returns 0 and Save discards its value.
 */
namespace Albeno.HypercomAsseco
{
    internal class NullSequencePersister : ISequencePersister
    {
        public ushort Load()
        {
            return 0;
        }

        public void Save(ushort sequence)
        {
        }
    }
}

/*
 * Keeps nothing: Load returns 0 and Save discards its value, so sequences restart at 0.
 */
namespace Albeno.IngenicoBull
{
    internal class NullSequencePersister : ISequencePersister
    {
        #region SequencePersister Members

        public ushort Load()
        {
            return 0;
        }

        public void Save(ushort sequence)
        {
        }
        #endregion
    }
}

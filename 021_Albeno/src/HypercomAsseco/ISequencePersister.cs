namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Storage for the sequence counter: SequenceGenerator loads it once and saves after each
    /// change.
    /// </summary>
    public interface ISequencePersister
    {
        ushort Load();

        void Save(ushort sequence);
    }
}

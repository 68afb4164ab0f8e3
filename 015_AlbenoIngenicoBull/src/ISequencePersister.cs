namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Interface for objects that are responsible for Sequence Number saving.
    /// Sequence Number can be saved in a file or in a database or in any other place 
    /// that's enough for you. You can use your own implementation of ISequencePersister.
    /// </summary>
    public interface ISequencePersister
    {
        /// <summary>
        /// Loads the Sequence Number.
        /// </summary>
        /// <returns>Sequence Number value.</returns>
        ushort Load();

        /// <summary>
        /// Save the Sequence Number.
        /// </summary>
        /// <param name="sequence">Sequence Number value.</param>
        void Save(ushort sequence);
    }
}

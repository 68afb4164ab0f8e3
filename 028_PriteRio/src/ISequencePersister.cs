/*
 * Loads and saves a 16-bit sequence value; callers hand one to ITerminalManagerFactory.Create.
 */
namespace PriteRio
{
    public interface ISequencePersister
    {
        ushort Load();
        void Save(ushort sequence);
    }
}

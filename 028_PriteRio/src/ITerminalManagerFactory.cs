/*
 * Builds an ITerminalManager from configuration plus a persister for sequence values.
 */
namespace PriteRio
{
    public interface ITerminalManagerFactory
    {
        ITerminalManager Create(ITerminalConfiguration configuration, ISequencePersister sequencePersister);
    }
}

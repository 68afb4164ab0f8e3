namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Builds a terminal manager over a caller-supplied sequence store and a LAN flag.
    /// </summary>
    public interface ITerminalManagerFactory
    {
        ITerminalManager Create(ISequencePersister persister, bool lanCommunication);
    }
}

using ECR_API.Message.E2P;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// ITerminalManagerFactory interface provides operational strategy 
    /// to create new ITerminalManager instances.
    /// </summary>
    /// <seealso cref="ITerminalManager"/>
    /// <seealso cref="TerminalManagerFactory"/>
    public interface ITerminalManagerFactory
    {
        /// <summary>
        /// Creates new ITerminalManager instance.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="sequencePersister"></param>
        /// <returns></returns>
        ITerminalManager Create(ITerminalConfiguration configuration, ISequencePersister sequencePersister);
    }
}

/*
 * Builds a ready, initialized terminal manager from a configuration.
 */
using Dratetia.ePay.Messages;

namespace PririDex
{
    public interface ITerminalManagerFactory
    {
        ITerminalManager Create(ITerminalConfiguration configuration);
    }
}

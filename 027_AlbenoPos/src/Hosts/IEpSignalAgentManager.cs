/*
 * Checks an IServerConfiguration and returns the outcome as Errors.
 */
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Hosts
{
    interface IEpSignalAgentManager
    {
        Errors CheckConfiguration(IServerConfiguration serverConfiguration);
    }
}

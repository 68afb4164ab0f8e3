/*
 * Sends a request to a named terminal and returns its response manager synchronously.
 */
using Dratetia.ePay.Messages;

namespace PririDex
{
    public interface IMasterCommunicator
    {
        IResponseManager Send(
            AuthorizationRequest request,
            string terminalName);
    }
}

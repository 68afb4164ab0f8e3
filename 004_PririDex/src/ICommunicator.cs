/*
 * Connection to the terminal: Send returns nothing, and replies arrive through the MessageReceived
 * event as response managers.
 */
using Dratetia.ePay.Messages;

namespace PririDex
{
    public delegate void ReceiveMessageHandler(object sender, IResponseManager message);

    public interface ICommunicator
    {
        void Connect();

        void Disconnect();

        void Send(AuthorizationRequest request);

        event ReceiveMessageHandler MessageReceived;

        ICheckStateResponse CheckState();
    }
}

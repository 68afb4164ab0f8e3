using ECR_API.Message;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// ICommunicator interface is responsible for establishing low-level
    /// protocol communication with the terminal: connecting and disconnecting
    /// and sending and receiving messages.
    /// </summary>
    internal interface ICommunicator
    {
        /// <summary>
        /// Start listening on the configured port.
        /// </summary>
        void Connect();

        /// <summary>
        /// Stop listening.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="message"></param>
        void Send(E2PMessage message);

        /// <summary>
        /// Raises when a data is received.
        /// </summary>
        event ReceiveHandler MessageReceived;

        /// <summary>
        /// Raises when a Display data is received.
        /// </summary>
        event OnDisplayReceiveHandler DisplayMessageReceived;
    }
}

using ECR_API.Message;

namespace ECR_API
{
    /// <summary>
    /// Handles one decoded message of type T received from the terminal.
    /// </summary>
    public delegate void P2EMessageHandler<T>(T message) where T : P2EMessage;

    /// <summary>
    /// Handles a received message that could not be decoded.
    /// </summary>
    public delegate void ReceiveErrorHandler(string errorDescription);
}

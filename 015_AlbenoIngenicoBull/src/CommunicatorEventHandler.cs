using ECR_API.Message;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Represents the method that will handle the message receive event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="message"></param>
    internal delegate void ReceiveHandler(object sender, P2EMessage message);
}

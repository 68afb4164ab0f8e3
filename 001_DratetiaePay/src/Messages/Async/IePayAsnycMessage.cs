namespace Dratetia.ePay.Messages.Async
{
    /// <summary>
    /// An unsolicited terminal message; ePayComm hands it to its listeners instead of a pending
    /// request.
    /// </summary>
    public interface IePayAsnycMessage : IePayResponse
    {
    }
}

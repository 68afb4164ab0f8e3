namespace Dratetia.ePay.Messages.Internal
{
    /// <summary>
    /// Marks the state-check requests, which may resolve a waiting transaction at any time.
    /// </summary>
    internal interface ICheckStateReq
    {
    }
}

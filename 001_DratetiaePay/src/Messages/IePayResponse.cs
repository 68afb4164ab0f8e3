namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// A response is filled by Decode from the raw message text. The two flags decide how it is
    /// routed.
    /// </summary>
    public interface IePayResponse
    {
        string ActualMessage { get; }
        void Decode(string msg);
        bool IsTerminatingMessage { get; }  // only return OK to API only if terminating request
        bool IsAsyncMessage { get; }        // send back to app (eg. EuroNetGetResult)
    }
}

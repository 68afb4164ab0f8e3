/*
 * Tracks one request awaiting a reply: when its timeout window started, whether a later request
 * may cancel it (only screen requests), and the callback that TriggerCallback runs after storing
 * the response.
 */
using System;
using Dratetia.ePay.Messages.Internal;


namespace Dratetia.ePay
{
    internal class PendingRequest
    {
        private Action<PendingRequest> _callback;

        public IePayRequest Request { get; set; }
        public Messages.IePayResponse Response { get; private set; }
        public int Timeout { get; set; }
        public DateTime SinceUtc { get; set; }
        public bool CanBeAborted { get; private set; }

        public PendingRequest(IePayRequest request, int timeout, bool async, Action<PendingRequest> cb)
        {
            Request = request;
            CanBeAborted = request is ScreenReq;
            _callback = cb;
            Timeout = timeout;
            SinceUtc = DateTime.UtcNow;
        }

        public void TriggerCallback(Messages.IePayResponse rsp)
        {
            Response = rsp;
            // BeginInvoke queues the callback instead of running it inline, so the thread
            // delivering the response does not wait for it.
            _callback.BeginInvoke(this, null, null);
        }
    }
}

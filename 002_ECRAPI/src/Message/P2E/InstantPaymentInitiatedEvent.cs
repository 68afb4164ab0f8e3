namespace ECR_API.Message.P2E
{
    /// <summary>
    /// An instant payment has been started on the terminal. The register reacts to its type alone, so no field of the body is read.
    /// </summary>
    public class InstantPaymentInitiatedEvent : P2EMessage
    {
        public InstantPaymentInitiatedEvent(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body) { }
    }
}

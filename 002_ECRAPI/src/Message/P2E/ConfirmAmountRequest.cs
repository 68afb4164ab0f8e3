namespace ECR_API.Message.P2E
{
    /// <summary>
    /// The terminal asks the register to confirm the amount. The register reacts to its type alone, so no field of the body is read.
    /// </summary>
    public class ConfirmAmountRequest : P2EMessage
    {
        public ConfirmAmountRequest(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body) { }
    }
}

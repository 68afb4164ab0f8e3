namespace ECR_API.Message.P2E
{
    /// <summary>
    /// The card holder has chosen installments offered by the issuer. The register reacts to its type alone, so no field of the body is read.
    /// </summary>
    public class IssuerInitiatedInstallmentPaymentSelectedEvent : P2EMessage
    {
        public IssuerInitiatedInstallmentPaymentSelectedEvent(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body) { }
    }
}

namespace ECR_API.Message.P2E
{
    /// <summary>
    /// The card holds several EMV applications to choose from. The register reacts to its type alone, so no field of the body is read.
    /// </summary>
    public class EMVApplicationEvent : P2EMessage
    {
        public EMVApplicationEvent(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body) { }
    }
}

namespace ECR_API.Message.P2E
{
    /// <summary>
    /// The card has been inserted. The register reacts to its type alone, so no field of the body is read.
    /// </summary>
    public class CardInsertEvent : P2EMessage
    {
        public CardInsertEvent(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body) { }
    }
}

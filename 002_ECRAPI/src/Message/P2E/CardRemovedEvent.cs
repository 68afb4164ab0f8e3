namespace ECR_API.Message.P2E
{
    /// <summary>
    /// The card has been removed. The register reacts to its type alone, so no field of the body is read.
    /// </summary>
    public class CardRemovedEvent : P2EMessage
    {
        public CardRemovedEvent(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body) { }
    }
}

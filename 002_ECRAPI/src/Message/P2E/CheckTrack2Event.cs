namespace ECR_API.Message.P2E
{
    /// <summary>
    /// The terminal asks the register to check the card's track 2. The register reacts to its type alone, so no field of the body is read.
    /// </summary>
    public class CheckTrack2Event : P2EMessage
    {
        public CheckTrack2Event(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body) { }
    }
}

namespace ECR_API.Message.P2E
{
    /// <summary>
    /// Answer to a break request. The register reacts to its type alone, so no field of the body is read.
    /// </summary>
    public class BreakResponse : P2EMessage
    {
        public BreakResponse(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body) { }
    }
}

namespace ECR_API.Message.P2E
{
    /// <summary>
    /// The terminal is busy and asks the register to wait. The register reacts to its type alone, so no field of the body is read.
    /// </summary>
    public class Hold : P2EMessage
    {
        public Hold(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body) { }
    }
}

namespace ECR_API.Message.E2P
{
    /// <summary>
    /// Answers an EMV application event; only its message id is used here, so it carries the
    /// header alone.
    /// </summary>
    public class EMVApplicationSelectionResponse : E2PMessage
    {
        public EMVApplicationSelectionResponse(ushort terminalId, ushort sourceId, ushort sequenceNumber)
            : base(terminalId, sourceId, sequenceNumber)
        { }

        protected override byte[] CreateBody()
        {
            return new byte[0];
        }
    }
}

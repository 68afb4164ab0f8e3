namespace ECR_API.Message.E2P
{
    /// <summary>
    /// Asks the terminal for its status; the message is the header alone.
    /// </summary>
    public class TerminalStatusQuery : E2PMessage
    {
        public TerminalStatusQuery(ushort terminalId, ushort sourceId, ushort sequenceNumber)
            : base(terminalId, sourceId, sequenceNumber)
        { }

        protected override byte[] CreateBody()
        {
            return new byte[0];
        }
    }
}

namespace Albeno.Pos.UtilityBillPayment
{
    /// <summary>
    /// The server's answer (MessageRecieved) or why there is none (ErrorType, MessageError).
    /// </summary>
    internal class GetSslStreamResponce
    {
        public ErrorType ErrorType { get; set; }

        public string MessageRecieved { get; set; }

        public string MessageError { get; set; }
    }
}

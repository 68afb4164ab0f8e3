/*
 * Encodes a 032 voice authorization with the invoice number, the approval code and the approval
 * written as 1 or 0, followed by four empty fields.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class VoiceAuthReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public int InvoiceNumber { get; set; }
        public string ApprovalCode { get; set; }
        public bool Approved { get; set; }

        public string Encode()
        {
            return string.Format(
                "{0}|032|{1}|{2}|{3}||||",
                    TerminalName,
                    InvoiceNumber,
                    ApprovalCode,
                    Approved ? 1 : 0);
        }
    }
}

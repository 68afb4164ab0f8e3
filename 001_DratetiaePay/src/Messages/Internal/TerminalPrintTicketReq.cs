/*
 * Encodes an 046 print request whose last field is the JSON text, unchanged.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class TerminalPrintTicketReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public string Json { get; set; }

        public string Encode()
        {
            return string.Format("{0}|046|{1}", TerminalName, Json);
        }
    }
}

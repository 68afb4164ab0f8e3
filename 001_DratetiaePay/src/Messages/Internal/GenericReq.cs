/*
 * Passes a caller-built request string through unchanged; TerminalName plays no part in the
 * encoding.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class GenericReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public string Request { get; set; }

        public string Encode()
        {
            return Request;
        }
    }
}

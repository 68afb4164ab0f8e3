/*
 * Encodes a terminal state check as the terminal name and code 040, with no further fields.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class TerminalCheckStateReq: IePayRequest, ICheckStateReq
    {
        public string TerminalName { get; set; }

        public string Encode()
        {
            return string.Format("{0}|040", TerminalName);
        }
    }
}

/*
 * Encodes a 010 state check as the terminal name, code 010 and seven empty pipe-delimited fields.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class CheckStateReq: IePayRequest, ICheckStateReq
    {
        public string TerminalName { get; set; }

        public string Encode()
        {
            return string.Format("{0}|010|||||||", TerminalName);
        }
    }
}

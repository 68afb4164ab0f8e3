/*
 * Concatenates terminal name, code 048 and the direct payment UUID; a null UUID adds nothing.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class DirectPaymentInquiryReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public string DirectPaymentUUID { get; set; }
        
        public string Encode()
        {
            return TerminalName + "|048|" + DirectPaymentUUID;
        }
    }
}

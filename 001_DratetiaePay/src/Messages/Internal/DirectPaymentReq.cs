/*
 * Encodes an 018 direct payment request: amount after one empty field, then language after four
 * empty fields, then acquirer id.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class DirectPaymentReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public int Amount { get; set; }
        public string TerminalLanguage { get; set; }
        public string AcquirerId { get; set; }
        
        public string Encode()
        {
            // T1, 250, EN and A1 give 'T1|018||250|||||EN|A1'.
            return string.Format(
                "{0}|018||{1}|||||{2}|{3}",
                    TerminalName,
                    Amount,
                    TerminalLanguage,
                    AcquirerId);
        }
    }
}

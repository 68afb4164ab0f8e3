/*
 * Encodes an 045 reprint. A null invoice number leaves the field empty, as in 'T1|045|'.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class TerminalReprintSlipReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public int? InvoiceNumber { get; set; }

        public string Encode()
        {
            return string.Format("{0}|045|{1}", TerminalName, InvoiceNumber);
        }
    }
}

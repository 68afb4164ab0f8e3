/*
 * Encodes a 047 details request. A null invoice number leaves the last field empty, as in
 * 'T1|047|'.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class GetTransactionDetailsReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public int? InvoiceNumber { get; set; }

        public string Encode()
        {
            return string.Format("{0}|047|{1}", TerminalName, InvoiceNumber);
        }
    }
}

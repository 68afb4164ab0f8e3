/*
 * Encodes a 030 confirmation with the invoice number and Confirm written as 1 or 0, for example
 * 'T1|030|42|1'.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class TrConfirmReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public int InvoiceNumber { get; set; }
        public bool Confirm { get; set; }

        public string Encode()
        {
            return $"{TerminalName}|030|{InvoiceNumber}|{(Confirm ? 1 : 0)}";
        }
    }
}

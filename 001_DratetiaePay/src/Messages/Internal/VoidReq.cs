/*
 * Encodes a 014 void. Invoice number, original amount and actual amount come first. The language
 * follows three empty fields, and the custom payload follows four more.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class VoidReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public int OriginalAmount { get; set; }
        public string TerminalLanguage { get; set; }
        public int InvoiceNumber { get; set; }
        public int ActualAmount { get; set; }
        public string CustomEcrPayload { get; set; }

        public string Encode()
        {
            // T1, invoice 7, amounts 500 and 450, EN and a null payload give
            // 'T1|014|7|500|450||||EN|||||'.
            return string.Format(
                "{0}|014|{1}|{2}|{3}||||{4}|||||{5}",
                    TerminalName,
                    InvoiceNumber,
                    OriginalAmount,
                    ActualAmount,
                    TerminalLanguage,
                    CustomEcrPayload);
        }
    }
}

/*
 * Encodes a 013 completion request. Invoice number, original and actual amounts, approval code,
 * authorization sequence, accept flag and language fill consecutive fields, and the custom payload
 * follows four empty fields.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class CompletionReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public int OriginalAmount { get; set; }
        public string TerminalLanguage { get; set; }
        public bool Accept { get; set; }
        public int InvoiceNumber { get; set; }
        public int ActualAmount { get; set; }
        public string AuthorizationSequence { get; set; }
        public string ApprovalCode { get; set; }
        public string CustomEcrPayload { get; set; }

        public string Encode()
        {
            // Accept is written as 1 or 0. A null string property formats as an empty field.
            return string.Format(
                "{0}|013|{1}|{2}|{3}|{4}|{5}|{6}|{7}|||||{8}",
                    TerminalName,
                    InvoiceNumber,
                    OriginalAmount,
                    ActualAmount,
                    ApprovalCode,
                    AuthorizationSequence,
                    Accept ? "1" : "0",
                    TerminalLanguage,
                    CustomEcrPayload);
        }
    }
}

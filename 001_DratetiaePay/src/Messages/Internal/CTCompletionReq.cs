/*
 * Encodes a 019 request as a pipe-delimited line whose empty slots keep each value at a fixed
 * position.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class CTCompletionReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public string TerminalLanguage { get; set; }
        public int FinalAmount { get; set; }
        public string OriginalReferenceNumber { get; set; }

        public string Encode()
        {
            // Terminal T1, amount 500, language EN and reference R9 give
            // 'T1|019|||500||||EN|||R9||'.
            return string.Format("{0}|019|||{1}||||{2}|||{3}||",
                        TerminalName,
                        FinalAmount,
                        TerminalLanguage,
                        OriginalReferenceNumber);
        }
    }
}

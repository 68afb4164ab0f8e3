/*
 * Encodes an 011 refund. The amount follows one empty field and the language follows four. The
 * original reference number and the custom payload follow, each after further empty fields.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class RefundReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public int Amount { get; set; }
        public string TerminalLanguage { get; set; }
        public string OriginalReferenceNumber { get; set; }
        public string CustomEcrPayload { get; set; }

        /// <summary>
        /// T1, 900, EN, R5 and payload P give 'T1|011||900|||||EN|||R5||P'.
        /// </summary>
        public string Encode()
        {
            // The reference number goes in field twelve and the payload in field fourteen.
            return string.Format("{0}|011||{1}|||||{2}|||{3}||{4}",
                                TerminalName,
                                Amount,
                                TerminalLanguage,
                                OriginalReferenceNumber,
                                CustomEcrPayload);
        }
    }
}

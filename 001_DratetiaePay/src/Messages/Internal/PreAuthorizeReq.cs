/*
 * Encodes a 012 pre-authorization. The amount follows one empty field and the language follows
 * four. Restrictions, custom payload and grace period close the line after three more empty
 * fields.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class PreAuthorizeReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public int Amount { get; set; }
        public string TerminalLanguage { get; set; }
        public string CustomEcrPayload { get; set; }
        public string Restrictions { get; set; }
        public string GracePeriod { get; set; }

        /// <summary>
        /// Virtual so that ZalnoDexPreAuthorizeReq can replace the whole layout while reusing these
        /// properties.
        /// </summary>
        public virtual string Encode()
        {
            return string.Format(
                "{0}|012||{1}|||||{2}||||{3}|{4}|{5}",
                    TerminalName,
                    Amount,
                    TerminalLanguage,
                    Restrictions,
                    CustomEcrPayload,
                    GracePeriod);
        }
    }
}

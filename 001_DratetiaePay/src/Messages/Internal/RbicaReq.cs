/*
 * Encodes a 015 request. The amount follows one empty field, the language follows four, and the
 * custom payload follows four more empty fields.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class RbicaReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public int Amount { get; set; }
        public string TerminalLanguage { get; set; }
        public string CustomEcrPayload {get; set; }

        public string Encode()
        {
            return string.Format(
                "{0}|015||{1}|||||{2}|||||{3}",
                    TerminalName,
                    Amount,
                    TerminalLanguage,
                    CustomEcrPayload);
        }
    }
}

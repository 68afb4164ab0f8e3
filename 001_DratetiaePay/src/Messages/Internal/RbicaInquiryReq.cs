/*
 * Encodes a 016 inquiry with a fixed amount of 0, the language and the custom payload, in the same
 * field positions as the 015 request.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class RbicaInquiryReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public string TerminalLanguage { get; set; }
        public string CustomEcrPayload { get; set; }

        public string Encode()
        {
            return string.Format(
                "{0}|016||0|||||{1}|||||{2}",
                    TerminalName,
                    TerminalLanguage,
                    CustomEcrPayload);
        }
    }
}

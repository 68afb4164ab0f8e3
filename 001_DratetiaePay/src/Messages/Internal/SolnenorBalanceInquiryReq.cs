/*
 * Concatenates terminal name, code 102, language and encryption key into a balance inquiry. Null
 * parts add nothing, but the pipes remain.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class SolnenorBalanceInquiryReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public string TerminalLanguage { get; set; }
        public string EncryptionKey { get; set; }
        
        public string Encode()
        {
            return TerminalName +  "|102|" + TerminalLanguage + "|" + EncryptionKey;
        }
    }
}

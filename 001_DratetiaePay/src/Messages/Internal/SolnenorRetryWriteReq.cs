/*
 * Encodes a 106 request with language and key, then three empty fields, the card UID, one empty
 * field and the base64 payload. This matches the 103 positions of card UID check and payload.
 */
namespace Dratetia.ePay.Messages.Internal
{

    internal class SolnenorRetryWriteReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public string TerminalLanguage { get; set; }
        public string EncryptionKey { get; set; }
        public string CardUID { get; internal set; }
        public string CardPayloadBase64 { get; internal set; }

        public string Encode()
        {
            return $"{TerminalName}|106|{TerminalLanguage}|{EncryptionKey}||||{CardUID}||{CardPayloadBase64}";
        }
    }
}

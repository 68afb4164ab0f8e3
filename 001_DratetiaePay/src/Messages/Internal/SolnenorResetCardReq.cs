/*
 * Encodes a 104 card reset with language, key, amount, ECR id and ECR data, using the 103 layout
 * up to ECR data.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class SolnenorResetCardReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public string TerminalLanguage { get; set; }
        public string EncryptionKey { get; set; }
        public int Amount { get; set; }
        public int EcrId { get; set; }
        public string EcrData { get; internal set; }

        public string Encode()
        {
            return $"{TerminalName}|104|{TerminalLanguage}|{EncryptionKey}|{Amount}|{EcrId}|{EcrData}";
        }
    }
}

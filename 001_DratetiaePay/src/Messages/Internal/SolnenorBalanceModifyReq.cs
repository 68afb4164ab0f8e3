/*
 * Encodes a 103 balance change as pipe-separated fields in this order: language, key, amount, ECR
 * id, ECR data, card UID check, cashout flag and base64 card payload.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class SolnenorBalanceModifyReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public string TerminalLanguage { get; set; }
        public string EncryptionKey { get; set; }
        public int Amount { get; set; }
        public int EcrId { get; set; }
        /// <summary>
        /// These four properties have internal setters, so only code in this assembly can set them.
        /// Null values encode as empty fields.
        /// </summary>
        public string EcrData { get; internal set; }
        public string CardUIDCheck { get; internal set; }
        public int CashoutFlag { get; internal set; }
        public string CardPayloadBase64 { get; internal set; }

        public string Encode()
        {
            return $"{TerminalName}|103|{TerminalLanguage}|{EncryptionKey}|{Amount}|{EcrId}|{EcrData}|{CardUIDCheck}|{CashoutFlag}|{CardPayloadBase64}";
        }
    }
}

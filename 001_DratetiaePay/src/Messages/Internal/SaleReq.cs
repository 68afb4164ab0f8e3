/*
 * Encodes a sale request whose type code comes from TransactionTypeIdentifier, which is 010 unless
 * a subclass changes it. Amount, language, installments, restrictions, payload, grace period and
 * optional cashback follow in fixed fields.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class SaleReq: IePayRequest
    {
        public string TerminalName { get; set; }
        public int Amount { get; set; }
        public string TerminalLanguage { get; set; }
        public string Installments { get; set; }
        public string Restrictions { get; set; }
        public string CustomEcrPayload { get; set; }
        public string GracePeriod { get; set; }
        public int? CashbackAmount { get; set; }

        public string Encode()
        {
            // A null cashback amount formats as an empty last field, and null strings format as
            // empty fields.
            return string.Format(
                "{0}|{1}||{2}|||||{3}||{4}||{5}|{6}|{7}|{8}",
                    TerminalName,
                    TransactionTypeIdentifier,
                    Amount,
                    TerminalLanguage,
                    Installments,
                    Restrictions,
                    CustomEcrPayload,
                    GracePeriod, 
                    CashbackAmount);
        }

        /// <summary>
        /// The initializer runs before any derived constructor body, so SaleWithCashbackReq's value
        /// of 020 replaces it.
        /// </summary>
        internal string TransactionTypeIdentifier { get; set; } = "010";
    }
}

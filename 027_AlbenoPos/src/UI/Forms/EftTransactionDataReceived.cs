using System;

using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// What the card terminal answered for one card payment, gift card or instant payment: kept on
    /// the payment and written to the till's EFT transaction log (Host.SetEftTransactionDataReceived).
    /// Written from its callers; the terminal's own reply, when there is one, is kept whole.
    /// </summary>
    internal class EftTransactionDataReceived
    {
        private EftTransactionType id;
        private readonly decimal total;
        private readonly PaymentType fiscal;
        private readonly string cardType;
        private readonly string cardNumber;
        private readonly bool enableVoid;
        private readonly string transactionNumber;
        private readonly string authorizationCode;
        private readonly int errorState;
        private string name;
        private readonly string transactionIdentifier;
        private readonly decimal total2;
        private readonly AuthorizationReponse authorizationReponse;

        public EftTransactionDataReceived(EftTransactionType id, decimal total, PaymentType fiscal, string cardType, string cardNumber, bool enableVoid,
            string transactionNumber, string authorizationCode, int errorState, string name, string transactionIdentifier, AuthorizationReponse authorizationReponse)
            : this(id, total, fiscal, cardType, cardNumber, enableVoid, transactionNumber, authorizationCode, errorState, name, transactionIdentifier, 0, authorizationReponse)
        {
        }

        public EftTransactionDataReceived(EftTransactionType id, decimal total, PaymentType fiscal, string cardType, string cardNumber, bool enableVoid,
            string transactionNumber, string authorizationCode, int errorState, string name, string transactionIdentifier, decimal total2, AuthorizationReponse authorizationReponse)
        {
            this.id = id;
            this.total = total;
            this.fiscal = fiscal;
            this.cardType = cardType;
            this.cardNumber = cardNumber;
            this.enableVoid = enableVoid;
            this.transactionNumber = transactionNumber;
            this.authorizationCode = authorizationCode;
            this.errorState = errorState;
            this.name = name;
            this.transactionIdentifier = transactionIdentifier;
            this.total2 = total2;
            this.authorizationReponse = authorizationReponse;
        }

        public EftTransactionType Id { get { return id; } set { id = value; } }
        public decimal Total { get { return total; } }
        public PaymentType Fiscal { get { return fiscal; } }
        public string CardType { get { return cardType; } }
        public string CardNumber { get { return cardNumber; } }
        public bool EnableVoid { get { return enableVoid; } }
        public string TransactionNumber { get { return transactionNumber; } }
        public string AuthorizationCode { get { return authorizationCode; } }
        public int ErrorState { get { return errorState; } }
        public string Name { get { return name; } set { name = value; } }
        public string TransactionIdentifier { get { return transactionIdentifier; } }
        public decimal Total2 { get { return total2; } }
        public AuthorizationReponse AuthorizationReponse { get { return authorizationReponse; } }

        /// <summary>
        /// Instalments the terminal granted; none without its reply.
        /// </summary>
        public int Installments { get { return authorizationReponse != null ? authorizationReponse.Installments : 0; } }

        public short Sequence { get; set; }
    }
}

/*
 * Holds the result of one authorization as callers read it: transaction identifiers, card and
 * merchant details, amounts, terminal messages and the overall status.
 * AuthorizationResponseConverter fills every member from a terminal reply, and
 * AuthorizationCommand exposes the filled object through ResponseValue.
 */
using System;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Defines the authorization response.
    /// </summary>
    public class AuthorizationResponse : IAuthorizationResponse
    {
        #region Construction

        public AuthorizationResponse()
        {
            // A new object reports Rejected until a status is set. The converter always overwrites
            // this with the status it is given.
            ResponseStatusType = CommandResponseStatusType.Rejected;
        }

        #endregion

        #region IAuthorizationResponse Members

        private string transactionNumber;

        private string authorizationCode;

        private string cardType;

        private string cardNumber;

        private string transactionIdentifier;

        public string TransactionNumber
        {
            get { return transactionNumber; }
            set { transactionNumber = value; }
        }

        public string AuthorizationCode
        {
            get { return authorizationCode; }
            set { authorizationCode = value; }
        }

        public string CardType
        {
            get { return cardType; }
            set { cardType = value; }
        }

        public string CardNumber
        {
            get { return cardNumber; }
            set { cardNumber = value; }
        }

        public string TransactionIdentifier
        {
            get { return transactionIdentifier; }
            set { transactionIdentifier = value; }
        }

        public string TID { get; set; }

        /// <summary>
        /// Both amounts are copied from the terminal reply, and the converter replaces null with 0,
        /// so after conversion they hold a value.
        /// </summary>
        public ulong? Amount1 { get; set; }

        public ulong? Amount2 { get; set; }

        public string MerchantAddress { get; set; }

        public string MerchantName { get; set; }

        public string UID { get; set; }

        public string TransactionName { get; set; }

        /// <summary>
        /// When the terminal gives no time, the converter uses the local time of the conversion.
        /// </summary>
        public DateTime TransactionDateTime { get; set; }

        public string ExpirationDate { get; set; }

        public string CardDataSource { get; set; }

        public string ApplicationLabel { get; set; }

        public string AID { get; set; }

        public string CurrencySymbol { get; set; }

        public string DisplayMessage { get; set; }

        public string DisplayMessageHost { get; set; }

        public bool PinEntryStatus { get; set; }

        public CommandResponseStatusType ResponseStatusType { get; set; }

        public string Acquirer { get; set; }

        public string BatchNumber { get; set; }

        public bool SignatureRequired { get; set; }

        public string CardReaderInfo { get; set; }

        /// <summary>
        /// Parsed by the converter from the terminal's semicolon-separated subscription string; an
        /// absent string gives an object with default values.
        /// </summary>
        public AuthorizationResponseSubscriptionData ResponseSubscriptionData { get; set; }

        #endregion
    }
}

/*
 * Holds one terminal authorization reply as flat settable properties grouped into DCC, EMV chip,
 * merchant and base transaction data, plus the derived status, transaction type and validation
 * flag. AuthorizationResponseConverter fills it from the terminal library's reply, and
 * AuthorizationCommand hands it out as its ResponseValue.
 */
using System;

namespace PririDex
{
    public class AuthorisationResponse : IAuthorisationResponse
    {
        //DCC

        public int DCCAmount { get; set; }
        public string DCCCurrencyCode { get; set; }
        public string DCCCurrencyLabel { get; set; }
        public int DCCExchangeMargin { get; set; }
        public decimal DCCExchangeRate { get; set; }
        public string DCCProvider { get; set; }
        public int DCCReferenceNumber { get; set; }

        //EMV

        public string EMVAID { get; set; }
        public string EMVApplicationName { get; set; }
        public string EMVAppTransactionNumber { get; set; }
        public string EMVCryptogram { get; set; }
        public string EMVCryptoInfoData { get; set; }
        public string EMVCVR { get; set; }
        public string EMVIssuerApplicationData { get; set; }
        public string EMVTransactionType { get; set; }
        public string EMVTSI { get; set; }
        public string EMVTVR { get; set; }
        public string EMVUnpredictedNumber { get; set; }

        //Merchant data

        public string MerchantAddress1 { get; set; }
        public string MerchantAddress2 { get; set; }
        public string MerchantCity { get; set; }
        public string MerchantCountry { get; set; }
        public string MerchantName { get; set; }
        public string MerchantPhone { get; set; }
        public string MerchantPostCode { get; set; }
        public string MerchantTitle { get; set; }

        /// <summary>
        /// Starts as Rejected, so an instance whose status is never set by the converter reads as a
        /// failure rather than a success.
        /// </summary>
        public AuthorisationResponse()
        {
            ResponseStatusType = CommandResponseStatusType.Rejected;
        }

        //Base

        public string AcquirerName { get; set; }
        public string AcquirerResponseCode { get; set; }
        public string AdditionalCardInfo { get; set; }
        public string ApprovalCode { get; set; }
        public string AuthorizationMessage { get; set; }
        public string AuthorizationResultCode { get; set; }
        public string AuthorizationResultCodeString { get; set; }
        public string AuthorizationSequence { get; set; }
        public int AuthorizedAmount { get; set; }
        public int BatchNumber { get; set; }
        public string CardExpirationDate { get; set; }
        public string CardIssuerMerchantId { get; set; }
        public string CardName { get; set; }
        /// <summary>
        /// This is 0 when the reply has no cashback value.
        /// </summary>
        public int CashbackAmount { get; set; }
        public bool ContactlessDevice { get; set; }
        public string CurrencyLabel { get; set; }
        public int InstalmentCount { get; set; }
        public int InvoiceNumber { get; set; }
        public string MID { get; set; }
        public string PAN { get; set; }
        public string ReferenceNumber { get; set; }
        public int RequestedAmount { get; set; }
        public string SelectedLanguage { get; set; }
        public string TerminalId { get; set; }
        public DateTime TransactionDate { get; set; }
        public string PinBlock { get; set; }
        public Boolean PrintAuthorizationResultCode { get; set; }
        /// <summary>
        /// Holds one of four fixed texts, chosen from the reply's cardholder verification method.
        /// </summary>
        public string VerificationInfo { get; set; }
        /// <summary>
        /// This is 0 when the reply has no grace period.
        /// </summary>
        public int GracePeriod { get; set; }
        public string HostLogicalId { get; set; }

        /// <summary>
        /// Success only for Approved or ApprovedPartialAmount replies; every other terminal status maps to
        /// Rejected.
        /// </summary>
        public CommandResponseStatusType ResponseStatusType { get; set; }
        /// <summary>
        /// Only ever Sale, Void or Unknown, as set by the converter.
        /// </summary>
        public TransactionType TransactionType { get; set; }
        /// <summary>
        /// Comes from the caller of the converter, not from the terminal reply.
        /// </summary>
        public bool NeedValidation { get; set; }
        /// <summary>
        /// Read from field 68 of the reply, and left empty if reading that field throws.
        /// </summary>
        public string Bank { get; set; }
    }
}

/*
 * Settable record of one card-terminal transaction result: acquirer and approval codes, amounts,
 * currency-conversion figures, chip (EMV) data, merchant and terminal identity, and the command
 * status. Response managers fill it from terminal messages, or return a blank instance with error
 * text beside it in AuthorisationResult. TerminalManager returns it to callers for sales, voids,
 * confirmations, rejections and reprints.
 */
using System;

namespace PririDex
{
    public interface IAuthorisationResponse
    {
        string AcquirerName { get; set; }

        string AcquirerResponseCode { get; set; }

        string AdditionalCardInfo { get; set; }

        string ApprovalCode { get; set; }

        string AuthorizationMessage { get; set; }

        string AuthorizationResultCode { get; set; }

        string AuthorizationResultCodeString { get; set; }

        string AuthorizationSequence { get; set; }

        /// <summary>
        /// Amounts are ints; on the request side TerminalManager turns decimal amounts into
        /// hundredths by multiplying by 100 and truncating, so 12.34 becomes 1234.
        /// </summary>
        int AuthorizedAmount { get; set; }

        int BatchNumber { get; set; }

        string CardExpirationDate { get; set; }

        string CardIssuerMerchantId { get; set; }

        string CardName { get; set; }

        int CashbackAmount { get; set; }

        bool ContactlessDevice { get; set; }

        string CurrencyLabel { get; set; }

        int DCCAmount { get; set; }

        string DCCCurrencyCode { get; set; }

        string DCCCurrencyLabel { get; set; }

        int DCCExchangeMargin { get; set; }

        /// <summary>
        /// The exchange rate is decimal, while the DCC amount, margin and reference number are
        /// ints.
        /// </summary>
        decimal DCCExchangeRate { get; set; }

        string DCCProvider { get; set; }

        int DCCReferenceNumber { get; set; }

        string EMVAID { get; set; }

        string EMVApplicationName { get; set; }

        string EMVAppTransactionNumber { get; set; }

        string EMVCryptogram { get; set; }

        string EMVCryptoInfoData { get; set; }

        string EMVCVR { get; set; }

        string EMVIssuerApplicationData { get; set; }

        string EMVTransactionType { get; set; }

        string EMVTSI { get; set; }

        string EMVTVR { get; set; }

        string EMVUnpredictedNumber { get; set; }

        string MerchantAddress1 { get; set; }

        string MerchantAddress2 { get; set; }

        string MerchantCity { get; set; }

        string MerchantCountry { get; set; }

        string MerchantName { get; set; }

        string MerchantPhone { get; set; }

        string MerchantPostCode { get; set; }

        string MerchantTitle { get; set; }

        int InstalmentCount { get; set; }

        int InvoiceNumber { get; set; }

        int GracePeriod { get; set; }

        string HostLogicalId { get; set; }

        string MID { get; set; }

        string PAN { get; set; }

        string ReferenceNumber { get; set; }

        int RequestedAmount { get; set; }

        string SelectedLanguage { get; set; }

        string TerminalId { get; set; }

        DateTime TransactionDate { get; set; }

        string PinBlock { get; set; }

        bool PrintAuthorizationResultCode { get; set; }

        string VerificationInfo { get; set; }

        /// <summary>
        /// The confirm, reject and day-closing response managers set this directly; their blank
        /// error responses do not.
        /// </summary>
        CommandResponseStatusType ResponseStatusType { get; set; }

        /// <summary>
        /// Uses the TransactionType enum, whose members carry explicit numeric values.
        /// </summary>
        TransactionType TransactionType { get; set; }

        bool NeedValidation { get; set; }

        string Bank { get; set; }
    }
}

/*
 * Holds the result of a card-terminal authorization as settable properties that the terminal code
 * fills in and that other code reads back. Most values are kept as strings. The decimal, int and
 * bool properties start at 0 or false, and GuidParameterHelper starts as Guid.Empty. The TotalV3
 * list carries per-acquirer batch totals and is filled by one of the two TotalV3Converter
 * overloads.
 */
using Albeno.Pos.UI.Forms;
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Devices
{
    class AuthorizationReponse
    {
        private string authorizationCode;

        public string AuthorizationCode
        {
            get { return authorizationCode; }
            set { authorizationCode = value; }
        }

        private string transactionNumber;

        public string TransactionNumber
        {
            get { return transactionNumber; }
            set { transactionNumber = value; }
        }

        private string cardType;

        public string CardType
        {
            get { return cardType; }
            set { cardType = value; }
        }

        private string cardNumber;

        public string CardNumber
        {
            get { return cardNumber; }
            set { cardNumber = value; }
        }

        /// <summary>
        /// TransactionIdentifier and TID start as empty strings. The other string fields start as
        /// null until they are set.
        /// </summary>
        private string transactionIdentifier = string.Empty;

        public string TransactionIdentifier
        {
            get { return transactionIdentifier; }
            set { transactionIdentifier = value; }
        }

        private string tid = string.Empty;

        public string TID
        {
            get { return tid; }
            set { tid = value; }
        }

        private string transactionDate;

        public string TransactionDate
        {
            get { return transactionDate; }
            set { transactionDate = value; }
        }

        private string transactionTime;

        public string TransactionTime
        {
            get { return transactionTime; }
            set { transactionTime = value; }
        }

        private string midNumber;

        public string MidNumber
        {
            get { return midNumber; }
            set { midNumber = value; }
        }

        private string companyName;

        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }

        }

        private string batchNumber;

        public string BatchNumber
        {
            get { return batchNumber; }
            set { batchNumber = value; }
        }

        private string emvData;

        public string EmvData
        {
            get { return emvData; }
            set { emvData = value; }

        }

        private string retrievalReferenceNumber;

        public string RetrievalReferenceNumber
        {
            get { return retrievalReferenceNumber; }
            set { retrievalReferenceNumber = value; }

        }

        private string transactionFlag;

        public string TransactionFlag
        {
            get { return transactionFlag; }
            set { transactionFlag = value; }

        }

        private string fullResponseCode;

        public string FullResponseCode
        {
            get { return fullResponseCode; }
            set { fullResponseCode = value; }

        }

        private string signatureLine;

        public string SignatureLine
        {
            get { return signatureLine; }
            set { signatureLine = value; }

        }

        /// <summary>
        /// Starts as an empty list, so TotalV3 returns an empty list, not null, before either
        /// converter has run.
        /// </summary>
        private List<TotalV3> totalV3 = new List<TotalV3>();

        public List<TotalV3> TotalV3
        {
            get { return totalV3; }
        }

        /// <summary>
        /// Keeps the caller's list reference instead of copying its items. Later changes through
        /// either reference are seen by both, and a later call to the other overload clears that
        /// shared list.
        /// </summary>
        public void TotalV3Converter(List<TotalV3> totalV3)
        {
            this.totalV3 = totalV3;
        }

        /// <summary>
        /// Empties the current list, then adds one new TotalV3 for each entry in response.TOTALV3s,
        /// copying nine string fields. AcquirerTransactionAmount and AcquirerTransactionCount are
        /// not copied and stay null.
        /// </summary>
        public void TotalV3Converter(Albeno.HypercomAsseco.IAuthorisationResponse response)
        {
            this.totalV3.Clear();
            TotalV3 tmpTotalV3;
            foreach (Albeno.HypercomAsseco.GetTotalsV3 totalV3 in response.TOTALV3s)
            {
                tmpTotalV3 = new TotalV3();
                tmpTotalV3.AcquirerName = totalV3.AcquirerName;
                tmpTotalV3.BatchNumber = totalV3.BatchNumber;
                tmpTotalV3.DebitTransactionAmount = totalV3.DebitTransactionAmount;
                tmpTotalV3.DebitTransactionCount = totalV3.DebitTransactionCount;
                tmpTotalV3.MoreMessages = totalV3.MoreMessages;
                tmpTotalV3.RefundTransactionAmount = totalV3.RefundTransactionAmount;
                tmpTotalV3.RefundTransactionCount = totalV3.RefundTransactionCount;
                tmpTotalV3.SpdhHostTotals = totalV3.SpdhHostTotals;
                tmpTotalV3.SpdhTerminalTotals = totalV3.SpdhTerminalTotals;

                this.totalV3.Add(tmpTotalV3);
            }
        }


        public string MerchantName { get; set; }

        public string MerchantAddress { get; set; }

        public string TransactionName { get; set; }

        /// <summary>
        /// Kada isteknu
        /// </summary>
        public string ExpirationDate { get; set; }

        /// <summary>
        /// Currency symbol
        /// </summary>
        public string CurrencySymbol { get; set; }
        /// <summary>
        /// Application identifier
        /// </summary>
        public string Aid { get; set; }

        public string DisplayMessage { get; set; }

        public decimal Amount1 { get; set; }

        public decimal Amount2 { get; set; }

        public string Acquirer { get; set; }

        public ECRProtocolType ECRProtocolType { get; set; }

        public string CardReaderInfo { get; set; }

        public bool PinEntryStatus { get; set; }

        /// <summary>
        /// Gift card raspolozivo stanje
        /// </summary>
        public decimal RemainingValue { get; set; }

        public int Installments { get; set; }

        /// <summary>
        /// Grace period
        /// </summary>
        public int GracePeriod { get; set; }

        public bool NeedValidation { get; set; }


        public string EMVTVR { get; set; }

        public string VerificationInfo { get; set; }

        public string TherminalId { get; set; }

        public string ApprovalCode { get; set; }

        public string AuthorizationSequence { get; set; }

        public Guid GuidParameterHelper { get; set; }

        public Albeno.Pos.UI.Forms.EftTransactionType EftTransactionType { get; set; }

        public string Bank { get; set; }
    }

    /// <summary>
    /// Plain string holder for one acquirer's totals. Every property starts as null.
    /// </summary>
    public class TotalV3
    {
        public string AcquirerName { get; set; }

        public string BatchNumber { get; set; }

        public string DebitTransactionAmount { get; set; }

        public string DebitTransactionCount { get; set; }

        public string MoreMessages { get; set; }

        public string RefundTransactionAmount { get; set; }

        public string RefundTransactionCount { get; set; }

        public string SpdhHostTotals { get; set; }

        public string SpdhTerminalTotals { get; set; }

        public string AcquirerTransactionAmount { get; set; }

        public string AcquirerTransactionCount { get; set; }
    }
}

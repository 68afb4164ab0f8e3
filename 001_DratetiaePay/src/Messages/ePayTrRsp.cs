using Dratetia.ePay.Messages.Internal;
using System;
using System.Globalization;

namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// Used for rTr messages.
    /// </summary>
    public sealed class ePayTrRsp : ePayResponseBase
    {
        #region enums
        public enum TransactionType
        {
            Sale = 1,
            Refund = 2,
            Preauthorization = 3,
            Completion = 4,
            VoiceAuthorisation = 5,
            Void = 6,
            Rbica = 8,
            RbicaInquiry = 9,
            ZalnoDex = 10,
            DirectPayment = 12,
            CrossTerminalCompletion = 14,
            SaleWithCashback = 15
        }

        public enum TransactionStatus
        {
            Approved = 1,
            Declined = 2,
            Referral = 3,
            ApprovedPartialAmount = 4,
            Pending = 5,
        }

        public enum CardholderVerificationMethod
        {
            NoVerification = 0,
            SignatureRequired = 1,
            PinVerified = 2,
            ConfirmationCodeVerified = 4
        }

        public enum TransactionPaymentMethod
        {
            Unknown = 0,
            CardOrSimilarDevice = 1,
            DirectPayment = 2
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the ePay terminal identifier.
        /// </summary>
        public string TerminalId { get; set; }
        /// <summary>
        /// Gets the type of the transaction.
        /// </summary>
        public TransactionType Type { get; set; }
        /// <summary>
        /// Gets the requested transaction amount.
        /// </summary>
        public int RequestedAmount { get; set; }
        /// <summary>
        /// Gets the approved transaction amount.
        /// </summary>
        public int AuthorizedAmount { get; set; }
        /// <summary>
        /// Gets the currency code.
        /// </summary>
        public string CurrencyLabel { get; set; }
        /// <summary>
        /// Gets the PAN (Primary Account Number, card number).
        /// </summary>
        public string PAN { get; set; }
        /// <summary>
        /// Gets the CardExpirationDate. Format depends on <see cref="ePayCardNumberPresentationType" />.
        /// </summary>
        public string CardExpirationDate { get; set; }
        /// <summary>
        /// Gets the transaction invoice number. When you are performing a transaction completion you need to refer to this number.
        /// </summary>
        public int InvoiceNumber { get; set; }
        /// <summary>
        /// Gets the batch number.
        /// </summary>
        public int BatchNumber { get; set; }
        /// <summary>
        /// Gets the authorisation approval code. When you are performing a transaction completion you need to refer to this number.
        /// </summary>
        public string ApprovalCode { get; set; }
        /// <summary>
        /// Gets the authorisation sequence number.
        /// </summary>
        public string AuthorizationSequence { get; set; }
        /// <summary>
        /// Gets the transaction authorization status.
        /// </summary>
        public TransactionStatus Status { get; set; }
        /// <summary>
        /// Gets the terminal date and time of the transaction.
        /// </summary>
        public DateTime TransactionDate { get; set; }
        /// <summary>
        /// Gets the name of the card that was used.
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// Gets the card scheme.
        /// </summary>
        public string HostLogicalId { get; set; }
        /// <summary>
        /// Gets metchant ID
        /// </summary>
        public string MID { get; set; }
        /// <summary>
        /// Gets card holder verification method. If value is CardholderVerificationMethod.PinVerified then the signature should be optional. In other cases you need to ask customer for signature.
        /// </summary>
        public CardholderVerificationMethod VerificationMethod { get; set; }
        /// <summary>
        /// Gets data returned by chip card. Contains some card holder info, transaction info and sometiems verification like CVM. Contains only if card is chip card (or contactless chip), otherwise it's NULL.
        /// </summary>
        public ePayTrRspEMV EmvData { get; set; }
        
        /// <summary>
        /// Gets whether th transaction was performed on a contactless device (NFC).
        /// </summary>
        public bool ContactlessDevice { get; set; }

        /// <summary>
        /// Gets the merchant details.
        /// </summary>
        public ePayTrRspMerchant Merchant { get; set; }
        /// <summary>
        /// Gets additional information associtaed with this transaction (f.e. contactless payments etc.).
        /// </summary>
        public string AuthorizationMessage { get; set; }
        /// <summary>
        /// Gets the transaction response code (see online documentation).
        /// </summary>
        public string AcquirerResponseCode { get; set; }
        /// <summary>
        /// Gets the card scheme merchant ID.
        /// </summary>
        public string CardIssuerMerchantId { get; set; }
        /// <summary>
        /// Gets whether the transactions should have the authorisation result code printed on the receipt.
        /// </summary>
        public bool PrintAuthorizationResultCode { get; set; }

        /// <summary>
        /// Gets the authorization result code from ePay system.
        /// </summary>
        public string AuthorizationResultCode { get; set; }
        public string AuthorizationResultCodeString { get; set; }

        /// <summary>
        /// Gets the instalment count.
        /// </summary>
        public int InstalmentCount { get; set; }

        /// <summary>
        /// Gets DCC information.
        /// </summary>
        public ePayTrRspDCC DCC { get; set; }

        /// <summary>
        /// Gets the FP3 custom language for the transaction.
        /// </summary>
        public string SelectedLanguage { get; set; }

        /// <summary>
        /// Gets the Maximum offline spending allowed before going online in this period.
        /// </summary>
        public int? NfcAvailableOfflineSpendingAmount { get; set; }

        /// <summary>
        /// Gets the Rbica specific information (if performed).
        /// </summary>
        public ePayTrRspRbica Rbica { get; set; }

        /// <summary>
        /// Gets the offline PIN data.
        /// </summary>
        public string PinBlock { get; set; }

        /// <summary>
        /// Gets the name of the acquirer (Nets, Swedbank etc.).
        /// </summary>
        public string AcquirerName { get; set; }

        /// <summary>
        /// Gets the payment method.
        /// </summary>
        public TransactionPaymentMethod PaymentMethod { get; set; }

        /// <summary>
        /// Gets dynamic GracePeriod value.
        /// </summary>
        public int? GracePeriod { get; set; }

        /// <summary>
        /// Gets the Unique reference number. Format will be dependand on ePayTrRspRbica. 
        /// </summary>
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Gets Additional card information.
        /// </summary>
        public string AdditionalCardInfo { get; set; }

        /// <summary>
        /// Gets the cashback amount.
        /// </summary>
        public int? CashbackAmount { get; set; }

        #endregion

        /// <summary>
        /// Merchant is created up front because DecodeInternal writes into it unconditionally.
        /// </summary>
        public ePayTrRsp()
            : base(false, false)
        {
            Merchant = new ePayTrRspMerchant();
        }

        protected override void DecodeInternal(string[] msgParts)
        {
            TerminalId = msgParts[1];
            // Type is read first because the amount fallback below depends on it.
            Type = (ePayTrRsp.TransactionType)int.Parse(msgParts[13]);
            RequestedAmount = int.Parse(msgParts[2]);
            AuthorizedAmount = int.Parse(msgParts[3]);
            // For types other than Completion and Preauthorization a zero authorized amount means
            // the requested amount, e.g. requested 1250 with authorized 0 gives 1250.
            if ((Type != TransactionType.Completion && Type != TransactionType.Preauthorization) && AuthorizedAmount == 0)
                AuthorizedAmount = RequestedAmount;
            CurrencyLabel = msgParts[5];
            PAN = msgParts[6];
            InvoiceNumber = int.Parse(msgParts[7]);
            CardExpirationDate = msgParts[8];
            ApprovalCode = msgParts[9];
            AcquirerResponseCode = msgParts[10];
            AuthorizationMessage = msgParts[11];
            Status = (ePayTrRsp.TransactionStatus)int.Parse(msgParts[12]);
            // Joins the date and time fields, e.g. "24/03/05" and "14:07:09" become 5 March 2024
            // 14:07:09; any other format throws.
            TransactionDate = DateTime.ParseExact(msgParts[15] + " " + msgParts[16], "yy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture.DateTimeFormat);
            PinBlock = msgParts[17];
            CardName = msgParts[18];
            HostLogicalId = msgParts[19];
            int batchNumber;
            // Non-numeric batch numbers leave BatchNumber at 0 rather than failing the decode.
            if (int.TryParse(msgParts[22], out batchNumber))
                BatchNumber = batchNumber;
            AuthorizationSequence = msgParts[24];
            MID = msgParts[25];
            Merchant.Name = msgParts[26];
            Merchant.Address1 = msgParts[27];
            // EMV fields 31 to 41 are read only when field 29 is "1"; otherwise EmvData stays
            // null.
            if (msgParts[29] == "1")
            {
                EmvData = new ePayTrRspEMV();
                EmvData.AID = msgParts[31];
                EmvData.Cryptogram = msgParts[32];
                EmvData.TVR = msgParts[33];
                EmvData.CVR = msgParts[34];
                EmvData.CryptoInfoData = msgParts[36];
                EmvData.IssuerApplicationData = msgParts[37];
                EmvData.UnpredictedNumber = msgParts[38];
                EmvData.AppTransactionNumber = msgParts[39];
                EmvData.TransactionType = msgParts[40];
                EmvData.ApplicationName = msgParts[41];
                if (msgParts.Length > 44)
                    EmvData.TSI = msgParts[44];
            }
            // Field 35 is read for every transaction, chip or not, and codes 2 and 3 both map to
            // PinVerified.
            int verificationCode = int.Parse(msgParts[35]);
            if (verificationCode == 3) // 2 and 3 both mean PIN
                verificationCode = 2;
            VerificationMethod = (CardholderVerificationMethod)verificationCode;
            ContactlessDevice = false;
            // Fields from 43 on are optional and read only when the message is long enough, so
            // shorter replies still decode.
            if (msgParts.Length > 43)
                AdditionalCardInfo = msgParts[43];
            if (msgParts.Length > 45)
                ContactlessDevice = (msgParts[45] == "1");
            if (msgParts.Length > 46)
                Merchant.Title = msgParts[46];
            if (msgParts.Length > 47)
                Merchant.Address2 = msgParts[47];
            if (msgParts.Length > 48)
                Merchant.City = msgParts[48];
            if (msgParts.Length > 49)
                Merchant.PostCode = msgParts[49];
            if (msgParts.Length > 50)
                Merchant.Country = msgParts[50];
            if (msgParts.Length > 51)
                Merchant.Phone = msgParts[51];
            if (msgParts.Length > 52)
                CardIssuerMerchantId = msgParts[52];
            if (msgParts.Length > 53)
                PrintAuthorizationResultCode = msgParts[53] == "1";
            if (msgParts.Length > 54)
                AuthorizationResultCode = msgParts[54];
            if (msgParts.Length > 55)
                AuthorizationResultCodeString = msgParts[55];
            if (msgParts.Length > 56)
                InstalmentCount = int.Parse(msgParts[56]);
            // DCC is created only when field 57 is "1"; its numeric subfields throw if present but
            // not numeric.
            if (msgParts.Length > 57 && msgParts[57] == "1") // DCC transaction
            {
                DCC = new ePayTrRspDCC();
                if (msgParts.Length > 58)
                    DCC.Amount = int.Parse(msgParts[58]);
                if (msgParts.Length > 59)
                    DCC.CurrencyCode = msgParts[59];
                if (msgParts.Length > 60)
                    DCC.CurrencyLabel = msgParts[60];
                if (msgParts.Length > 61)
                    DCC.ExchangeRate = decimal.Parse(msgParts[61], CultureInfo.InvariantCulture);
                if (msgParts.Length > 62)
                    DCC.ExchangeMargin = int.Parse(msgParts[62]);
                if (msgParts.Length > 63)
                    DCC.ReferenceNumber = int.Parse(msgParts[63]);
            }
            if (msgParts.Length > 64)
                SelectedLanguage = msgParts[64];
            int value;
            if (msgParts.Length > 65 && !string.IsNullOrEmpty(msgParts[65]))
            {
                if (int.TryParse(msgParts[65], out value))
                    NfcAvailableOfflineSpendingAmount = value;
            }
            if (msgParts.Length > 66)
            {
                // Field 66 means an approval code for Rbica and a balance for RbicaInquiry; it is
                // ignored for other types.
                if (Type == TransactionType.Rbica || Type == TransactionType.RbicaInquiry)
                {
                    Rbica = new ePayTrRspRbica();
                    if (Type == TransactionType.Rbica)
                        Rbica.ApprovalCode = msgParts[66];
                    if (Type == TransactionType.RbicaInquiry)
                    {
                        int balance;
                        if (int.TryParse(msgParts[66], out balance))
                            Rbica.Balance = balance;
                    }
                }
            }
            if (msgParts.Length > 67)
                AcquirerName = msgParts[67];

            PaymentMethod = TransactionPaymentMethod.Unknown;
            if (msgParts.Length > 68)
            {
                // The value is cast without range checks, so unknown numbers pass through as
                // undefined enum values.
                PaymentMethod = (TransactionPaymentMethod)int.Parse(msgParts[68]);
            }
            else  // Default and fallback if this is not present, we assume raw card data
            {
                PaymentMethod = TransactionPaymentMethod.CardOrSimilarDevice;
            }

            // The DCC provider is stored only when an earlier DCC block was decoded.
            if (msgParts.Length > 69 && DCC != null)
                DCC.Provider = msgParts[69];
            if (msgParts.Length > 70 && !string.IsNullOrEmpty(msgParts[70]))
                GracePeriod = int.Parse(msgParts[70]);
            if (msgParts.Length > 71 && !string.IsNullOrEmpty(msgParts[71]))
                ReferenceNumber = msgParts[71];
            // CashbackAmount stays null unless field 76 parses as an integer.
            if (msgParts.Length > 76 && int.TryParse(msgParts[76], out value))
                CashbackAmount = int.Parse(msgParts[76]);
        }

        public override string ToString()
        {
            return string.Format("Transaction details: InvoiceNumber: {0}, Status: {1}, ApprovalCode: {2}", InvoiceNumber, Status, ApprovalCode);
        }

        #region Additional Classes

        public class ePayTrRspEMV
        {
            public string AID { get; set; }
            public string ApplicationName { get; set; }
            public string CVR { get; set; }
            public string Cryptogram { get; set; }
            public string CryptoInfoData { get; set; }
            public string TVR { get; set; }
            public string IssuerApplicationData { get; set; }
            public string AppTransactionNumber { get; set; }
            public string TransactionType{ get; set; }
            public string TSI { get; set; }
            public string UnpredictedNumber { get; set; }
        }

        public class ePayTrRspMerchant
        {
            public string Title { get; set; }
            public string Name { get; set; }
            public string Address1 { get; set; }
            public string Address2 { get; set; }
            public string City { get; set; }
            public string PostCode { get; set; }
            public string Country { get; set; }
            public string Phone { get; set; }
        }

        public class ePayTrRspDCC
        {
            public int Amount { get; set; }
            public string CurrencyCode { get; set; }
            public string CurrencyLabel { get; set; }
            public decimal ExchangeRate { get; set; }
            public int ExchangeMargin { get; set; }
            public int ReferenceNumber { get; set; }
            public string Provider { get; set; }
        }

        public class ePayTrRspRbica
        {
            public int? Balance { get; set; }
            /// <summary>
            /// Originally documented as "Unique reference number"
            /// </summary>
            public string ApprovalCode { get; set; }
        }

        #endregion
    }
}

using Dratetia.ePay.Messages.Internal;
using System;

namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// Used for all error messages received. Note that you must derive the type of error you have received by checking the type of object the response is cast to. This type can be any type, 
    /// so always check the type of object, even if you sent a message that should only return a specific type of reply.
    /// </summary>
    public sealed class ePayErrorMsg : ePayResponseBase
    {
        private const string INVOICENUMBERSTRINGSEARCH = "invoiceNr: ";

        /// <summary>
        /// Gets the ePay terminal identifier.
        /// </summary>
        public string TerminalId { get; set; }

        /// <summary>
        /// Gets the <see cref="ErrorReason" />.
        /// </summary>
        public ErrorReason Reason { get { return (ErrorReason)Code; } }

        /// <summary>
        /// Gets the raw value for the <see cref="ErrorReason" />.
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// Gets additional details for the error.
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Gets additional details for the error when the error is <see cref="ErrorReason.WaitingCompletionTransaction"/>.
        /// </summary>
        public ePayErrorMsgWaitingCompletionData CompletionData { get; private set; }
        /// <summary>
        /// Gets additional details for the error when the error is <see cref="ErrorReason.WaitingConfirmCommand"/>.
        /// </summary>
        public ePayErrorMsgWaitingConfirmData ConfirmData { get; private set; }
        /// <summary>
        /// Gets additional details for the error when the error is <see cref="ErrorReason.WaitingVoiceAuthorisationCommand"/>.
        /// </summary>
        public ePayErrorMsgWaitingVoiceAuthorisationData VoiceAuthorisationData { get; private set; }

        /// <summary>
        /// Gets the raw details of a unfinished transaction. This will always be Base64 string, but can contain the transaction in Text or Binary format (which needs to be Base64 decoded).
        /// </summary>
        public string UnfinishedTransactionDetail_B64 { get; internal set; }
        /// <summary>
        /// Gets the raw details, without altering it depending on <see cref="UnfinishedTransactionDetail_B64"/> (decoded from the Base64 data).
        /// </summary>
        public string UnfinishedTransactionDetail_Raw { get; internal set; }
        /// <summary>
        /// Gets the details of a unfinished transaction (if <see cref="Message"/> is of type <see cref="ePayErrorMsg.ErrorReason.WaitingConfirmCommand"/> or <see cref="ePayErrorMsg.ErrorReason.WaitingCompletionTransaction"/>).
        /// </summary>
        public ePayTrRsp UnfinishedTransactionDetail { get; internal set; }

        /// <summary>
        /// Generate a <see cref="ePayErrorMsg"/>.
        /// Util internally only.
        /// </summary>
        internal ePayErrorMsg(int code, string message = null)
            : this()
        {
            Code = code;
            Message = message;
        }

        public ePayErrorMsg() : base(true, false) { }

        /// <summary>
        /// Fields 1 to 3 are required: terminal id, numeric code and message; fewer fields or a
        /// non-numeric code throw.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            TerminalId = msgParts[1];
            Code = int.Parse(msgParts[2]);
            Message = msgParts[3];
            if (Reason == ePayErrorMsg.ErrorReason.WaitingConfirmCommand)
            {
                // Field 4 carries the invoice number; when empty, the text after "invoiceNr: " in
                // the message is tried instead, and ConfirmData stays null if both fail.
                if (msgParts.Length > 4 && !string.IsNullOrEmpty(msgParts[4]))
                {
                    ConfirmData = new ePayErrorMsgWaitingConfirmData();
                    ConfirmData.InvoiceNumber = int.Parse(msgParts[4]);
                }
                else
                {
                    int invoiceNumber;
                    if (_tryDecodeInvoiceNumberFromMessage(out invoiceNumber))
                    {
                        ConfirmData = new ePayErrorMsgWaitingConfirmData();
                        ConfirmData.InvoiceNumber = invoiceNumber;
                    }
                }
            }
            else if (Reason == ePayErrorMsg.ErrorReason.WaitingVoiceAuthorisationCommand)
            {
                if (msgParts.Length > 4 && !string.IsNullOrEmpty(msgParts[4]))
                {
                    VoiceAuthorisationData = new ePayErrorMsgWaitingVoiceAuthorisationData();
                    VoiceAuthorisationData.InvoiceNumber = int.Parse(msgParts[4]);
                }
                else
                {
                    int invoiceNumber;
                    if (_tryDecodeInvoiceNumberFromMessage(out invoiceNumber))
                    {
                        VoiceAuthorisationData = new ePayErrorMsgWaitingVoiceAuthorisationData();
                        VoiceAuthorisationData.InvoiceNumber = invoiceNumber;
                    }
                }
            }
            else if (Reason == ePayErrorMsg.ErrorReason.WaitingCompletionTransaction)
            {
                // Completion data needs field 4; without it no fallback to the message text is
                // tried and CompletionData stays null.
                if (msgParts.Length > 4 && !string.IsNullOrEmpty(msgParts[4]))
                {
                    CompletionData = new ePayErrorMsgWaitingCompletionData();
                    CompletionData.InvoiceNumber = int.Parse(msgParts[4]);
                    if (msgParts.Length > 5 && !string.IsNullOrEmpty(msgParts[5]))
                        CompletionData.AuthorizationSequence = msgParts[5];
                    if (msgParts.Length > 6 && !string.IsNullOrEmpty(msgParts[6]))
                        CompletionData.ApprovalCode = msgParts[6];
                    if (msgParts.Length > 7 && !string.IsNullOrEmpty(msgParts[7]))
                        CompletionData.Amount = int.Parse(msgParts[7]);
                }
            }

            // Field 8 holds the unfinished transaction as Base64 text; invalid Base64 throws
            // FormatException out of Decode, unlike a failure to decode the inner message.
            if (msgParts.Length > 8)
            {
                UnfinishedTransactionDetail_B64 = msgParts[8];
                if (!string.IsNullOrEmpty(UnfinishedTransactionDetail_B64))
                {
                    UnfinishedTransactionDetail_Raw = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(UnfinishedTransactionDetail_B64));
                    try
                    {
                        // The inner message must decode to an ePayTrRsp; any other type or a parse
                        // error is logged and leaves UnfinishedTransactionDetail null.
                        UnfinishedTransactionDetail = (ePayTrRsp)Factory.Decode(UnfinishedTransactionDetail_Raw);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("ePayErrorMsg", "Failed to parse UnfinishedTransactionDetail." + Environment.NewLine + UnfinishedTransactionDetail_Raw, ex);
                        UnfinishedTransactionDetail = null;
                    }
                }
            }
        }

        /// <summary>
        /// Fallback to decode the invoice number from the message.
        /// </summary>
        private bool _tryDecodeInvoiceNumberFromMessage(out int invoiceNumber)
        {
            invoiceNumber = 0;
            // Uses the last occurrence, so for "x invoiceNr: 5 invoiceNr: 12" the result is 12;
            // trailing text after the digits makes TryParse fail.
            var index = Message.LastIndexOf(INVOICENUMBERSTRINGSEARCH);
            return index >= 0 && int.TryParse(Message.Substring(index + INVOICENUMBERSTRINGSEARCH.Length), out invoiceNumber);
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(Message))
                return string.Format("Error message with code {0} ({1}).", Reason, Code);
            return string.Format("Error message with code {0} ({1}) and message '{2}'.", Reason, Code, Message);
        }

        /// <summary>
        /// Codes of the locally built communication failures.
        /// </summary>
        public static class ePayResultCode
        {
            public const int Comm_BeingClosed = (int)ErrorReason.CommunicationDisconnected;
            public const int Error_Connection = (int)ErrorReason.CommunicationError;
        }

        public enum ErrorReason
        {
            /// <summary>
            /// Negative codes are produced locally for connection and decoding failures; positive
            /// codes come from the terminal.
            /// </summary>
            CommunicationDisconnected = -3,
            UnexpectedResponseFromePay = -2,
            CommunicationError = -1,
            Error = 1,
            DeviceUpgradeInProgress = 2,
            TerminalNameUnknown = 3,
            TerminalIsBusy = 4,
            FailedToUpdateDeviceParameters = 5,
            FailedToObtainCustomerCardData = 6,
            ProcessingConfirmFailed = 7,
            ProcessingRejectFailed = 8,
            ProcessingAuthorizationFailed = 9,
            EcrDisconnected = 10,
            EcrAborted = 11,
            WriteCardDataFailed = 12,
            TerminalNotConfigured = 13,
            WaitingConfirmCommand = 1001,
            WaitingVoiceAuthorisationCommand = 1002,
            InvalidTerminalState = 1003,
            InvalidRequestType = 1004,
            RequestProcessingError = 1005,
            ProcessingAnotherTransaction = 1006,
            ProcessingConfirmCommand = 1007,
            AmountNegativeOrZero = 1008,
            AmountLowerThanAllowedMinimumUseCash = 1009,
            AmountHigherThanAllowedMaximum = 1010,
            AmountInvalid = 1011,
            InvoiceNumberInvalid = 1012,
            CurrencyCodeInvalid = 1013,
            CardExpirationDateCheckError = 1014,
            BadTrack2 = 1015,
            InvalidAuthorizationSequence = 1016,
            InvalidApprovalCode = 1017,
            WaitingCompletionTransaction = 1018,
            CardUsedToManyTimes = 1019,
            CardExpired = 1020,
            CardIsNotSupportedByPosApplication = 1021,
            OriginalPreAuthorizationTransactionWasNotApproved = 1022,
            CompletionWithZeroAmountIsNotAllowed = 1023,
            FailedToObtainAmountAndCustomDataFromCashRegister = 1024,
            AcquirerTidNotSpecifiedInRequest = 1025,
            AcquirerTidNotConfigured = 1026,
            BatchUploadFailed = 1027,
            SaleNotAllowed = 1028,
            PreauthorizationNotAllowed = 1029,
            UserCanceledTransactionDuringDCCPrompt = 1030,
            ErrorDuringDCCProcessing = 1031,
            TimeoutDuringDCCProcessing = 1032,
            UserCanceledTransactionDuringInstalmentPrompt = 1040,
            ErrorDuringInstalmentProcessing = 1041,
            TimeoutDuringInstalmentProcessing = 1042,
            TransactionAlreadyVoided = 1050,
            TransactionNotApproved = 1051,
            AmountNotSame = 1052,
            CurrencyCodeChanged = 1053,
            NewAmountOverAuthorizedAmount = 1054,
            Void_NoTransactionFound = 1055,
            TransactionDetailsNotAvailable = 1056,
            InstalmentNumberInvalid = 1057,
            ReferenceNumberInvalid = 1058,
            RbicaNotAllowed = 1060,
            DataCheck_ParameterInvalid = 1061,
            DataCheck_RbicaNotPossible = 1062,
            DataCheck_BalanceTooLow = 1063,
            DataCheck_VoidNotAllowed = 1064,
            DataCheck_CompletionNotAllowed = 1065,
            LowBatteryNotCharging = 1066,
            LowBatteryWhileCharging = 1067,
            DataCheck_CardNotMatching = 1068,
            DataCheck_RestrictionInvalid = 1069,
            Reversal_NoTransactionFound = 1070,
            Refund_NotAllowed = 1071,
            Restriction_NotMet = 1072,
            DataCheck_GracePeriodInvalid = 1073,
            TransactionStatusPending = 1074,
            BatchUploadRequired = 1080,
            BatchReportNotFound = 1081,
            DataCheck_EcrAuthTokenMissing = 1090,
            AuthenticationFailed = 1091,
            Prompt_UserCanceled = 1100,
            Prompt_Error = 1101,
            Prompt_Timeout = 1102,
            DirectPayment_Error = 1200,
            DirectPayment_AcquirerNotConfigured = 1201,
            DirectPayment_Timeout = 1202,
            DirectPayment_UserCancel = 1203,
            CardReaderTimeout = 2002,
            CardReaderUserCanceledOperation = 2003,
            CardReaderError = 2004,
            CardReaderErrorReadingLoyaltyCard = 2006,
            CardReaderSecurityError = 2007,
            CardReaderSecurityErrorLoyaltyCard = 2008,
            CardReaderFailedToReadCardData = 2009,
            EmvLanguageError = 3001,
            EmvUserCanceledLanguageSelection = 3002,
            EmvLanguageSelectionTimeout = 3003,
            EmvUserCanceledApplicationSelection = 3004,
            EmvApplicationSelectionTimeout = 3005,
            EmvCardBlocked = 3006,
            EmvLoadParametersError = 3007,
            EmvApplicationReselect = 3008,
            EmvCardRemoved = 3009,
            EmvPanError = 3010,
            EmvTrack2Error = 3011,
            EmvTagListEmpty = 3012,
            EmvFallbackError = 3013,
            EmvApplicationSelectionError = 3014,
            EmvPinEntryFailed = 3018,
            EmvGeneralError = 3099,
            EmvNoResponseFromTerminal = 3100,
            EmvFallbackIsNotAllowed = 3200,
            PinpadTimout = 4001,
            PinpadUserCanceledOperation = 4002,
            PinpadError = 4003,
            PinpadKeyError = 4004,
            PinpadGeneralError = 4005,
            PinpadPinIsIncorrect = 4006,
            EmvOfflinePinError = 4007,
            EmvOfflinePinTimeout = 4008,
            EmvOfflinePinErr_Pb = 4009,
            PrintNotAllowed = 5000,
            PrintNoTicketInformation = 5001,
            PrintNoPaper = 5002,
            PrintCoverOpen = 5003,
            PrintFailed = 5004
        }
    }

    /// <summary>
    /// Contains data for <see cref="ePayErrorMsg"/> that contains <see cref="ePayErrorMsg.ErrorReason.WaitingCompletionTransaction"/>.
    /// </summary>
    public sealed class ePayErrorMsgWaitingCompletionData
    {
        /// <summary>
        /// Gets the invoice number of a unfinished transaction (if CompletePurchase command is used).
        /// </summary>
        public int InvoiceNumber { get; internal set; }
        /// <summary>
        /// Gets if error occured due to CompletePurchase with OverwriteAuthorizationCode = 0, then the AuthorizationSequence of the unfinished transaction.  
        /// </summary>
        public string AuthorizationSequence { get; internal set; }
        /// <summary>
        /// Gets if error occured due to CompletePurchase with OverwriteAuthorizationCode = 0, then the ApprovalCode of the unfinished transaction. 
        /// </summary>
        public string ApprovalCode { get; internal set; }
        /// <summary>
        /// Gets the Amount (in cents) of the unfinished transaction. 
        /// </summary>
        public int? Amount { get; internal set; }


        /// <summary>
        /// Gets if all data (AuthorizationSequence, ApprovalCode and Amount) is send by the ePay terminal.
        /// </summary>
        public bool DataPresent
        {
            get
            {
                // True only when all three optional completion fields were present and non-empty.
                return !string.IsNullOrEmpty(AuthorizationSequence) && !string.IsNullOrEmpty(ApprovalCode) && Amount.HasValue;
            }
        }
    }

    /// <summary>
    /// Contains data for <see cref="ePayErrorMsg"/> that contains <see cref="ePayErrorMsg.ErrorReason.WaitingConfirmCommand"/>.
    /// </summary>
    public sealed class ePayErrorMsgWaitingConfirmData
    {
        /// <summary>
        /// Gets the invoice number of a unfinished transaction (if Confirm command is used).
        /// </summary>
        public int InvoiceNumber { get; internal set; }
    }

    /// <summary>
    /// Contains data for <see cref="ePayErrorMsg"/> that contains <see cref="ePayErrorMsg.ErrorReason.WaitingVoiceAuthorisationCommand"/>.
    /// </summary>
    public sealed class ePayErrorMsgWaitingVoiceAuthorisationData
    {
        /// <summary>
        /// Gets the invoice number of a unfinished transaction (if VoiceAuthorisationEnd command is used).
        /// </summary>
        public int InvoiceNumber { get; internal set; }
    }
}

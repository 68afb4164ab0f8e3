/*
 * Lists the result codes a terminal can report for a transaction, stored as 16-bit unsigned
 * values. The numbers jump from 21 to 30, 50, 60 and 99, and the last three members are extra
 * names for existing codes.
 */
using System;

namespace ECR_API.Message
{

    public enum TransactionFlagField : UInt16
    {
        /// <summary>
        /// Zero is also the default value of this type, so an unset field reads as a request-format
        /// error.
        /// </summary>
        ErrorInRequestFormat = 0,
        TransactionAcceptedWithoutAuthorisation = 1,
        TransactionAcceptedWithAuthorisation = 2,
        NeedsVoiceReferal = 3,
        TransactionRefused = 4,
        NeedsManualCardDataEntry = 5,
        AuthorisationCallFailure = 6,
        CardIsOnTheBlackList = 7,
        CardIsNotSupported = 8,
        CardIsExpired = 9,
        IncorrectPAN = 10,
        CardIsNotYetActivated = 11,
        CardIsBlocked = 12,
        NoPaperForPrinting = 13,
        NeedsToBeForcedOnLine = 14,
        TerminalHostCommunicationError = 15,
        TransactionIsNotAllowed = 16,
        IncorrectAmmount = 17,
        NoSuchTransaction = 18,
        SupervisorPermissionNeeded = 19,
        KeyNotLoaded = 20,
        OldBlackList = 21,
        MissingReferenceLoyaltyCardNumber = 30,
        CanceledByUser = 50,
        LogonNeeded = 60,
        CloseBatchRequired = 61,
        TransactionAcceptedWithoutAuthorisationBatchUpload = 99,
        /// <summary>
        /// Names the register's authorization command uses for the accepted codes above.
        /// </summary>
        TransactionAccepted = TransactionAcceptedWithoutAuthorisation,
        /// <summary>
        /// These aliases share values with earlier members, so a switch cannot list both as
        /// separate cases, and turning the value into text may give either name.
        /// </summary>
        TransactionAcceptedByAuthorisationCode = TransactionAcceptedWithAuthorisation,
        /// <summary>
        /// ForBiDi equals 99, the batch-upload acceptance code.
        /// </summary>
        ForBiDi = TransactionAcceptedWithoutAuthorisationBatchUpload,
    }
}

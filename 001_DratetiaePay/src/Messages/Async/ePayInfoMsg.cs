using System.Collections.Generic;
using System.Linq;

namespace Dratetia.ePay.Messages.Async
{
    /// <summary>
    /// Progress or event message with id 001. HOST-specific fields may follow field 3.
    /// </summary>
    public class ePayInfoMsg : ePayAsyncMsgBase
    {
        /// <summary>
        /// Event codes are sent as numbers. Event casts without checking whether the value is
        /// defined.
        /// </summary>
        public enum EventType
        {
            Processing = 1,
            ExecutingBatchUpload = 2,
            WaitingForUser = 3,
            WaitingForAcquirer = 4,
            WaitingForTerminal = 5,
            ClearScreen = 6,
            SelectEmvApplication = 7,
            SelectEmvLanguage = 8,
            ProcessingAnotherRequest = 9,
            ProcessingDailyBatchUpload = 10,
            RestartingTransaction = 11,
            KeyPressed = 12,
            FormShown = 13,
            DCCPrompt = 14,
            InstalmentPrompt = 15,
            VoiceReferralPrompt = 16,
            CardDataObtained = 17,
            Printing = 18,
            DirectPaymentDetails = 19,
            ScanQRCode = 20,
        }

        /// <summary>
        /// Number of message fields inherited from base type + custom fields for this message.
        /// </summary>
        private const int ExtraFieldOffset = 4;

        /// <summary>
        /// Unique terminal identifier.
        /// </summary>
        public string TerminalId { get; private set; }

        /// <summary>
        /// Event which caused the message.
        /// </summary>
        public EventType Event { get { return (EventType) Code; } }

        /// <summary>
        /// (Numerical) event which caused the message.
        /// </summary>
        public int Code { get; private set; }

        /// <summary>
        /// Additional information of the event.
        /// </summary>
        public string Additional { get; private set; }

        /// <summary>
        /// True if message has any non-HOST-specific fields.
        /// </summary>
        public bool HasExtraFields { get { return ActualMessageFields.Count > ExtraFieldOffset; } }

        /// <summary>
        /// List of non-HOST-specific fields.
        /// </summary>
        public List<string> ExtraFields
        {
            // Returns a new copy on every call. With exactly four fields it returns an empty list.
            get { return ActualMessageFields.GetRange(ExtraFieldOffset, ActualMessageFields.Count - ExtraFieldOffset); }
        }

        public ePayInfoMsg()
        {
        }

        /// <summary>
        /// Fields 1 to 3 are required. A shorter message throws and a non-numeric code throws
        /// FormatException.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            TerminalId = msgParts[1];
            Code = int.Parse(msgParts[2]);
            Additional = msgParts[3];
        }

        public override string ToString()
        {
            // Null and empty additional info both give the shorter text.
            if(string.IsNullOrEmpty(Additional))
                return string.Format("Info message with event {0} ({1}).", Event, Code);

            return string.Format("Info message with event {0} ({1}) and additional info '{2}'.", Event, Code, Additional);
        }
    }
}

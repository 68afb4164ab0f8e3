/*
 * Shared base for messages in both directions. It holds the header fields, the static text
 * encoding and the mapping between message classes and two-digit ids. EncodeMessageWithId puts the
 * id for the message's exact class in front of its header and body. DecodeMessageFromId reads the
 * first two bytes as a decimal id, and FillMessage builds the matching received type from the
 * remaining bytes. MessageEncoding is static and settable, so changing it affects every message in
 * the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text;
using ECR_API.Message.E2P;
using ECR_API.Message.P2E;
using ECR_API.Exceptions;

namespace ECR_API.Message
{
    public abstract class ECRMessage
    {
        static ECRMessage()
        {
            // ISO-8859-2 is a single-byte encoding, so each character is one byte and the
            // two-character id takes exactly two bytes.
            MessageEncoding = Encoding.GetEncoding("iso-8859-2");
        }

        protected ECRMessage() { }
        protected ECRMessage(ushort terminalId, ushort sourceId, ushort sequenceNumber)
            : this()
        {
            this.terminalId = terminalId;
            this.sourceId = sourceId;
            this.sequenceNumber = sequenceNumber;
        }

        public static Encoding MessageEncoding { get; set; }

        /// <summary>
        /// Separator byte available to subclasses for splitting fields inside a body.
        /// </summary>
        protected byte FieldSeparator { get { return 0x1c; } }

        #region Message parameters
        private ushort terminalId;
        private ushort sourceId;
        private ushort sequenceNumber;

        public ushort TerminalId
        {
            get { return terminalId; }
            protected set { terminalId = value; }
        }
        public ushort SourceId
        {
            get { return sourceId; }
            protected set { sourceId = value; }
        }
        public ushort SequenceNumber
        {
            get { return sequenceNumber; }
            protected set { sequenceNumber = value; }
        }
        #endregion

        internal static byte[] EncodeMessageWithId(E2PMessage message)
        {
            List<byte> dataToBeSent = new List<byte>();
            // Matching is by exact class, so a subclass of a listed request type reaches the final
            // throw.
            dataToBeSent.AddRange(GetIdForMessage(message.GetType()));
            dataToBeSent.AddRange(message.GetBody());
            return dataToBeSent.ToArray();
        }

        private static byte[] GetIdForMessage(Type type)
        {
            if (type.Equals(typeof(AuthorisationRequest)))
            {
                return MessageEncoding.GetBytes("00");
            }
            if (type.Equals(typeof(AdministrativeRequest)))
            {
                return MessageEncoding.GetBytes("01");
            }
            if (type.Equals(typeof(TerminalStatusQuery)))
            {
                return MessageEncoding.GetBytes("30");
            }
            if (type.Equals(typeof(ConfirmAmountResponse)))
            {
                return MessageEncoding.GetBytes("71");
            }
            if (type.Equals(typeof(RoutexConfirmAmountResponse)))
            {
                return MessageEncoding.GetBytes("72");
            }
            if (type.Equals(typeof(EMVApplicationSelectionResponse)))
            {
                return MessageEncoding.GetBytes("79");
            }
            if (type.Equals(typeof(CheckTrack2Response)))
            {
                return MessageEncoding.GetBytes("81");
            }
            if (type.Equals(typeof(BreakRequest)))
            {
                return MessageEncoding.GetBytes("90");
            }
            throw new ECRException("Unknown message type");
        }

        internal static P2EMessage DecodeMessageFromId(byte[] body) //throws P2EMessageException
        {
            // Checks there are enough bytes to hold the two-character id.
            if (body.Length < 2)
            {
                throw new P2EMessageException("Not enough space");
            }

            string idStr = MessageEncoding.GetString(body, 0, 2);
            ushort id;
            try
            {
                // NumberStyles.None accepts digits only: "10" gives 10, while " 9" or "+9" fails.
                // Two digits cannot exceed UInt16.
                id = UInt16.Parse(idStr, NumberStyles.None);
            }
            catch (FormatException)
            {
                throw new P2EMessageException("Invalid message ID format");
            }

            // The body passed on excludes the two id bytes. For example, "22..." yields id 22 and
            // builds an Error from the bytes after it.
            return FillMessage(id, body.Skip(2).ToArray());
        }

        private static P2EMessage FillMessage(ushort id, byte[] body) // throws P2EMessageException
        {
            switch (id)
            {
                case 10:
                    return new AuthorisationResponse(body);
                case 11:
                    return new AdministrativeResponse(body);
                case 20:
                    return new Hold(body);
                case 22:
                    return new Error(body);
                case 32:
                    return new TerminalStatusResponse(body);
                case 70:
                    return new ConfirmAmountRequest(body);
                case 74:
                    return new CardInsertEvent(body);
                case 75:
                    return new PINEntryEvent(body);
                case 76:
                    return new CardRemovedEvent(body);
                case 78:
                    return new EMVApplicationEvent(body);
                case 80:
                    return new CheckTrack2Event(body);
                case 82:
                    return new TransactionProcessingStatusChangedEvent(body);
                case 83:
                    // Id 83 is built by a factory method rather than a constructor, and the result
                    // is dispatched by assignability in ECRMaster.
                    return RecordReadyEvent.ProcessMessage(body);
                case 84:
                    return new DynamicCurrencyConversionSelectionEvent(body);
                case 85:
                    return new IssuerInitiatedInstallmentPaymentSelectedEvent(body);
                case 86:
                    return new InstantPaymentInitiatedEvent(body);
                case 92:
                    return new BreakResponse(body);
            }

            // Any id not listed here, such as 05 or 99, ends up here.
            throw new P2EUnknownMessageException("Unknown message id: '" + id + "'");
        }
    }
}

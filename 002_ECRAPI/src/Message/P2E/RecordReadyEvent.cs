/*
 * Base class for record-ready events. The static ProcessMessage reads a three-character record
 * code and picks the concrete record class for it. FillBody reads the code again to set
 * RecordReadyEventType, removes the code, and hands the remaining bytes to the subclass's
 * FillBodySubelements. Each subclass parses only its own payload, after the code.
 */
using System.Text;
using System;
using System.Linq;
using ECR_API.Exceptions;
using ECR_API.Message.P2E.RecordReady;

namespace ECR_API.Message.P2E
{
    /// <summary>
    /// Sales totals report event.
    /// </summary>
    public abstract class RecordReadyEvent : P2EMessage
    {
        /// <summary>
        /// Fills the Body of message from byte array with values.
        /// </summary>
        /// <param name="body">Array of bytes to fill from</param>
        protected abstract void FillBodySubelements(byte[] body);

        /// <summary>
        /// Set from the record code in FillBody, before the subclass parses anything.
        /// </summary>
        public RecordReadyEventRecordField RecordReadyEventType { get; private set; }

        /// <summary>
        /// Constructor that creates the message from static binary representation of the message.
        /// </summary>
        /// <param name="body">Body of message</param>
        internal RecordReadyEvent(byte[] body) : base(body) { }

        /// <summary>
        /// Chooses the subclass from the array it is given, reading the code at byte offset 8.
        /// Parsing of fields happens in the chosen class's constructor.
        /// </summary>
        public static RecordReadyEvent ProcessMessage(byte[] body)
        {
            // Arrays shorter than 14 bytes are rejected before the three-byte read at offset 8.
            if (body.Count() < 14)
            {
                throw new ECRMessageArgumentException("RecordReadyEvent too short");
            }
            string type = MessageEncoding.GetString(body, 8, 3);

            // The tens digit picks the report: 0 for sales totals, 1 for per-TID totals, 2 for
            // top-up totals. The units digit is 0 for start, 1 for end and 2 for a totals record.
            // All six start and end markers share RecordDataSentinel.
            switch (type)
            {
                case "00;":
                case "01;":
                case "10;":
                case "11;":
                case "20;":
                case "21;":
                    return new RecordDataSentinel(body);
                case "02;":
                    return new SalesTotalsCardTotals(body);
                case "12;":
                    return new SalesTotalsForTIDTransactionTotals(body);
                case "22;":
                    return new TopUpSalesTotalsProductTotals(body);
                default:
                    throw new ECRMessageArgumentException("Invalid RecordReadyEvent record type");
            }
        }

        /// <summary>
        /// Fills the Body of message from byte array with values.
        /// </summary>
        /// <param name="body">Array of bytes to fill from</param>
        protected override void FillBody(byte[] body)
        {
            int ret = 0;
            // The code, including its semicolon, takes 3 bytes at offset 0, so "02;VISA;..." is
            // passed on as "VISA;...".
            ret += parseRecordReadyEventType(body, ret);
            byte[] newBody = body.Skip(ret).ToArray();
            FillBodySubelements(newBody);
        }

        #region private parsers
        private int parseRecordReadyEventType(byte[] body, int index)
        {
            // Any code not listed below throws, even if ProcessMessage accepted the array.
            string type = MessageEncoding.GetString(body, index, 3);
            switch (type)
            {
                case "00;":
                    RecordReadyEventType = RecordReadyEventRecordField.SalesTotalReportStartIndicator;
                    break;
                case "01;":
                    RecordReadyEventType = RecordReadyEventRecordField.SalesTotalReportEndIndicator;
                    break;
                case "02;":
                    RecordReadyEventType = RecordReadyEventRecordField.SalesTotalReportCardTotals;
                    break;
                case "10;":
                    RecordReadyEventType = RecordReadyEventRecordField.SalesTotalsForTIDStarIndicator;
                    break;
                case "11;":
                    RecordReadyEventType = RecordReadyEventRecordField.SalesTotalsForTIDEndIndicator;
                    break;
                case "12;":
                    RecordReadyEventType = RecordReadyEventRecordField.SalesTotalsForTIDTransactionTotals;
                    break;
                case "20;":
                    RecordReadyEventType = RecordReadyEventRecordField.TopUpSalesTotalsStartIndicator;
                    break;
                case "21;":
                    RecordReadyEventType = RecordReadyEventRecordField.TopUpSalesTotalsEndIndicator;
                    break;
                case "22;":
                    RecordReadyEventType = RecordReadyEventRecordField.TopUpSalesTotalsProductTotals;
                    break;
                default:
                    throw new ECRMessageArgumentException("Invalid RecordReadyEvent record type");
            }
            // The width is always 3: two digits and the semicolon.
            return 3;
        }        

        #endregion private parsers
    }
}

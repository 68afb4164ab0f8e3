/*
 * Parses a start or end marker record into two text fields, TID and BID, which are separated by a
 * semicolon. Any input that does not yield exactly two parts is rejected.
 */
using System;
using System.Linq;
using ECR_API.Exceptions;

namespace ECR_API.Message.P2E.RecordReady
{
    /// <summary>
    /// RecordDataSentinel
    /// </summary>
    public class RecordDataSentinel : RecordReadyEvent
    {
        public string TID { get; private set; }
        public string BID { get; private set; }

        public RecordDataSentinel(byte[] body) : base(body){}

        protected override void FillBodySubelements(byte[] body)
        {
            // An empty payload is rejected before decoding.
            if (body.Count() < 1)
            {
                throw new ECRMessageArgumentException("Record data filed too short");
            }
            string recordMessage = MessageEncoding.GetString(body);
            // A single trailing semicolon is dropped first, so "T1;B1;" splits into "T1" and "B1".
            if (recordMessage.EndsWith(";"))
                recordMessage = recordMessage.Remove(recordMessage.Length - 1);
            // The limit of 2 keeps any further semicolons inside BID: "T1;B1;X" gives BID "B1;X".
            string[] recordDataFields = recordMessage.Split(new[] {';'}, 2);
            if (recordDataFields.Count() != 2)
            {
                throw new ECRMessageArgumentException("Missing elements in record data filed");
            }
            TID = recordDataFields[0];
            BID = recordDataFields[1];
        }
    }
}

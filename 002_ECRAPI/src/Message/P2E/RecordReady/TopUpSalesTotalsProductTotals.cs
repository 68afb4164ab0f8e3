/*
 * Parses a top-up product totals record into eight semicolon-separated fields. The first is a
 * service name, followed by a product denomination and then the count and amount of debits,
 * credits and adjustments. A FormatException from any number becomes the message exception.
 */
using System;
using System.Linq;
using ECR_API.Exceptions;

namespace ECR_API.Message.P2E.RecordReady
{
    /// <summary>
    /// Top-up sales totals product totals
    /// </summary>
    public class TopUpSalesTotalsProductTotals : RecordReadyEvent
    {
        public string TopUpServiceName { get; private set; }
        public uint ProductDenomination { get; private set; }
        public uint NumberOfDebits { get; private set; }
        public long DebitAmount { get; private set; }
        public uint NumberOfCredits { get; private set; }
        public long CreditAmount { get; private set; }
        public uint NumberOfAdjustments { get; private set; }
        public long AdjustmentAmount { get; private set; }

        public TopUpSalesTotalsProductTotals(byte[] body) : base(body) { }

        protected override void FillBodySubelements(byte[] body)
        {
            // This minimum counts raw bytes before they are decoded.
            if (body.Count() < 15)
            {
                throw new ECRMessageArgumentException("TopUpSalesTotalsProductTotals elements too short");
            }
            string recordMessage = MessageEncoding.GetString(body);
            if (recordMessage.EndsWith(";"))
                recordMessage = recordMessage.Remove(recordMessage.Length - 1);
            // With a limit of 8, extra semicolons fold into the adjustment amount, which then
            // fails long.Parse.
            string[] recordDataElements = recordMessage.Split(new[] { ';' }, 8);
            if (recordDataElements.Count() != 8)
            {
                throw new ECRMessageArgumentException("Missing elements in record data filed");
            }

            TopUpServiceName = recordDataElements[0];

            // OverflowException is not caught here, for example a negative value for a uint count.
            try
            {
                ProductDenomination = uint.Parse(recordDataElements[1]);
                NumberOfDebits = uint.Parse(recordDataElements[2]);
                DebitAmount = long.Parse(recordDataElements[3]);
                NumberOfCredits = uint.Parse(recordDataElements[4]);
                CreditAmount = long.Parse(recordDataElements[5]);
                NumberOfAdjustments = uint.Parse(recordDataElements[6]);
                AdjustmentAmount = long.Parse(recordDataElements[7]);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Record data elements");
            }
        }
    }
}

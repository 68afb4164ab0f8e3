/*
 * Parses a card totals record into a card name followed by six numbers: the count and amount of
 * debits, credits and adjustments, in that order. The fields are separated by semicolons, and one
 * trailing semicolon is allowed.
 */
using System;
using System.Linq;
using ECR_API.Exceptions;

namespace ECR_API.Message.P2E.RecordReady
{
    /// <summary>
    /// Sales totals report Card data source
    /// </summary>
    public class SalesTotalsCardTotals : RecordReadyEvent
    {
        public string CardName { get; private set; }
        public uint NumberOfDebits { get; private set; }
        public long DebitAmount { get; private set; }
        public uint NumberOfCredits { get; private set; }
        public long CreditAmount { get; private set; }
        public uint NumberOfAdjustments { get; private set; }
        public long AdjustmentAmount { get; private set; }

        public SalesTotalsCardTotals(byte[] body) : base(body){}

        protected override void FillBodySubelements(byte[] body)
        {
            // This minimum counts raw bytes before they are decoded.
            if (body.Count() < 15)
            {
                throw new ECRMessageArgumentException("SalesTotalsCardTotals elements too short");
            }
            string recordMessage = MessageEncoding.GetString(body);
            if (recordMessage.EndsWith(";"))
                recordMessage = recordMessage.Remove(recordMessage.Length - 1);
            // With a limit of 7, any extra semicolons stay in the last element, and that element
            // then fails long.Parse.
            string[] recordDataElements = recordMessage.Split(new[] { ';' }, 7);
            if (recordDataElements.Count() != 7)
            {
                throw new ECRMessageArgumentException("Missing elements in record data filed");
            }

            CardName = recordDataElements[0];

            // A FormatException from any field becomes the message exception. An out-of-range
            // value, such as a negative count for a uint, raises OverflowException, which this
            // catch does not handle.
            try
            {
                NumberOfDebits = uint.Parse(recordDataElements[1]);
                // The amounts are signed long values, so negative totals parse; "-500" gives -500.
                DebitAmount = long.Parse(recordDataElements[2]);
                NumberOfCredits = uint.Parse(recordDataElements[3]);
                CreditAmount = long.Parse(recordDataElements[4]);
                NumberOfAdjustments = uint.Parse(recordDataElements[5]);
                AdjustmentAmount = long.Parse(recordDataElements[6]);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Record data elements");
            }
        }
    }
}

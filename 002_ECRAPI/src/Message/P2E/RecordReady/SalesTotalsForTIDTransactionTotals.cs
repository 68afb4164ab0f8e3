/*
 * Parses a per-TID transaction totals record in eight semicolon-separated fields. The first is a
 * numeric transaction type that must be a declared enum member. Six signed or unsigned totals
 * follow, and the last field is free text holding the transaction subtype information.
 */
using System;
using System.Linq;
using ECR_API.Exceptions;

namespace ECR_API.Message.P2E.RecordReady
{
    /// <summary>
    /// SalesTotalsForTIDTransactionTotals
    /// </summary>
    public class SalesTotalsForTIDTransactionTotals : RecordReadyEvent
    {
        public TransactionTotalsTransactionTypeField TransactionType { get; private set; }
        public uint NumberOfDebits { get; private set; }
        public long DebitAmount { get; private set; }
        public uint NumberOfCredits { get; private set; }
        public long CreditAmount { get; private set; }
        public uint NumberOfAdjustments { get; private set; }
        public long AdjustmentAmount { get; private set; }
        public string TransactionSubtypeInformation { get; private set; }

        public SalesTotalsForTIDTransactionTotals(byte[] body) : base(body){}

        protected override void FillBodySubelements(byte[] body)
        {
            // This minimum counts raw bytes before they are decoded.
            if (body.Count() < 15)
            {
                throw new ECRMessageArgumentException("SalesTotalsForTIDTransactionTotals elements too short");
            }
            string recordMessage = MessageEncoding.GetString(body);
            if (recordMessage.EndsWith(";"))
                recordMessage = recordMessage.Remove(recordMessage.Length - 1);
            // With a limit of 8, the last element takes the rest of the text, including any
            // semicolons inside it.
            string[] recordDataElements = recordMessage.Split(new[] { ';' }, 8);
            if (recordDataElements.Count() != 8)
            {
                throw new ECRMessageArgumentException("Missing elements in record data filed");
            }
            try
            {
                // The type is parsed as a ushort, and it must match a declared member of
                // TransactionTotalsTransactionTypeField. IsDefined throws ArgumentException if the
                // enum's underlying type is not ushort, and that exception is not caught here.
                ushort transType = ushort.Parse(recordDataElements[0]);
                if (Enum.IsDefined(typeof(TransactionTotalsTransactionTypeField), transType))
                {
                    TransactionType = (TransactionTotalsTransactionTypeField)Enum.ToObject(typeof(TransactionTotalsTransactionTypeField), transType);
                }
                else
                {
                    // An undefined type is raised as a FormatException, so it ends in the same
                    // message exception as a non-numeric field.
                    throw new FormatException("Nonexisting enum value.");
                }
                NumberOfDebits = uint.Parse(recordDataElements[1]);
                DebitAmount = long.Parse(recordDataElements[2]);
                NumberOfCredits = uint.Parse(recordDataElements[3]);
                CreditAmount = long.Parse(recordDataElements[4]);
                NumberOfAdjustments = uint.Parse(recordDataElements[5]);
                AdjustmentAmount = long.Parse(recordDataElements[6]);
                // The subtype text is kept as is, with no parsing; it can be empty if the record
                // ends just after the seventh field.
                TransactionSubtypeInformation = recordDataElements[7];
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Record data elements");
            }
        }
    }
}

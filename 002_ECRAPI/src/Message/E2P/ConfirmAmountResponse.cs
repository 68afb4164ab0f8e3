/*
 * Builds a confirm-amount reply from an ISO track 2 string and a transaction amount, both fixed at
 * construction. Validate makes track 2 mandatory and caps its length and the number of digits in
 * the amount. CreateBody then writes a separator, track 2, another separator and the amount as
 * unpadded decimal text.
 */
using System.Collections.Generic;
using System.Linq;

using ECR_API.Exceptions;

namespace ECR_API.Message.E2P
{
    /// <summary>
    /// Represent a Confirm Amount Response message to be sent from FC.
    /// </summary>
    public class ConfirmAmountResponse : E2PMessage
    {
        public string ISOTrack2 { get; private set; }
        public ulong TransactionAmount { get; private set; }

        public ConfirmAmountResponse(ushort terminalId, ushort sourceId, ushort sequenceNumber, 
            string isoTrack2, ulong transactionAmount)
            : base(terminalId, sourceId, sequenceNumber)
        {
            ISOTrack2 = isoTrack2;
            TransactionAmount = transactionAmount;
        }

        /// <exception cref="ECRArgumentException">Thrown when one of fields doesn't conform the specification</exception>
        protected override void Validate()
        {
            base.Validate();

            // The null check has to come before the length check, or a missing track 2 would throw
            // a NullReferenceException at the length check instead of the message exception.
            if (ISOTrack2 == null)
            {
                throw new ECRMessageArgumentException("ISO Track 2 is mandatory.");
            }
            if (ISOTrack2.Length > 37)
            {
                throw new ECRMessageArgumentException("ISO Track 2 is too long.");
            }
            if (TransactionAmount > 999999999999)
            {
                throw new ECRMessageArgumentException("Transaction Amount is too long.");
            }
        }

        /// <exception cref="ECRArgumentException">Thrown when one of fields doesn't conform the specification</exception>
        protected override byte[] CreateBody()
        {
            // The body opens with a separator before track 2, and no separator follows the amount.
            List<byte> output = new List<byte>{FieldSeparator};

            output.AddRange(MessageEncoding.GetBytes(ISOTrack2));
            output.Add(FieldSeparator);
            // The amount has no padding, so 1250 becomes "1250"; the 12-digit cap in Validate
            // limits its width.
            output.AddRange(MessageEncoding.GetBytes(string.Format("{0}", TransactionAmount)));
            return output.ToArray();
        }
    }
}

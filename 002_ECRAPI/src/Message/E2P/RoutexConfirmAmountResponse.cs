using System.Collections.Generic;
using System.Linq;
using System.Text;
using ECR_API.Exceptions;

namespace ECR_API.Message.E2P
{
    /// <summary>
    /// Represent a RoutexConfirmAmountResponse message to be sent from FC,
    /// used as destination for objects received over a communication channel.
    /// </summary>
    public class RoutexConfirmAmountResponse : E2PMessage
    {
        public string ISOTrack2 { get; private set; }
        public ulong TransactionAmount { get; private set; }

        /// <summary>
        /// Unlike ConfirmAmountResponse, the track and amount here are set only through the
        /// constructor.
        /// </summary>
        public RoutexConfirmAmountResponse(ushort terminalId, ushort sourceId, ushort sequenceNumber,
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

            if (ISOTrack2 == null)
            {
                throw new ECRMessageArgumentException("ISO Track 2 is mandatory.");
            }
            if (ISOTrack2.Length > 37)
            {
                throw new ECRMessageArgumentException("ISO Track 2 is too long.");
            }
            // Caps the amount at 12 decimal digits because it is written unpadded as text.
            if (TransactionAmount > 999999999999)
            {
                throw new ECRMessageArgumentException("Transaction Amount is too long.");
            }
        }

        /// <exception cref="ECRArgumentException">Thrown when one of fields doesn't conform the specification</exception>
        protected override byte[] CreateBody()
        {
            // The body begins with a separator, then the track, another separator and the amount
            // with no trailing separator. For example, track "T" and amount 500 give ";T;500" when
            // the separator is ';'.
            List<byte> output = new List<byte>{FieldSeparator};

            output.AddRange(MessageEncoding.GetBytes(ISOTrack2));
            output.Add(FieldSeparator);
            output.AddRange(MessageEncoding.GetBytes(string.Format("{0}", TransactionAmount)));
            return output.ToArray();
        }
    }
}

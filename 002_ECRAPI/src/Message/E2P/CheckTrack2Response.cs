using System.Linq;
using ECR_API.Exceptions;

namespace ECR_API.Message.E2P
{
    /// <summary>
    /// Represent a Complete Track2 Status Response message to be sent from FC,
    /// used as destination for objects received over a communication channel.
    /// </summary>
    public class CheckTrack2Response : E2PMessage
    {
        private readonly bool track2Accepted;

        public bool Track2Accepted
        {
            get { return track2Accepted; }
        }

        public CheckTrack2Response(ushort terminalId, ushort sourceId, ushort sequenceNumber, bool track2Accepted)
            : base(terminalId, sourceId, sequenceNumber)
        {
            this.track2Accepted = track2Accepted;
        }

        /// <exception cref="ECRArgumentException">Thrown when one of fields doesn't conform the specification</exception>
        protected override void Validate()
        {
            base.Validate();
        }

        /// <exception cref="ECRArgumentException">Thrown when one of fields doesn't conform the specification</exception>
        protected override byte[] CreateBody()
        {
            // The acceptance flag is sent as the ASCII digit '1' for accepted or '0' for rejected.
            return new[] { Track2Accepted ? (byte)0x31 : (byte)0x30 };
        }
    }
}

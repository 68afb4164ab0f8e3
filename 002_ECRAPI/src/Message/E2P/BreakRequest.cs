using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ECR_API.Exceptions;

namespace ECR_API.Message.E2P
{
    /// <summary>
    /// Represent a BreakRequest message to be sent from FC,
    /// used as destination for objects received over a communication channel.
    /// </summary>
    public class BreakRequest : E2PMessage, MessageDisplayable
    {
        private readonly BreakTypeField breakTypeId;
        private string displayMessage;

        public BreakTypeField BreakTypeId
        {
            get { return breakTypeId; }
        }

        public string DisplayMessage
        {
            get { return displayMessage; }
            set { displayMessage = value; }
        }

        // Default breakTypeId is ExitECRMode
        public BreakRequest(ushort terminalId, ushort sourceId, ushort sequenceNumber)
            : this(terminalId, sourceId, sequenceNumber, BreakTypeField.ExitECRMode)
        { }

        public BreakRequest(ushort terminalId, ushort sourceId, ushort sequenceNumber, BreakTypeField breakTypeId)
            : base(terminalId, sourceId, sequenceNumber)
        {
            this.breakTypeId = breakTypeId;
        }

        /// <exception cref="ECRArgumentException">Thrown when one of fields doesn't conform the specification</exception>
        protected override void Validate()
        {
            // The constructor without a type defaults to ExitECRMode, and this check still rejects
            // values outside the enum.
            base.Validate();

            if (!Enum.IsDefined(typeof(BreakTypeField), BreakTypeId))
            {
                throw new ECRMessageArgumentException("Break Type Id value is invalid.");
            }
            if (DisplayMessage != null && DisplayMessage.Length > 25)
            {
                throw new ECRMessageArgumentException("Display Message should be less or equal than 25 characters in length.");
            }
        }

        /// <exception cref="ECRArgumentException">Thrown when one of fields doesn't conform the specification</exception>
        protected override byte[] CreateBody()
        {
            List<byte> output = new List<byte>();

            // The layout is a 2-digit break type, then four ASCII '0' bytes, then the display
            // message with no separator. For example, type 1 with message "HI" becomes "010000HI".
            output.AddRange(MessageEncoding.GetBytes(string.Format("{0:00}", (ushort)BreakTypeId)));
            output.AddRange(new byte[] { 0x30, 0x30, 0x30, 0x30 });
            if (DisplayMessage != null)
            {
                output.AddRange(MessageEncoding.GetBytes(DisplayMessage));
            }

            return output.ToArray();
        }
    }
}

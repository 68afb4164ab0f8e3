using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ECR_API.Exceptions;

namespace ECR_API.Message.E2P
{
    /// <summary>
    /// Represent a Administrative Request message to be sent from FC,
    /// used as destination for objects received over a communication channel.
    /// </summary>
    public class AdministrativeRequest : E2PMessage
    {
        private AdministrativeCommandTypeField commandType;
        private string info;

        public AdministrativeCommandTypeField CommandType
        {
            get { return commandType; }
        }

        public string Info
        {
            get { return info; }
            set { info = value; }
        }

        public AdministrativeRequest(ushort terminalId, ushort sourceId, ushort sequenceNumber,
                                     AdministrativeCommandTypeField commandType)
            : base(terminalId, sourceId, sequenceNumber)
        {
            this.commandType = commandType;
        }


        /// <exception cref="ECRArgumentException">Thrown when one of fields doesn't conform the specification</exception>
        protected override void Validate()
        {
            base.Validate();

            // Enum.IsDefined rejects any command value cast in from outside the defined members.
            if (!Enum.IsDefined(typeof(AdministrativeCommandTypeField), CommandType))
            {
                throw new ECRMessageArgumentException("Administrative Command Type value is invalid.");
            }
            if (Info != null && Info.Length > 120)
            {
                throw new ECRMessageArgumentException("Info should be less or equal than 120 characters in length.");
            }
        }

        /// <exception cref="ECRArgumentException">Thrown when one of fields doesn't conform the specification</exception>
        protected override byte[] CreateBody()
        {
            List<byte> output = new List<byte>();

            // The command is written as two digits, for example 5 becomes "05", and Info follows
            // directly with no separator. Values above 99 would widen the field.
            output.AddRange(MessageEncoding.GetBytes(string.Format("{0:00}", (ushort)CommandType)));

            if (Info != null)
            {
                output.AddRange(MessageEncoding.GetBytes(Info));
            }

            return output.ToArray();
        }
    }
}

/*
 * Base for messages sent to the terminal. GetBody validates the header fields and writes them as
 * fixed-width decimal text ahead of the subclass's body. For example, terminal 5, source 1 and
 * sequence 42 produce "05", "01", "0042", then the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ECR_API.Message
{
    public abstract class E2PMessage : ECRMessage
    {
        public E2PMessage(ushort terminalId, ushort sourceId, ushort sequenceNumber)
            : base(terminalId, sourceId, sequenceNumber)
        { }

        protected abstract byte[] CreateBody();

        internal byte[] GetBody() //throws ECRMessageArgumentException
        {
            Validate();

            List<byte> dataToBeSent = new List<byte>();

            // The "00" and "0000" formats pad with zeros but never truncate, so Validate must run
            // first to keep each field at its fixed width.
            dataToBeSent.AddRange(MessageEncoding.GetBytes(String.Format("{0:00}", TerminalId)));
            dataToBeSent.AddRange(MessageEncoding.GetBytes(String.Format("{0:00}", SourceId)));
            dataToBeSent.AddRange(MessageEncoding.GetBytes(String.Format("{0:0000}", SequenceNumber)));
            dataToBeSent.AddRange(CreateBody());

            return dataToBeSent.ToArray();
        }

        /// <summary>
        /// The values are ushort, so they cannot be negative; each check only caps the width. A
        /// sequence number of 10000, for example, would otherwise be written as five digits and
        /// shift every later field.
        /// </summary>
        protected virtual void Validate() //throws ECRMessageArgumentException
        {
            if (TerminalId > 99)
            {
                throw new Exceptions.ECRMessageArgumentException("Terminal Id should be a positive number smaller than 100");
            }
            if (SourceId > 99)
            {
                throw new Exceptions.ECRMessageArgumentException("Source Id should be a positive number smaller than 100");
            }
            if (SequenceNumber > 9999)
            {
                throw new Exceptions.ECRMessageArgumentException("Sequence Number should be a positive number smaller than 10000");
            }
        }
    }
}

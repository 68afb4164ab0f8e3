using System;
using ECR_API.Exceptions;

namespace ECR_API.Message.P2E
{
    /// <summary>
    /// Represent a Transaction processing status changed message to be sent from a P2E device,
    /// used as destination for objects received over a communication channel.
    /// </summary>
    public class TransactionProcessingStatusChangedEvent : P2EMessage
    {
        public TransactionProcessingStatusField TransactionStatus { get; private set; }

        /// <summary>
        /// Constructor that creates the message from static binary representation of the message.
        /// </summary>
        /// <param name="body">Body of message</param>
        public TransactionProcessingStatusChangedEvent(byte[] body) : base(body) { }

        /// <summary>
        /// Fills the Body of message from byte array with values.
        /// </summary>
        /// <param name="body">Array of bytes to fill from</param>
        protected override void FillBody(byte[] body)
        {
            int ret = 0;

            ret += parseTransactionStatus(body, ret);
        }

        #region private parsers
        private int parseTransactionStatus(byte[] body, int index)
        {
            ushort value;
            int ret;
            try
            {
                // The status is parsed by parseInt2, and only values defined in
                // TransactionProcessingStatusField are accepted. Any other value is reported with
                // the same message as a parse failure.
                ret = parseInt2(body, index, out value);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of transaction status.");
            }
            if (Enum.IsDefined(typeof(TransactionProcessingStatusField), value))
            {
                TransactionStatus = (TransactionProcessingStatusField)Enum.ToObject(typeof(TransactionProcessingStatusField), value);
            }
            else
            {
                throw new ECRMessageArgumentException("Wrong format of transaction status.");
            }
            return ret;
        }
        #endregion private parsers
    }
}

/*
 * PosTerminalException derives directly from PosException and is the base of
 * PosTerminalTransactionRejectedException, so catching it also catches that subtype.
 */
namespace Albeno.Pos.Devices
{
    using System;
    using System.Runtime.Serialization;

    internal class PosTerminalException : PosException
    {
        public PosTerminalException()
        {
        }

        public PosTerminalException(string message) : base(message)
        {
        }

        public PosTerminalException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// PosTerminalTransactionRejectedException's own serialization constructor chains to this
        /// one.
        /// </summary>
        protected PosTerminalException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

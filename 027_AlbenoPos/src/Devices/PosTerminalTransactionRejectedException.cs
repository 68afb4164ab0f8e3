/*
 * Derives from PosTerminalException rather than from PosException directly, so a handler for
 * either base also receives it unless a more specific catch comes first.
 */
namespace Albeno.Pos.Devices
{
    using System;
    using System.Runtime.Serialization;

    internal class PosTerminalTransactionRejectedException : PosTerminalException
    {
        /// <summary>
        /// Each constructor forwards to PosTerminalException and adds nothing.
        /// </summary>
        public PosTerminalTransactionRejectedException()
        {
        }

        public PosTerminalTransactionRejectedException(string message) : base(message)
        {
        }

        public PosTerminalTransactionRejectedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected PosTerminalTransactionRejectedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

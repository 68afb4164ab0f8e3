/*
 * Gives PosTerminalEcrClientException its own catchable type under PosException, and none of its
 * constructors adds any state.
 */
namespace Albeno.Pos.Devices
{
    using System;
    using System.Runtime.Serialization;

    internal class PosTerminalEcrClientException : PosException
    {
        public PosTerminalEcrClientException()
        {
        }

        public PosTerminalEcrClientException(string message) : base(message)
        {
        }

        /// <summary>
        /// Passing innerException on keeps the wrapped failure reachable through InnerException
        /// when this exception is thrown.
        /// </summary>
        public PosTerminalEcrClientException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected PosTerminalEcrClientException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

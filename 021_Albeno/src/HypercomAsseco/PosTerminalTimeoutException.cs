/*
 * Defines a timeout-specific exception derived from PosTerminalException, so handlers that catch
 * the base type also catch this one.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.HypercomAsseco
{
    public class PosTerminalTimeoutException : PosTerminalException
    {
        public PosTerminalTimeoutException() { }

        public PosTerminalTimeoutException(string message) : base(message) { }

        public PosTerminalTimeoutException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Rebuilds the exception from serialized data by passing info and context to the base
        /// constructor.
        /// </summary>
        protected PosTerminalTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

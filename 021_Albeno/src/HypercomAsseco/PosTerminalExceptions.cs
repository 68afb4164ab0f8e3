using System;
using System.Runtime.Serialization;

namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Exception of Pos Terminal.
    /// </summary>
    public class PosTerminalException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Albeno.HypercomAsseco.PosTerminalException"/> class.
        /// </summary>
        public PosTerminalException() : base() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Albeno.HypercomAsseco.PosTerminalException"/> class.
        /// </summary>
        /// <param name='message'>
        /// Exception message.
        /// </param>
        public PosTerminalException(string message) : base(message) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Albeno.HypercomAsseco.PosTerminalException"/> class.
        /// </summary>
        /// <param name='message'>
        /// Exception message.
        /// </param>
        /// <param name='innerException'>
        /// Inner exception.
        /// </param>
        public PosTerminalException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Albeno.HypercomAsseco.PosTerminalException"/> class.
        /// </summary>
        /// <param name='info'>
        /// Info.
        /// </param>
        /// <param name='context'>
        /// Context.
        /// </param>
        protected PosTerminalException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Exception of Pos Terminal transaction.
    /// </summary>
    public class PosTerminalTransactionRejectionException : PosTerminalException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Albeno.HypercomAsseco.PosTerminalTransactionRejectionException"/> class.
        /// </summary>
        public PosTerminalTransactionRejectionException() : base() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Albeno.HypercomAsseco.PosTerminalTransactionRejectionException"/> class.
        /// </summary>
        /// <param name='message'>
        /// Exception message.
        /// </param>
        public PosTerminalTransactionRejectionException(string message) : base(message) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Albeno.HypercomAsseco.PosTerminalTransactionRejectionException"/> class.
        /// </summary>
        /// <param name='message'>
        /// Exception message.
        /// </param>
        /// <param name='innerException'>
        /// Inner exception.
        /// </param>
        public PosTerminalTransactionRejectionException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Albeno.HypercomAsseco.PosTerminalTransactionRejectionException"/> class.
        /// </summary>
        /// <param name='info'>
        /// Info.
        /// </param>
        /// <param name='context'>
        /// Context.
        /// </param>
        protected PosTerminalTransactionRejectionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

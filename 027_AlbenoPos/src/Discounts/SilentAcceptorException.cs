/*
 * Declares a subtype of AcceptorException that adds no state or behavior; each constructor passes
 * its arguments unchanged to the matching base constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.Pos.Discounts
{
    public class SilentAcceptorException : AcceptorException
    {
        public SilentAcceptorException()
        { }

        public SilentAcceptorException(string message)
            : base(message)
        { }

        public SilentAcceptorException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Serialization constructor, used when formatter-based serialization rebuilds the
        /// exception from stored data.
        /// </summary>
        protected SilentAcceptorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}

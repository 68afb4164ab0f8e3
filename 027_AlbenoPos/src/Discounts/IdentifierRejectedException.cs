/*
 * Defines an exception for a rejected identifier, derived from AcceptorException, whose last two
 * constructors also store an int errorPtr value in a member inherited from the base.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.Pos.Discounts
{
    public class IdentifierRejectedException : AcceptorException
    {
        public IdentifierRejectedException()
        { }

        public IdentifierRejectedException(string message)
            : base(message)
        { }

        public IdentifierRejectedException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Deserialization constructor; it passes the data straight to the base.
        /// </summary>
        protected IdentifierRejectedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// Chains to the message constructor first, so the base message is set before errorPtr is
        /// assigned.
        /// </summary>
        public IdentifierRejectedException(string message, int errorPtr)
            : this(message)
        {
            this.errorPtr = errorPtr;
        }

        public IdentifierRejectedException(string message, Exception innereException, int errorPtr)
            : this(message, innereException)
        {
            this.errorPtr = errorPtr;
        }
    }
}

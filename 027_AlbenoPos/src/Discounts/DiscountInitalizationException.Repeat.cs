/*
 * A DiscountException subtype that adds no state of its own; each constructor forwards its
 * arguments to the matching base constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.Pos.Discounts
{
    public class DiscountInitalizationException : DiscountException
    {
        public DiscountInitalizationException()
        {
        }

        public DiscountInitalizationException(string message)
            : base(message)
        {
        }

        public DiscountInitalizationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// This constructor lets serialization rebuild the exception from stored data, and being
        /// protected lets derived types chain to it.
        /// </summary>
        protected DiscountInitalizationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

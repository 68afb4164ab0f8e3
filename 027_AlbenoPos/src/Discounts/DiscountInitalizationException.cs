/*
 * Signals discount initialization failures. Each constructor forwards its arguments unchanged to
 * DiscountException, including the protected serialization constructor.
 */
using System;

namespace Albeno.Pos.Discounts
{
    public class DiscountInitalizationException : DiscountException
    {
        public DiscountInitalizationException()
            : base()
            { }
        public DiscountInitalizationException(string message)
            : base(message)
        { }
        public DiscountInitalizationException(string message, Exception innerException)
            : base(message, innerException)
        { }
        protected DiscountInitalizationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}

using System;
using System.Runtime.Serialization;

namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// A discount could not be read or set up (base of DiscountInitalizationException).
    /// </summary>
    [Serializable]
    public class DiscountException : Exception
    {
        public DiscountException()
        { }

        public DiscountException(string message)
            : base(message)
        { }

        public DiscountException(string message, Exception innerException)
            : base(message, innerException)
        { }

        protected DiscountException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}

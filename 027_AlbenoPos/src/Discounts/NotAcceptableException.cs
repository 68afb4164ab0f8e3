using System;
using System.Runtime.Serialization;

namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// A discount barcode that the modifier cannot accept: not in the expected format, or for another
    /// discount. ErrorPtr, when given, is the entry of UI.Strings.List the till shows.
    /// </summary>
    [Serializable]
    public class NotAcceptableException : AcceptorException
    {
        public NotAcceptableException()
        { }

        public NotAcceptableException(string message)
            : base(message)
        { }

        public NotAcceptableException(string message, Exception innerException)
            : base(message, innerException)
        { }

        protected NotAcceptableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        public NotAcceptableException(string message, int errorPtr)
            : this(message)
        {
            this.errorPtr = errorPtr;
        }
    }
}

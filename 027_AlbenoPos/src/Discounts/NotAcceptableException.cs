using System;
using System.Runtime.Serialization;

namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// No receipt modifier accepts the identifier (a barcode in the wrong form, another discount's code,
    /// a second use); ErrorPtr is the entry of UI.Strings.List the till shows.
    /// </summary>
    [Serializable]
    public class NotAcceptableException : AcceptorException
    {
        public NotAcceptableException(string message)
            : base(message)
        { }

        public NotAcceptableException(string message, int errorPtr)
            : this(message)
        {
            this.errorPtr = errorPtr;
        }

        protected NotAcceptableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}

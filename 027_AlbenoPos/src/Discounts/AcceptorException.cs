using System;
using System.Runtime.Serialization;

namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// A receipt modifier refused what was offered to it (a barcode, an identifier, a trade item).
    /// ErrorPtr, when set, is the entry of UI.Strings.List the till shows.
    /// </summary>
    [Serializable]
    public class AcceptorException : Exception
    {
        protected int errorPtr;

        public AcceptorException()
        { }

        public AcceptorException(string message)
            : base(message)
        { }

        public AcceptorException(string message, Exception innerException)
            : base(message, innerException)
        { }

        protected AcceptorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        public int ErrorPtr
        {
            get { return errorPtr; }
        }
    }
}

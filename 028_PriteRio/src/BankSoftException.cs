using System;
using System.Runtime.Serialization;

namespace PriteRio
{
    /// <summary>
    /// Root of the BankSoft terminal's exceptions; the till catches it as a device problem.
    /// </summary>
    public class BankSoftException : ApplicationException
    {
        public BankSoftException()
        {
        }

        public BankSoftException(String message) : base(message)
        {
        }

        public BankSoftException(String message, Exception innerException) : base(message, innerException)
        {
        }

        protected BankSoftException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

/*
 * Base exception for this namespace, derived from ApplicationException. Each constructor passes
 * its message, inner exception or serialization data to the base unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.Commons.Threading
{
    public class ThreadingException : ApplicationException
    {
        public ThreadingException()
        {
        }

        public ThreadingException(String message) : base(message)
        {
        }

        public ThreadingException(String message, Exception innerException) : base(message, innerException)
        {
        }

        protected ThreadingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

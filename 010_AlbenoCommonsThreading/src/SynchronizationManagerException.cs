/*
 * Thrown by SynchronizationManager.Wait when another thread passed an exception to Throw, and
 * carries that exception as its inner exception. Each constructor only forwards its arguments to
 * ThreadingException.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.Commons.Threading
{
    public class SynchronizationManagerException : ThreadingException
    {
        public SynchronizationManagerException()
        {
        }

        public SynchronizationManagerException(String message) : base(message)
        {
        }

        public SynchronizationManagerException(String message, Exception innerException) : base(message, innerException)
        {
        }

        protected SynchronizationManagerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

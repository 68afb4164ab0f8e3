/*
 * Thrown by SynchronizationManager.Wait when the time since the wait began, or since the last
 * ResetTimeout, comes within 20 ms of the timeout. Code that catches
 * SynchronizationManagerException also catches this type.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.Commons.Threading
{
    public class SynchronizationManagerTimeoutException : SynchronizationManagerException
    {
        public SynchronizationManagerTimeoutException()
        {
        }

        public SynchronizationManagerTimeoutException(String message) : base(message)
        {
        }

        public SynchronizationManagerTimeoutException(String message, Exception innerException) : base(message, innerException)
        {
        }

        protected SynchronizationManagerTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

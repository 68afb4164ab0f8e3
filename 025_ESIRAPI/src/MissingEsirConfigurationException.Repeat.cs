/*
 * Exception type that forwards each constructor to EsirConfigurationException and adds no state of
 * its own.
 */
using System;
using System.Runtime.Serialization;

namespace ESIR_API
{
    public class MissingEsirConfigurationException : EsirConfigurationException
    {
        public MissingEsirConfigurationException()
        {
        }

        public MissingEsirConfigurationException(string message)
            : base(message)
        {
        }

        public MissingEsirConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor that passes the stored data to the base class.
        /// </summary>
        protected MissingEsirConfigurationException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

/*
 * Exception type for missing ESIR configuration, derived from EsirConfigurationException. Each of
 * its four constructors only forwards its arguments to the matching base constructor.
 */
using System;
using System.Runtime.Serialization;

namespace ESIR_API
{
    public class MissingEsirConfigurationException : EsirConfigurationException
    {
        public MissingEsirConfigurationException() { }

        public MissingEsirConfigurationException(string message) : base(message) { }

        public MissingEsirConfigurationException(string message, Exception innerException) : base(message, innerException) { }

        protected MissingEsirConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

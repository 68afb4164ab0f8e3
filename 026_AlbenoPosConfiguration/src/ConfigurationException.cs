/*
 * Configuration failure type that wraps lower-level errors such as SQL failures. Its protected
 * constructor lets it be rebuilt during serialization, like its ApplicationException base.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.Pos.Configuration
{
    public class ConfigurationException : ApplicationException
    {
        public ConfigurationException() { }
        public ConfigurationException(string message) : base(message) { }
        public ConfigurationException(string message, Exception innerException) : base(message, innerException) { }

        protected ConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

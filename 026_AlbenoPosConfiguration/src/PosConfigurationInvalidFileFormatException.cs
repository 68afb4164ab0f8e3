/*
 * Exception for a setup file whose content is unusable. PosConfigurationReader throws it for
 * malformed XML, wrapping the XmlException, and for a missing mandatory sub-element. The
 * constructors follow the usual exception pattern, including the protected serialization one.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Albeno.Pos.Configuration
{
    public class PosConfigurationInvalidFileFormatException : PosConfigurationException
    {
        public PosConfigurationInvalidFileFormatException() : base()
        {
        }

        public PosConfigurationInvalidFileFormatException(string message) : base(message)
        {
        }

        public PosConfigurationInvalidFileFormatException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected PosConfigurationInvalidFileFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

/*
 * Defines the exception types for configuration errors: a general one, and a more specific one for
 * missing configuration that derives from it. Catching the general type therefore also catches the
 * missing case.
 */
using System;
using System.Runtime.Serialization;


namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// PosConfigurationException
    /// </summary>
    [Serializable]
    public class PosConfigurationException : ApplicationException
    {
        public PosConfigurationException() { }
        public PosConfigurationException(String message) : base(message) { }
        public PosConfigurationException(String message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// The protected serialization constructor lets this serializable exception be rebuilt from
        /// SerializationInfo when it is deserialized.
        /// </summary>
        protected PosConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// MissingPosConfigurationException
    /// </summary>
    [Serializable]
    public class MissingPosConfigurationException : PosConfigurationException
    {
        public MissingPosConfigurationException() { }
        public MissingPosConfigurationException(String message) : base(message) { }
        public MissingPosConfigurationException(String message, Exception innerException) : base(message, innerException) { }
        protected MissingPosConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

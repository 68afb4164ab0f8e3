using System;
using System.Runtime.Serialization;

namespace ESIR_API
{
    /// <summary>
    /// Represents an exception raised due to an incorrect configuration file format.
    /// </summary>
    [Serializable]
    public class EsirConfigurationInvalidFileFormatException : EsirConfigurationException
    {
        /// <summary>
        /// Initializes a new instance of the ESIR_API.EsirConfigurationInvalidFileFormatException class.
        /// </summary>
        public EsirConfigurationInvalidFileFormatException() { }

        /// <summary>
        /// Initializes a new instance of the ESIR_API.EsirConfigurationInvalidFileFormatException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public EsirConfigurationInvalidFileFormatException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the ESIR_API.EsirConfigurationInvalidFileFormatException class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public EsirConfigurationInvalidFileFormatException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the ESIR_API.EsirConfigurationInvalidFileFormatException class with serialized data.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object
        /// data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual 
        /// information about the source or destination.</param>
        protected EsirConfigurationInvalidFileFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { } 
    }
}

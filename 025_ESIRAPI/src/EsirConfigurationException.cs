using System;
using System.Runtime.Serialization;

namespace ESIR_API
{
    /// <summary>
    /// Represent exceptions raised due to a configuration error.
    /// </summary>
    [Serializable]
    public class EsirConfigurationException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the ESIR_API.EsirConfigurationException class.
        /// </summary>
        public EsirConfigurationException() { }

        /// <summary>
        /// Initializes a new instance of the ESIR_API.EsirConfigurationException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public EsirConfigurationException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the ESIR_API.EsirConfigurationException class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public EsirConfigurationException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the ESIR_API.EsirConfigurationException class with serialized data.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object
        /// data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
        protected EsirConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

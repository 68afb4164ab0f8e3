/*
 * Another PosException subtype whose constructors only forward to the base, so handlers can catch
 * it apart from sibling types.
 */
namespace Albeno.Pos.Devices
{
    using System;
    using System.Runtime.Serialization;

    internal class PosTerminalEcrApiException : PosException
    {
        public PosTerminalEcrApiException()
        {
        }

        public PosTerminalEcrApiException(string message) : base(message)
        {
        }

        public PosTerminalEcrApiException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// No fields are added, so deserialization relies wholly on the base.
        /// </summary>
        protected PosTerminalEcrApiException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

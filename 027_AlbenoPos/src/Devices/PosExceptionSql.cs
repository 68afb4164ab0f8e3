/*
 * Declares a PosException subtype that catch blocks can single out, with the usual four exception
 * constructors, each passing its arguments unchanged to the base.
 */
namespace Albeno.Pos.Devices
{
    using System;
    using System.Runtime.Serialization;

    internal class PosExceptionSql : PosException
    {
        public PosExceptionSql()
        {
        }

        public PosExceptionSql(string message) : base(message)
        {
        }

        public PosExceptionSql(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected PosExceptionSql(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

/*
 * A PosException subtype whose constructors pass their arguments unchanged to the matching base
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.Pos
{
    [Serializable]
    class PosInitializationException : PosException
    {
        public PosInitializationException()
        {
        }

        public PosInitializationException(string message)
            : base(message)
        {
        }

        public PosInitializationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Called during deserialization to rebuild the instance; its state is restored by the base
        /// constructor.
        /// </summary>
        protected PosInitializationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

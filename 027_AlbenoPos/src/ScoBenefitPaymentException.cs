/*
 * A PosException subtype that adds no members; each constructor forwards its arguments to the base
 * constructor of the same shape.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.Pos
{
    [Serializable]
    class ScoBenefitPaymentException : PosException
    {
        public ScoBenefitPaymentException()
        {
        }

        public ScoBenefitPaymentException(string message)
            : base(message)
        {
        }

        public ScoBenefitPaymentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the instance from serialized data through the base constructor.
        /// </summary>
        protected ScoBenefitPaymentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

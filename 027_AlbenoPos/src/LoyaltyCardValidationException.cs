/*
 * An ApplicationException that carries only a message, raised when a loyalty card fails
 * validation.
 */
using System;

namespace Albeno.Pos
{
    class LoyaltyCardValidationException :
        ApplicationException
    {
        public LoyaltyCardValidationException(string message)
            : base(message)
        {
        }
    }
}

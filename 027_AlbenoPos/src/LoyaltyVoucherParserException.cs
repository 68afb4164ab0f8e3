/*
 * Declares an ApplicationException subclass whose two constructors forward a message, and
 * optionally an inner exception, to the base class.
 */
using System;

namespace Albeno.Pos
{
    class LoyaltyVoucherParserException : ApplicationException
    {
        public LoyaltyVoucherParserException(string message)
            : base(message)
        { }
        public LoyaltyVoucherParserException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}

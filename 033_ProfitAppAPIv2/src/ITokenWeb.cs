/*
 * A bearer token and the local time until which it is treated as valid.
 */
using System;

namespace ProfitAppAPIv2
{
   public interface ITokenWeb
    {
        string TokenBuffer { get; set; }
        DateTime TokenDateValid { get; set; }
    }
}

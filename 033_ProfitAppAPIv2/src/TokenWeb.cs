/*
 * A new token is empty with TokenDateValid at DateTime.MinValue. TokenWebGenerator.Create logs in
 * for it because TokenBuffer is empty.
 */
using System;

namespace ProfitAppAPIv2
{
   public class TokenWeb: ITokenWeb
    {
        public TokenWeb() {
            TokenBuffer = string.Empty;
            TokenDateValid = DateTime.MinValue;
        }

        public string TokenBuffer
        {
            get;
            set;
           
        }
        public DateTime TokenDateValid
        {
            get;
            set;
           
        }
    }
}

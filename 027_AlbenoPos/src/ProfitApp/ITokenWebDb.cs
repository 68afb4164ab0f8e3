using System;
using System.Data.SqlClient;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Stores a token string and the time it stays valid, through getters, setters and reset
    /// methods. Both reset methods return a string.
    /// </summary>
    internal interface ITokenWebDb
    {
        DateTime GetDateTimeTokenValid();
        string GetStringToken();
        string ResetDateTimeTokenValid();
        string ResetStringToken();
        void SetDateTimeTokenValid(DateTime date);
        void SetStringToken(string token);
    }
}

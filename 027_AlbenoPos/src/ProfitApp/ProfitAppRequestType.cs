using System;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Serializable ProfitApp request kinds; None is 0, so it is the default value.
    /// </summary>
    [Serializable] 
    public enum ProfitAppRequestType
    { 
        None = 0,
        CashBack = 1,
        Payment = 2,
        Cancel = 3,
        TokenPostFirst = 4
    }
}

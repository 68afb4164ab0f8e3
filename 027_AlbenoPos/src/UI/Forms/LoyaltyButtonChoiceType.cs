using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Loyalty button choices: None, Loyalty, two ProfitApp modes and LifeStart, numbered 0 to 4.
    /// </summary>
    internal enum LoyaltyButtonChoiceType
    {
        None = 0,
        Loyalty = 1,
        ProfitAppCashBack = 2,
        ProfitAppPayment = 3,
        LifeStart = 4
    }
}

using System.Windows.Forms;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Asks, over an owner window, which cash-back path to take: None, Loyalty or Profitapp, with
    /// None equal to 0.
    /// </summary>
    internal enum LoyaltyCashBacksResults
    { 
        None = 0,
        Loyalty = 1,
        Profitapp = 2
    }

    internal interface ILoyaltyCashBacks
    {
        LoyaltyCashBacksResults Results(IWin32Window owner);
    }
}

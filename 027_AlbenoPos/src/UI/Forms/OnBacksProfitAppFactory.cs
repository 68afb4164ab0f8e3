/*
 * Chooses the refund payment split. The ProfitApp split is used only when a response exists, the
 * sector has a ProfitApp, the request was a payment and its amount is nonzero; otherwise a
 * cash-only split is used.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;

namespace Albeno.Pos.UI.Forms 
{
    class OnBacksProfitAppFactory
    {
        internal IOnBacksPaymentCollection Creator(ProfitAppResponseOnBacks profitAppResponseOnBacks, decimal totalOrigin, Host host)
        {
            // With ||, a null response short-circuits before any of its properties are read.
            if (profitAppResponseOnBacks == null ||
                host.User.Point.Sector.ProfitApp == null ||
                profitAppResponseOnBacks.AppRequestType != ProfitAppRequestType.Payment ||
                profitAppResponseOnBacks.ProfitAppAmount == 0)
            {
                return new OnBacksProfitAppNull(host);
            }
            return new OnBacksProfitApp(profitAppResponseOnBacks, totalOrigin, host);
        }
    }
}

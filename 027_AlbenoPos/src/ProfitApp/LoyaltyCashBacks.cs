/*
 * Settles a conflict when both loyalty and a ProfitApp request are active on the same receipt by
 * asking the cashier to pick one. Results shows a modal Permit dialog only in that case and maps
 * the answer to a LoyaltyCashBacksResults value; in every other case it returns None without
 * showing any UI.
 */
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.UI;
using ProfitAppAPIv2;

namespace Albeno.Pos.ProfitApp
{
    internal class LoyaltyCashBacks : ILoyaltyCashBacks
    {
        bool loyalty;
        ProfitAppRequestType profitAppTransType;

        internal LoyaltyCashBacks(bool loyalty, ProfitAppRequestType profitAppTransType)
        {
            this.loyalty = loyalty;
            this.profitAppTransType = profitAppTransType;
        }

        public LoyaltyCashBacksResults Results(IWin32Window owner)
        {
            // ProfitAppRequestType.None means no ProfitApp request, so loyalty alone, ProfitApp
            // alone or neither all return None.
            if (this.loyalty == true && this.profitAppTransType != ProfitAppRequestType.None)
            {
                Logger.Log.InfoFormat("LoyaltyCashBacks; raising dialog form >> Opcije PROFITAPP i LOYALTY ne mogu se koristiti na istom racunu");
                var dialogProfitAppLoyalty = new Permit("Opcije PROFITAPP i LOYALTY ne mogu se koristiti na istom računu", "Izaberite jednu od opcija.", true);
                dialogProfitAppLoyalty.CustomButtonText(920, 421);
                dialogProfitAppLoyalty.StartPosition = FormStartPosition.CenterScreen;
                dialogProfitAppLoyalty.ShowDialog(owner);
                // Only Ok picks loyalty; any other dialog result, including closing the dialog
                // another way, keeps ProfitApp.
                if (dialogProfitAppLoyalty.Result == ThreeStateResultType.Ok)
                {
                    Logger.Log.InfoFormat("LoyaltyCashBacks; return LoyaltyCashBacksResults.Loyalty");
                    return LoyaltyCashBacksResults.Loyalty;
                }
                else
                {
                    Logger.Log.InfoFormat("LoyaltyCashBacks; return LoyaltyCashBacksResults.Profitapp");
                    return LoyaltyCashBacksResults.Profitapp;
                }
            }
            Logger.Log.InfoFormat("LoyaltyCashBacks; return LoyaltyCashBacksResults.None");
            return LoyaltyCashBacksResults.None;
        }
    }
}

/*
 * Picks the buyer-ID choice strategy. The interactive dialog is used only for a TmSrb fiscal
 * device whose point has EnableBuyerIdSelector set; otherwise the fixed default is used.
 */
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    class BuyersIdButtonChoiceResulter
    {
        internal IBuyersIdButtonChoiceResult Create(Host host, IWin32Window owner, IFiscal fiscal)
        {
            if (fiscal is TmSrb && host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableBuyerIdSelector))
            {
                return new BuyersIdButtonChoiceResult(owner);
            }
            return new BuyersIdButtonChoiceDefault();
        }
    }
}

/*
 * Returns a TelmeTec QRData object for super card handling.
 */
using System.Windows.Forms;

using Albeno.Pos.UI.Forms;

using IxdaTia;

namespace Albeno.Pos
{
    internal interface ILoyaltyCardDataRetrieve
    {
        IxdaTia.TelmeTec.QRData QrDataSuperCardManage();
    }
}

/*
 * Maps a list of barcode strings to BarCodeDiscountOnLine entries in one call.
 */
using System.Collections.Generic;

using IxdaTia;

using Albeno.Pos.Hosts;

using Albeno.Pos.UI.Forms;
using System.Windows.Forms;

using Albeno.Pos.Discounts;

namespace Albeno.Pos.LoyaltyWeb
{
    interface IModifierAcceptorOnLineAuthorization
    {
        IList<BarCodeDiscountOnLine> BarCodesDiscountOnLine(IList<string> barcodeList);
    }
}

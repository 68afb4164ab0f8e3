/*
 * Declares a prompt for a manual bill discount at a given percent, and a super card input dialog
 * that exposes its buffer, its shown result and its result text.
 */
using System;
using System.Windows.Forms;

using Albeno.Pos.Configuration;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    internal interface IManualBillDiscountPerformer
    {
        Boolean AskForManualBillDiscount(Decimal discountPercent);
    }

    internal interface IOnSuperCardInputDialog
    {
        Base Buffer { get; }
        DialogResult OnShowDialog(IWin32Window owner);
        String DialogResultText { get; }
    }
}

/*
 * Shows a modal choice dialog, owned by the given window, that offers the Default and Manual
 * buyer-ID options, and returns the option held by the dialog after it closes.
 */
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;
using System.Collections.Generic;
using Albeno.Pos.Hosts;

using StaticItemType = Albeno.Pos.Hosts.StaticItemType;

namespace Albeno.Pos.Devices
{
    class BuyersIdButtonChoiceResult : IBuyersIdButtonChoiceResult
    {
        IWin32Window owner;
        internal BuyersIdButtonChoiceResult(IWin32Window owner)
        {
            this.owner = owner;
        }
        #region IBuyersIdButtonChoiceResult Members

        public CashAccountBuyersIdButtonChoiceType ButtonChoiceType()
        {
            // Each offered choice type is mapped to its button caption, and only these two entries
            // are offered.
            Dictionary<CashAccountBuyersIdButtonChoiceType, string> dictionary2 = new Dictionary<CashAccountBuyersIdButtonChoiceType, string>();
            dictionary2.Add(CashAccountBuyersIdButtonChoiceType.Default, "UNOS PIB (ili JBKJS)");
            dictionary2.Add(CashAccountBuyersIdButtonChoiceType.Manual, "OSTALE OPCIJE");
            // Starts as None; the method returns whatever the dialog's Result holds once
            // ShowDialog returns.
            CashAccountBuyersIdButtonChoiceType result = CashAccountBuyersIdButtonChoiceType.None;
            // The using block disposes the dialog only after ShowDialog has returned, so Result is
            // read before disposal.
            using (CashAccountBuyersIdButtonChoice _CashAccountBuyersIdButtonChoice = new CashAccountBuyersIdButtonChoice(dictionary2, 940))
            {
                _CashAccountBuyersIdButtonChoice.ShowDialog(owner);
                result = _CashAccountBuyersIdButtonChoice.Result;
            }
            return result;
        }

        #endregion
    }
}

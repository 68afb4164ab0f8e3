/*
 * Asks the cashier, through a two-button choice dialog, how the buyer will be identified. It
 * returns the matching fiscal string helper: either a manual-entry parameter, or one built from a
 * tax number that also gets the host.
 */
using System;
using System.Collections.Generic;

using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices;

namespace Albeno.Pos.LoyaltyWeb
{
    class CashAccountBuyersIdFactory
    {
        internal static IReceiptFiscalStringHelper CreateStringHelper(Master owner, Host host)
        {
            Dictionary<CashAccountBuyersIdButtonChoiceType, String> d = new Dictionary<CashAccountBuyersIdButtonChoiceType, String>();
            d.Add(CashAccountBuyersIdButtonChoiceType.Default, "UNOS PIB (ili JBKJS)");
            d.Add(CashAccountBuyersIdButtonChoiceType.Manual, "OSTALE OPCIJE");
            CashAccountBuyersIdButtonChoiceType result = CashAccountBuyersIdButtonChoiceType.None;
            using (CashAccountBuyersIdButtonChoice choice = new CashAccountBuyersIdButtonChoice(d, 940))
            {
                choice.ShowDialog(owner);
                result = choice.Result;
            }
            // Only the Manual button leads to manual entry. Default, or a dialog closed with the
            // result still None, falls through to the tax-number helper.
            if (result == CashAccountBuyersIdButtonChoiceType.Manual)
            { 
                return new ReceiptFiscalParameterManual(owner);
            }
            return new ReceiptFiscalParameterPib(owner, host);
        }
    }
}

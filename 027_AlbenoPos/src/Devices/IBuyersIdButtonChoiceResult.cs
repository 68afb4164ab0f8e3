/*
 * Reports which buyer-id button was chosen, as a CashAccountBuyersIdButtonChoiceType from the UI
 * forms namespace.
 */
using System.Data.SqlClient;

using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    internal interface IBuyersIdButtonChoiceResult
    {
        Albeno.Pos.UI.Forms.CashAccountBuyersIdButtonChoiceType ButtonChoiceType();
    }
}

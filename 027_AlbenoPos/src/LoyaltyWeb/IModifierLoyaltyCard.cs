/*
 * CheckLoyaltyCardActive takes an ILoyaltyCardValidator and an owner window, and returns nothing.
 */
using System.CodeDom.Compiler;
using System.Web.Services;
using Albeno.Pos.Configuration;
using System.Windows.Forms;

using IxdaTia;

using Albeno.Pos.Devices;

using Albeno.Pos.Hosts;

using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.LoyaltyWeb;
    internal interface IModifierLoyaltyCard
    {
        void CheckLoyaltyCardActive(ILoyaltyCardValidator identifier, IWin32Window owner);
    }

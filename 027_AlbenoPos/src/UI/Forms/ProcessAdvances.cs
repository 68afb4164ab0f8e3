/*
 * Starts advance fiscalization by asking whether to register or void advances and letting the user
 * pick a partner. It then fetches that partner's advances for the user's unit and sector from
 * host.Server and opens AdvanceFiscals on them. It returns the server error if the fetch fails,
 * and null otherwise, including after every cancel.
 */
using System;
using System.Windows.Forms;

using Albeno.Pos.Hosts;
using static Albeno.Pos.Search;
using Albeno.Pos.Formats;

using ESIR_API;
using ESIR_API.Fiscals;
using IServer = ESIR_API.Hosts.IServer;

namespace Albeno.Pos.UI.Forms
{
    internal class ProcessAdvances
    {
        private Master owner;
        private Host host;

        private ESIR_API.Hosts.IServer server;

        internal ProcessAdvances(Master owner, Host host, ESIR_API.Hosts.IServer server)
        {
            this.owner = owner;
            this.host = host;

            this.server = server;
        }

        internal Errors Execute()
        {
            Permit permit = new Permit("Fiskalizacija avansa", "Izaberite opciju", true);
            permit.CustomButtonText(909, 915);
            permit.EnableSpecial(632);
            permit.StartPosition = FormStartPosition.CenterScreen;
            permit.ShowDialog(owner);
            permit.BringToFront();

            // Special cancels; Cancel (the second button, 915) selects voiding; any other answer, Ok included, selects
            // registration.
            ThreeStateResultType answer = permit.Result;
            ProcessAdvancesType type = ProcessAdvancesType.Fiscalize;
            if (answer == ThreeStateResultType.Cancel)
            {
                type = ProcessAdvancesType.Void;
            }
            if (answer == ThreeStateResultType.Special) { return null; }

            Errors errors = null;

            ResultCollection results = new ResultCollection();
            using (Partners partners = new Partners(host, owner, false))
            {
                partners.ShowDialog(owner);
                // Cancelling the partner picker ends before the server is contacted.
                if (partners.ResultStatus == Partners.ResultStatusType.Cancel) { return null; }

                errors = host.Server.AdvancesFiscals(results, (int)host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang, (int)host.User.Point.Sector.Ptr, partners.Result.Ptr, type);
            }
            if (errors != null) { return errors; }

            // An empty result opens no form and still returns null.
            if (results.Count > 0)
                using (AdvanceFiscals advanceFiscals = new AdvanceFiscals(results, host, type, server))
                    advanceFiscals.ShowDialog(owner);

            return null;
        }
    }
}

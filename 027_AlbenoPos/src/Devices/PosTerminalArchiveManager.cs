/*
 * Guards the archive of card-terminal transactions and close-day reports with a user right, then
 * opens the archive choice dialog. The resulting cashier id only decides whether the archive
 * opens, and the stored IFiscal is passed on to it.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    class PosTerminalArchiveManager : IPosTerminalArchiveManager
    {
        private readonly Host host;
        private readonly IFiscal fiscal;
        
        internal PosTerminalArchiveManager(Host host, IFiscal fiscal)
        {
            this.host = host;
            this.fiscal = fiscal;
        }

        /// <summary>
        /// There are three outcomes: if the right is present and true, the logged user's Ptr is
        /// used; if it is present but false, the Rights form asks another user to authorize and its
        /// Result is taken; if it is absent, the id stays 0. Any id of 0 or below stops with a log
        /// line and an alert.
        /// </summary>
        public void Manager(IWin32Window owner)
        {
            int fk_Kasir = 0;
            if (host.User.Rights.Contains(Rights.RightOnPrintPosTransactionAndCloseDayCopy))
            {
                if ((bool)host.User.Rights[Rights.RightOnPrintPosTransactionAndCloseDayCopy])
                {
                    fk_Kasir = host.User.Ptr;
                }
                else
                {
                    var form = new Albeno.Pos.UI.Forms.Rights(host, Rights.RightOnPrintPosTransactionAndCloseDayCopy,
                        "Štampa realizovanih POS transakcija, zaključaka prometa?");
                    form.ShowDialog(owner);
                    fk_Kasir = form.Result;
                }
            }
            if (fk_Kasir <= 0)
            {
                Logger.Log.Info("PosTerminalArchiveManager.Manager fk_Kasir <= 0. Rights are missing.");
                MessageAlert.Show(owner, "Nemate pravo štampe realizovanih POS transakcija i zaključaka prometa.");
                return;
            }

            PosTransactionArchive pta = new PosTransactionArchive();
            pta.Choice(host, owner, fiscal);
        }
    }
}

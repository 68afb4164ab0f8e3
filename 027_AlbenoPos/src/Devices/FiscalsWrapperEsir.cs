/*
 * Gives the report and duplicate actions their ESIR behaviour. Diagnostics open an information
 * dialog, and the sold-items and records actions only show a message. A duplicate opens the
 * journal window for the server after a rights check. FiscalsWrapperFactory picks this wrapper
 * when the fiscal device is a TmSrb.
 */
using ESIR_API.Hosts;
using Albeno.Pos.Hosts;
using System.Windows.Forms;
using Host = Albeno.Pos.Hosts.Host;
using IServer = ESIR_API.Hosts.IServer;

namespace Albeno.Pos.Devices
{
    class FiscalsWrapperEsir : IFiscalsWrapper
    {
        IServer server;

        internal FiscalsWrapperEsir(IServer server)
        {
            this.server = server;
        }

        public void OnPrintDiagnostic(IWin32Window owner)
        {
            using (UI.Forms.EsirInfo frm = new UI.Forms.EsirInfo())
            {
                frm.ShowDialog(owner);
            }
        }

        public void OnSolds(IWin32Window owner)
        {            
            UI.Forms.Message.Show(owner, UI.Strings.List[2], UI.Strings.List[222], null);           
        }

        public void OnRecords(IWin32Window owner)
        {          
            UI.Forms.Message.Show(owner, UI.Strings.List[2], UI.Strings.List[222], null);
        }

        public int OnDiagnosticPtr
        {
            get { return 905; }
        }

        /// <summary>
        /// Right 32 decides access. If the user holds it as true, their own Ptr is used. If it is
        /// present but false, a Rights dialog asks for authorization and its Result is used. If it
        /// is absent, ptr stays 0. The else belongs to the inner if.
        /// </summary>
        public void OnDuplicate(IWin32Window owner, string hostIp, Host host)
        {            
            int ptr = 0;
            if (host.User.Rights.Contains(32))
                if ((bool)host.User.Rights[32])
                    ptr = host.User.Ptr;
                else
                {                    
                    UI.Forms.Rights frmRights = new UI.Forms.Rights(host, 32, "Pregled i štampa kopije žurnala?");
                    frmRights.ShowDialog(owner);
                    ptr = frmRights.Result;
                }
            // Any ptr of zero or below, whether from a missing right or a refused dialog, shows an
            // alert and stops before the journal opens.
            if (ptr <= 0)
            {
                Logger.Log.Info("PosTerminalManager.Manager type == PosTerminalButtonChoiceType.RightOnPrintJournalcopy. fk_Kasir <= 0");
                UI.Forms.MessageAlert.Show(owner, "Nemate pravo pregleda i kopije žurnala");
                return;
            }

            using (UI.Forms.Journal frmJournal = new UI.Forms.Journal(host, server))
            {                
                frmJournal.ShowDialog(owner);
            }
        }

        public int OnReportXPtr
        {
            get { return 541; }
        }

        public int OnReportZPtr
        {
            get { return 533; }
        }
    }
}

/*
 * Reprints stored card-terminal close-day reports for the date and terminal chosen in
 * logParameters. Headers are loaded through the host, then each header's details. A terminal
 * object is built from the first record's protocol, and every record is printed as a non-fiscal
 * slip while a wait box stays on screen.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    class PrintSlipCloseDayLog
    {
        private readonly IFiscal fiscal;
        private readonly Host host;
        private readonly IWin32Window owner;
        private readonly PosTransactionPrintLogParameters logParameters;

        internal PrintSlipCloseDayLog(Host host, IFiscal fiscal, IWin32Window owner, PosTransactionPrintLogParameters logParameters)
        {
            this.host = host;
            this.fiscal = fiscal;
            this.owner = owner;
            this.logParameters = logParameters;
        }

        internal Errors Print()
        {
            IPosTerminal currentPosTerminal = null;
            Wait w = Wait.Show("OBRADA U TOKU, MOLIM SAČEKAJTE...");
            List<AuthorizationReponse> data = VratiAuthorizationReponse();
            // With no records, the wait box is closed and an Errors message is returned instead of
            // printing.
            if (data.Count == 0)
            {
                w.Hide();
                w.Close();   
                return new Errors("Nema podataka o zaključku dana za izabrani datum i TID.");    
            }
            foreach (var item in data)
            {
                // The terminal is built once, from the first record's ECRProtocolType, and reused
                // for the rest, while the print manager and the slip object are new for each
                // record.
                if (currentPosTerminal == null)
                {
                    currentPosTerminal = PosTerminalConfigurationDummy.CreateConfiguration(item.ECRProtocolType, host);
                }
                var manager = new PosTerminalNonFiscalPrintManagerFactory().
                    Create(currentPosTerminal, owner, fiscal, "Platne kartice - kraj dana");

                var nonFiscalPrints = new NonFiscalPrintBullCloseDay(host, item, GetCurrency(), true);
                manager.Print(nonFiscalPrints, 1);
            }
            w.Hide();
            w.Close();
            return null;
        }

        /// <summary>
        /// Currency is chosen by the fiscal device's type: NCR7199 gives EUR, TmSrb gives RSD, and
        /// any other device gives a single space.
        /// </summary>
        private string GetCurrency()
        {
            if (fiscal is Albeno.Pos.Devices.ThermalPrinter.NCR7199)
            {
                return "EUR";
            }

            if (fiscal is TmSrb)
            {
                return "RSD";
            }

            return " ";
        }
        
        private List<AuthorizationReponse> VratiAuthorizationReponse()
        {
            var data = new List<AuthorizationReponse>();
            host.GetPosCloseDayHeaderLog(logParameters, data);
            foreach (var item in data)
            {
                host.GetPosCloseDayDetailsLog(item);
            }
            return data;
        }
    }
}

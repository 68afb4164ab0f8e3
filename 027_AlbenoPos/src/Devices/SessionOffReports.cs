/*
 * Prints an X report on the fiscal device while a wait window is shown. Any exception is logged
 * and turned into an Errors result.
 */
using System;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI;

namespace Albeno.Pos.Devices
{
    class SessionOffReports : ISessionOffReports
    {
        private IFiscal fiscal;

        internal SessionOffReports(IFiscal fiscal)
        {
            this.fiscal = fiscal;
        }

        public Errors OnXReport()
        {
            Errors error;
            Wait wait = Wait.Show(Strings.List[63]);
            try
            {
                error = fiscal.PrintXReport(true);
            }
            catch (Exception ex)
            {
                error = new Errors(ex.Message);
                Logger.Log.Error("Albeno.Pos.UI.Forms.Reports.OnXReport()", ex);
            }

            // Reached on both paths because the exception is caught above, so the wait window
            // always closes.
            wait.Close();
            return error;
        }

        public string MessageInfo
        {
            get { return "STANJE PAZARA JE PUŠTENO NA ŠTAMPU" + Environment.NewLine; }
        }
    }
}

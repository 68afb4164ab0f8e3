/*
 * Connects a generic IFiscal device to the report and duplicate actions the UI triggers. The
 * diagnostic, sold-items and records reports share one pattern. Each asks for permission, shows a
 * wait form and calls the device. Any thrown exception is turned into an Errors value and logged,
 * then the wait form closes and a message box shows the error if there is one. The pointer
 * properties return fixed values that differ from those of the ESIR wrapper.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    class FiscalsWrapperBase : IFiscalsWrapper
    {

        private IFiscal fiscal;
        internal FiscalsWrapperBase(IFiscal fiscal)
        {
            this.fiscal = fiscal;
        }

        public void OnPrintDiagnostic(IWin32Window owner)
        {            
            // Nothing is printed unless the permission dialog returns true.
            if (UI.Forms.Permit.Show(owner, UI.Strings.List[65], UI.Strings.List[61]))
            {
                Errors error;
                UI.Forms.Wait wait = UI.Forms.Wait.Show(UI.Strings.List[63]);
                // Exceptions are converted to Errors so that returned and thrown failures reach
                // the same message box. The wait form is closed in both cases, before the message
                // appears.
                try
                {
                    error = fiscal.PrintDiagnosticReport();
                }
                catch (Exception error0)
                {
                    error = new Errors(error0.Message);
                    Logger.Log.Error("Albeno.Pos.UI.Forms.Reports.OnDiagnostic()", error0);
                }
                wait.Close();

                if (error != null)
                {
                    UI.Forms.Message.Show(owner, UI.Strings.List[0], UI.Strings.List[64], error.Message);
                }
            }
        }

        public void OnSolds(IWin32Window owner)
        {
            if (UI.Forms.Permit.Show(owner, UI.Strings.List[65], UI.Strings.List[59]))
            {
                Errors error;
                UI.Forms.Wait wait = UI.Forms.Wait.Show(UI.Strings.List[63]);
                try
                {
                    // Calls the same device report as OnRecords, but with false instead of true.
                    error = fiscal.PrintTradeItemsReport(false);
                }
                catch (Exception error0)
                {
                    error = new Errors(error0.Message);
                    Logger.Log.Error("Albeno.Pos.UI.Forms.Reports.OnSolds()", error0);
                }
                wait.Close();

                if (error != null)
                {
                    UI.Forms.Message.Show(owner, UI.Strings.List[0], UI.Strings.List[64], error.Message);
                }
            }
        }

        public void OnRecords(IWin32Window owner)
        {
            if (UI.Forms.Permit.Show(owner, UI.Strings.List[65], UI.Strings.List[60]))
            {
                Errors error;
                UI.Forms.Wait wait = UI.Forms.Wait.Show(UI.Strings.List[63]);
                try
                {
                    error = fiscal.PrintTradeItemsReport(true);
                }
                catch (Exception error0)
                {
                    error = new Errors(error0.Message);
                    Logger.Log.Error("Albeno.Pos.UI.Forms.Reports.OnRecords()", error0);
                }
                wait.Close();

                if (error != null)
                {
                    UI.Forms.Message.Show(owner, UI.Strings.List[0], UI.Strings.List[64], error.Message);
                }
            }
        }

        /// <summary>
        /// Acts only when the device reports FlagDuplicate. No wait form is shown, and exceptions
        /// from Duplicate are not caught here, so they reach the caller.
        /// </summary>
        public void OnDuplicate(IWin32Window owner, string hostIp, Host host)
        {           
            if (fiscal.FlagDuplicate)
            {
                Errors error = fiscal.Duplicate();
                if (error != null)
                {
                    UI.Forms.Message.Show(owner, UI.Strings.List[0], UI.Strings.List[32], error.Message);
                }
            }
        }

        public int OnDiagnosticPtr
        {
            get { return 61; }
        }

        public int OnReportXPtr
        {
            get { return 57; }
        }

        public int OnReportZPtr
        {
            get { return 58; }
        }
    }
}

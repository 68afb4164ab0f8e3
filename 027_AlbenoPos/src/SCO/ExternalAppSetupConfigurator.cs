/*
 * Starts an external application from a configured path and embeds its main window in a given
 * parent window. Activated only checks that a path was configured. Validation checks that the file
 * exists and refuses if a process with the same file name is already running. It then starts the
 * process behind a wait dialog, waits for its main window and reparents it through
 * MasterExternHandler. Validation returns null on success; otherwise it returns an Errors holding
 * a text from the injected IExternalAppSetup, so one flow serves both message sets.
 */
using Albeno.Pos.UI.Forms;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Albeno.Pos.SCO
{
    internal class ExternalAppSetupConfigurator : IExternalAppConfigurator
    {
        private readonly IntPtr hWndNewParent;
        private readonly IExternalAppSetup externalAppSetup;
        private readonly string fullPath;

        internal ExternalAppSetupConfigurator(
            IntPtr hWndNewParent,
            string fullPath,
            IExternalAppSetup externalAppSetup)
        {
            this.hWndNewParent = hWndNewParent;
            this.fullPath = fullPath;
            this.externalAppSetup = externalAppSetup;
        }

        public bool Activated()
        {
            if (string.IsNullOrEmpty(fullPath))
            { return false; }

            return true;
        }

        public Errors Validation()
        {

            if (!File.Exists(fullPath))
            {
                OnLogger.OnErrorLog(string.Format("{0}: {1}",
                    externalAppSetup.PathDoesNotExists, fullPath));
                return new Errors(externalAppSetup.PathDoesNotExists);
            }

            string fileNameWithOutExt = Path.GetFileNameWithoutExtension(fullPath);

            // Processes are matched by executable name without its extension, so any running
            // process with that name counts, whoever started it.
            Process[] clientProcess = Process.GetProcessesByName(fileNameWithOutExt);

            if (clientProcess.Length > 0)
            {
                OnLogger.OnInfoLog(externalAppSetup.ProcessAlreadyRunning);
                return new Errors(externalAppSetup.ProcessAlreadyRunning);
            }

            Wait w = Wait.Show(externalAppSetup.ProcessStartingWait);

            try
            {
                //pokretanje usluznog programa
                Process app = Process.Start(fullPath);

                app.WaitForInputIdle();

                // Polls every 100 ms for up to 30 s; a process that ends or shows no main window by
                // then is reported as a start error.
                int polls = 0;
                while (app.MainWindowHandle == IntPtr.Zero)
                {
                    if (app.HasExited || ++polls > 300)
                    {
                        throw new TimeoutException(externalAppSetup.ProcessStartingError);
                    }
                    Thread.Sleep(100);
                    app.Refresh();
                }

                MasterExternHandler.SetParentHandle(app.MainWindowHandle, hWndNewParent);

                OnLogger.OnInfoLog(externalAppSetup.ProcessRunningOk);

                // The wait dialog is closed on both paths: any throw above, including the timeout,
                // lands in the catch, which closes it too.
                w.Close();

                return null;
            }
            catch (Exception ex)
            {
                w.Close();
                OnLogger.OnDebugLog(externalAppSetup.ProcessStartingError, ex);
                return new Errors(externalAppSetup.ProcessStartingError);
            }

        }

        public int IdButton
        { get { return externalAppSetup.IdButton; } }
    }
}

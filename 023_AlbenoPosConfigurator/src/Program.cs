/*
 * Entry point of the Windows Forms program. It loads the log4net configuration, logs the entry
 * assembly name and runtime version, sets up visual styles and runs the Master form only when
 * Master.Start allows it. Any exception thrown during this setup or while the form runs is logged
 * as fatal, and the program then ends.
 */
namespace Albeno.Pos.Configurator {
    #region Using Directives

    using System;
    using System.Reflection;
    using System.Windows.Forms;
    using log4net.Config;

    using Albeno.Pos.Configurator.UI.Forms;

    #endregion

    internal static class Program {
        [STAThread]
        static void Main(string[] args) {
            try {
                // Must run before the first log call, or the logger has no appenders configured.
                XmlConfigurator.Configure();

                if (Logger.Log.IsInfoEnabled) {
                    // ImageRuntimeVersion is the CLR version the entry assembly was built against;
                    // the assembly's own version is part of FullName.
                    Logger.Log.InfoFormat("Executing program {0} version {1}.",
                        Assembly.GetEntryAssembly().FullName, Assembly.GetEntryAssembly().ImageRuntimeVersion);
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                Master master = new Master();

                // The form only runs when Start returns true. The first argument turns on a mode
                // only when it is exactly "/albeno", which is case-sensitive.
                if(master.Start(args.Length > 0 && args[0].Equals("/albeno"))) {
                    Application.DoEvents();
                    Application.Run(master);
                }


            } catch (Exception ex) {
                Logger.Log.Fatal("Exception has been caught during setup program execution.", ex);
            }
        }
    }
}

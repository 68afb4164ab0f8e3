/*
 * Starts the point-of-sale application as a single instance. It takes a named mutex and, when the
 * SCO ports are valid, ends other processes with the same name. It then sets up visual styles and
 * logging, starts the master form and runs its message loop. The taskbar and cursor are hidden
 * only after the master starts. They are shown again when Main finishes, and the exit handler also
 * shows the taskbar before ending the process.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Albeno.Pos.SCO;
using System.Threading;
using Albeno.Pos.Configuration;
using Albeno.Pos.UI.Forms;
using Cursor = System.Windows.Forms.Cursor;

namespace Albeno.Pos
{
    static class Program
    {
        //allows only one instance of the program
        static System.Threading.Mutex singleton = new System.Threading.Mutex(true, "Albeno.Pos.exe");                            
                
        [STAThread]
        static void Main()
        {
            #region Allows only InitialApp ONE INSTANCE
            // The mutex was created with initial ownership, so in the first instance this
            // zero-timeout wait succeeds at once; while another process holds the name it fails
            // immediately and this process exits with code zero.
            if (!singleton.WaitOne(TimeSpan.Zero, true))   //if could not get the mutex: quit immediately
            {
                Logger.Log.InfoFormat("Executing program {0} version {1}...double instance failed!!!", System.Reflection.Assembly.GetEntryAssembly().FullName, System.Reflection.Assembly.GetEntryAssembly().ImageRuntimeVersion);
                Environment.Exit(0);    //quit with code 0 (good)            
            }
            #endregion
            
            IPosConfiguration posConfiguration = new PosConfigurationManagerFactory().Create().Get();
            // Other processes are ended only when an SCO section exists and each of the four ports
            // lies in 1..65095; a cancel port of 0, for example, skips this loop entirely.
            if (posConfiguration.Sco != null &&
              posConfiguration.Sco.PortScoMain >= 1 && posConfiguration.Sco.PortScoMain <= 65095 &&
              posConfiguration.Sco.PortScoCancel >= 1 && posConfiguration.Sco.PortScoCancel <= 65095 &&
              posConfiguration.Sco.PortScoPosEvents >= 1 && posConfiguration.Sco.PortScoPosEvents <= 65095 &&
              posConfiguration.Sco.PortScoCancelPosEvents >= 1 && posConfiguration.Sco.PortScoCancelPosEvents <= 65095)
            {
                int pid = Process.GetCurrentProcess().Id;                

                // kill old zombies :-)
                Process[] processes = Process.GetProcessesByName("Albeno.Pos");
                foreach (Process p in processes)
                {
                    // The own process id is excluded so the running instance is not killed, and
                    // WaitForExit blocks until each killed process is gone.
                    if (p.Id != pid)
                    {
                        p.Kill();
                        p.WaitForExit();
                    }
                }
            }
            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            // Attached before the master form runs, so the taskbar is restored on any shutdown
            // that raises this event.
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

            log4net.Config.XmlConfigurator.Configure();
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Executing program {0} version {1}.", System.Reflection.Assembly.GetEntryAssembly().FullName, System.Reflection.Assembly.GetEntryAssembly().ImageRuntimeVersion);

            // When Start returns false, the message loop never runs and control goes straight to
            // restoring the cursor and taskbar.
            Master master = new Master(posConfiguration);
            if (master.Start())
            {
                // should we show the taskbar i.e. windows menu
                if (1 != Setup.Get("pos.taskbar", 0))
                    SCO.Taskbar.Hide();

                // should we show the cursor to to the client
                if (Setup.Get("pos.cursor", 0) == 0)
                    Cursor.Hide();



                // set the language to en-US for input
                foreach (InputLanguage crt in InputLanguage.InstalledInputLanguages)
                {
                    if (crt.Culture.LCID == 1033)
                    {
                        InputLanguage.CurrentInputLanguage = crt;
                        break;
                    }
                }
                // run the main form in the application
                try
                {
                    // An exception escaping the message loop is logged as fatal and not rethrown,
                    // so the restore steps below still run.
                    Application.Run(master);
                }
                catch (Exception e)
                {
                    Logger.Log.Fatal("Exception has been thrown.", e);
                }

            }
            Cursor.Show();
            SCO.Taskbar.Show();

            
        }
        

        /// b<summary>
        /// When application is closed, shows the taskbar and exits the process
        /// </summary>        
        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            SCO.Taskbar.Show();
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Application_ApplicationExit invoked: program is closing");

            try
            {                
                // ExitThread ends this thread's message loop, then Environment.Exit ends the
                // process with code zero; an exception here is only logged.
                Application.ExitThread();
                Environment.Exit(0);
            }
            catch(Exception ex)
            {
                if (Logger.Log.IsInfoEnabled)
                    Logger.Log.InfoFormat("Application_ApplicationExit Exception: info={0}",ex.Message);
            }
        }

    }
}

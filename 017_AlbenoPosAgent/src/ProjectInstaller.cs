/*
 * Installs a Windows service that runs as LocalSystem, starts automatically and depends on another
 * service, using installers wired up in InitializeComponent. Install first tries to stop the
 * existing service of the same name and then uninstall it, finding the old executable through the
 * registry ImagePath value. ServiceInstallationException from that cleanup is swallowed so the new
 * install still runs. Commit starts the service once registration is done. The static helpers
 * share no state, and each turns platform exceptions into ServiceInstallationException.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Albeno.Pos.Agent
{
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Stays null in the shown code, so Dispose skips it.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.ServiceProcess.ServiceProcessInstaller installerProcess;
        /// <summary>
        /// Its ServiceName is also read by Install and Commit, so the name set in
        /// InitializeComponent is the one stopped, uninstalled and started.
        /// </summary>
        private System.ServiceProcess.ServiceInstaller installerService;

        public ProjectInstaller()
        {
            // This call is required by the Designer.
            InitializeComponent();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.installerProcess= new System.ServiceProcess.ServiceProcessInstaller();
            this.installerService= new System.ServiceProcess.ServiceInstaller();

            // 
            // installerProcess
            // 
            this.installerProcess.Account= System.ServiceProcess.ServiceAccount.LocalSystem;
            this.installerProcess.Password= null;
            this.installerProcess.Username= null;

            // 
            // installerService
            // 
            this.installerService.ServiceName = "Albeno Pos Agent";
            this.installerService.ServicesDependedOn = new string[] {"TCP/IP Protocol Driver"};
            this.installerService.StartType= System.ServiceProcess.ServiceStartMode.Automatic;

            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] 
                { this.installerProcess, this.installerService});
        }
        #endregion

        protected override void Dispose(bool disposing)
		{
			if (disposing &&  components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

        /// <summary>
        /// Installation step.
        /// </summary>
        /// <param name="stateSaver"></param>
        public override void Install(IDictionary stateSaver)
        {
            // On a first install no service exists, so reading Status throws
            // InvalidOperationException; StopService wraps it, the empty catch takes it, and
            // UninstallService is skipped.
            try
            {
                // try to stop service if installed
                StopService(this.installerService.ServiceName);

                // uninstall old service if any
                UninstallService(this.installerService.ServiceName);
            }
            catch (ServiceInstallationException )
            {
            }

            // Runs the process and service installers added in InitializeComponent, which register
            // the new service.
            base.Install(stateSaver);
        }

        /// <summary>
        /// Commits the installation
        /// </summary>
        /// <param name="savedState"></param>
        public override void Commit(IDictionary savedState)
		{
			// Comes before StartService so the service is registered before it is started; nothing
			// catches a failure here, so it leaves Commit as ServiceInstallationException.
			base.Commit(savedState);

			// start service
			StartService(this.installerService.ServiceName);
		}

        /// <summary>
        /// Starts the windows service.
        /// </summary>
        /// <param name="serviceName"></param>
        private static void StartService(string serviceName)
        {
            try
            {
                ServiceController serviceController= new ServiceController(serviceName);        
                // A service that is already running is left as it is; otherwise WaitForStatus has
                // no timeout and blocks until the service reports Running.
                if (serviceController.Status != ServiceControllerStatus.Running)
                {
                    serviceController.Start();        
                    serviceController.WaitForStatus(ServiceControllerStatus.Running);    
                    serviceController.Refresh();
                }
                serviceController.Close();
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Both platform exceptions are wrapped so callers handle a single exception type.
                throw new ServiceInstallationException("Win32Exception has been caughit while attempting to stop the existing service.", ex);
            }
            catch (System.InvalidOperationException ex)
            {
                throw new ServiceInstallationException("InvalidOperationException has been caughit while attempting to stop the existing service.", ex);
            }
        }

        /// <summary>
        /// Stops the specified windows service.
        /// </summary>
        /// <param name="serviceName"></param>
        private static void StopService(string serviceName)
        {
            try
            {
                ServiceController serviceController = new ServiceController(serviceName);        

                // A service that is already stopped is only closed.
                if (serviceController.Status!= ServiceControllerStatus.Stopped)
                {
                    // No timeout is used, to make sure that the service has stopped before the setup continues and overwrites the assembly file
                    serviceController.Stop();        
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped);    
                    serviceController.Refresh();
                }
                serviceController.Close();
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                throw new ServiceInstallationException("Win32Exception has been caughit while attempting to stop the existing service.", ex);
            }
            catch (System.InvalidOperationException ex)
            {
                throw new ServiceInstallationException("InvalidOperationException has been caughit while attempting to stop the existing service.", ex);
            }
        }

        /// <summary>
        /// Uninstalls windows service.
        /// </summary>
        /// <param name="serviceName"></param>
        private static void UninstallService(string serviceName)
        {
            try
            {
                // Loads the installers of the old executable found at its registry path and runs
                // their Uninstall, in a fresh install context.
                AssemblyInstaller assemblyInstaller= new AssemblyInstaller(GetServicePath(serviceName), null);	
                assemblyInstaller.UseNewContext= true;	
                // Empty because no state was saved from the earlier install.
                IDictionary savedState=new Hashtable();
                assemblyInstaller.Uninstall(savedState);		
            }
            catch (System.Configuration.Install.InstallException ex)
            {
                throw new ServiceInstallationException("InstallException has been caught while attempting to uninstall the service assembly.", ex);
            }
            catch (Exception ex)
            {
                // Also catches the ServiceInstallationException from GetImagePathRegistryValue
                // unless that type derives from InstallException, so a missing key surfaces nested
                // inside a second ServiceInstallationException.
                throw new ServiceInstallationException("Exception has been caught while attempting to uninstall the service assembly.", ex);
            }
        }

        /// <summary>
        /// Returns exe path for the specified service.
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        private static string GetServicePath(string serviceName)
        {
            string imagePath= GetImagePathRegistryValue(@"SYSTEM\CurrentControlSet\Services\" + serviceName);
            // Example: ImagePath "\"%SystemDrive%\Agent\agent.exe\"" expands to
            // "\"C:\Agent\agent.exe\"", and removing the quotes gives C:\Agent\agent.exe.
            string expandedImagePath= Environment.ExpandEnvironmentVariables(imagePath);
            expandedImagePath= expandedImagePath.Replace("\"", "");
            return expandedImagePath;
        }

        /// <summary>
        /// Returns image path value from the windows registry.
        /// </summary>
        /// <param name="registryPath"></param>
        /// <returns></returns>
        private static string GetImagePathRegistryValue(string registryPath)
        {
            try
            {
                // Opens the key read-only and returns null when the service is not registered.
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(registryPath);
                if (registryKey == null)
                {
                    throw new ServiceInstallationException("The existing service registry key doesn't exist.");
                }
                // GetValue returns REG_EXPAND_SZ data already expanded, so the expansion in
                // GetServicePath matters for plain string values that hold variables.
                string imagePath= (string) registryKey.GetValue("ImagePath");
                if (imagePath == null)
                {
                    throw new ServiceInstallationException("The existing service ImagePath registry value doesn't exist.");
                }
                registryKey.Close();
                return imagePath;

            }
            catch (System.Security.SecurityException ex)
            {
                // A SecurityException here means the caller may not read the service key; it is
                // wrapped like the other cleanup failures.
                throw new ServiceInstallationException("SecurityException has been caught while attempting to read the existing service image path.", ex);
            }
        }
    }
}

/*
 * Checks and controls Windows services by name. Get, Start and Stop each open a ServiceController,
 * branch on its current status, and wait up to three minutes for every transitional state before
 * acting, so one call can block through several such waits in a row. Restart runs Stop and then
 * Start. Startup changes only the start type, through Advapi32 calls. Exceptions never leave the
 * class: Get, Start, Stop and Startup catch everything and report Failed or false.
 */
namespace Albeno.Pos.Agents {
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;

    class Scm {
        /// <summary>
        /// The coarse result of Get. A pending state is reported as the state it is heading to.
        /// Failed covers errors and also Paused, PausePending and ContinuePending, which fit
        /// neither of the other two.
        /// </summary>
        public enum Gets {
            Failed,
            Running,
            Stopped,
        }

        [DllImport("Advapi32.dll", CharSet = CharSet.Auto)]
        static extern bool CloseServiceHandle(IntPtr hSCObject);

        /// <summary>
        /// This matches the Win32 signature with eleven parameters. Startup passes null for every
        /// string, so those settings stay as they are.
        /// </summary>
        [DllImport("Advapi32.dll", CharSet = CharSet.Auto)]
        static extern bool ChangeServiceConfig(IntPtr hService, UInt32 dwServiceType, UInt32 dwStartType, UInt32 dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, string lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName);

        [DllImport("Advapi32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, UInt32 DesiredAccess);

        [DllImport("Advapi32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, UInt32 dwDesiredAccess);

        /// <summary>
        /// Reading Status on an unknown service name throws, and that path ends in Failed, the same
        /// as a paused service.
        /// </summary>
        public static Gets Get(string service) {
            try {
                ServiceController sc = new ServiceController(service);
                // StartPending is reported as Running at once, without waiting for the start to
                // finish.
                if (sc.Status == ServiceControllerStatus.Running || sc.Status == ServiceControllerStatus.StartPending) {
                    return Gets.Running;
                }
                if (sc.Status == ServiceControllerStatus.Stopped || sc.Status == ServiceControllerStatus.StopPending) {
                    return Gets.Stopped;
                }
            }
            catch {
            }
            return Gets.Failed;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits. If Stop returns false, Start is never called and the
        /// service stays in whatever state Stop left it.
        /// </summary>
        public static bool Restart(string service) {
            return (Scm.Stop(service) && Scm.Start(service));
        }

        /// <summary>
        /// Brings the service to Running from any status and returns true only when Running is seen
        /// after the last wait. When its timeout passes, WaitForStatus throws
        /// System.ServiceProcess.TimeoutException, so a timeout usually ends in the catch and
        /// returns false.
        /// </summary>
        public static bool Start(string service) {
            try {
                ServiceController sc = new ServiceController(service);
                // Informacija je identicna ali da dovatimo takmicenje
                if (sc.Status == ServiceControllerStatus.Running) {
                    return true;
                }
                // Every ServiceControllerStatus value is handled here or just above. The final
                // return false is reached only when a wait ends in some other state, or when an
                // exception occurs.
                switch (sc.Status) {
                case ServiceControllerStatus.ContinuePending:
                    // Cekamo, cekamo...
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status == ServiceControllerStatus.Running) {
                        return true;
                    }
                    break;
                case ServiceControllerStatus.Paused:
                    // Nastavlja sa radom
                    sc.Continue();
                    // Cekamo, cekamo...
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status == ServiceControllerStatus.Running) {
                        return true;
                    }
                    break;
                // This waits for Paused, sends Continue, and then waits again for Running, so this
                // path can block for up to six minutes.
                case ServiceControllerStatus.PausePending:
                    // Dok se ne zaustavi
                    sc.WaitForStatus(ServiceControllerStatus.Paused, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status != ServiceControllerStatus.Paused) {
                        return false;
                    }
                    // Nastavlja sa radom... 
                    sc.Continue();
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status == ServiceControllerStatus.Running) {
                        return true;
                    }
                    break;
                case ServiceControllerStatus.StartPending:
                    // Cekamo, cekamo ne osvrcemo se...
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status == ServiceControllerStatus.Running) {
                        return true;
                    }
                    break;
                // This is the only branch that starts a stopped service directly. If Start throws,
                // for example on a disabled service, the catch returns false.
                case ServiceControllerStatus.Stopped:
                    // Startuj, pa ravno markiraj depu...
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status == ServiceControllerStatus.Running) {
                        return true;
                    }
                    break;
                // This waits for the stop to finish and then starts the service again, which takes
                // up to two three-minute waits.
                case ServiceControllerStatus.StopPending:
                    // Dok se ne zaustavi
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status != ServiceControllerStatus.Stopped) {
                        return false;
                    }
                    // Startuji...
                    sc.Start();
                    // Cekamo...cekamo...
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0)); ;
                    if (sc.Status == ServiceControllerStatus.Running) {
                        return true;
                    }
                    break;
                }
            }
            catch {
            }
            return false;
        }

        /// <summary>
        /// Sets the start type only. manual = true gives demand start (3) and false gives automatic
        /// start (2); the service type and error control are passed as SERVICE_NO_CHANGE. The
        /// method returns true only when ChangeServiceConfig succeeds. If the manager or the
        /// service cannot be opened, for example without enough rights, it returns false.
        /// </summary>
        public static bool Startup(string service, bool manual) {
            bool startup = false;
            try {
                // Connect access on the manager is enough here. The change-config right is
                // requested on the service handle next.
                IntPtr schSCManager = OpenSCManager(null, null, 0x2 /*SC_MANAGER_CONNECT*/ );
                if (schSCManager != IntPtr.Zero) {
                    IntPtr schService = OpenService(schSCManager, service, 0x2 /*SERVICE_CHANGE_CONFIG*/ );
                    {
                        if (schService != IntPtr.Zero) {
                            if (ChangeServiceConfig(schService, UInt32.MaxValue /*SERVICE_NO_CHANGE*/ , (UInt32)(manual ? 3 /*SERVICE_DEMAND_START*/ : 2 /*SERVICE_AUTO_START*/) , UInt32.MaxValue /*SERVICE_NO_CHANGE*/ , null, null, null, null, null, null, null)) {
                                startup = true;
                            }
                            // The service handle is closed before the manager handle it was opened
                            // from.
                            CloseServiceHandle(schService);
                        }
                    }
                    CloseServiceHandle(schSCManager);
                }
            }
            catch {
            }
            return startup;
        }

        /// <summary>
        /// Works like Start, but towards Stopped. From ContinuePending and StartPending it first
        /// waits for Running and only then sends Stop. From PausePending it first waits for Paused.
        /// A Paused service is stopped directly. As in Start, a timeout in WaitForStatus throws and
        /// ends in the catch with false.
        /// </summary>
        public static bool Stop(string service) {
            try {
                ServiceController sc = new ServiceController(service);
                // Informacija je identicna ali da dovatimo takmicenje
                if (sc.Status == ServiceControllerStatus.Stopped) {
                    return true;
                }
                switch (sc.Status) {
                case ServiceControllerStatus.ContinuePending:
                    // Cekamo, cekamo...
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0)); // 3 min
                    // Starovinski servis se nije zakacio ili je cekanje proslo (let it be)...
                    if (sc.Status != ServiceControllerStatus.Running) {
                        return false;
                    }
                    // Zausavi, pa markiraj depu...
                    sc.Stop();
                    // Cekamo, cekamo...
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status == ServiceControllerStatus.Stopped) {
                        return true;
                    }
                    break;
                case ServiceControllerStatus.Paused:
                    // Zausavi, pa markiraj depu...
                    sc.Stop();
                    // Cekamo, cekamo...
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status == ServiceControllerStatus.Stopped) {
                        return true;
                    }
                    break;
                case ServiceControllerStatus.PausePending:
                    // Dok se ne zaustavi
                    sc.WaitForStatus(ServiceControllerStatus.Paused, new TimeSpan(0, 0, 3, 0)); // 3 min
                    // Starovinski servis se nije zakacio ili je cekanje proslo (let it be)...
                    if (sc.Status != ServiceControllerStatus.Paused) {
                        return false;
                    }
                    // Zaustavljamo sad se ne jebemo
                    sc.Stop();
                    // Cekamo, cekamo...
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status == ServiceControllerStatus.Stopped) {
                        return true;
                    }
                    break;
                case ServiceControllerStatus.Running:
                    // Zaustavljamo sad se ne jebemo
                    sc.Stop();
                    // Cekamo, cekamo...
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status == ServiceControllerStatus.Stopped) {
                        return true;
                    }
                    break;
                case ServiceControllerStatus.StartPending:
                    // Dok se ne upali...
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0)); // 3 min
                    // Starovinski servis se nije zakacio ili je cekanje proslo (let it be)...
                    if (sc.Status != ServiceControllerStatus.Running) {
                        return false;
                    }
                    // Zaustavljamo sad se ne jebemo
                    sc.Stop();
                    // Cekamo, cekamo...
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status == ServiceControllerStatus.Stopped) {
                        return true;
                    }
                    break;
                // No Stop is sent here, because the service is already stopping; the method only
                // waits for it to finish.
                case ServiceControllerStatus.StopPending:
                    // Cekamo, cekamo...
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0)); // 3 min
                    if (sc.Status == ServiceControllerStatus.Stopped) {
                        return true;
                    }
                    break;
                }
            }
            catch {
            }
            return false;
        }
    }
}

/*
 * Queries and controls Windows services by name. Get reduces a status to running, stopped or
 * failed, and Start and Stop drive a service from its current status to the target one. Restart
 * chains Stop and Start, and Startup switches the start type through the Advapi32 service APIs.
 * Start and Stop create a fresh ServiceController per call and wait up to three minutes for each
 * transition, so a call can block its caller for minutes. Every method swallows exceptions and
 * reports them as Failed or false.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace Albeno.Pos.Configurator.Services
{
	/// <summary>
	/// Service control manager class
	/// </summary>
	internal class Scm
	{
		/// <summary>
		/// Failed is 0, so a default Gets value reads as a failure.
		/// </summary>
		public enum Gets : int
		{
			Failed = 0,
			Running,
			Stopped,
		}

		// CloseServiceHandle
		[DllImport("Advapi32.dll", CharSet = CharSet.Auto)]
		private static extern bool CloseServiceHandle(IntPtr hSCObject);

		// ChangeServiceConfig
		[DllImport("Advapi32.dll", CharSet = CharSet.Auto)]
		private static extern bool ChangeServiceConfig(IntPtr hService, uint dwServiceType, uint dwStartType, uint dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, string lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName);

		// OpenSCManager
		[DllImport("Advapi32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, uint DesiredAccess);

		// OpenService
		[DllImport("Advapi32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);

		// Gets service status
		public static Gets Get(string service)
		{
			try
			{
				ServiceController sc = new ServiceController(service);
				// Pending states count toward the state they are moving into. Paused, PausePending
				// and ContinuePending match neither branch and end as Failed.
				if (sc.Status == ServiceControllerStatus.Running || sc.Status == ServiceControllerStatus.StartPending)
				{
					return Gets.Running;
				}
				else if (sc.Status == ServiceControllerStatus.Stopped || sc.Status == ServiceControllerStatus.StopPending)
				{
					return Gets.Stopped;
				}
			}
			catch
			{ }

			// Also reached when creating the controller or reading Status throws.
			return Gets.Failed;
		}

		// Restarts the service
		public static bool Restart(string service)
		{
			// Start runs only if Stop returned true, so a service that cannot be stopped is left
			// as it is and false is returned.
			return Stop(service) && Start(service);
		}

		// Starts the service
		public static bool Start(string service)
		{
			try
			{
				ServiceController sc = new ServiceController(service);
				if (sc.Status == ServiceControllerStatus.Running)
				{
					return true;
				}

				// Each branch first waits out a pending transition, then issues at most one
				// command. new TimeSpan(0,0,3,0) is three minutes, so the PausePending and
				// StopPending paths, which wait twice, can take up to six minutes. WaitForStatus
				// throws when its time runs out, which lands in the catch and returns false.
				switch (sc.Status)
				{
					case ServiceControllerStatus.ContinuePending:
						sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0));
						if (sc.Status == ServiceControllerStatus.Running)
						{
							return true;
						}
						break;

					case ServiceControllerStatus.Paused:
						sc.Continue();

						sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0));
						if (sc.Status == ServiceControllerStatus.Running)
						{
							return true;
						}
						break;

					case ServiceControllerStatus.PausePending:
						// A pause in progress has to finish before Continue can be sent.
						sc.WaitForStatus(ServiceControllerStatus.Paused, new TimeSpan(0, 0, 3, 0));
						if (sc.Status == ServiceControllerStatus.Paused)
						{
							sc.Continue();

							sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0));
							if (sc.Status == ServiceControllerStatus.Running)
							{
								return true;
							}
						}
						break;

					case ServiceControllerStatus.StartPending:
						sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0));
						if (sc.Status == ServiceControllerStatus.Running)
						{
							return true;
						}
						break;

					case ServiceControllerStatus.Stopped:
						sc.Start();

						sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0));
						if (sc.Status == ServiceControllerStatus.Running)
						{
							return true;
						}
						break;

					case ServiceControllerStatus.StopPending:
						sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0));
						if (sc.Status == ServiceControllerStatus.Stopped)
						{
							sc.Start();

							sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0));
							if (sc.Status == ServiceControllerStatus.Running)
							{
								return true;
							}
						}
						break;
				}
			}
			catch
			{ }

			return false;
		}

		// Sets the startup type to manual or automatic
		public static bool Startup(string service, bool manual)
		{
			bool result = false;

			try
			{
				// OpenService is tried only with a non-zero manager handle, and the two handles
				// are closed in the reverse order of opening.
				IntPtr handle = OpenSCManager(null, null, 2);
				if (handle != IntPtr.Zero)
				{
					IntPtr service_handle = OpenService(handle, service, 2);
					if (service_handle != IntPtr.Zero)
					{
						// 0xFFFFFFFF is SERVICE_NO_CHANGE, so the service type and error control
						// stay as they are, and the null strings leave those settings untouched.
						// Only the start type changes, to 3 for manual or 2 for automatic.
						if (ChangeServiceConfig(service_handle, 0xFFFFFFFF, (uint)(manual ? 3 : 2), 0xFFFFFFFF, null, null, null, null, null, null, null))
						{
							result = true;
						}

						CloseServiceHandle(service_handle);
					}

					CloseServiceHandle(handle);
				}
			}
			catch
			{ }

			// True only when ChangeServiceConfig succeeded. A failed open of either handle leaves
			// it false.
			return result;
		}

		// Stop the service
		public static bool Stop(string service)
		{
			try
			{
				ServiceController sc = new ServiceController(service);
				if (sc.Status == ServiceControllerStatus.Stopped)
				{
					return true;
				}

				// Mirrors Start: a service that is starting, continuing or pausing is first
				// allowed to reach Running or Paused and then stopped, with the same three-minute
				// waits.
				switch (sc.Status)
				{
					case ServiceControllerStatus.ContinuePending:
						sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0));
						if (sc.Status == ServiceControllerStatus.Running)
						{
							sc.Stop();

							sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0));
							if (sc.Status == ServiceControllerStatus.Stopped)
							{
								return true;
							}
						}
						break;

					case ServiceControllerStatus.Paused:
						sc.Stop();

						sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0));
						if (sc.Status == ServiceControllerStatus.Stopped)
						{
							return true;
						}
						break;

					case ServiceControllerStatus.PausePending:
						sc.WaitForStatus(ServiceControllerStatus.Paused, new TimeSpan(0, 0, 3, 0));
						if (sc.Status == ServiceControllerStatus.Paused)
						{
							sc.Stop();

							sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0));
							if (sc.Status == ServiceControllerStatus.Stopped)
							{
								return true;
							}
						}
						break;

					case ServiceControllerStatus.Running:
						sc.Stop();

						sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0));
						if (sc.Status == ServiceControllerStatus.Stopped)
						{
							return true;
						}
						break;

					case ServiceControllerStatus.StartPending:
						sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 3, 0));
						if (sc.Status == ServiceControllerStatus.Running)
						{
							sc.Stop();

							sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0));
							if (sc.Status == ServiceControllerStatus.Stopped)
							{
								return true;
							}
						}
						break;

					case ServiceControllerStatus.StopPending:
						// A stop is already under way, so only the wait is needed.
						sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 3, 0));
						if (sc.Status == ServiceControllerStatus.Stopped)
						{
							return true;
						}
						break;
				}
			}
			catch
			{ }

			return false;
		}
	}
}

/*
 * Configures log4net, logs the entry assembly's name and runtime version, then runs Service under
 * the Service Control Manager.
 */
using System.Reflection;
using System.ServiceProcess;
using log4net.Config;

namespace Albeno.Pos.Agent
{
    static class Program
    {
        static void Main()
        {
            // This must run before the first Logger.Log call so that the startup message uses the
            // configured appenders.
            XmlConfigurator.Configure();
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Executing program {0} version {1}.", Assembly.GetEntryAssembly().FullName,
                    Assembly.GetEntryAssembly().ImageRuntimeVersion);
            }
            ServiceBase[] ServicesToRun = new ServiceBase[] { new Service() };
            ServiceBase.Run(ServicesToRun);
        }
    }
}

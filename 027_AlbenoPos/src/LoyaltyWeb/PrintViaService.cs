using System;

using Albeno.Pos.Hosts;

namespace Albeno.Pos.LoyaltyWeb
{
    /// <summary>
    /// Passes print jobs to PrinterServer using the configured host, user and port, and returns
    /// true when the service took the job.
    /// </summary>
    class PrintViaService: IPrintViaService
    {
        public Boolean TaskPrinter(Int64[] parameters, IPrintViaServiceConfiguration printViaServiceConfiguration)
        {
            Boolean hasError = PrinterServer.TaskPrinter(printViaServiceConfiguration.IpHost, parameters, printViaServiceConfiguration.HostUserPtr, printViaServiceConfiguration.Port);
            return hasError;
        }

        public Boolean TaskV3Header(Int64 dropServer, IPrintViaServiceConfiguration printViaServiceConfiguration)
        {
            Boolean hasError = PrinterServer.TaskV3Header(printViaServiceConfiguration.IpHost, dropServer, printViaServiceConfiguration.HostUserPtr, printViaServiceConfiguration.Port);
            return hasError;
        }
    }
}

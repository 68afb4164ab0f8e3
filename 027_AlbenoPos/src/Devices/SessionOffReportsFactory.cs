/*
 * Returns the printing reporter only for a TmSrb fiscal device whose point has
 * PrintXReportSessionOff set to 1. Any other case gets a reporter that does nothing.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    class SessionOffReportsFactory
    {
        internal static ISessionOffReports Create(IFiscal fiscal,
                                        Hosts.Host host)
        {
            if (fiscal is TmSrb &&
                host.User.Point.StaticItems.GetInteger(StaticItemType.PrintXReportSessionOff) == 1)
            {
                return new SessionOffReports(fiscal);
            }

            return new SessionOffReportsNull();
        }
    }
}

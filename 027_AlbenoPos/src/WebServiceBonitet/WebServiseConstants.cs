/*
 * Holds the service URL template, whose {0} takes a host, and the service's method names.
 */
namespace WebServiceBonitet
{
    class WebServiseConstants
    {
        internal static string WposUrl = "http://{0}/albeno.wpos.server/service.asmx";
        internal static string WposMethodHold = "Hold";
        internal static string WposMethodReset = "Reset";
        internal static string WposMethodTicketV3 = "TicketV3";
    }
}

/*
 * Holds the endpoint URL and the web-method names used to call the EpSignal agent web service. The
 * constructor builds the URL from the given IP alone.
 */
using Albeno.Pos;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Hosts
{
    class PrenosPodatakaEpSignalConfiguration
    {
        internal string service;
        internal readonly string serviceName = "EpSignalAgentWebServer";
        internal readonly string serviceSelectMethod = "SignalAgentWeb_IzvrsiKlasicnuSelectProceduru";
        internal readonly string serviceNonQueryMethod = "SignalAgentWeb_IzvrsiKlasicnuProceduru";
        internal readonly string SignalAgentWeb_IzvrsiScalar = "SignalAgentWeb_IzvrsiScalar";
        internal readonly string SignalAgentWeb_InicirajSlanje_Forsirano = "SignalAgentWeb_InicirajSlanje_Forsirano";


        internal PrenosPodatakaEpSignalConfiguration(string epSignalIP)
        {
            // epSignalIP is placed as the host part of an http URL ending in
            // EpSignalAgentService.asmx. Any port must be included in that string.
            service = string.Format("http://{0}/EpSignalAgentWebServer/EpSignalAgentService.asmx", epSignalIP);
        }


    }

}

/*
 * Runs SQL text as a scalar query through a configured web service and unpacks the compressed
 * reply. The service settings are resolved once at construction from the host name. Any failure is
 * swallowed and yields null. The data set method does no work and returns an empty DataSet.
 */
using System.Data;
using Albeno.Pos;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Hosts
{
    internal class VratiPodatakExecuteTextWebService : IVratiPodatakExecuteTextWebServiceGenerator 
    {
        /// <summary>
        /// The catalog sent with every scalar call; nothing in this class changes it.
        /// </summary>
        private string Catalog = "hubie_pos"; //ovo je default

       PrenosPodatakaEpSignalConfiguration prenosPodatakaEpSignalConfiguration;

       internal VratiPodatakExecuteTextWebService(string hostInit)
        {
            this.prenosPodatakaEpSignalConfiguration = new PrenosPodatakaEpSignalConfiguration(hostInit);
        }

        public object VratiPodatakExecuteText(string executeText)
        {
            object _return = null;
             
            //Catalog je postavljen na default vrednost... 
             
               try
                {
                    string service, serviceName, serviceMethod;

                    service = prenosPodatakaEpSignalConfiguration.service;
                    serviceName = prenosPodatakaEpSignalConfiguration.serviceName;
                    serviceMethod = prenosPodatakaEpSignalConfiguration.SignalAgentWeb_IzvrsiScalar;
            
                    // The remote method takes its arguments by position: catalog, SQL text, an
                    // empty string and null.
                    byte[] _byte = (byte[])WsProxy.CallWebService(service, serviceName, serviceMethod, new object[] { Catalog, executeText, string.Empty, null });

                    string fileName = string.Empty;
                    WsProxyHelper _wph = new WsProxyHelper();
                    _return = _wph.Decompress_Scalar(_byte, ref fileName); 
                }
               catch
               {

               }

            return _return;
        }

        public DataSet GetDataSetExeTextConnectionString(string executeText, string xConnectionString)
        {
            return new DataSet();
        }
    }
}

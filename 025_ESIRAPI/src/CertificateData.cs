/*
 * Holds the Pak and Serial strings, the proxy address, user name, password and timeout, and a
 * default service type from the fiscal library's SDCType enum; it has no logic.
 */
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    /// <summary>
    /// Struktura koja sadrži osnovne informacije o serifikatu 
    /// </summary>
    public class CertificateData
    {
        public string Pak { get; set; }
        public string Serial { get; set; }
        public string VsdcProxyAddress { get; set; }
        public string VsdcProxyUserName { get; set; }
        public string VsdcProxyPassword { get; set; }
        public int VsdcProxyTimeOut { get; set; }
        public AlbenoFiscalHelperSrb.SDCType SDCTypeDefault { get; set; }
    }
}

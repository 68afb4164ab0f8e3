/*
 * Exposes generated configuration: certificate data, a message string and the default SDC type
 * from AlbenoFiscalHelperSrb.
 */
using ESIR_API;
using Albeno.Fiscal.Srb;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Albeno.Pos
{
    internal interface IEsirConfigurationGenerator
    {
        CertificateData GetCertificateData { get; }
        string Message { get; }
        Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.SDCType DefaultSdcType { get; }
    }
}

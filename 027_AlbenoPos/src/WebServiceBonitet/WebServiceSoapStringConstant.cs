/*
 * Holds the SOAP namespace that WebRequestUtil puts before each method name.
 */
namespace WebServiceBonitet
{
    class WebServiceSoapStringConstant
    {
        internal static string TargetNamespace = "http://pos-vendor.example/albeno.wpos.server/";
    }
}

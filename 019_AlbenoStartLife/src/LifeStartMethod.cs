/*
 * Shared constants: the two service paths appended to PrimaryURL, the JSON media type, the
 * signature header name and the command strings the request types report.
 */
namespace Albeno.StartLife
{
    internal class LifeStartMethod
    {
        internal const string ME_APIKEY             = "/api/Life/GetApiKeyJson";
        internal const string MEDIA_TYPE_PARAMETER  = "application/json";

        internal const string ME_LYT_MANAGE_POINTS  = "/api/Life/ReqJson";
        internal const string SIGNATURE_PARAMETER   = "signature";


        internal const string LYT_GETPOINTS_COMMAND = "LYT_GETPOINTS";
        internal const string LYT_SETPOINTS_COMMAND = "LYT_SETPOINTS";
    }
}

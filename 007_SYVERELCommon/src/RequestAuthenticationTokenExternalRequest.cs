/*
 * Carries token request parameters as lowercase-named strings; the Ex subclass adds a path and a
 * timeout.
 */
namespace SYVEREL.Common
{
    public class RequestAuthenticationTokenExternalRequest
    {
        public string uid { get; set; }
        public string pin { get; set; }
        public string putanjaTaxCore { get; set; }
        public string proxyPath { get; set; }
        public string proxyUsername { get; set; }
        public string proxyPassword { get; set; }
    }

    public class RequestAuthenticationTokenExternalRequestEx
        : RequestAuthenticationTokenExternalRequest
    {
        public string requestAuthenticationTokenPath { get; set; }
        /// <summary>
        /// The timeout defaults to 90 when not set; its unit is not stated here.
        /// </summary>
        public int timeout { get; set; } = 90;
    }
}

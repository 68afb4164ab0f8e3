/*
 * Plain JSON shape of environment parameters: the same fields as ConfigurationTaxCore plus
 * defaultLanguage, but without BaseResponse, so it has no status code, error message or IsOK.
 */
using System.Collections.Generic;

namespace SYVEREL.Common
{
    public class GetEnvironmentParametersResponse
    {
        public string organizationName { get; set; }
        public string serverTimeZone { get; set; }
        public string street { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public Dictionary<string, string> endpoints { get; set; }
        public string environmentName { get; set; }
        public string logo { get; set; }
        public string ntpServer { get; set; }
        public string defaultLanguage { get; set; }
        public List<string> supportedLanguages { get; set; }
    }
}

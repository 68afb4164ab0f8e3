/*
 * Holds environment settings alongside BaseResponse's status fields; endpoints and
 * supportedLanguages stay null unless assigned or present in JSON, and unlike
 * GetEnvironmentParametersResponse there is no defaultLanguage.
 */
using System.Collections.Generic;

namespace SYVEREL.Common
{
    public class ConfigurationTaxCore: BaseResponse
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
        public List<string> supportedLanguages { get; set; }

    }
}

/*
 * Holds the environment details a service reply carries: organization name and address, time zone,
 * endpoints, environment name, logo, NTP server and languages. IsOK is decided by the HTTP code,
 * the error message and a locally kept transport status that JSON never touches.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;

namespace Albeno.Fiscal.Srb
{
    [Serializable]
    public class GetEnvironmentParametersResponse : BaseResponse
    {
        public string organizationName { get; set; }
        public string serverTimeZone { get; set; }
        public string street { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        /// <summary>
        /// Keyed by whatever names the JSON carries; null when the field is absent.
        /// </summary>
        public Dictionary<string, string> endpoints { get; set; }
        public string environmentName { get; set; }
        public string logo { get; set; }
        public string ntpServer { get; set; }
        public string defaultLanguage { get; set; }
        public List<string> supportedLanguages { get; set; }

        [JsonIgnore]
        public WebExceptionStatus? ErrorExceptionStatus { get; set; }

        [JsonIgnore]
        public override bool IsOK
        {
            get
            {
                // Any HTTP code other than 200 gives false, even when errorMessage is empty.
                if (httpStatusCode == HttpStatusCode.OK && string.IsNullOrEmpty(errorMessage) && (ErrorExceptionStatus == null || ErrorExceptionStatus == WebExceptionStatus.Success)) return true;
                return false;
            }
        }
    }
}

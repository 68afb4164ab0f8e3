/*
 * Carries a PIN check result. IsOK accepts only HTTP 200, an empty error message and a transport
 * status that is null or Success.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Net;

namespace Albeno.Fiscal.Srb
{
    [Serializable]
    public class VerifyPINResponse : BaseResponse
    {
        public string VPIN_GSC { get; set; }

        [JsonIgnore]
        public override bool IsOK
        {
            get
            {
                if (httpStatusCode == HttpStatusCode.OK && string.IsNullOrEmpty(errorMessage) && (ErrorExceptionStatus == null || ErrorExceptionStatus == WebExceptionStatus.Success)) return true;
                return false;
            }
        }

        /// <summary>
        /// JsonIgnore keeps this status out of JSON, so only code assigns it.
        /// </summary>
        [JsonIgnore]
        public WebExceptionStatus? ErrorExceptionStatus { get; set; }
    }

   
}

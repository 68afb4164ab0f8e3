/*
 * Response to an attention call. IsOK is true only for HTTP 200 with no error message and a
 * transport status that is null or Success.
 */
using Newtonsoft.Json;
using System;
using System.Net;

namespace Albeno.Fiscal.Srb
{
    [Serializable]
    public class AttentionResponse : BaseResponse
    {
        [JsonIgnore]
        public WebExceptionStatus? ErrorExceptionStatus { get; set; }

        [JsonIgnore]
        public override bool IsOK
        {
            get
            {
                // A null status means no WebException status was recorded.
                if (httpStatusCode == HttpStatusCode.OK && string.IsNullOrEmpty(errorMessage) && (ErrorExceptionStatus == null || ErrorExceptionStatus == WebExceptionStatus.Success)) return true;
                return false;
            }
        }
    }
}

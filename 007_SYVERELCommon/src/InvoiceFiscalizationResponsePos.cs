/*
 * Extends the fiscalization response with the error body fields Message and ModelState plus
 * JsonIgnore status fields.
 */
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;

namespace SYVEREL.Common
{
    public class InvoiceFiscalizationResponsePos : InvoiceFiscalizationResponse
    {
        public string Message { get; set; }
        public List<ModelError> ModelState { get; set; }

        public class ModelError
        {
            public string property { get; set; }
            public List<string> errors { get; set; }
        }

        [JsonIgnore]
        public string errorMessage { get; set; }
        [JsonIgnore]
        public HttpStatusCode httpStatusCode { get; set; }
        [JsonIgnore]
        public bool IsOK
        {
            get
            {
                // Fails on a non-OK status, any non-blank errorMessage or Message, or a non-empty
                // ModelState; && binds tighter than ||, so a null ModelState counts as no errors.
                if ((httpStatusCode != HttpStatusCode.OK) || (!string.IsNullOrWhiteSpace(errorMessage))
                    || (!string.IsNullOrWhiteSpace(Message))
                    || (ModelState != null) && (ModelState.Count>0)
                    )
                    return false;
                else return true;
            }
        }
    }
}

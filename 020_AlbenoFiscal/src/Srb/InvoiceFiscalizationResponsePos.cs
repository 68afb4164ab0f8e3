/*
 * Extends the fiscalization response with a request id, a server message and per-property
 * validation errors. It also adds JsonIgnore fields kept only locally: a dot image with its size,
 * a retry flag and a transport status.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace Albeno.Fiscal.Srb
{
    [Serializable]
    public class InvoiceFiscalizationResponsePos : InvoiceFiscalizationResponse
    {
        public string RequestId { get; set; }
        public string Message { get; set; }
        
        [JsonIgnore]
        public string errorMessage { get; set; }
        
        [JsonIgnore]
        public HttpStatusCode httpStatusCode { get; set; }

        [JsonIgnore]
        public override bool IsOK
        {
            get
            {
                // Stricter than the other responses: besides HTTP 200, no error message and a null
                // or Success transport status, Message must be empty and ModelState null or empty.
                // So a 200 reply carrying one validation error is not OK.
                if (httpStatusCode == HttpStatusCode.OK && 
                    string.IsNullOrEmpty(errorMessage) && 
                    string.IsNullOrEmpty(Message) &&
                    (ModelState == null || ModelState.Count == 0) &&
                    (ErrorExceptionStatus == null || ErrorExceptionStatus == WebExceptionStatus.Success)) return true;
                return false;
            }
        }

        public List<ModelError> ModelState { get; set; }

        /// <summary>
        /// One invalid property name with its list of error texts.
        /// </summary>
        [Serializable]
        public class ModelError
        {
            public string property { get; set; }
            public List<string> errors { get; set; }
        }

        //iz sofvera
        [JsonIgnore]
        public BitArray ImageDots { get; set; }
        [JsonIgnore]
        public int ImageWidth { get; set; }
        [JsonIgnore]
        public int ImageHeight { get; set; }
        [JsonIgnore]
        public bool Retry { get; set; }
        [JsonIgnore]
        public WebExceptionStatus? ErrorExceptionStatus { get; set; }
    }
}

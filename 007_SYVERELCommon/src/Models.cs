/*
 * Shapes for status, PIN and validation-error replies. AttentionResponse, VerifyPINResponse and
 * ModelStateDictionary take their status fields and IsOK from BaseResponse, while
 * GetStatusResponse is a plain shape with none.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace SYVEREL.Common
{
    public class AttentionResponse : BaseResponse
    {
    }

    public class GetStatusResponse
    {
        public Boolean isPinRequired { get; set; }
        public Boolean auditRequired { get; set; }

        public DateTime sdcDateTime { get; set; }

        public string lastInvoiceNumber { get; set; }

        public string protocolVersion { get; set; }
        public string secureElementVersion { get; set; }
        public string hardwareVersion { get; set; }
        public string softwareVersion { get; set; }
        public string deviceSerialNumber { get; set; }

        public string make { get; set; }
        public string model { get; set; }


        public List<string> mssc { get; set; }
        public List<string> gsc { get; set; }
        public List<string> supportedLanguages { get; set; }
        public string uid { get; set; }

        public string taxCoreApi { get; set; }
        /// <summary>
        /// Uses the SDC tax types, so category types are written as enum names rather than numbers.
        /// </summary>
        public TaxRateGroupSDC currentTaxRates { get; set; }
        public List<TaxRateGroupSDC> allTaxRates { get; set; }
    }

    public class VerifyPINResponse: BaseResponse
    {
        public string VPIN_GSC { get; set; }
    }

    /// <summary>
    /// IsOK comes unchanged from BaseResponse and does not look at Message or ModelState, unlike
    /// InvoiceFiscalizationResponsePos.IsOK.
    /// </summary>
    public class ModelStateDictionary : BaseResponse
    {
        public string Message { get; set; }
        public List<ModelError> ModelState { get; set; }

        public class ModelError
        {
            public string property { get; set; }

            public List<string> errors { get; set; }
        }
    }

}

/*
 * Describes a device status reply: PIN and audit flags, device time, last invoice number, version
 * strings, identifiers, supported languages and the current and full tax-rate sets. IsOK combines
 * the HTTP code, the error message and a transport status that JSON never touches.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;

namespace Albeno.Fiscal.Srb
{
    [Serializable]
    public class GetStatusResponse : BaseResponse
    {
        /// <summary>
        /// Non-nullable, so a reply that omits either flag reads as false, and a missing
        /// sdcDateTime reads as DateTime.MinValue.
        /// </summary>
        public bool isPinRequired { get; set; }
        public bool auditRequired { get; set; }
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
        /// currentTaxRates holds a single group, while allTaxRates lists every group in the reply;
        /// both stay null when absent.
        /// </summary>
        public TaxRateGroupSDC currentTaxRates { get; set; }
        public List<TaxRateGroupSDC> allTaxRates { get; set; }

        [JsonIgnore]
        public override bool IsOK
        {
            get
            {
                // Fails on any non-200 code, any error message, or a transport status other than
                // Success.
                if (httpStatusCode == HttpStatusCode.OK && string.IsNullOrEmpty(errorMessage) && (ErrorExceptionStatus == null || ErrorExceptionStatus == WebExceptionStatus.Success)) return true;
                return false;
            }
        }

        /// <summary>
        /// JsonIgnore keeps this out of JSON in both directions, so only code assigns it.
        /// </summary>
        [JsonIgnore]
        public WebExceptionStatus? ErrorExceptionStatus { get; set; }

    }
}

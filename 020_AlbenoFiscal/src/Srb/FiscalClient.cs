using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using RestSharp;
using Newtonsoft.Json;

namespace Albeno.Fiscal.Srb
{
    /// <summary>
    /// TaxCore model state dictionary when errors on API call
    /// </summary>
    [Serializable]
    public class ModelStateDictionary : BaseResponse {
        /// <summary>
        /// Error body returned by TaxCore when a call is rejected. It extends BaseResponse, so the
        /// same object carries the HTTP status and the local error message next to the server's
        /// Message and its per-property errors.
        /// </summary>
        public string Message { get; set; }
        public List<ModelError> ModelState { get; set; }

        [Serializable]
        public class ModelError {
            /// <summary>
            /// These lower-case names are written as-is as JSON keys, so renaming them changes the
            /// serialized format.
            /// </summary>
            public string property { get; set; }
            public List<string> errors { get; set; }
        }
    }

    /// <summary>
    /// TaxCore environment
    /// </summary>
    [Serializable]
    public class EnvironmentTaxCore {
        /// <summary>
        /// Environment name
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// Environment base URL
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// Environment description
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// Environment name
        /// </summary>
        public string environmentName { get; set; }
    }

    /// <summary>
    /// TaxCore defined environments
    /// </summary>
    [Serializable]
    public class EnvironmentsTaxCore: BaseResponse {
        /// <summary>
        /// List of environments
        /// </summary>
        public List<EnvironmentTaxCore> environments { get; set; }
    }

    /// <summary>
    /// Certificate information, normally requested from TaxCore
    /// </summary>
    [Serializable]
    public class Certificate: BaseResponse {
        /// <summary>
        /// Certificate
        /// </summary>
        public X509Certificate2 certificate { get; set; }
    }

    /// <summary>
    /// TaxCore environment configuration
    /// </summary>
    [Serializable]
    public class ConfigurationTaxCore :BaseResponse{
        /// <summary>
        /// Organization name
        /// </summary>
        public string organizationName { get; set; }
        /// <summary>
        /// Server time zone
        /// </summary>
        public string serverTimeZone { get; set; }
        /// <summary>
        /// Street for QR code header
        /// </summary>
        public string street { get; set; }
        /// <summary>
        /// City for QR code header
        /// </summary>
        public string city { get; set; }
        /// <summary>
        /// Country for QR code header
        /// </summary>
        public string country { get; set; }
        /// <summary>
        /// Service endpoints
        /// </summary>
        public Dictionary<string, string> endpoints { get; set; }
        /// <summary>
        /// TaxCore server environment name
        /// </summary>
        public string environmentName { get; set; }
        /// <summary>
        /// Logo image for QR code header
        /// </summary>
        public string logo { get; set; }
        /// <summary>
        /// NTP server address
        /// </summary>
        public string ntpServer { get; set; }
        /// <summary>
        /// List of supported languages
        /// </summary>
        public List<string> supportedLanguages { get; set; }
    }

    /// <summary>
    /// TaxCore tax rates
    /// </summary>
    [Serializable]
    public class TaxRatesTaxCore : BaseResponse {
        /// <summary>
        /// Current tax rates
        /// </summary>
        public TaxRateGroup currentTaxRates { get; set; }

        /// <summary>
        /// All tax rates historically
        /// </summary>
        public List<TaxRateGroup> allTaxRates { get; set; }
    }

    /// <summary>
    /// One dated set of tax categories, identified by groupId. TaxRatesTaxCore holds the current
    /// group plus the full history of these groups.
    /// </summary>
    [Serializable]
    public class TaxRateGroup {
        /// <summary>
        /// Valid from
        /// </summary>
        public DateTime validFrom { get; set; }

        /// <summary>
        /// Group id
        /// </summary>
        public int groupId { get; set; }

        /// <summary>
        /// Tax categories
        /// </summary>
        public List<TaxCategory> taxCategories { get; set; }
    }

    /// <summary>
    /// Here categoryType is a plain int and serializes as a number. TaxCategorySDC carries the same
    /// field as an enum name.
    /// </summary>
    [Serializable]
    public class TaxCategory {
        /// <summary>
        /// Name of tax
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Type of category ( display only )
        /// </summary>
        public int categoryType { get; set; }

        /// <summary>
        /// List of tax rates
        /// </summary>
        public List<TaxRate> taxRates { get; set; }

        /// <summary>
        /// Order index
        /// </summary>
        public int orderId { get; set; }
    }

    /// <summary>
    /// Same shape as TaxRateGroup, but its categories are TaxCategorySDC. The two group types
    /// cannot be assigned to each other without copying field by field.
    /// </summary>
    [Serializable]
    public class TaxRateGroupSDC {
        /// <summary>
        /// Valid from
        /// </summary>
        public DateTime validFrom { get; set; }

        /// <summary>
        /// Group id
        /// </summary>
        public int groupId { get; set; }

        /// <summary>
        /// Tax categories
        /// </summary>
        public List<TaxCategorySDC> taxCategories { get; set; }
    }

    /// <summary>
    /// StringEnumConverter writes categoryType as the CategoryTypeEnum member name rather than its
    /// number. Renaming an enum member therefore changes the JSON that is written and the JSON that
    /// is accepted.
    /// </summary>
    [Serializable]
    public class TaxCategorySDC {
        /// <summary>
        /// Name of tax
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Type of category ( display only )
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public CategoryTypeEnum categoryType { get; set; }

        /// <summary>
        /// List of tax rates
        /// </summary>
        public List<TaxRate> taxRates { get; set; }

        /// <summary>
        /// Order index
        /// </summary>
        public int orderId { get; set; }
    }

    /// <summary>
    /// rate is decimal, so rate values keep exact decimal digits. label is the text form and may
    /// describe more than one rate, as in 20%/10%.
    /// </summary>
    [Serializable]
    public class TaxRate {
        /// <summary>
        /// Tax rate expressed in decimal
        /// </summary>
        public decimal rate { get; set; }

        /// <summary>
        /// Tax rate expressed with text ( 20%, Exempted, 20%/10%, Admin )
        /// </summary>
        public string label { get; set; }
    }

    /// <summary>
    /// Base response for all API calls, also handles HTTP status code and validation issues
    /// </summary>
    [Serializable]
    public class BaseResponse {

        /// <summary>
        /// Error message when HTTP status is not OK
        /// </summary>
        [JsonIgnore]
        public string errorMessage { get; set; }

        /// <summary>
        /// HTTP status code
        /// </summary>
        [JsonIgnore]
        public HttpStatusCode httpStatusCode { get; set; }

        /// <summary>
        /// Indicates if HTTP call returned OK
        /// </summary>
        [JsonIgnore]
        public virtual bool IsOK {
            // Both checks are needed. A 200 with a non-empty errorMessage still counts as failed,
            // and any other status counts as failed even when there is no message, 201 and 204
            // included. httpStatusCode is 0 when never set, so a response object that was never
            // filled from an HTTP call reports false. Both fields are JsonIgnore, so only local
            // code sets them and the response body cannot.
            get {
                if (httpStatusCode != HttpStatusCode.OK || !string.IsNullOrEmpty(errorMessage)) {
                    return false;
                }
                return true;
            }
        }

    }
    /// <summary>
    /// Status of the local fiscal device as reported to the eSIR. IsOK from BaseResponse reflects
    /// only the HTTP call, not LPFRStatus, PinEntered or SEPresent.
    /// </summary>
    [Serializable]
    public class LPFRInfoForESIR: BaseResponse {
        public string LPFRStatus { get; set; }
        public string CardReaderName { get; set; }
        public bool SEPresent { get; set; }

        public bool LPFRInitialised { get; set; }
        public bool PinEntered { get; set; }
        public Int32 NumberOfUnsentDocuments { get; set; }
        /// <summary>
        /// Nullable dates here stay null when no value is present, instead of reading as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? SeExpireDate { get; set; }


        public string Uid { get; set; }
        public string BusinessName { get; set; }
        public string LocationName { get; set; }
        public string Tin { get; set; }

        // config data
        public string Address { get; set; }
        public string District { get; set; }
        public decimal TotalLimit { get; set; }
        public decimal CurrentLimit { get; set; }
        public string TaxCoreEnvironment { get; set; }
        public string LastInvoiceNumber { get; set; }
        public List<string> WebSiteAddresses { get; set; }

        // for displaying to users 

        public string SoftwareVersion { get; set; }
        public string SerialNumber { get; set; }
        public DateTime? LicenceActivated { get; set; }
        public string UserDeviceName { get; set; }

        public DateTime? RestartSchedule { get; set; }
        public DateTime? RestartComputerSchedule { get; set; }

        public string CertificateCheck { get; set; }
        public DateTime? EarliestFiscalisationDateOfUnsentDocuments { get; set; }
    }

    /// <summary>
    /// Certificate information
    /// </summary>
    [Serializable]
    public class CertificateInfo : BaseResponse {
        /// <summary>
        /// IsOK from BaseResponse should be checked before these strings are relied on. They carry
        /// no validation of their own.
        /// </summary>
        public string Address { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Location { get; set; }
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public string TaxCoreApiBaseUri { get; set; }
        public string Tin { get; set; }
    }
}

/*
 * Wraps the BHESIR endpoints of a fiscal service as static helpers: pushing printer settings,
 * fetching an invoice by number or by request id, searching invoices as CSV text, and sending data
 * for direct printing. Each public method follows one pattern. It rejects VSDC, an empty
 * SYVERELPath under SYVEREL, or IsBHESIR being false, then builds a fresh RestClient on
 * SYVERELPath with a Timeout-second limit. It adds the bearer token and developer headers from
 * shared static state and serializes any body with Newtonsoft.Json. It then maps transport
 * failures and HTTP statuses onto a response object instead of throwing. TipServisa, Timeout and
 * the path constants are static, so changing one changes the behaviour of every method here that
 * reads it.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Drawing.Imaging;
using System.ServiceModel;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Security.Cryptography;

namespace Albeno.Fiscal.Srb
{
    public partial class AlbenoFiscalHelperSrb
    {
        /// <summary>
        /// Seconds; each BHESIR method multiplies it by 1000 because RestClient.Timeout takes
        /// milliseconds, so 60 becomes 60000 ms.
        /// </summary>
        private static int Timeout = 60;
        private static int TimeoutVSDC = 60;

        /// <summary>
        /// Selects the service type. Every BHESIR method refuses VSDC, and only SYVEREL sends the
        /// bearer token and developer headers.
        /// </summary>
        public static SDCType TipServisa = SDCType.SYVEREL;

        public enum PaperSizeEnum
        {
            Size42 = 42,
            Size32 = 32,
        }
        /// <summary>
        /// The explicit values mean a cast from 1 gives VSDC and from 2 gives SYVEREL. 0 names no
        /// member, and any value other than 1 or 2 passes the VSDC check yet gets no token or
        /// developer headers.
        /// </summary>
        public enum SDCType
        {
            VSDC = 1,
            SYVEREL = 2,
        }

        /// <summary>
        /// Resource paths relative to the client's base address; entries containing {0} are
        /// string.Format templates and must be formatted before they are used as a resource.
        /// </summary>
        static string GetEnvironmentParametersPath = "api/v3/environment-parameters";
        static string AttentionPath = "api/v3/attention";
        static string GetStatusPath = "api/v3/status";
        static string VerifyPinPath = "api/v3/pin";
        static string CreateInvoicePath = "api/v3/invoices";
        static string GetLastSignedInvoicePath = "api/v3/invoices/{0}";
        static string TaxCore_EnvironmentsPath = "api/v3/environments";
        static string TaxCore_ConfigurationPath = "api/v3/configuration";
        static string TaxCore_TaxRatesPath = "api/v3/tax-rates";
        static string TaxCore_EncryptionCertificateTaxCorePublicKeyPath = "api/v3/encryption-certificate";
        static string GetLPFRInfoForESIRPath = "GetLPFRInfoForESIR";
        static string SetUserDeviceNamePath = "ChangeUserDeviceName/{0}";
        static string LPFRLicencingPath = "LicencingFromESIR";

        #region BHESIR
        /// <summary>
        /// The BHESIR paths have no version segment and are relative to SYVERELPath, like the v3 paths
        /// above.
        /// </summary>
        static string BHEsirEnvironmentParametersPath = "api/environment-parameters";
        static string BHEsirAttentionPath = "api/attention";        
        static string BHEsirSettingsPath = "api/settings";
        static string BHEsirStatusPath = "api/status";
        static string BHEsirPinPath = "api/pin";
        static string BHEsirCreateInvoicePath = "api/invoices";
        /// <summary>
        /// Formatted with an invoice number, the literal "last", or "search", so one template
        /// serves both the GET lookup and the POST CSV search.
        /// </summary>
        static string BHEsirGetInvoicePath = "api/invoices/{0}";
        /// <summary>
        /// Formatted with a request id by the single-argument GetBHEsirInvoice overload.
        /// </summary>
        static string BHEsirGetInvoicePerRequestPath = "api/invoices/request/{0}";
        static string BHEsirDirectPrintPath = "api/device/print";
        static string BHEsirCertificateInfoPath = "api/certificate";

        private static int ForcedTimeout = 0;

        /// <summary>
        /// Posts the given printer settings as JSON to the settings endpoint and reports only the
        /// outcome status; the response body is never read into the result.
        /// </summary>
        public static BaseResponse SetBHEsirPrinterSettings(EsirPrinterSettings settings)
        {
            // Read once, so the emptiness check and the RestClient base address use the same
            // value.
            string syverelPath = SYVERELPath;

            // The checks run in order: VSDC is refused first, then a missing SYVEREL path, then a
            // non-BHESIR setup. Each check returns before any client is created.
            if (TipServisa == SDCType.VSDC)
            {
                return new EsirSettings { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Ova operacija nije dozvoljena za VPFR" };
            }

            if (String.IsNullOrEmpty(syverelPath))
            {
                if (TipServisa == SDCType.SYVEREL)
                {
                    return new EsirSettings { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja LPFR servisa" };
                }
            }
            if (!IsBHESIR)
            {
                return new EsirSettings { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije podrzano ako nije esir" };
            }

            // A new client per call, with its base set to the service path; the 60-second default
            // becomes 60000 ms here.
            RestClient client = new RestClient(syverelPath);
            client.Timeout = (Timeout * 1000);

            var request = new RestRequest(BHEsirSettingsPath, Method.POST);
            request.AddHeader("content-type", "application/json");

            // The bearer token is attached only for SYVEREL and only when ApiToken is non-empty;
            // with an empty token the request goes out without an Authorization header.
            if (TipServisa == SDCType.SYVEREL)
            {
                if (!String.IsNullOrEmpty(ApiToken))
                {
                    request.AddHeader("Authorization", "Bearer " + ApiToken);
                }
            }

            // Developer headers go out only for SYVEREL with IsBHESIRDeveloper set. Each header is
            // skipped when its value is empty.
            if (TipServisa == SDCType.SYVEREL && IsBHESIRDeveloper)
            {
                if (!String.IsNullOrEmpty(BHESIRDeveloperSN))
                {
                    request.AddHeader("X-Teron-SerialNumber", BHESIRDeveloperSN);
                }
                if (!String.IsNullOrEmpty(BHESIRDeveloperPAC))
                {
                    request.AddHeader("X-PAC", BHESIRDeveloperPAC);
                }
            }

            // DefaultValueHandling.Include writes every property, including nulls, zeros and
            // false, so the service receives the full settings object rather than only the fields
            // that were set; dates are written in ISO 8601 form.
            string strData = JsonConvert.SerializeObject(
                   settings,
                   new JsonSerializerSettings
                   {
                       DefaultValueHandling = DefaultValueHandling.Include,
                       DateFormatHandling = DateFormatHandling.IsoDateFormat
                   });
            // Added as the raw request body with the application/json content type, not as a form
            // or query parameter.
            request.AddParameter("application/json", strData, ParameterType.RequestBody);
            try
            {
                // Execute reports HTTP and network failures through ResponseStatus, ErrorMessage
                // and StatusCode rather than by throwing, and the checks below translate those
                // fields.
                IRestResponse response = client.Execute(request);

                var content = response.Content;

                // A RestSharp timeout is reported as 408 RequestTimeout with a fixed message.
                if (response.ResponseStatus == ResponseStatus.TimedOut)
                {
                    return new BaseResponse { errorMessage = "Timed out", httpStatusCode = HttpStatusCode.RequestTimeout };
                }
                // For transport errors the message text picks the status. An exact timeout message
                // maps to 408 and a DNS-failure prefix maps to 503. Any remaining error with
                // StatusCode 0, meaning no HTTP reply arrived, also maps to 503. Each of these
                // uses the exception's message.
                if (response.ResponseStatus == ResponseStatus.Error)
                {
                    if (response.ErrorMessage == "The operation has timed out")
                    {
                        return new BaseResponse { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.RequestTimeout };
                    }
                    if (response.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                    {
                        return new BaseResponse { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.ServiceUnavailable };
                    }
                    // An Error whose StatusCode is not 0 falls through to the status checks below.
                    if (response.StatusCode == 0)
                    {
                        return new BaseResponse { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.ServiceUnavailable };
                    }
                }
                // Both branches build a fresh BaseResponse that carries only the HTTP status. A
                // 400 from the service, for example, yields httpStatusCode 400, with no
                // errorMessage set here.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    BaseResponse basicresponse = new BaseResponse();
                    if (basicresponse != null)
                        basicresponse.httpStatusCode = response.StatusCode;
                    else
                        basicresponse = new BaseResponse { httpStatusCode = response.StatusCode };
                    return basicresponse;
                }
                else
                {
                    BaseResponse basicresponse = new BaseResponse();
                    if (basicresponse != null)
                        basicresponse.httpStatusCode = response.StatusCode;
                    else
                        basicresponse = new BaseResponse { httpStatusCode = response.StatusCode };
                    return basicresponse;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes HttpStatusCode.Unused (306) with the exception message,
                // which keeps it apart from the 408 and 503 values mapped above.
                BaseResponse errResp = new BaseResponse { httpStatusCode = HttpStatusCode.Unused, errorMessage = ex.Message };
                return errResp;
            }
        }

        /// <summary>
        /// Fetches one invoice by number via GET, defaulting to the most recent one, with optional
        /// query parameters for receipt layout, image format and header/footer inclusion. A call
        /// with a single string argument binds to the requestId overload instead, because C#
        /// prefers the candidate that needs no default parameters. Pass invoiceNumber by name, or
        /// add another argument, to reach this one.
        /// </summary>
        public static EsirInvoiceResponse GetBHEsirInvoice(string invoiceNumber = "last",
            InvoiceFiscalizationRequestV2.ReceiptLayoutFormatEnum? receiptLayout = null,
            InvoiceFiscalizationRequestV2.ReceiptImageFormatEnum? imageFormat = null,
            bool? includeHeaderAndFooter = null)
        {
            string syverelPath = SYVERELPath;

            if (TipServisa == SDCType.VSDC)
            {
                return new EsirInvoiceResponse { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Ova operacija nije dozvoljena za VPFR" };
            }

            if (String.IsNullOrEmpty(syverelPath))
            {
                if (TipServisa == SDCType.SYVEREL)
                {
                    return new EsirInvoiceResponse { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja Esir" };
                }
            }

            if (!IsBHESIR)
            {
                return new EsirInvoiceResponse { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije podrzano ako nije esir" };
            }

            RestClient client = new RestClient(syverelPath);
            client.Timeout = (Timeout * 1000);

            string _path = BHEsirGetInvoicePath;

            // Null and empty both fall back to "last", so GetBHEsirInvoice(invoiceNumber: null)
            // requests api/invoices/last.
            if (String.IsNullOrEmpty(invoiceNumber))
            {
                invoiceNumber = "last";
            }

            // string.Format places the number directly into the template, so "42" gives
            // api/invoices/42.
            _path = string.Format(_path, invoiceNumber);

            // The nested branches only decide whether each parameter starts with ? or &. The first
            // non-null option gets ?, later ones &, in the fixed order receiptLayout, imageFormat,
            // includeHeaderAndFooter. A layout with imageFormat null and the flag true gives
            // ?receiptLayout=<name>&includeHeaderAndFooter=true.
            if (receiptLayout != null)
            {
                // Enum.GetName sends the member name, not its number; a value that is not a
                // defined member gives null, which interpolates as an empty value.
                _path += $"?receiptLayout={Enum.GetName(typeof(InvoiceFiscalizationRequestV2.ReceiptLayoutFormatEnum), receiptLayout)}";
                if (imageFormat != null)
                {
                    _path += $"&imageFormat={Enum.GetName(typeof(InvoiceFiscalizationRequestV2.ReceiptImageFormatEnum), imageFormat)}";
                    if (includeHeaderAndFooter != null)
                    {
                        // bool.ToString gives True or False, lowered here to true or false.
                        _path += $"&includeHeaderAndFooter={includeHeaderAndFooter.ToString().ToLower()}";
                    }
                }
                else if (includeHeaderAndFooter != null)
                {
                    _path += $"&includeHeaderAndFooter={includeHeaderAndFooter.ToString().ToLower()}";
                }
            }
            else if (imageFormat != null)
            {
                _path += $"?imageFormat={Enum.GetName(typeof(InvoiceFiscalizationRequestV2.ReceiptImageFormatEnum), imageFormat)}";
                if (includeHeaderAndFooter != null)
                {
                    _path += $"&includeHeaderAndFooter={includeHeaderAndFooter.ToString().ToLower()}";
                }
            }
            else if (includeHeaderAndFooter != null)
            {
                // With only the flag set, passing false gives
                // api/invoices/last?includeHeaderAndFooter=false.
                _path += $"?includeHeaderAndFooter={includeHeaderAndFooter.ToString().ToLower()}";
            }
            var request = new RestRequest(_path, Method.GET);
            request.AddHeader("content-type", "application/json");

            // Token and developer headers follow the same rules as in SetBHEsirPrinterSettings.
            if (TipServisa == SDCType.SYVEREL)
            {
                if (!String.IsNullOrEmpty(ApiToken))
                {
                    request.AddHeader("Authorization", "Bearer " + ApiToken);
                }
            }

            if (TipServisa == SDCType.SYVEREL && IsBHESIRDeveloper)
            {
                if (!String.IsNullOrEmpty(BHESIRDeveloperSN))
                {
                    request.AddHeader("X-Teron-SerialNumber", BHESIRDeveloperSN);
                }
                if (!String.IsNullOrEmpty(BHESIRDeveloperPAC))
                {
                    request.AddHeader("X-PAC", BHESIRDeveloperPAC);
                }
            }
            try
            {
                // A GET with no body; the same transport-error mapping as the settings call
                // follows.
                IRestResponse response = client.Execute(request);
                var content = response.Content;
                if (response.ResponseStatus == ResponseStatus.TimedOut)
                {
                    return new EsirInvoiceResponse { errorMessage = "Timed out", httpStatusCode = HttpStatusCode.RequestTimeout };
                }
                if (response.ResponseStatus == ResponseStatus.Error)
                {
                    if (response.ErrorMessage == "The operation has timed out")
                    {
                        return new EsirInvoiceResponse { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.RequestTimeout };
                    }
                    if (response.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                    {
                        return new EsirInvoiceResponse { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.ServiceUnavailable };
                    }
                    if (response.StatusCode == 0)
                    {
                        return new EsirInvoiceResponse { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.ServiceUnavailable};
                    }
                }
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // Unlike the settings call, this method parses the body for both success and
                    // error statuses, so a service error payload fills any fields that match
                    // EsirInvoiceResponse. The real HTTP status is then written over whatever the
                    // body contained.
                    EsirInvoiceResponse receiptV2response = JsonConvert.DeserializeObject<EsirInvoiceResponse>(content, new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Ignore,
                        DateFormatHandling = DateFormatHandling.IsoDateFormat
                    });
                    // DeserializeObject gives null for an empty body, and that case still yields
                    // an object holding just the status. A non-JSON body, such as an HTML error
                    // page, makes it throw, and the catch turns that into 306.
                    if (receiptV2response != null)
                        receiptV2response.httpStatusCode = response.StatusCode;
                    else
                        receiptV2response = new EsirInvoiceResponse { httpStatusCode = response.StatusCode };
                    return receiptV2response;
                }
                else
                {
                    EsirInvoiceResponse receiptV2response = JsonConvert.DeserializeObject<EsirInvoiceResponse>(content, new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Ignore,
                        DateFormatHandling = DateFormatHandling.IsoDateFormat
                    });
                    if (receiptV2response != null)
                        receiptV2response.httpStatusCode = response.StatusCode;
                    else
                        receiptV2response = new EsirInvoiceResponse { httpStatusCode = response.StatusCode };
                    return receiptV2response;
                }
            }
            catch (Exception ex)
            {
                EsirInvoiceResponse errResp = new EsirInvoiceResponse { httpStatusCode = HttpStatusCode.Unused, errorMessage = ex.Message };
                return errResp;
            }
        }

        /// <summary>
        /// Looks up the invoice produced for a given request id. Unlike the other methods here it
        /// can return null: on 204 NoContent, and on a 200 whose body parses to null. Callers must
        /// check for null before reading httpStatusCode.
        /// </summary>
        public static EsirRequestIdResponse GetBHEsirInvoice(string requestId)
        {
            string syverelPath = SYVERELPath;

            if (TipServisa == SDCType.VSDC)
            {
                return new EsirRequestIdResponse { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Ova operacija nije dozvoljena za VPFR" };
            }

            if (String.IsNullOrEmpty(syverelPath))
            {
                if (TipServisa == SDCType.SYVEREL)
                {
                    return new EsirRequestIdResponse { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja Esir" };
                }
            }

            if (!IsBHESIR)
            {
                return new EsirRequestIdResponse { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije podrzano ako nije esir" };
            }

            // Checked after the service checks, so a VSDC setup reports the VSDC rejection even
            // when requestId is empty.
            if (String.IsNullOrEmpty(requestId))
            {
                return new EsirRequestIdResponse { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "RequestId mora biti popunjen" };
            }

            RestClient client = new RestClient(syverelPath);
            client.Timeout = (Timeout * 1000);

            string _path = BHEsirGetInvoicePerRequestPath;

            // For example, requestId "abc" gives api/invoices/request/abc.
            _path = string.Format(_path, requestId);

            var request = new RestRequest(_path, Method.GET);
            request.AddHeader("content-type", "application/json");

            if (TipServisa == SDCType.SYVEREL)
            {
                if (!String.IsNullOrEmpty(ApiToken))
                {
                    request.AddHeader("Authorization", "Bearer " + ApiToken);
                }
            }

            if (TipServisa == SDCType.SYVEREL && IsBHESIRDeveloper)
            {
                if (!String.IsNullOrEmpty(BHESIRDeveloperSN))
                {
                    request.AddHeader("X-Teron-SerialNumber", BHESIRDeveloperSN);
                }
                if (!String.IsNullOrEmpty(BHESIRDeveloperPAC))
                {
                    request.AddHeader("X-PAC", BHESIRDeveloperPAC);
                }
            }
            try
            {
                IRestResponse response = client.Execute(request);
                var content = response.Content;
                if (response.ResponseStatus == ResponseStatus.TimedOut)
                {
                    return new EsirRequestIdResponse { errorMessage = "Timed out", httpStatusCode = HttpStatusCode.RequestTimeout };
                }
                if (response.ResponseStatus == ResponseStatus.Error)
                {
                    if (response.ErrorMessage == "The operation has timed out")
                    {
                        return new EsirRequestIdResponse { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.RequestTimeout };
                    }
                    if (response.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                    {
                        return new EsirRequestIdResponse { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.ServiceUnavailable };
                    }
                    if (response.StatusCode == 0)
                    {
                        return new EsirRequestIdResponse { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.ServiceUnavailable };
                    }
                }
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    EsirRequestIdResponse esirresponse = JsonConvert.DeserializeObject<EsirRequestIdResponse>(content, new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Ignore,
                        DateFormatHandling = DateFormatHandling.IsoDateFormat
                    });
                    // On 200 the status is set to OK directly. A 200 body that parses to null
                    // returns null rather than a status-only object, unlike the error branch
                    // below.
                    if (esirresponse != null)
                        esirresponse.httpStatusCode = HttpStatusCode.OK;
                    else
                        return null;
                    return esirresponse;
                }
                else if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    return null;
                }
                else
                {
                    // Same handling as the invoice lookup: parse whatever body came back, then
                    // stamp the real status, or build a status-only object when parsing yields
                    // null.
                    EsirRequestIdResponse esirresponse = JsonConvert.DeserializeObject<EsirRequestIdResponse>(content, new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Ignore,
                        DateFormatHandling = DateFormatHandling.IsoDateFormat
                    });
                    if (esirresponse != null)
                        esirresponse.httpStatusCode = response.StatusCode;
                    else
                        esirresponse = new EsirRequestIdResponse { httpStatusCode = response.StatusCode };
                    return esirresponse;
                }
            }
            catch (Exception ex)
            {
                EsirRequestIdResponse errResp = new EsirRequestIdResponse { httpStatusCode = HttpStatusCode.Unused, errorMessage = ex.Message };
                return errResp;
            }
        }

        /// <summary>
        /// Posts search criteria to api/invoices/search and returns the response body unparsed, as
        /// text in data. On any status other than 200 only the status is kept, and the error body
        /// is not read.
        /// </summary>
        public static EsirCsvData GetBHEsirInvoiceCsv(EsirSearchData searchdata)
        {
            string syverelPath = SYVERELPath;

            if (TipServisa == SDCType.VSDC)
            {
                return new EsirCsvData { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Ova operacija nije dozvoljena za VPFR" };
            }

            if (String.IsNullOrEmpty(syverelPath))
            {
                if (TipServisa == SDCType.SYVEREL)
                {
                    return new EsirCsvData { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja LPFR servisa" };
                }
            }
            if (!IsBHESIR)
            {
                return new EsirCsvData { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije podrzano ako nije esir" };
            }

            RestClient client = new RestClient(syverelPath);
            client.Timeout = (Timeout * 1000);

            string _path = BHEsirGetInvoicePath;

            // "search" fills the {0} of the invoice template, giving api/invoices/search, used
            // here as a POST route.
            _path = string.Format(_path, "search");

            var request = new RestRequest(_path, Method.POST);
            request.AddHeader("content-type", "application/json");

            if (TipServisa == SDCType.SYVEREL)
            {
                if (!String.IsNullOrEmpty(ApiToken))
                {
                    request.AddHeader("Authorization", "Bearer " + ApiToken);
                }
            }

            if (TipServisa == SDCType.SYVEREL && IsBHESIRDeveloper)
            {
                if (!String.IsNullOrEmpty(BHESIRDeveloperSN))
                {
                    request.AddHeader("X-Teron-SerialNumber", BHESIRDeveloperSN);
                }
                if (!String.IsNullOrEmpty(BHESIRDeveloperPAC))
                {
                    request.AddHeader("X-PAC", BHESIRDeveloperPAC);
                }
            }

            // Include serializes every criterion, so unset fields are sent as null or their
            // default values rather than being omitted.
            string strData = JsonConvert.SerializeObject(
                   searchdata,
                   new JsonSerializerSettings
                   {
                       DefaultValueHandling = DefaultValueHandling.Include,
                       DateFormatHandling = DateFormatHandling.IsoDateFormat
                   });
            request.AddParameter("application/json", strData, ParameterType.RequestBody);
            try
            {
                IRestResponse response = client.Execute(request);

                var content = response.Content;

                if (response.ResponseStatus == ResponseStatus.TimedOut)
                {
                    return new EsirCsvData { errorMessage = "Timed out", httpStatusCode = HttpStatusCode.RequestTimeout };
                }
                if (response.ResponseStatus == ResponseStatus.Error)
                {
                    if (response.ErrorMessage == "The operation has timed out")
                    {
                        return new EsirCsvData { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.RequestTimeout };
                    }
                    if (response.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                    {
                        return new EsirCsvData { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.ServiceUnavailable };
                    }
                    if (response.StatusCode == 0)
                    {
                        return new EsirCsvData { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.ServiceUnavailable };
                    }
                }
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The raw text is passed through untouched; no CSV parsing happens here.
                    EsirCsvData esircsvdata = new EsirCsvData { data = content, httpStatusCode = HttpStatusCode.OK };
                    return esircsvdata;
                }
                else
                {
                    EsirCsvData errResp = new EsirCsvData { httpStatusCode = response.StatusCode };

                    return errResp;
                }
            }
            catch (Exception ex)
            {
                EsirCsvData errResp = new EsirCsvData { httpStatusCode = HttpStatusCode.Unused, errorMessage = ex.Message };
                return errResp;
            }
        }
        /// <summary>
        /// Sends print data to the device print endpoint. Both 200 and 204 count as success and are
        /// reported as OK, so a 204 reply reaches the caller as httpStatusCode 200. Any other
        /// status is returned as is, without a message.
        /// </summary>
        public static BaseResponse BHEsirPrinterDirectPrint(EsirPrinterData printdata)
        {
            string syverelPath = SYVERELPath;

            if (TipServisa == SDCType.VSDC)
            {
                return new BaseResponse { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Ova operacija nije dozvoljena za VPFR" };
            }

            if (String.IsNullOrEmpty(syverelPath))
            {
                if (TipServisa == SDCType.SYVEREL)
                {
                    return new BaseResponse { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja LPFR servisa" };
                }
            }
            if (!IsBHESIR)
            {
                return new BaseResponse { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije podrzano ako nije esir" };
            }

            RestClient client = new RestClient(syverelPath);
            client.Timeout = (Timeout * 1000);

            var request = new RestRequest(BHEsirDirectPrintPath, Method.POST);
            request.AddHeader("content-type", "application/json");

            if (TipServisa == SDCType.SYVEREL)
            {
                if (!String.IsNullOrEmpty(ApiToken))
                {
                    request.AddHeader("Authorization", "Bearer " + ApiToken);
                }
            }

            if (TipServisa == SDCType.SYVEREL && IsBHESIRDeveloper)
            {
                if (!String.IsNullOrEmpty(BHESIRDeveloperSN))
                {
                    request.AddHeader("X-Teron-SerialNumber", BHESIRDeveloperSN);
                }
                if (!String.IsNullOrEmpty(BHESIRDeveloperPAC))
                {
                    request.AddHeader("X-PAC", BHESIRDeveloperPAC);
                }
            }

            // The same full serialization as the settings call, with default values included.
            string strData = JsonConvert.SerializeObject(
                   printdata,
                   new JsonSerializerSettings
                   {
                       DefaultValueHandling = DefaultValueHandling.Include,
                       DateFormatHandling = DateFormatHandling.IsoDateFormat
                   });
            request.AddParameter("application/json", strData, ParameterType.RequestBody);
            try
            {
                IRestResponse response = client.Execute(request);

                var content = response.Content;

                if (response.ResponseStatus == ResponseStatus.TimedOut)
                {
                    return new BaseResponse { errorMessage = "Timed out", httpStatusCode = HttpStatusCode.RequestTimeout };
                }
                if (response.ResponseStatus == ResponseStatus.Error)
                {
                    if (response.ErrorMessage == "The operation has timed out")
                    {
                        return new BaseResponse { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.RequestTimeout };
                    }
                    if (response.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                    {
                        return new BaseResponse { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.ServiceUnavailable };
                    }
                    if (response.StatusCode == 0)
                    {
                        return new BaseResponse { errorMessage = response.ErrorException.Message, httpStatusCode = HttpStatusCode.ServiceUnavailable };
                    }
                }
                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.NoContent )
                {
                    BaseResponse directprintresponse  = new BaseResponse { httpStatusCode = HttpStatusCode.OK };                    
                    return directprintresponse;
                }
                else
                {
                    // Only the status is copied; whatever body the service sent with the error is
                    // dropped.
                    BaseResponse errResp = new BaseResponse { httpStatusCode = response.StatusCode};
                    
                    return errResp;
                }
            }
            catch (Exception ex)
            {
                // Any exception raised inside the try, including one from the error checks above,
                // ends here as 306 with its message.
                BaseResponse errResp = new BaseResponse { httpStatusCode = HttpStatusCode.Unused, errorMessage = ex.Message };
                return errResp;
            }
        }
        #endregion
    }
}

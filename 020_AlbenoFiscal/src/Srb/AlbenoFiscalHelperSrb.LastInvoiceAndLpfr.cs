using Newtonsoft.Json;
using RestSharp;
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Albeno.Fiscal.Srb
{
    public partial class AlbenoFiscalHelperSrb
    {
        /// <summary>
        /// Journal text rebuilt locally at the given width. Only the 32-column layouts are written
        /// (CreateJournal32); at any other width the journal the service returned is kept.
        /// </summary>
        private static string CreateJournal(int width, InvoiceFiscalizationRequest req, InvoiceFiscalizationResponse resp, string language, decimal? payedInAdvance = null, decimal? vatInAdvance = null, decimal? tobePayed = null)
        {
            return width == 32 ? CreateJournal32(req, resp, language, payedInAdvance, vatInAdvance, tobePayed) : resp.journal;
        }

        /// <summary>
        /// Asks the service for the invoice it signed under requestId. Returns null when the
        /// service has none or does not answer, so the caller signs again. With 32-column paper
        /// and a request given, the journal is rebuilt locally as SignInvoice does.
        /// </summary>
        public static InvoiceFiscalizationResponsePos GetLastSignedInvoice(string requestId, InvoiceFiscalizationRequest entryRequest, string language, decimal? payedInAdvance = null, decimal? vatInAdvance = null, decimal? tobePayed = null)
        {
            string sdcPath = TipServisa == SDCType.SYVEREL ? SYVERELPath : VSDCPath;
            if (string.IsNullOrEmpty(sdcPath) || string.IsNullOrEmpty(requestId))
                return null;
            if (requestId.Length > 32)
                requestId = requestId.Replace("-", "");
            var client = new RestClient(sdcPath);
            client.Timeout = Timeout * 1000;
            var request = new RestRequest(string.Format(GetLastSignedInvoicePath, requestId), Method.GET);
            request.AddHeader("content-type", "application/json");
            request.AddHeader("RequestId", requestId);
            if (!string.IsNullOrEmpty(language))
                request.AddHeader("Accept-Language", language);
            if (TipServisa == SDCType.VSDC)
            {
                if (certVSDC == null)
                    return null;
                client.ClientCertificates = new X509CertificateCollection();
                client.ClientCertificates.Add(certVSDC);
                client.SetProxy(VSDCProxyAddress, VSDCProxyUsername, VSDCProxyPassword);
                client.Timeout = TimeoutVSDC * 1000;
                request.AddHeader("PAC", PAC);
            }
            else if (!string.IsNullOrEmpty(ApiToken))
            {
                request.AddHeader("Authorization", "Bearer " + ApiToken);
            }
            try
            {
                var res = client.Execute(request);
                if (res.StatusCode != HttpStatusCode.OK)
                    return null;
                var result = JsonConvert.DeserializeObject<InvoiceFiscalizationResponsePos>(res.Content, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                if (result == null)
                    return null;
                result.httpStatusCode = res.StatusCode;
                result.RequestId = requestId;
                if (entryRequest != null && PaperSize == PaperSizeEnum.Size32 && result.IsOK)
                    result.journal = CreateJournal(32, entryRequest, result, language, payedInAdvance, vatInAdvance, tobePayed);
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the local processor's information for the ESIR and keeps it in EsirData when the
        /// call succeeds.
        /// </summary>
        public static LPFRInfoForESIR GetLPFRInfoForESIR()
        {
            LPFRInfoForESIR result = CallLPFR<LPFRInfoForESIR>(GetLPFRInfoForESIRPath, Method.GET);
            if (result.IsOK)
                EsirData = result;
            return result;
        }

        /// <summary>
        /// Gives the local processor the name of this user device.
        /// </summary>
        public static BaseResponse SetUserDeviceName(string userDeviceName)
        {
            return CallLPFR<BaseResponse>(string.Format(SetUserDeviceNamePath, Uri.EscapeDataString(userDeviceName ?? "")), Method.POST);
        }

        /// <summary>
        /// Asks the local processor to activate its licence from the ESIR.
        /// </summary>
        public static BaseResponse LPFRLicencing()
        {
            return CallLPFR<BaseResponse>(LPFRLicencingPath, Method.POST);
        }

        /// <summary>
        /// One call to the local processor (SYVEREL only). The HTTP status, or ServiceUnavailable
        /// when there is no answer, goes into the result.
        /// </summary>
        private static T CallLPFR<T>(string path, Method method) where T : BaseResponse, new()
        {
            if (TipServisa == SDCType.VSDC)
                return new T { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Ova operacija nije dozvoljena za VPFR" };
            if (string.IsNullOrEmpty(SYVERELPath))
                return new T { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja LPFR servisa" };
            var client = new RestClient(SYVERELPath);
            client.Timeout = Timeout * 1000;
            var request = new RestRequest(path, method);
            request.AddHeader("content-type", "application/json");
            if (!string.IsNullOrEmpty(ApiToken))
                request.AddHeader("Authorization", "Bearer " + ApiToken);
            try
            {
                var res = client.Execute(request);
                if (res.StatusCode == 0)
                    return new T { httpStatusCode = HttpStatusCode.ServiceUnavailable, errorMessage = res.ErrorMessage };
                T result = (res.StatusCode == HttpStatusCode.OK && !string.IsNullOrEmpty(res.Content) ? JsonConvert.DeserializeObject<T>(res.Content) : null) ?? new T();
                result.httpStatusCode = res.StatusCode;
                if (res.StatusCode != HttpStatusCode.OK)
                    result.errorMessage = string.IsNullOrEmpty(res.Content) ? res.StatusDescription : res.Content;
                return result;
            }
            catch (Exception ex)
            {
                return new T { httpStatusCode = HttpStatusCode.Unused, errorMessage = ex.Message };
            }
        }
    }
}

/*
 * Queries a fiscal processor over REST, verifies a PIN with it, and wraps invoice signing with a
 * recovery step. The processor is either the local SYVEREL service or the remote VSDC service,
 * chosen by the shared static setting TipServisa. GetStatus and VerifyPin follow the same
 * sequence: check the static configuration, build a RestClient whose timeout is given in seconds
 * and converted to milliseconds, add the headers for the service type, execute the call, and map
 * each transport failure to an HTTP status code on the returned object. Neither method throws;
 * every failure comes back inside the response object. SignInvoice hands signing to
 * SignInvoiceImpl and, for VSDC, may call GetLastSignedInvoice before signing a second time.
 */
using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Concurrent;
using System.Threading;
using System.Timers;
using Albeno.Fiscal.Common;
using Albeno.QR;
using System.Net;
using System.Dynamic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Net.Security;
using System.Drawing.Imaging;
using System.Data.SqlClient;

namespace Albeno.Fiscal.Srb
{
    public partial class AlbenoFiscalHelperSrb
    {
        #region SEF
        /// <summary>
        /// Queries the status of the local (SYVEREL) or remote (VSDC) processor. Every outcome comes
        /// back as a GetStatusResponse: configuration problems as 400, timeouts as 408, unreachable
        /// hosts as 503, thrown exceptions as 306, and otherwise the server's own code. When
        /// forceTimeout is true, ForcedTimeout replaces the configured timeout.
        /// </summary>
        public static GetStatusResponse GetStatus(bool forceTimeout = false)
        {
            // The path follows the service type: SYVEREL uses the local path, anything else uses the
            // VSDC path.
            string sdcPath = TipServisa == SDCType.SYVEREL ? SYVERELPath : VSDCPath;
            // An empty path ends the call only for SYVEREL or VSDC. For any other service type,
            // execution continues past this block with the empty path.
            if (string.IsNullOrEmpty(sdcPath))
            {
                if (TipServisa == SDCType.SYVEREL)
                    return new GetStatusResponse() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja LPFR servisa" };
                else if (TipServisa == SDCType.VSDC)
                    return new GetStatusResponse() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja VPFR servisa. Proverite da li je ispravan S/N sertifikata prosledjen pri inicijalizaciji" };
            }
            // This check runs after the path check, so a SYVEREL setup with no path reports the
            // missing path rather than the BH/RS refusal.
            if (TipServisa == SDCType.SYVEREL)
            {
                // BH/RS does not allow a local processor, so SYVEREL is refused whenever IsBHLPFR is
                // set, even when a path is configured.
                if (IsBHLPFR)
                    return new GetStatusResponse() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije dozvoljen LPFR za BIH/RS" };
            }
            // sdcPath is the base address. The resource path added to the RestRequest below is
            // resolved against it.
            var client = new RestClient(sdcPath);
            // Timeout is in seconds. ForcedTimeout is used only when forceTimeout is true and
            // ForcedTimeout is non-zero. For example, forceTimeout true with ForcedTimeout 5 gives
            // 5000 ms. With ForcedTimeout 0 it falls back to Timeout, so 30 gives 30000 ms.
            client.Timeout = (ForcedTimeout != 0 && forceTimeout != false ? ForcedTimeout : Timeout) * 1000;
            // For VSDC, the client certificate certVSDC is presented on the TLS connection, the
            // configured proxy is applied, and the timeout set just above is replaced by one based
            // on TimeoutVSDC, using the same forced-timeout rule.
            if (TipServisa == SDCType.VSDC && certVSDC != null)
            {
                client.ClientCertificates = new X509CertificateCollection();
                client.ClientCertificates.Add(certVSDC);
                client.SetProxy(VSDCProxyAddress, VSDCProxyUsername, VSDCProxyPassword);
                client.Timeout = (ForcedTimeout != 0 && forceTimeout != false ? ForcedTimeout : TimeoutVSDC) * 1000;
            }
            else if (TipServisa == SDCType.VSDC && certVSDC == null)
            {
                // A VSDC call without a loaded certificate is refused before any network traffic.
                // It returns the same message as a missing VSDC path.
                return new GetStatusResponse() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja VPFR servisa. Proverite da li je ispravan S/N sertifikata prosledjen pri inicijalizaciji" };
            }
            // The default status resource is GetStatusPath. IsBHESIR swaps it for BHEsirStatusPath
            // for either service type.
            var request = new RestRequest(GetStatusPath, Method.GET);
            if (IsBHESIR)
                request = new RestRequest(BHEsirStatusPath, Method.GET);
            request.AddHeader("content-type", "application/json");
            if (TipServisa == SDCType.VSDC)
            {
                // VSDC requires a PAC of at least four characters. "AB1" or an empty value is
                // refused with 400 before the request is sent.
                if (string.IsNullOrEmpty(PAC) || PAC.Length < 4)
                {
                    return new GetStatusResponse() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "PAC kod je prazan ili kraci od 4 karaktera!!!" };
                }
                request.AddHeader("PAC", PAC);
            }

            if (TipServisa == SDCType.SYVEREL)
            {
                // The bearer token goes only to SYVEREL, and only when one is configured. Without it
                // the request is sent with no Authorization header.
                if (!string.IsNullOrEmpty(ApiToken))
                    request.AddHeader("Authorization", "Bearer " + ApiToken);
            }
            //for developers for BIH ESIR:
            if (TipServisa == SDCType.SYVEREL && IsBHESIRDeveloper)
            {
                // The two developer headers are independent. Each is added only when its own value
                // is non-empty, so one can be sent without the other.
                if (!string.IsNullOrEmpty(BHESIRDeveloperSN))
                    request.AddHeader("X-Teron-SerialNumber", BHESIRDeveloperSN);
                if (!string.IsNullOrEmpty(BHESIRDeveloperPAC))
                    request.AddHeader("X-PAC", BHESIRDeveloperPAC);
            }

            // The try block mainly guards the JSON parsing further down. Transport failures come
            // back through ResponseStatus on the RestSharp response rather than as thrown
            // exceptions.
            try
            {
                var client_ret = client.Execute(request);
                string resp_str = client_ret.Content;
                // A RestSharp-level timeout gets the fixed text "Timed out" and status 408. The
                // WebExceptionStatus taken from the response is also stored.
                if (client_ret.ResponseStatus == ResponseStatus.TimedOut)
                {
                    var statusResponse = new GetStatusResponse();
                    statusResponse.errorMessage = "Timed out";
                    statusResponse.httpStatusCode = HttpStatusCode.RequestTimeout;
                    statusResponse.ErrorExceptionStatus = client_ret.GetWebExceptionStatus();
                    // The status name from GetWebExceptionStatusName is prefixed with "->" only
                    // when a status exists, is not Success and has a name. Otherwise the message
                    // is left as it is.
                    if (statusResponse.ErrorExceptionStatus != null && statusResponse.ErrorExceptionStatus != WebExceptionStatus.Success && statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (statusResponse.errorMessage != null)
                            statusResponse.errorMessage = statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + statusResponse.errorMessage;
                        else
                            statusResponse.errorMessage = statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return statusResponse;
                }
                else if (client_ret.ResponseStatus == ResponseStatus.Error)
                {
                    // Transport errors are told apart by RestSharp's error text. This exact
                    // timeout text is reported as 408, like a RestSharp timeout, rather than 503.
                    if (client_ret.ErrorMessage == "The operation has timed out")
                    {
                        var statusResponse = new GetStatusResponse();

                        if (client_ret.ErrorException != null)
                        {
                            // The messages from the whole exception chain are joined with "->". An
                            // outer "A" wrapping an inner "B" gives "A->B".
                            statusResponse.errorMessage = client_ret.ErrorException.Message;
                            Exception innerException = client_ret.ErrorException;
                            while (innerException.InnerException != null)
                            {
                                innerException = innerException.InnerException;
                                statusResponse.errorMessage += "->" + innerException.Message;
                            }
                        }
                        statusResponse.httpStatusCode = HttpStatusCode.RequestTimeout;
                        statusResponse.ErrorExceptionStatus = client_ret.GetWebExceptionStatus();
                        if (statusResponse.ErrorExceptionStatus != null && statusResponse.ErrorExceptionStatus != WebExceptionStatus.Success && statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                        {
                            if (statusResponse.errorMessage != null)
                                statusResponse.errorMessage = statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + statusResponse.errorMessage;
                            else
                                statusResponse.errorMessage = statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName();
                        }
                        return statusResponse;
                    }
                    else if (client_ret.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                    {
                        var statusResponse = new GetStatusResponse();

                        if (client_ret.ErrorException != null)
                        {
                            statusResponse.errorMessage = client_ret.ErrorException.Message;
                            Exception innerException = client_ret.ErrorException;
                            while (innerException.InnerException != null)
                            {
                                innerException = innerException.InnerException;
                                statusResponse.errorMessage += "->" + innerException.Message;
                            }
                        }
                        statusResponse.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        statusResponse.ErrorExceptionStatus = client_ret.GetWebExceptionStatus();
                        if (statusResponse.ErrorExceptionStatus != null && statusResponse.ErrorExceptionStatus != WebExceptionStatus.Success && statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                        {
                            if (statusResponse.errorMessage != null)
                                statusResponse.errorMessage = statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + statusResponse.errorMessage;
                            else
                                statusResponse.errorMessage = statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName();
                        }
                        return statusResponse;
                    }
                    else if (client_ret.StatusCode == 0)
                    {
                        var statusResponse = new GetStatusResponse();

                        if (client_ret.ErrorException != null)
                        {
                            statusResponse.errorMessage = client_ret.ErrorException.Message;
                            Exception innerException = client_ret.ErrorException;
                            while (innerException.InnerException != null)
                            {
                                innerException = innerException.InnerException;
                                statusResponse.errorMessage += "->" + innerException.Message;
                            }
                        }
                        statusResponse.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        statusResponse.ErrorExceptionStatus = client_ret.GetWebExceptionStatus();
                        if (statusResponse.ErrorExceptionStatus != null && statusResponse.ErrorExceptionStatus != WebExceptionStatus.Success && statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                        {
                            if (statusResponse.errorMessage != null)
                                statusResponse.errorMessage = statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + statusResponse.errorMessage;
                            else
                                statusResponse.errorMessage = statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName();
                        }
                        return statusResponse;
                    }
                }
                else if (client_ret.ResponseStatus == ResponseStatus.Aborted)
                {
                    var statusResponse = new GetStatusResponse();

                    if (client_ret.ErrorException != null)
                    {
                        statusResponse.errorMessage = client_ret.ErrorException.Message;
                        Exception innerException = client_ret.ErrorException;
                        while (innerException.InnerException != null)
                        {
                            innerException = innerException.InnerException;
                            statusResponse.errorMessage += "->" + innerException.Message;
                        }
                    }
                    statusResponse.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    statusResponse.ErrorExceptionStatus = client_ret.GetWebExceptionStatus();
                    if (statusResponse.ErrorExceptionStatus != null && statusResponse.ErrorExceptionStatus != WebExceptionStatus.Success && statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (statusResponse.errorMessage != null)
                            statusResponse.errorMessage = statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + statusResponse.errorMessage;
                        else
                            statusResponse.errorMessage = statusResponse.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return statusResponse;
                }
                // A 200 body is parsed as a GetStatusResponse, and the transport status is copied
                // onto it. When parsing yields null, as with an empty body, a response carrying
                // only the 200 code is made instead.
                if (client_ret.StatusCode == HttpStatusCode.OK)
                {
                    // Invalid JSON makes DeserializeObject throw. That exception is caught below
                    // and reported with code 306.
                    var result = JsonConvert.DeserializeObject<GetStatusResponse>(resp_str, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Include, DateFormatHandling = DateFormatHandling.MicrosoftDateFormat });
                    if (result != null)
                        result.httpStatusCode = client_ret.StatusCode;
                    else
                        result = new GetStatusResponse() { httpStatusCode = client_ret.StatusCode };
                    return result;
                }
                // A non-200 body is parsed the same way, so any error fields sent by the server
                // reach the caller together with the server's own status code, for example 401 or
                // 500.
                var errorResult = JsonConvert.DeserializeObject<GetStatusResponse>(resp_str, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Include, DateFormatHandling = DateFormatHandling.MicrosoftDateFormat });
                if (errorResult != null)
                    errorResult.httpStatusCode = client_ret.StatusCode;
                else
                    errorResult = new GetStatusResponse() { httpStatusCode = client_ret.StatusCode };
                return errorResult;
            }
            catch (Exception ex)
            {
                // Any exception is reported as code 306 (Unused), with every nested message joined
                // by "->". A caller can therefore tell it apart from transport failures and server
                // replies.
                GetStatusResponse gsr = new GetStatusResponse() { httpStatusCode = HttpStatusCode.Unused, errorMessage = ex.Message };
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    gsr.errorMessage += "->" + ex.Message;
                }
                return gsr;
            }
        }
        #endregion
        #region INVOICE_STATUS_REQUEST

        /// <summary>
        /// Sends a PIN to the SYVEREL processor and returns the raw response body in VPIN_GSC,
        /// without any JSON parsing. Failures are mapped as in GetStatus, except that there is no
        /// forced-timeout option and a caught exception reports only its outermost message.
        /// </summary>
        public static VerifyPINResponse VerifyPin(string Pin)
        {
            string sdcPath = TipServisa == SDCType.SYVEREL ? SYVERELPath : VSDCPath;
            // VSDC is refused first, before the path and BH/RS checks, with 400 and no network
            // call.
            if (TipServisa == SDCType.VSDC)
            {
                return new VerifyPINResponse() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Ova operacija nije dozvoljena za VPFR" };
            }
            // Only SYVEREL returns on an empty path. Any other service type continues to build a
            // client with the empty address.
            if (string.IsNullOrEmpty(sdcPath))
            {
                if (TipServisa == SDCType.SYVEREL)
                    return new VerifyPINResponse() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije popunjena putanja LPFR servisa" };
            }
            if (TipServisa == SDCType.SYVEREL)
            {
                // As in GetStatus, a local processor is refused for BH/RS even when its path is
                // set.
                if (IsBHLPFR)
                    return new VerifyPINResponse() { httpStatusCode = HttpStatusCode.BadRequest, errorMessage = "Nije dozvoljen LPFR za BIH/RS" };
            }
            var client = new RestClient(sdcPath);
            // Timeout is in seconds, so a value of 20 gives 20000 ms. The forced timeout is not
            // taken into account here.
            client.Timeout = Timeout * 1000;
            if (TipServisa == SDCType.VSDC && certVSDC != null)
            {
                client.ClientCertificates = new X509CertificateCollection();
                client.ClientCertificates.Add(certVSDC);
                client.SetProxy(VSDCProxyAddress, VSDCProxyUsername, VSDCProxyPassword);
                client.Timeout = TimeoutVSDC * 1000;
            }
            // The PIN is sent by POST to VerifyPinPath, or to BHEsirPinPath when IsBHESIR is set.
            var request = new RestRequest(VerifyPinPath, Method.POST);
            if (IsBHESIR)
                request = new RestRequest(BHEsirPinPath, Method.POST);
            request.AddHeader("content-type", "application/json");
            if (TipServisa == SDCType.VSDC)
                request.AddHeader("PAC", PAC);
            // The PIN string is serialized as a JSON string literal, so 1234 is sent with its
            // surrounding quotes as "1234". A null Pin is sent as the JSON literal null.
            var requestToken = JsonConvert.SerializeObject(Pin, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Include, DateFormatHandling = DateFormatHandling.MicrosoftDateFormat });
            // The serialized PIN is the entire request body, sent under the application/json
            // content type.
            request.AddParameter("application/json", requestToken, ParameterType.RequestBody);
            if (TipServisa == SDCType.SYVEREL)
            {
                // A bearer token is sent only when ApiToken is non-empty. Otherwise the request
                // goes out with no Authorization header.
                if (!string.IsNullOrEmpty(ApiToken))
                    request.AddHeader("Authorization", "Bearer " + ApiToken);
            }
            //za developere BIH eSIR-a:
            if (TipServisa == SDCType.SYVEREL && IsBHESIRDeveloper)
            {
                // Developer serial-number and PAC headers apply only to SYVEREL with
                // IsBHESIRDeveloper set. Each is added separately when present.
                if (!string.IsNullOrEmpty(BHESIRDeveloperSN))
                    request.AddHeader("X-Teron-SerialNumber", BHESIRDeveloperSN);
                if (!string.IsNullOrEmpty(BHESIRDeveloperPAC))
                    request.AddHeader("X-PAC", BHESIRDeveloperPAC);
            }

            try
            {
                // Transport outcomes are mapped exactly as in GetStatus: a timeout gives 408, a
                // name-resolution failure, status 0 or an abort give 503, and the exception status
                // name is prefixed when there is one.
                var client_ret = client.Execute(request);
                string resp_str = client_ret.Content;
                if (client_ret.ResponseStatus == ResponseStatus.TimedOut)
                {
                    var verifyPINResponse = new VerifyPINResponse();
                    // The fixed text "Timed out" is then prefixed with the exception status name
                    // when a usable one is present.
                    verifyPINResponse.errorMessage = "Timed out";
                    verifyPINResponse.httpStatusCode = HttpStatusCode.RequestTimeout;
                    verifyPINResponse.ErrorExceptionStatus = client_ret.GetWebExceptionStatus();
                    if (verifyPINResponse.ErrorExceptionStatus != null && verifyPINResponse.ErrorExceptionStatus != WebExceptionStatus.Success && verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (verifyPINResponse.errorMessage != null)
                            verifyPINResponse.errorMessage = verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + verifyPINResponse.errorMessage;
                        else
                            verifyPINResponse.errorMessage = verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return verifyPINResponse;
                }
                else if (client_ret.ResponseStatus == ResponseStatus.Error)
                {
                    // This exact RestSharp error text is treated as a timeout and reported as 408,
                    // with the chained exception messages.
                    if (client_ret.ErrorMessage == "The operation has timed out")
                    {
                        var verifyPINResponse = new VerifyPINResponse();

                        if (client_ret.ErrorException != null)
                        {
                            verifyPINResponse.errorMessage = client_ret.ErrorException.Message;
                            Exception innerException = client_ret.ErrorException;
                            while (innerException.InnerException != null)
                            {
                                innerException = innerException.InnerException;
                                verifyPINResponse.errorMessage += "->" + innerException.Message;
                            }
                        }
                        verifyPINResponse.httpStatusCode = HttpStatusCode.RequestTimeout;
                        verifyPINResponse.ErrorExceptionStatus = client_ret.GetWebExceptionStatus();
                        if (verifyPINResponse.ErrorExceptionStatus != null && verifyPINResponse.ErrorExceptionStatus != WebExceptionStatus.Success && verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                        {
                            if (verifyPINResponse.errorMessage != null)
                                verifyPINResponse.errorMessage = verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + verifyPINResponse.errorMessage;
                            else
                                verifyPINResponse.errorMessage = verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName();
                        }
                        return verifyPINResponse;
                    }
                    else if (client_ret.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                    {
                        var verifyPINResponse = new VerifyPINResponse();

                        if (client_ret.ErrorException != null)
                        {
                            verifyPINResponse.errorMessage = client_ret.ErrorException.Message;
                            Exception innerException = client_ret.ErrorException;
                            while (innerException.InnerException != null)
                            {
                                innerException = innerException.InnerException;
                                verifyPINResponse.errorMessage += "->" + innerException.Message;
                            }
                        }
                        verifyPINResponse.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        verifyPINResponse.ErrorExceptionStatus = client_ret.GetWebExceptionStatus();
                        if (verifyPINResponse.ErrorExceptionStatus != null && verifyPINResponse.ErrorExceptionStatus != WebExceptionStatus.Success && verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                        {
                            if (verifyPINResponse.errorMessage != null)
                                verifyPINResponse.errorMessage = verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + verifyPINResponse.errorMessage;
                            else
                                verifyPINResponse.errorMessage = verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName();
                        }
                        return verifyPINResponse;
                    }
                    else if (client_ret.StatusCode == 0)
                    {
                        var verifyPINResponse = new VerifyPINResponse();

                        if (client_ret.ErrorException != null)
                        {
                            verifyPINResponse.errorMessage = client_ret.ErrorException.Message;
                            Exception innerException = client_ret.ErrorException;
                            while (innerException.InnerException != null)
                            {
                                innerException = innerException.InnerException;
                                verifyPINResponse.errorMessage += "->" + innerException.Message;
                            }
                        }
                        verifyPINResponse.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        verifyPINResponse.ErrorExceptionStatus = client_ret.GetWebExceptionStatus();
                        if (verifyPINResponse.ErrorExceptionStatus != null && verifyPINResponse.ErrorExceptionStatus != WebExceptionStatus.Success && verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                        {
                            if (verifyPINResponse.errorMessage != null)
                                verifyPINResponse.errorMessage = verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + verifyPINResponse.errorMessage;
                            else
                                verifyPINResponse.errorMessage = verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName();
                        }
                        return verifyPINResponse;
                    }
                }
                else if (client_ret.ResponseStatus == ResponseStatus.Aborted)
                {
                    var verifyPINResponse = new VerifyPINResponse();

                    if (client_ret.ErrorException != null)
                    {
                        verifyPINResponse.errorMessage = client_ret.ErrorException.Message;
                        Exception innerException = client_ret.ErrorException;
                        while (innerException.InnerException != null)
                        {
                            innerException = innerException.InnerException;
                            verifyPINResponse.errorMessage += "->" + innerException.Message;
                        }
                    }
                    verifyPINResponse.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    verifyPINResponse.ErrorExceptionStatus = client_ret.GetWebExceptionStatus();
                    if (verifyPINResponse.ErrorExceptionStatus != null && verifyPINResponse.ErrorExceptionStatus != WebExceptionStatus.Success && verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (verifyPINResponse.errorMessage != null)
                            verifyPINResponse.errorMessage = verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + verifyPINResponse.errorMessage;
                        else
                            verifyPINResponse.errorMessage = verifyPINResponse.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return verifyPINResponse;
                }
                // On 200 the body text is stored as it is in VPIN_GSC, and the status code is
                // copied. What the body means is left to the caller.
                if (client_ret.StatusCode == HttpStatusCode.OK)
                {
                    var result = new VerifyPINResponse() { VPIN_GSC = resp_str };
                    if (result != null)
                        result.httpStatusCode = client_ret.StatusCode;
                    else
                        result = new VerifyPINResponse() { httpStatusCode = client_ret.StatusCode };
                    return result;
                }
                // Non-200 replies also keep the raw body in VPIN_GSC. The caller must read
                // httpStatusCode to tell a verified PIN from a rejected one.
                var errorResult = new VerifyPINResponse() { VPIN_GSC = resp_str };
                if (errorResult != null)
                    errorResult.httpStatusCode = client_ret.StatusCode;
                else
                    errorResult = new VerifyPINResponse() { httpStatusCode = client_ret.StatusCode };
                return errorResult;
            }
            catch (Exception ex)
            {
                // Code 306 marks an exception. Only ex.Message is kept, with no inner messages,
                // unlike GetStatus.
                VerifyPINResponse gsr = new VerifyPINResponse() { httpStatusCode = HttpStatusCode.Unused, errorMessage = ex.Message };
                return gsr;
            }
        }

        #endregion

        #region INVOICE_REQUEST
        /// <summary>
        /// For VSDC, a failed signing whose error carries a transport-level exception status and
        /// Retry set is not simply repeated. The last signed invoice for the same requestId is
        /// fetched first, and if one comes back it is returned in place of a second signing. Every
        /// other outcome, and every SYVEREL call, goes back to the caller unchanged.
        /// </summary>
        public static InvoiceFiscalizationResponsePos SignInvoice(InvoiceFiscalizationRequest entryRequest, string requestId, string language, Guid ID_RacunaIliSesije, decimal? payedInAdvance = null, decimal? vatInAdvance = null, decimal? tobePayed = null)
        {
            // Only VSDC gets the recovery logic. The first signing attempt is made
            // unconditionally.
            if (TipServisa == SDCType.VSDC)
            {
                var result = SignInvoiceImpl(entryRequest, requestId, language, ID_RacunaIliSesije, payedInAdvance, vatInAdvance, tobePayed);
                // Recovery is considered only when a result exists, IsOK is false and there is an
                // error message. A successful or null result is returned at once.
                if (result != null && result.IsOK == false && result.errorMessage != null)
                {
                    // Recovery also requires an exception status other than Success and the Retry
                    // flag. This combination marks a failure where the invoice may already have
                    // been signed even though no confirmation was received.
                    if (result.ErrorExceptionStatus != null && result.ErrorExceptionStatus != WebExceptionStatus.Success && result.Retry == true)
                    {
                        //get invoice and sign again...
                        var resultGet = GetLastSignedInvoice(requestId, entryRequest, language, payedInAdvance, vatInAdvance, tobePayed);
                        // If the lookup returns an invoice for requestId, that result is returned
                        // without signing again. If it returns null, signing is attempted once
                        // more with the same arguments, and that second result is returned as it
                        // is, so at most two signing calls are made.
                        if (resultGet != null)
                            return resultGet;
                        else
                            return SignInvoiceImpl(entryRequest, requestId, language, ID_RacunaIliSesije, payedInAdvance, vatInAdvance, tobePayed);
                    }
                    else
                    {
                        // Failures without a transport-level exception status, or with Retry not
                        // set, are returned as they are. They are neither looked up nor retried.
                        return result;
                    }
                }
                else
                {
                    // This also covers a null result from SignInvoiceImpl, which is passed back to
                    // the caller as null.
                    return result;
                }
            }
            else
            {
                // SYVEREL signs once, with no last-invoice lookup and no retry.
                return SignInvoiceImpl(entryRequest, requestId, language, ID_RacunaIliSesije, payedInAdvance, vatInAdvance, tobePayed);
            }
        }
        #endregion
    }
}

/*
 * Two static calls, GetEnvironmentParams and Attention, each send one GET request to the fiscal
 * service chosen by TipServisa and turn the outcome into a response object with an HTTP status and
 * an error message. Both run the same steps in the same order: check the path and the IsBHLPFR
 * rule, build the client with a timeout, add the certificate and proxy for VSDC, pick the request
 * path by IsBHESIR, add headers, execute the request, and sort the result. They only read the
 * class's static settings (service type, paths, timeouts, certificate, PAC, tokens), so every call
 * reflects whatever those settings hold at that moment. Transport failures become RequestTimeout
 * or ServiceUnavailable, and exceptions become HttpStatusCode.Unused, so nothing is thrown to the
 * caller.
 */
using Albeno.Fiscal.Common;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Albeno.Fiscal.Srb
{
    public partial class AlbenoFiscalHelperSrb
    {
        #region ENVIRONMENT PARAMETERS
        /// <summary>
        /// Provera parametara okruzenja
        /// </summary>
        /// <param name="forceTimeout">Forsiranje timeouta u suprotnom ce se koristiti ForcedTimeout atribut 
        /// ako je 0 tada ce koristiti hereditary timeout iz klase</param>
        public static GetEnvironmentParametersResponse GetEnvironmentParams(bool forceTimeout = false)
        {
            #region GREŠKE
            // Provera da li je popunjen NetworkPath u zavisnosti od tipa servisa
            var networkPath = TipServisa == SDCType.SYVEREL ? SYVERELPath : VSDCPath;

            // The path comes from the service type: SYVEREL uses SYVERELPath, anything else uses
            // VSDCPath. An empty path returns BadRequest before any client or request is built, so
            // no network call is made.
            if (string.IsNullOrEmpty(networkPath))
            {
                if (TipServisa == SDCType.SYVEREL)
                    return new GetEnvironmentParametersResponse
                    {
                        httpStatusCode = HttpStatusCode.BadRequest,
                        errorMessage = "Nije popunjena putanja LPFR servisa"
                    };
                if (TipServisa == SDCType.VSDC)
                    return new GetEnvironmentParametersResponse
                    {
                        httpStatusCode = HttpStatusCode.BadRequest,
                        errorMessage = "Nije popunjena putanja VPFR servisa. Proverite da li je ispravan S/N sertifikata prosledjen pri inicijalizaciji"
                    };
            }

            if (TipServisa == SDCType.SYVEREL)
            {
                // A local SYVEREL service is refused when IsBHLPFR is set. This check runs only after
                // the path check, so an empty path is reported first.
                if (IsBHLPFR)
                    return new GetEnvironmentParametersResponse
                    {
                        httpStatusCode = HttpStatusCode.BadRequest,
                        errorMessage = "Nije dozvoljen LPFR za BIH/RS"
                    };
            }
            #endregion
            
            // Inicijalizacija RestClient-a i setovanje putanje
            var client = new RestClient(networkPath);
            // Setovanje timeouta
            client.Timeout = !(ForcedTimeout != 0 && forceTimeout) ? Timeout * 1000 : ForcedTimeout * 1000;

            #region AUTH

            // Zavisno od tipa servisa dodaje se validacija i SSL i PAC za VSDC
            if (TipServisa == SDCType.VSDC && certVSDC != null)
            {
                // Setovanje SSL-a
                client.ClientCertificates = new X509CertificateCollection();
                // For VSDC with a certificate, the client presents certVSDC for TLS, uses the
                // configured proxy, and replaces the generic timeout with TimeoutVSDC in seconds.
                // For example, with TimeoutVSDC=30, ForcedTimeout=0 and forceTimeout=true, the
                // override does not apply because ForcedTimeout is zero, so the timeout is 30000
                // ms. With ForcedTimeout=5, it is 5000 ms.
                client.ClientCertificates.Add(certVSDC);

                // Setovanje Proxy-ja
                client.SetProxy(VSDCProxyAddress, VSDCProxyUsername, VSDCProxyPassword);

                // Setovanje timeouta
                client.Timeout = !(ForcedTimeout != 0 && forceTimeout) ? TimeoutVSDC * 1000 : ForcedTimeout * 1000;
            }
            else if (TipServisa == SDCType.VSDC && certVSDC == null)
            {
                // VSDC without a certificate stops here with BadRequest before any request exists.
                // The message is the same as the one for an empty VSDC path.
                return new GetEnvironmentParametersResponse
                {
                    httpStatusCode = HttpStatusCode.BadRequest,
                    errorMessage = "Nije popunjena putanja VPFR servisa. Proverite da li je ispravan S/N sertifikata prosledjen pri inicijalizaciji"
                };
            }
            #endregion

            // Kreiranje GET requesta i setovanje putanje
            var request = new RestRequest(GetEnvironmentParametersPath, Method.GET);
            // IsBHESIR is checked whatever TipServisa is. When it is set, the request aimed at
            // GetEnvironmentParametersPath is discarded and replaced by one aimed at
            // BHEsirEnvironmentParametersPath.
            if (IsBHESIR)
            {
                request = new RestRequest(BHEsirEnvironmentParametersPath, Method.GET);
            }

            #region HEADERS

            // Dodavanje headera
            request.AddHeader("content-type", "application/json");

            // Dodaje se PAC header samo u slucaju VSDC servisa
            if (TipServisa == SDCType.VSDC)
            {
                // The PAC is checked only after the client and request are built, but still before
                // any network call. A null PAC, or one of three characters such as "123", returns
                // BadRequest. A PAC of four characters passes.
                if (String.IsNullOrEmpty(PAC) || PAC.Length < 4)
                    return new GetEnvironmentParametersResponse
                    {
                        httpStatusCode = HttpStatusCode.BadRequest,
                        errorMessage = "PAC kod je prazan ili kraci od 4 karaktera!!!"
                    };

                // The PAC header is sent for VSDC only. SYVEREL relies on the optional bearer
                // token and developer headers instead.
                request.AddHeader("PAC", PAC);
            }
            // Dodaje se Bearer token za SYVEREL ako je prosledjen
            if (TipServisa == SDCType.SYVEREL && !string.IsNullOrEmpty(ApiToken))
            {
                // The Authorization header is sent only for SYVEREL, and only when a token is set. An
                // empty token means the request goes out without authentication.
                request.AddHeader("Authorization", "Bearer " + ApiToken);
            }
            // Dodaju se headeri za devovanje
            if (TipServisa == SDCType.SYVEREL && IsBHESIRDeveloper)
            {
                // The developer headers are added only for SYVEREL with IsBHESIRDeveloper set.
                // Each one is independent and is skipped when its value is empty, so the serial
                // number can be sent without the PAC, or the other way round.
                if (!String.IsNullOrEmpty(BHESIRDeveloperSN))
                    request.AddHeader("X-Teron-SerialNumber", BHESIRDeveloperSN);
                if (!String.IsNullOrEmpty(BHESIRDeveloperPAC))
                    request.AddHeader("X-PAC", BHESIRDeveloperPAC);
            }
            #endregion

            // Everything from executing the request onward is inside this try, so a failure while
            // reading or deserialising the reply ends in the catch below rather than reaching the
            // caller.
            try
            {
                // RestSharp's Execute reports transport problems through ResponseStatus,
                // ErrorMessage and ErrorException instead of throwing. The checks below are tried
                // in order and the first match returns: TimedOut, then an Error with the exact
                // timeout text, then an Error about name resolution, then any Error with no HTTP
                // status, then Aborted, then OK, and finally any other HTTP status.
                var response = client.Execute(request);
                var content = response.Content;

                // A timeout reported by RestSharp itself gets the fixed text "Timed out" and
                // RequestTimeout. The web exception status is kept so that its name can be added
                // to the front of the message.
                if (response.ResponseStatus == ResponseStatus.TimedOut)
                {
                    var resp = new GetEnvironmentParametersResponse
                    {
                        errorMessage = "Timed out",
                        httpStatusCode = HttpStatusCode.RequestTimeout,
                        ErrorExceptionStatus = response.GetWebExceptionStatus()
                    };

                    // A status name is prefixed only when the status is present, is not Success,
                    // and has a name. For a status whose name is N, the message becomes "N->Timed
                    // out".
                    if (resp.ErrorExceptionStatus != null && resp.ErrorExceptionStatus != WebExceptionStatus.Success && resp.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (resp.errorMessage != null)
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + resp.errorMessage;
                        else
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return resp;
                }

                // Some timeouts arrive as an Error with this exact message instead of TimedOut.
                // They are still mapped to RequestTimeout. The comparison is exact, so any other
                // wording falls through to the checks that follow.
                if (response.ResponseStatus == ResponseStatus.Error && response.ErrorMessage == "The operation has timed out")
                {
                    var resp = new GetEnvironmentParametersResponse();
                    // The exception chain is flattened from the outside in. An outer message "A"
                    // with inner "B" and innermost "C" gives "A->B->C". With no ErrorException the
                    // message stays null, and only the status name can fill it through the else
                    // branch below.
                    var ex = response.ErrorException;
                    if (ex != null)
                    {
                        resp.errorMessage = ex.Message;
                        while (ex.InnerException != null)
                        {
                            resp.errorMessage += "->" + ex.InnerException.Message;
                            ex = ex.InnerException;
                        }
                    }
                    // The status code and web exception status are set after the message is built,
                    // so the prefix step that follows can read ErrorExceptionStatus.
                    resp.httpStatusCode = HttpStatusCode.RequestTimeout;
                    resp.ErrorExceptionStatus = response.GetWebExceptionStatus();

                    if (resp.ErrorExceptionStatus != null && resp.ErrorExceptionStatus != WebExceptionStatus.Success && resp.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (resp.errorMessage != null)
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + resp.errorMessage;
                        else
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return resp;
                }

                // A name-resolution failure means the host was never reached, so it becomes
                // ServiceUnavailable rather than RequestTimeout. It is checked before the broader
                // status-0 case, although both produce the same fields.
                if (response.ResponseStatus == ResponseStatus.Error && response.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                {
                    var resp = new GetEnvironmentParametersResponse();
                    var ex = response.ErrorException;
                    if (ex != null)
                    {
                        resp.errorMessage = ex.Message;
                        while (ex.InnerException != null)
                        {
                            resp.errorMessage += "->" + ex.InnerException.Message;
                            ex = ex.InnerException;
                        }
                    }
                    resp.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    resp.ErrorExceptionStatus = response.GetWebExceptionStatus();

                    if (resp.ErrorExceptionStatus != null && resp.ErrorExceptionStatus != WebExceptionStatus.Success && resp.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (resp.errorMessage != null)
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + resp.errorMessage;
                        else
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return resp;
                }

                // Any other Error where no HTTP status arrived (StatusCode 0) is treated as the
                // service being unreachable: ServiceUnavailable, with the flattened exception
                // text.
                if (response.ResponseStatus == ResponseStatus.Error && response.StatusCode == 0)
                {
                    var resp = new GetEnvironmentParametersResponse();
                    var ex = response.ErrorException;
                    if (ex != null)
                    {
                        resp.errorMessage = ex.Message;
                        while (ex.InnerException != null)
                        {
                            resp.errorMessage += "->" + ex.InnerException.Message;
                            ex = ex.InnerException;
                        }
                    }
                    resp.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    resp.ErrorExceptionStatus = response.GetWebExceptionStatus();

                    if (resp.ErrorExceptionStatus != null && resp.ErrorExceptionStatus != WebExceptionStatus.Success && resp.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (resp.errorMessage != null)
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + resp.errorMessage;
                        else
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return resp;
                }

                // An aborted request is also reported as ServiceUnavailable, built the same way as
                // the Error cases above.
                if (response.ResponseStatus == ResponseStatus.Aborted)
                {
                    var resp = new GetEnvironmentParametersResponse();
                    var ex = response.ErrorException;
                    if (ex != null)
                    {
                        resp.errorMessage = ex.Message;
                        while (ex.InnerException != null)
                        {
                            resp.errorMessage += "->" + ex.InnerException.Message;
                            ex = ex.InnerException;
                        }
                    }
                    resp.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    resp.ErrorExceptionStatus = response.GetWebExceptionStatus();

                    if (resp.ErrorExceptionStatus != null && resp.ErrorExceptionStatus != WebExceptionStatus.Success && resp.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (resp.errorMessage != null)
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + resp.errorMessage;
                        else
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return resp;
                }

                // Only a 200 reply is parsed as environment parameters. With
                // DefaultValueHandling.Ignore, JSON values equal to a member's default leave that
                // member as initialised. httpStatusCode is set after deserialisation, so the real
                // status wins over anything in the body.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var resp = JsonConvert.DeserializeObject<GetEnvironmentParametersResponse>(content, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    resp.httpStatusCode = response.StatusCode;
                    return resp;
                }

                // Any other HTTP status keeps that status and reports the raw body in parentheses,
                // followed by the description that GetDescription gives for that body. For
                // example, a 400 with body B yields "(B) " plus that description.
                var rs = new GetEnvironmentParametersResponse { errorMessage = $"({content}) {content.GetDescription().Description}" };
                rs.httpStatusCode = response.StatusCode;
                return rs;
            }
            catch (Exception ex)
            {
                // HttpStatusCode.Unused marks a failure that happened in this process rather than
                // an HTTP result. The message is the flattened exception chain, joined with "->"
                // as above.
                var response = new GetEnvironmentParametersResponse
                {
                    httpStatusCode = HttpStatusCode.Unused
                };
                response.errorMessage = ex.Message;
                while (ex.InnerException != null)
                {
                    response.errorMessage += "->" + ex.InnerException.Message;
                    ex = ex.InnerException;
                }
                return response;
            }
        }
        #endregion

        #region ATTENTION
        /// <summary>
        /// Provera iz attention parametara
        /// </summary>
        /// <param name="forceTimeout">Forsiranje timeouta u suprotnom ce se koristiti ForcedTimeout atribut 
        /// ako je 0 tada ce koristiti hereditary timeout iz klase</param>
        public static AttentionResponse Attention(bool forceTimeout = false)
        {
            // Attention repeats the pre-checks of GetEnvironmentParams: the path comes from the
            // service type, and an empty path returns BadRequest with a message for that service
            // type before anything is built.
            var networkPath = TipServisa == SDCType.SYVEREL ? SYVERELPath : VSDCPath;

            if (string.IsNullOrEmpty(networkPath))
            {
                if (TipServisa == SDCType.SYVEREL)
                    return new AttentionResponse
                    {
                        httpStatusCode = HttpStatusCode.BadRequest,
                        errorMessage = "Nije popunjena putanja LPFR servisa"
                    };
                if (TipServisa == SDCType.VSDC)
                    return new AttentionResponse
                    {
                        httpStatusCode = HttpStatusCode.BadRequest,
                        errorMessage = "Nije popunjena putanja VPFR servisa. Proverite da li je ispravan S/N sertifikata prosledjen pri inicijalizaciji"
                    };
            }

            // IsBHLPFR refuses a local SYVEREL service here too, before any client is created.
            if (TipServisa == SDCType.SYVEREL)
            {
                // IsBHLPFR is checked only after the path check, so an empty SYVEREL path is
                // reported first.
                if (IsBHLPFR)
                    return new AttentionResponse
                    {
                        httpStatusCode = HttpStatusCode.BadRequest,
                        errorMessage = "Nije dozvoljen LPFR za BIH/RS"
                    };
            }

            // The client is created only after every pre-check has passed.
            var client = new RestClient(networkPath);
            // Timeouts are in seconds, and ForcedTimeout overrides Timeout only when forceTimeout
            // is true and ForcedTimeout is nonzero. For example, with Timeout=15 and
            // ForcedTimeout=5, forceTimeout=false gives 15000 ms and true gives 5000 ms. With
            // ForcedTimeout=0, the result is 15000 ms either way.
            client.Timeout = !(ForcedTimeout != 0 && forceTimeout) ? Timeout * 1000 : ForcedTimeout * 1000;

            #region AUTH
            // Zavisno od tipa servisa dodaje se validacija i SSL i PAC za VSDC
            if (TipServisa == SDCType.VSDC && certVSDC != null)
            {
                // Setovanje SSL-a
                client.ClientCertificates = new X509CertificateCollection();
                // As in GetEnvironmentParams, VSDC adds the client certificate and proxy, and its
                // timeout is recomputed from TimeoutVSDC with the same override rule.
                client.ClientCertificates.Add(certVSDC);

                // Setovanje Proxy-ja
                client.SetProxy(VSDCProxyAddress, VSDCProxyUsername, VSDCProxyPassword);

                // Setovanje timeouta
                client.Timeout = !(ForcedTimeout != 0 && forceTimeout) ? TimeoutVSDC * 1000 : ForcedTimeout * 1000;
            }
            else if (TipServisa == SDCType.VSDC && certVSDC == null)
            {
                // A missing VSDC certificate returns BadRequest before the request is created,
                // with the same text as the empty-path case.
                return new AttentionResponse
                {
                    httpStatusCode = HttpStatusCode.BadRequest,
                    errorMessage = "Nije popunjena putanja VPFR servisa. Proverite da li je ispravan S/N sertifikata prosledjen pri inicijalizaciji"
                };
            }
            #endregion

            // Kreiranje GET requesta i setovanje putanje
            var request = new RestRequest(AttentionPath, Method.GET);
            // IsBHESIR switches the request to BHEsirAttentionPath for either service type. The
            // first request object is dropped.
            if (IsBHESIR)
            {
                request = new RestRequest(BHEsirAttentionPath, Method.GET);
            }

            #region HEADERS
            // Dodavanje headera
            request.AddHeader("content-type", "application/json");

            if (TipServisa == SDCType.VSDC)
            {
                // A PAC that is null or shorter than four characters ends the call with
                // BadRequest, even though the client is already configured. No request is sent.
                if (String.IsNullOrEmpty(PAC) || PAC.Length < 4)
                    return new AttentionResponse
                    {
                        httpStatusCode = HttpStatusCode.BadRequest,
                        errorMessage = "PAC kod je prazan ili kraci od 4 karaktera!!!"
                    };

                request.AddHeader("PAC", PAC);
            }
            // Dodaje se Bearer token za SYVEREL ako je prosledjen
            if (TipServisa == SDCType.SYVEREL && !string.IsNullOrEmpty(ApiToken))
            {
                // The bearer header is only added when ApiToken is non-empty, so a SYVEREL call
                // without a token carries no Authorization header.
                request.AddHeader("Authorization", "Bearer " + ApiToken);
            }
            // Dodaju se headeri za devovanje
            if (TipServisa == SDCType.SYVEREL && IsBHESIRDeveloper)
            {
                // The two developer headers are optional and independent, and each is sent only
                // when its own value is non-empty.
                if (!String.IsNullOrEmpty(BHESIRDeveloperSN))
                    request.AddHeader("X-Teron-SerialNumber", BHESIRDeveloperSN);
                if (!String.IsNullOrEmpty(BHESIRDeveloperPAC))
                    request.AddHeader("X-PAC", BHESIRDeveloperPAC);
            }
            #endregion

            try
            {
                // Execution and sorting of the result follow the same order and mappings as in
                // GetEnvironmentParams. Only the success case differs.
                var response = client.Execute(request);
                var content = response.Content;

                // A RestSharp timeout returns RequestTimeout with "Timed out", prefixed by the web
                // exception status name when one is available.
                if (response.ResponseStatus == ResponseStatus.TimedOut)
                {
                    var resp = new AttentionResponse
                    {
                        errorMessage = "Timed out",
                        httpStatusCode = HttpStatusCode.RequestTimeout,
                        ErrorExceptionStatus = response.GetWebExceptionStatus()
                    };

                    if (resp.ErrorExceptionStatus != null && resp.ErrorExceptionStatus != WebExceptionStatus.Success && resp.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (resp.errorMessage != null)
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + resp.errorMessage;
                        else
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return resp;
                }

                // Greska u timeoutu
                if (response.ResponseStatus == ResponseStatus.Error && response.ErrorMessage == "The operation has timed out")
                {
                    // The exact-text timeout Error still maps to RequestTimeout. The message is
                    // the ErrorException chain joined with "->", or null when there is no
                    // exception.
                    var resp = new AttentionResponse();
                    var ex = response.ErrorException;
                    if (ex != null)
                    {
                        resp.errorMessage = ex.Message;
                        while (ex.InnerException != null)
                        {
                            resp.errorMessage += "->" + ex.InnerException.Message;
                            ex = ex.InnerException;
                        }
                    }
                    resp.httpStatusCode = HttpStatusCode.RequestTimeout;
                    resp.ErrorExceptionStatus = response.GetWebExceptionStatus();

                    // The prefix is added only for a present, non-Success status that has a name.
                    // This can turn a null message into just that name.
                    if (resp.ErrorExceptionStatus != null && resp.ErrorExceptionStatus != WebExceptionStatus.Success && resp.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (resp.errorMessage != null)
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + resp.errorMessage;
                        else
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return resp;
                }

                // A name-resolution failure is reported as ServiceUnavailable. It is matched by
                // the start of the message text, before the general status-0 rule.
                if (response.ResponseStatus == ResponseStatus.Error && response.ErrorMessage.StartsWith("The remote name could not be resolved:"))
                {
                    var resp = new AttentionResponse();
                    var ex = response.ErrorException;
                    if (ex != null)
                    {
                        resp.errorMessage = ex.Message;
                        while (ex.InnerException != null)
                        {
                            resp.errorMessage += "->" + ex.InnerException.Message;
                            ex = ex.InnerException;
                        }
                    }
                    resp.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    resp.ErrorExceptionStatus = response.GetWebExceptionStatus();

                    if (resp.ErrorExceptionStatus != null && resp.ErrorExceptionStatus != WebExceptionStatus.Success && resp.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (resp.errorMessage != null)
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + resp.errorMessage;
                        else
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return resp;
                }

                // An Error with no HTTP status at all is reported as ServiceUnavailable, with the
                // flattened exception text.
                if (response.ResponseStatus == ResponseStatus.Error && response.StatusCode == 0)
                {
                    var resp = new AttentionResponse();
                    var ex = response.ErrorException;
                    if (ex != null)
                    {
                        resp.errorMessage = ex.Message;
                        while (ex.InnerException != null)
                        {
                            resp.errorMessage += "->" + ex.InnerException.Message;
                            ex = ex.InnerException;
                        }
                    }
                    resp.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    resp.ErrorExceptionStatus = response.GetWebExceptionStatus();

                    if (resp.ErrorExceptionStatus != null && resp.ErrorExceptionStatus != WebExceptionStatus.Success && resp.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (resp.errorMessage != null)
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + resp.errorMessage;
                        else
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return resp;
                }

                // An aborted request maps to ServiceUnavailable in the same way.
                if (response.ResponseStatus == ResponseStatus.Aborted)
                {
                    var resp = new AttentionResponse();
                    var ex = response.ErrorException;
                    if (ex != null)
                    {
                        resp.errorMessage = ex.Message;
                        while (ex.InnerException != null)
                        {
                            resp.errorMessage += "->" + ex.InnerException.Message;
                            ex = ex.InnerException;
                        }
                    }
                    resp.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    resp.ErrorExceptionStatus = response.GetWebExceptionStatus();

                    if (resp.ErrorExceptionStatus != null && resp.ErrorExceptionStatus != WebExceptionStatus.Success && resp.ErrorExceptionStatus.GetWebExceptionStatusName() != null)
                    {
                        if (resp.errorMessage != null)
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName() + "->" + resp.errorMessage;
                        else
                            resp.errorMessage = resp.ErrorExceptionStatus.GetWebExceptionStatusName();
                    }
                    return resp;
                }

                // For Attention, a 200 counts as a clean result only when the body is empty or is
                // the JSON empty string. Any other 200 body is turned into an error message while
                // keeping status 200, so callers must check errorMessage and not only the status.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    AttentionResponse resp = null;

                    // The body is compared as raw text: "" (nothing) or "\"\"" (a quoted empty
                    // JSON string). Whitespace or any other content goes to the else branch.
                    if (content == "\"\"" || content == "")
                    {
                        resp = JsonConvert.DeserializeObject<AttentionResponse>(content, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                        // When deserialising the empty body yields null, a new response carrying
                        // only the status is built. The caller therefore always gets an object
                        // with httpStatusCode set.
                        if (resp != null)
                            resp.httpStatusCode = response.StatusCode;
                        else
                            resp = new AttentionResponse { httpStatusCode = response.StatusCode };
                    }
                    else
                        resp = new AttentionResponse { errorMessage = $"({content}) {content.GetDescription().Description}", httpStatusCode = response.StatusCode };
                    // In every 200 case the returned object carries the real status. It differs
                    // only in whether errorMessage is filled.
                    return resp;
                }

                // A non-200 HTTP status keeps that status and reports the body in parentheses,
                // followed by its GetDescription text.
                var rs = new AttentionResponse { errorMessage = $"({content}) {content.GetDescription().Description}", httpStatusCode = response.StatusCode };
                return rs;
            }
            catch (Exception ex)
            {
                // Any exception thrown after the request was built is returned with
                // HttpStatusCode.Unused and the exception chain flattened with "->". The caller
                // receives a response and never an exception.
                var response = new AttentionResponse
                {
                    httpStatusCode = HttpStatusCode.Unused
                };
                response.errorMessage = ex.Message;
                while (ex.InnerException != null)
                {
                    response.errorMessage += "->" + ex.InnerException.Message;
                    ex = ex.InnerException;
                }
                return response;
            }
        }
        #endregion
    }
}

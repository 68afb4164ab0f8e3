/*
 * Sends one JSON POST per call to the payment service and folds every outcome, exceptions
 * included, into a result object, so the public methods report failures through the result instead
 * of throwing. The constructor builds absolute endpoint URLs from PrimaryUrl once. Each call
 * creates and disposes its own HttpClient, configured by HttpClientBuilder, waits for the reply
 * synchronously, parses the body and then sorts the status code into a result status. Payment,
 * cashback and cancel share one private method that differs only in URL and in the status reported
 * on success; authorization has its own copy with a different status mapping.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using System.Net;

namespace ProfitAppAPIv2
{
    public class ProfitAppHttpClient
    {
        /// <summary>
        /// Endpoint URLs, fixed at construction. A PrimaryUrl of X yields
        /// X/restricted/api/2.0/transactions/payment and X/auth/token. One slash is always inserted
        /// between the parts, so a trailing slash on PrimaryUrl gives a doubled slash.
        /// </summary>
        private string URL_PAYMENTS;
        private string URL_AUTH;
        private string URL_AUTH_REFRESH;
        private IProfitAppConfiguration configuration;
        private string URL_CANCEL;
        private string URL_CASHBACK;
        private readonly HttpClientBuilder httpClientBuilder;
                             
        public ProfitAppHttpClient(IProfitAppConfiguration configuration) {
          
           
            this.configuration = configuration;

            URL_PAYMENTS =string.Format("{0}/{1}/{2}", this.configuration.PrimaryUrl,ProfitAppMethod.ME_POST_BASE,ProfitAppMethod.ME_PAYMENTS);
            URL_AUTH = string.Format("{0}/{1}", this.configuration.PrimaryUrl, ProfitAppMethod.ME_AUTH);
            URL_AUTH_REFRESH = string.Format("{0}/{1}", this.configuration.PrimaryUrl, ProfitAppMethod.ME_AUTH_REFRESH);
            URL_CANCEL = string.Format("{0}/{1}/{2}",
                this.configuration.PrimaryUrl, ProfitAppMethod.ME_POST_BASE, ProfitAppMethod.ME_CANCEL);
            URL_CASHBACK = string.Format("{0}/{1}/{2}",this.configuration.PrimaryUrl,ProfitAppMethod.ME_POST_BASE,ProfitAppMethod.ME_CASHBACKS);
            
            httpClientBuilder = new HttpClientBuilder(configuration);
        
        }
        /// <summary>
        /// Payment success is reported as Completed, while cashback and cancel report Success.
        /// </summary>
        public IProfitAppTransaction HttpClientPayment( string stringPayload,ITokenWeb tokenWeb)
        {
            return HttpClient(stringPayload, tokenWeb, URL_PAYMENTS, ProfitAppStatusType.Completed);
        }

    public IProfitAppTransaction HttpClientCashBack(string stringPayload, ITokenWeb tokenWeb)
        {
            return HttpClient(stringPayload, tokenWeb, URL_CASHBACK, ProfitAppStatusType.Success);
        }

        /// <summary>
        /// Shared transaction post; success is the status given for a 200 or 201 reply. The outer
        /// try covers client setup, where a null tokenWeb, an invalid PrimaryUrl or a bad timeout
        /// throws. The inner handlers cover the request and the reply.
        /// </summary>
        private IProfitAppTransaction HttpClient(string stringPayload, ITokenWeb tokenWeb, string url, ProfitAppStatusType success) {
            try
            {

                using (HttpClient httpClient = new HttpClient())
                {
                    // Reads TokenBuffer directly, so a null tokenWeb throws here and ends in the
                    // outer handler with status Error.
                    httpClientBuilder.HttpClientTransactionBuild(httpClient, tokenWeb.TokenBuffer);

                    // The payload is sent as UTF-8 with the same JSON media type as the Accept
                    // header.
                    var byteContent = new StringContent(stringPayload, Encoding.UTF8, ProfitAppMethod.MEDIA_TYPE_PARAMETER);
                    try
                    {
                        // The URL is absolute, so the BaseAddress set by the builder does not
                        // change it.
                        var response = httpClient.PostAsync(url, byteContent);
                        // Blocking on Result means a timeout, cancellation or network failure
                        // arrives wrapped in an AggregateException, handled below.
                        var httpResponse = response.Result;

                        // Reading the body also goes through Result, so its failures take the same
                        // AggregateException path.
                        var content = httpResponse.Content.ReadAsStringAsync();
                        IProfitAppTransaction elreTroAppTransaction = new ProfitAppTransaction();
                        // The request body is stored on the result here and in every exception
                        // path, so it is present with any outcome.
                        elreTroAppTransaction.PayLoad = stringPayload;

                        // The body is parsed before the status is checked. A reply that is not
                        // JSON, such as an HTML page, throws here and ends in the general handler
                        // with status Error, even when the code is 200.
                        elreTroAppTransaction.ProfitAppTransactionResponse = JsonConvert.DeserializeObject<ProfitAppTransactionResponse>(content.Result);
                        // For transactions, 401 is a refusal like the others. Authorization instead maps it
                        // to Repeat.
                        if (httpResponse.StatusCode == HttpStatusCode.BadRequest ||
                            httpResponse.StatusCode == HttpStatusCode.Forbidden ||
                            httpResponse.StatusCode == HttpStatusCode.InternalServerError ||
                            httpResponse.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // Error gets the local text for the code. ErrorService gets the
                            // service's own message, if the body has one, prefixed with a line
                            // break.
                            elreTroAppTransaction.Error = GetMessage(httpResponse.StatusCode);
                            elreTroAppTransaction.ErrorService = ServerErrorInfo(content.Result);
                            elreTroAppTransaction.ProfitAppStatus = ProfitAppStatusType.ErrorService;
                            return elreTroAppTransaction;
                        }

                        // Both 200 and 201 count as success. Any other code, including 404 and
                        // 502, falls to the else branch with status Error and a fixed text.
                        if (httpResponse.StatusCode == HttpStatusCode.Created ||
                            httpResponse.StatusCode == HttpStatusCode.OK)
                        {
                            elreTroAppTransaction.ProfitAppStatus = success;
                            return elreTroAppTransaction;
                        }
                        else
                        {
                            elreTroAppTransaction.Error = "NEOBRAĐENA GREŠKA";
                            elreTroAppTransaction.ErrorService = "";
                            elreTroAppTransaction.ProfitAppStatus = ProfitAppStatusType.Error;
                            return elreTroAppTransaction;
                        }

                    }
                    catch (AggregateException ex)
                    {

                        // The wrapper message is extended on a new line with the inner exception's
                        // message. When there is no inner exception, the NullReferenceException is
                        // swallowed by the empty catch and only the wrapper message remains.
                        string message = ex.Message;
                        try
                        {
                            message = string.Format("{0}{1}{2}", message, Environment.NewLine, ex.InnerException.Message);
                        }
                        catch
                        {

                        }
                        // Every AggregateException, whatever its inner cause, is reported with
                        // status Timeout and a fixed timeout text. The detail goes to ErrorService
                        // and the response is null.
                        IProfitAppTransaction profitAppTransactionAggregateException = new ProfitAppTransaction();
                        profitAppTransactionAggregateException.Error = "Nije stigao odgovor od strane servisa (predviđeno vreme odziva isteklo).";
                        profitAppTransactionAggregateException.ProfitAppTransactionResponse = null;
                        profitAppTransactionAggregateException.ProfitAppStatus = ProfitAppStatusType.Timeout;
                        profitAppTransactionAggregateException.PayLoad = stringPayload;
                        profitAppTransactionAggregateException.ErrorService = message;
                        return profitAppTransactionAggregateException;

                    }
                    catch (Exception ex)
                    {
                        // Any other exception during the request, such as a body that fails to
                        // parse, gives status Error with the exception message in ErrorService.
                        IProfitAppTransaction profitAppTransactionException = new ProfitAppTransaction();
                        profitAppTransactionException.Error = "Nije stigao odgovor od strane servisa (nedefinisana greška)";
                        profitAppTransactionException.ProfitAppTransactionResponse = null;
                        profitAppTransactionException.ProfitAppStatus = ProfitAppStatusType.Error;
                        profitAppTransactionException.PayLoad = stringPayload;
                        profitAppTransactionException.ErrorService = ex.Message;
                        return profitAppTransactionException;

                    }

                }


            }
            catch (Exception ex)
            {
                // Setup failures land here with status Error, a null response and the exception
                // message as ErrorService.
                IProfitAppTransaction profitAppTransaction = new ProfitAppTransaction();
                profitAppTransaction.Error = "Greška prilikom obrade na serveru";
                profitAppTransaction.ProfitAppTransactionResponse = null;
                profitAppTransaction.ProfitAppStatus = ProfitAppStatusType.Error;
                profitAppTransaction.PayLoad = stringPayload;
                profitAppTransaction.ErrorService = ex.Message;
                return profitAppTransaction;

            }
        }

        /// <summary>
        /// Local error text for a status code; a code not listed yields an empty string.
        /// </summary>
        private string GetMessage(HttpStatusCode httpStatusCode) {
            if (httpStatusCode == HttpStatusCode.BadRequest)
            {
                return "Neispravan zahtev, podaci nisu prošli validaciju na serveru";
            }
            if (httpStatusCode == HttpStatusCode.Forbidden)
            {
                return "Niste autorizovani da izvršite zahtev, nemate pravo izvršenja naplate";
            }
            if (httpStatusCode == HttpStatusCode.InternalServerError)
            {
                return "Greška na serveru";
            }
            if (httpStatusCode == HttpStatusCode.Unauthorized)
            {
                return "Niste autentifikovani. Proverite ispravnost ili važnost tokena u zaglavlju zahteva";
            }
            if (httpStatusCode == HttpStatusCode.NotFound)
            {
                return "Putanja servisa nije pronadjena (greška 404)";
            }
            return string.Empty;

        }

        /// <summary>
        /// Extracts the message field from an error body and returns it preceded by a line break so
        /// it can be appended to other text. An empty or unparsable body, or one without a message,
        /// gives an empty string.
        /// </summary>
        private string ServerErrorInfo(string message) {

            try
            {
                var objectInfo = JsonConvert.DeserializeObject<ProfitAppErrorResponse>(message);
                if (objectInfo != null && !string.IsNullOrEmpty(objectInfo.message))
                {
                    return string.Format("{0}{1}", Environment.NewLine, objectInfo.message);
                }
                return string.Empty;
            }
            catch {
                return string.Empty;
            }

        }

       /// <summary>
       /// Login or token refresh. It follows the transaction path but reports a 401 as Repeat, so
       /// TokenWebGenerator can fall back to a full login. Every other failure is reported as Stop.
       /// </summary>
       public IProfitAppAuthorization HttpClientAuthorization(string stringPayload, ITokenWeb tokenWeb)
       {
            try
            {
                // A null tokenWeb selects the login endpoint and any token selects the refresh
                // endpoint. The builder uses the same null test to choose the header value.
                string url = tokenWeb == null ? URL_AUTH : URL_AUTH_REFRESH;
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClientBuilder.HttpClientAuthorizationBuild(httpClient, tokenWeb);

                    var byteContent = new StringContent(stringPayload, Encoding.UTF8, ProfitAppMethod.MEDIA_TYPE_PARAMETER);
                    try
                    {
                        var responce = httpClient.PostAsync((url), byteContent);
                        var httpResponse = responce.Result;


                        var content = httpResponse.Content.ReadAsStringAsync();

                        IProfitAppAuthorization profitAppAuthorization = new ProfitAppAuthorization();
                        // A body that is not JSON throws here and, through the general handler,
                        // ends with status Stop. TokenWebGenerator reads the token fields only
                        // after Success.
                        profitAppAuthorization.ProfitAppAuthorizationResponce = JsonConvert.DeserializeObject<ProfitAppAuthorizationResponse>(content.Result);
                        if (httpResponse.StatusCode == HttpStatusCode.BadRequest ||
                                httpResponse.StatusCode == HttpStatusCode.Forbidden ||
                                httpResponse.StatusCode == HttpStatusCode.InternalServerError)
                        {
                            profitAppAuthorization.Error = GetMessage(httpResponse.StatusCode);
                            profitAppAuthorization.ErrorService = ServerErrorInfo(content.Result);
                            profitAppAuthorization.ProfitAppStatus = ProfitAppStatusType.Stop;
                            return profitAppAuthorization;
                        }

                        // A 401 is kept apart from the other refusals; Repeat tells
                        // TokenWebGenerator.Create to discard the token and log in again.
                        if (httpResponse.StatusCode==HttpStatusCode.Unauthorized) {
                            profitAppAuthorization.Error = GetMessage(httpResponse.StatusCode);
                            profitAppAuthorization.ErrorService = ServerErrorInfo(content.Result);
                            profitAppAuthorization.ProfitAppStatus = ProfitAppStatusType.Repeat;
                            return profitAppAuthorization;

                        }
                        // Only a 200 or 201 gives Success. The parsed body then supplies
                        // access_token and expires_in.
                        if (httpResponse.StatusCode == HttpStatusCode.Created ||
                           httpResponse.StatusCode == HttpStatusCode.OK)
                        {
                            profitAppAuthorization.ProfitAppStatus = ProfitAppStatusType.Success;
                            return profitAppAuthorization;
                        }
                        else
                        {
                            // Unlisted codes end in Stop with a fixed text and no service detail.
                            profitAppAuthorization.Error = "NEOBRAĐENA GREŠKA";
                            profitAppAuthorization.ProfitAppStatus = ProfitAppStatusType.Stop;
                            profitAppAuthorization.ErrorService = string.Empty;
                            return profitAppAuthorization;
                        }





                    }
                    catch (AggregateException ex)
                    {

                        // Unlike the transaction path, the inner message is appended with no line
                        // break between the two parts.
                        string message = ex.Message;
                        try
                        {
                            message = string.Format("{0}{1}", message, ex.InnerException.Message);
                        }
                        catch
                        {

                        }
                        // Any AggregateException, including a timeout, gives Stop with a null
                        // response, so a caller must check the status before reading the token
                        // fields.
                        IProfitAppAuthorization authorizeException = new ProfitAppAuthorization();
                        authorizeException.Error = "Nije stigao odgovor od strane servisa (predviđeno vreme odziva isteklo).";
                        authorizeException.ProfitAppAuthorizationResponce = null;
                        authorizeException.ProfitAppStatus = ProfitAppStatusType.Stop;
                        authorizeException.ErrorService = message;
                        return authorizeException;
                        
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions during the request, such as a parse failure, also give
                        // Stop with the exception message.
                        IProfitAppAuthorization authorizeException = new ProfitAppAuthorization();
                        authorizeException.Error = "Nije stigao odgovor od strane servisa (nedefinisana greška)";
                        authorizeException.ProfitAppAuthorizationResponce = null;
                        authorizeException.ProfitAppStatus = ProfitAppStatusType.Stop;
                        authorizeException.ErrorService = ex.Message;
                        return authorizeException;

                    }

                }


            }
            catch (Exception ex)
            {
                // Setup failures, such as an invalid PrimaryUrl or timeout, give Stop as well.
                IProfitAppAuthorization authorizeException = new ProfitAppAuthorization();
                authorizeException.Error = "Greška prilikom obrade na serveru";
                authorizeException.ProfitAppAuthorizationResponce = null;
                authorizeException.ProfitAppStatus = ProfitAppStatusType.Stop;
                authorizeException.ErrorService = ex.Message;
                return authorizeException;

            }
        }

/// <summary>
/// Cancel posts to the revert-cashback endpoint and reports Success on 200 or 201.
/// </summary>
public IProfitAppTransaction HttpClientCancel(string stringPayload, ITokenWeb tokenWeb)
        {
            return HttpClient(stringPayload, tokenWeb, URL_CANCEL, ProfitAppStatusType.Success);
        }
}


}

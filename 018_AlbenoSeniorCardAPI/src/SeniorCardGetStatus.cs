/*
 * Looks up the status of one senior card with a blocking GET request and folds every outcome into
 * a SeniorCardResponseResult instead of throwing. The constructor fixes the request URL from the
 * configuration and card number. HttpClientSeniorCardResponse builds a new HttpClient per call,
 * sets timeout and headers, and maps the HTTP status, the reply's code and the payload status to
 * Ok or Error with a SeniorCardErrorMessage text. Nested catches cover wrapped task failures,
 * other failures during the request, and failures while creating or configuring the client.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Albeno.SeniorCardAPI.Configurations;
using Albeno.SeniorCardAPI.Members;
using Newtonsoft.Json;

namespace Albeno.SeniorCardAPI
{
    public interface ISeniorCardCommand
    {
        SeniorCardResponseResult Execute();
    }

    /// <summary>
    /// One instance targets one card number, and each call to HttpClientSeniorCardResponse issues a
    /// new request.
    /// </summary>
    public class SeniorCardGetStatus
    {
        private readonly IHttpClientBuilder httpClientBuilder;

        private SeniorCardAPI.Configurations.ISeniorConfiguration configuration;
        private string UrlGetCard;

        public SeniorCardGetStatus(
            SeniorCardAPI.Configurations.ISeniorConfiguration configuration,
            string cardNumber)
        {
            this.configuration = configuration;

            // Joins the parts with slashes: PrimaryUrl "base", GetBenefitCard "cards" and card
            // "123" give "base/cards/123". The card number is inserted unescaped, and a null part
            // becomes an empty segment.
            this.UrlGetCard = string.Format("{0}/{1}/{2}",
                this.configuration.PrimaryUrl,
                this.configuration.GetBenefitCard,
                cardNumber);

            OnLogger.OnDebugLog(string.Format(
                "SeniorCardGetStatus initialized. UrlGetCard: {0}",
                UrlGetCard));
        }

        /// <summary>
        /// Sets TimeOutMillisec as the timeout, and HttpClient rejects zero or negative values
        /// other than -1, which means infinite. Also sets a JSON Accept header and a Bearer header
        /// carrying the token. new Uri throws for a relative or malformed PrimaryUrl.
        /// </summary>
        private void HttpClientPaymentBuild(HttpClient httpC)
        {
            httpC.Timeout = TimeSpan.FromMilliseconds(this.configuration.TimeOutMillisec);

            httpC.BaseAddress =
                new Uri(this.configuration.PrimaryUrl);
            httpC.DefaultRequestHeaders.Accept.Clear();
            httpC.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue(SeniorCardMethod.MediaTypeParameter));

            httpC.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue(SeniorCardMethod.BearerParameter, configuration.Token);
        }

        public SeniorCardResponseResult HttpClientSeniorCardResponse()
        {
            try
            {
                OnLogger.OnDebugLog("SeniorCardGetStatus method HttpClientSeniorCardResponse is called.");

                using (HttpClient httpClient = new HttpClient())
                {
                    HttpClientPaymentBuild(httpClient);

                    try
                    {
                        // Blocking on Result makes the call synchronous, so failures such as a
                        // timeout or an unreachable host arrive wrapped in an AggregateException.
                        Task<HttpResponseMessage> response = httpClient.GetAsync(UrlGetCard);
                        HttpResponseMessage returnValue = response.Result;
                        // The body is read before the status check so it is logged at debug level
                        // for every response, including 401 and 403.
                        Task<string> dataT = returnValue.Content.ReadAsStringAsync();

                        OnLogger.OnDebugLog(
                            string.Format("SeniorCardGetStatus method HttpClientSeniorCardResponse: dataT.Result = {0}",
                            dataT.Result));

                        // Only 401 and 403 end here without parsing the body. Any other HTTP
                        // status, server errors included, goes on to deserialization.
                        if (returnValue.StatusCode == HttpStatusCode.Unauthorized ||
                            returnValue.StatusCode == HttpStatusCode.Forbidden)
                        {
                            OnLogger.OnDebugLog(
                                string.Format("SeniorCardGetStatus returned response. {0}", returnValue.StatusCode));

                            var responseResult = new SeniorCardResponseResult();
                            responseResult.Error = "Nemate ovlašćenje za korišćenje servisa za proveru penzionerskih kartica";
                            responseResult.Response = null;
                            responseResult.Status = SeniorCardResponseStatus.Error;

                            return responseResult;
                        }
                        
                        // An empty body deserializes to null, and a reply with no status object
                        // leaves status null. In both cases the logging below throws a
                        // NullReferenceException, which the catch for Exception turns into a
                        // SeniorCardErrorMessage.Exception result.
                        SeniorCardResponse seniorCardResponse = JsonConvert.DeserializeObject<SeniorCardResponse>(dataT.Result);

                        var result = new SeniorCardResponseResult();                        
                        // The parsed reply stays on the result for every outcome below, even when
                        // Status is Error.
                        result.Response = seniorCardResponse;

                        OnLogger.OnDebugLog(string.Format(
                            @"SeniorCardGetStatus method SeniorCardResponse Deserialize object: [Status].code = {0}, [Status].message = {1}, [Payload].status = {2}, [Payload].cardNumber = {3}, additionalInformation = {4}",
                            seniorCardResponse.status.code,
                            seniorCardResponse.status.message,
                            seniorCardResponse.payload == null ? -11 : seniorCardResponse.payload.status,
                            seniorCardResponse.payload == null ? string.Empty : seniorCardResponse.payload.cardNumber,
                            seniorCardResponse.additionalInformation == null ? string.Empty : seniorCardResponse.additionalInformation));


                        // Codes are compared case-sensitively. This branch returns before the
                        // payload is touched, so a missing payload is harmless here.
                        if (seniorCardResponse.status.code == SeniorCardCode.BeneficiaryCardMissing)
                        {
                            result.Error = SeniorCardErrorMessage.CardMissing;//"Broj kartica ne postoji.";
                            result.Status = SeniorCardResponseStatus.Error;

                            OnLogger.OnDebugLog(string.Format("SeniorCardGetStatus returned response. Error = {0}, Status = {1}",
                                result.Error, result.Status));

                            return result;
                        }

                        // On SUCCESS the payload status decides the outcome: 1 is Ok, 2 gives
                        // CardCancelled, 3 gives CardExcluded, and any other value, such as 0 or
                        // 4, keeps the CardInactive default. A SUCCESS reply with no payload
                        // throws and ends in the catch for Exception.
                        if (seniorCardResponse.status.code == SeniorCardCode.Success)
                        {
                            if (seniorCardResponse.payload.status == 1)
                            {
                                result.Error = string.Empty;
                                result.Status = SeniorCardResponseStatus.Ok;

                                OnLogger.OnDebugLog(string.Format("SeniorCardGetStatus returned response. Error = {0}, Status = {1}",
                                    result.Error, result.Status));

                                return result;
                            }

                            string error = SeniorCardErrorMessage.CardInactive; //"Kartica nije aktivna.";
                            if (seniorCardResponse.payload.status == 2)
                            {
                                error = SeniorCardErrorMessage.CardCancelled; //"Kartica je Ugašena.";
                            }

                            if (seniorCardResponse.payload.status == 3)
                            {
                                error = SeniorCardErrorMessage.CardExcluded; //"Kartica je isključena iz transakcija.";
                            }

                            result.Error = error;
                            result.Status = SeniorCardResponseStatus.Error;

                            OnLogger.OnDebugLog(string.Format("SeniorCardGetStatus returned response. Error = {0}, Status = {1}",
                                result.Error, result.Status));

                            return result;
                        }

                        // Any other code, or a null code, is reported with the UnhandledException
                        // text.
                        result.Error = SeniorCardErrorMessage.UnhandledException; //"NEOBRAĐENA GREŠKA.";
                        result.Status = SeniorCardResponseStatus.Error;

                        OnLogger.OnDebugLog(string.Format("SeniorCardGetStatus returned response. Error = {0}, Status = {1}",
                                result.Error, result.Status));

                        return result;

                    } catch (AggregateException ex)
                    {
                        // Reached when the blocked-on task fails, for example a timeout (wrapped
                        // TaskCanceledException) or a connection error (wrapped
                        // HttpRequestException). The exception is logged at debug level only.
                        var exMessage = ex.Message;
                        try
                        {
                            exMessage += System.Environment.NewLine + ex.InnerException.Message;
                        }
                        catch
                        {
                            // ignored
                        }

                        OnLogger.OnDebugLog("SeniorCardGetStatus returned AggregateException Error.", ex);

                        var result = new SeniorCardResponseResult();
                        result.Error = SeniorCardErrorMessage.Exception; //"Servis za proveru statusa Penzionerskih kartica nije dostupan";
                        result.Response = null;
                        result.Status = SeniorCardResponseStatus.Error;

                        return result;
                    }

                    catch (Exception ex)
                    {
                        // Catches failures during the request that are not AggregateException,
                        // such as a JSON parse error or a null status or payload. It returns the
                        // same result as the failed-request path.
                        OnLogger.OnDebugLog("SeniorCardGetStatus returned Exception Error.", ex);

                        var result = new SeniorCardResponseResult();
                        result.Error = SeniorCardErrorMessage.Exception; //"Servis za proveru statusa Penzionerskih kartica nije dostupan";
                        result.Response = null;
                        result.Status = SeniorCardResponseStatus.Error;

                        return result;
                    }                
                }
            }
            catch (Exception ex)
            {
                // Covers failures before the request starts, such as UriFormatException from
                // PrimaryUrl or ArgumentOutOfRangeException from an invalid timeout.
                OnLogger.OnDebugLog("SeniorCardGetStatus returned Exception (General) Error.", ex);

                var result = new SeniorCardResponseResult();
                result.Error = SeniorCardErrorMessage.Exception; //"Servis za proveru statusa Penzionerskih kartica nije dostupan";
                result.Response = null;
                result.Status = SeniorCardResponseStatus.Error;

                return result;
            }
        }
    }

    internal interface IHttpClientBuilder
    {
        void HttpClientRequestBuild(HttpClient httpc);
        string RequestUri { get; }
    }
}

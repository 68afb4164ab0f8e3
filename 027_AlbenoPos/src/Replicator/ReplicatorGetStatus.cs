/*
 * Posts one prepared JSON body to the replicator and turns every outcome, exceptions included,
 * into an HttpStatusCodeResult. The constructor fixes the target URL and body. Each call of
 * HttpClientReplicatorResponse builds a fresh HttpClient, configures it, blocks on the POST and
 * reads the body text.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Replicator
{
    public class ReplicatorGetStatus : IReplicatorGetStatus
    {
        private readonly IReplicatorConfiguration configuration;
        private readonly string urlInsertMethod;
        private readonly string json;

        public ReplicatorGetStatus(IReplicatorConfiguration configuration, string json)
        {
            this.configuration = configuration;
            // The target is PrimaryUrl, a slash and InsertMethod, so "base" and "insert" become
            // "base/insert".
            urlInsertMethod = string.Format("{0}/{1}", this.configuration.PrimaryUrl, configuration.InsertMethod);
            this.json = json;

            OnLogger.OnDebugLog(string.Format("ReplicatorGetStatus initialized. UrlInsertMethod: {0}, AuthorizationKey: {1}", this.urlInsertMethod, string.IsNullOrEmpty(configuration.AuthorizationKey) ? string.Empty : "***"));
        }

        private void HttpClientPaymentBuild(HttpClient httpC)
        {
            // Applies the configured timeout, a JSON accept header and a bearer token taken from
            // the authorization key.
            httpC.Timeout = TimeSpan.FromMilliseconds(configuration.TimeOutMillisec);
            httpC.BaseAddress = new Uri(configuration.PrimaryUrl);
            httpC.DefaultRequestHeaders.Accept.Clear();
            httpC.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            httpC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", configuration.AuthorizationKey);
        }

        public HttpStatusCodeResult HttpClientReplicatorResponse()
        {
            try
            {
                OnLogger.OnDebugLog("ReplicatorGetStatus method HttpClientReplicatorResponse is called.");

                // The client is disposed after each call; nothing is reused between calls.
                using (var httpC = new HttpClient())
                {
                    HttpClientPaymentBuild(httpC);
                    try
                    {
                        Task<HttpResponseMessage> data = httpC.PostAsync(urlInsertMethod, new StringContent(json, Encoding.UTF8, "application/json"));
                        // Result blocks until the response arrives; a timeout or transport error
                        // surfaces as AggregateException.
                        HttpResponseMessage dataR = data.Result;
                        Task<string> dataT = dataR.Content.ReadAsStringAsync();

                        // Any status is returned as received, so non-success codes reach
                        // HttpStatusCodeResult for classification.
                        OnLogger.OnDebugLog(string.Format("ReplicatorGetStatus method HttpClientReplicatorResponse: dataT.Result = {0}, StatusCode: {1}", dataT.Result, dataR.StatusCode));
                        return new HttpStatusCodeResult(dataR.StatusCode, dataT.Result);
                    }
                    catch (AggregateException aggrEx)
                    {
                        var message = aggrEx.Message;
                        try
                        {
                            // Appends the inner exception's message when there is one; the empty
                            // catch covers the case where there is none.
                            message += Environment.NewLine + aggrEx.InnerException.Message;
                        }
                        catch
                        {
                        }
                        OnLogger.OnDebugLog("HttpClientReplicatorResponse returned AggregateException Error.", aggrEx);
                        // Mapped to 500 so the result is marked for retry, and as Finished only if
                        // the text contains the matched phrase.
                        return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, message);
                    }
                    catch (Exception ex)
                    {
                        OnLogger.OnDebugLog("HttpClientReplicatorResponse returned Exception Error.", ex);
                        return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, ex.Message);
                    }
                }
            }
            catch (Exception genEx)
            {
                // The outer catch covers failures outside the POST, such as HttpClientPaymentBuild
                // rejecting the base address.
                OnLogger.OnDebugLog("HttpClientReplicatorResponse returned Exception (General) Error.", genEx);
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, genEx.Message);
            }
        }
    }
}

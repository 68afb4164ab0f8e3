/*
 * Sends one JSON POST and reduces its outcome to an HttpClientResult. A new HttpClient is created
 * and disposed on each call. The injected builder configures that client and supplies the target
 * URI, so the same code serves both the API-key and the points requests. The call blocks on the
 * async tasks, and any exception becomes a result with StatusOk false and the error text in place
 * of a body.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Albeno.StartLife
{
    internal class HttpClientBase
    {
        private readonly IHttpClientBuilder httpClientBuilder;

        internal HttpClientBase(IHttpClientBuilder httpClientBuilder)
        {
            this.httpClientBuilder = httpClientBuilder;
        }

        internal HttpClientResult HttpClientRequest(string stringPayload)
        {
            try
            {
                using (HttpClient httpc = new HttpClient())
                {
                    httpClientBuilder.HttpClientRequestBuild(httpc);
                    StringContent stringContent = new StringContent(stringPayload, Encoding.UTF8, LifeStartMethod.MEDIA_TYPE_PARAMETER);

                    try
                    {
                        Task<HttpResponseMessage> response = httpc.PostAsync(httpClientBuilder.RequestUri, stringContent);
                        // Any HTTP status counts as success here: a 4xx or 5xx body is still
                        // returned with StatusOk true, and callers parse it as a service reply.
                        HttpResponseMessage responseMessage = response.Result;
                        Task<string> result = responseMessage.Content.ReadAsStringAsync();
                        return new HttpClientResult(result.Result);
                    }
                    catch (AggregateException ae)
                    {
                        // Blocking on .Result wraps failures in an AggregateException, so the
                        // inner message is appended; when there is no inner exception, the nested
                        // catch supplies fallback text.
                        string aggregatedMessage = ae.Message;
                        try
                        {
                            aggregatedMessage += string.Format("{0}{1}", Environment.NewLine, ae.InnerException.Message);
                        }
                        catch
                        {
                            aggregatedMessage += string.Format("{0}{1}", Environment.NewLine, "Undefined inner exception...");
                        }

                        return new HttpClientResult(aggregatedMessage, false);
                    }
                    catch (Exception e)
                    {
                        return new HttpClientResult(e.Message, false);
                    }
                }
            }
            catch (Exception e)
            {
                return new HttpClientResult(e.Message, false);
            }
        }
    }
}

/*
 * Prepares an HttpClient for the API-key request by setting the timeout, the base address and a
 * JSON Accept header. It also exposes the GetApiKeyJson URL that HttpClientBase posts to. Unlike
 * the points builder, it adds no signature header.
 */
using Albeno.StartLife.Configurations;
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Albeno.StartLife
{
    internal class HttpClientAutorizationBuilder : IHttpClientBuilder
    {
        private readonly ILifeStartConfiguration configuration;
        private readonly string url_apikey;

        internal HttpClientAutorizationBuilder(ILifeStartConfiguration configuration)
        {
            this.configuration = configuration;
            // Built once by plain concatenation of PrimaryURL and the method path; no slash is
            // inserted between them.
            url_apikey = string.Format("{0}{1}", this.configuration.PrimaryURL, LifeStartMethod.ME_APIKEY); ;
        }

        public void HttpClientRequestBuild(HttpClient httpc)
        {
            httpc.Timeout = TimeSpan.FromMilliseconds(configuration.TimeOutMillisec);
            httpc.BaseAddress = new Uri(configuration.PrimaryURL);
            
            httpc.DefaultRequestHeaders.Accept.Clear();
            httpc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(LifeStartMethod.MEDIA_TYPE_PARAMETER));
        }

        public string RequestUri
        {
            get { return url_apikey; }
        }
    }
}

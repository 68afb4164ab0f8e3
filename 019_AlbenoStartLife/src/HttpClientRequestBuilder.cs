/*
 * Prepares an HttpClient for a points request: timeout, base address, JSON Accept header and a
 * 'signature' header carrying the hash from the get- or set-points generator. RequestUri is the
 * ReqJson URL. Both commands use it and differ only in their payload.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Albeno.StartLife.Configurations;

namespace Albeno.StartLife
{
    internal class HttpClientRequestBuilder : IHttpClientBuilder
    {
        private readonly ILifeStartConfiguration configuration;
        private readonly string signature;

        private readonly string url_lyt_managepoints;

        internal HttpClientRequestBuilder(ILifeStartConfiguration configuration, string signature)
        {
            this.configuration = configuration;
            this.signature = signature;
            
            url_lyt_managepoints = string.Format("{0}{1}", this.configuration.PrimaryURL, LifeStartMethod.ME_LYT_MANAGE_POINTS); ;
        }

        public void HttpClientRequestBuild(HttpClient httpc)
        {
            httpc.Timeout = TimeSpan.FromMilliseconds(configuration.TimeOutMillisec);
            httpc.BaseAddress = new Uri(configuration.PrimaryURL);

            httpc.DefaultRequestHeaders.Accept.Clear();
            httpc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(LifeStartMethod.MEDIA_TYPE_PARAMETER));
            // HttpClientBase builds a fresh client for each call, so this header is never added
            // twice to the same client.
            httpc.DefaultRequestHeaders.Add(LifeStartMethod.SIGNATURE_PARAMETER, signature);
        }

        public string RequestUri
        {
            get { return url_lyt_managepoints; }
        }
    }
}

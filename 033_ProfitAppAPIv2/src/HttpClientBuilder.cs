/*
 * Prepares a fresh HttpClient for one request. Both methods set the timeout and base address from
 * the configuration, make JSON the only accepted media type and add a Bearer Authorization header.
 * They differ only in where the token comes from.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;

namespace ProfitAppAPIv2
{
    internal class HttpClientBuilder
    {
        private readonly IProfitAppConfiguration configuration;

        internal HttpClientBuilder(IProfitAppConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// Used for transaction posts. The token goes into the header exactly as given, with the
        /// Bearer scheme.
        /// </summary>
        internal void HttpClientTransactionBuild(HttpClient httpC, string token)
        {
            // HttpClient rejects a zero timeout, or a negative one other than -1 ms, by throwing
            // here. Callers report that through their outer handler.
            httpC.Timeout = TimeSpan.FromMilliseconds(configuration.TimeOutMillisec);
            httpC.BaseAddress = new Uri(configuration.PrimaryUrl);
            httpC.DefaultRequestHeaders.Accept.Clear();
            httpC.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(ProfitAppAPIv2.ProfitAppMethod.MEDIA_TYPE_PARAMETER));
            httpC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(ProfitAppAPIv2.ProfitAppMethod.BEARER_PARAMETER, token);
        }

        internal void HttpClientAuthorizationBuild( HttpClient httpC,  ITokenWeb tokenWeb)
        {
            httpC.Timeout = TimeSpan.FromMilliseconds(configuration.TimeOutMillisec);
            httpC.BaseAddress = new Uri(configuration.PrimaryUrl);
            httpC.DefaultRequestHeaders.Accept.Clear();
            httpC.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(ProfitAppMethod.MEDIA_TYPE_PARAMETER));
            // With no token web, as on a first login, a fixed literal goes into the header in
            // place of a token.
            httpC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(ProfitAppMethod.BEARER_PARAMETER, tokenWeb == null ? "Your Oauth token" : tokenWeb.TokenBuffer);
        }
    }
}

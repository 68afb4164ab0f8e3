/*
 * Internal contract that prepares a given HttpClient for a request and exposes the target URI
 * string.
 */
using System.Net.Http;

namespace Albeno.StartLife
{
    internal interface IHttpClientBuilder
    {
        void HttpClientRequestBuild(HttpClient httpc);

        string RequestUri { get; }
    }
}

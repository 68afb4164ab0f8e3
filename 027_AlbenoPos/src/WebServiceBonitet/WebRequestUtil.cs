/*
 * Builds the HttpWebRequest for one web service call. The URL and method name come from the call's
 * parameter object. The header name, content type, Accept value and HTTP verb come from
 * HttpWebRequestParameter.
 */
using System.Net;

namespace WebServiceBonitet
{
    class WebRequestUtil
    {
        readonly string url;
        readonly string methodName;
        readonly HttpWebRequestParameter httpRequestParameter;

        internal WebRequestUtil(IHttpWebRequestParameter httpWebRequestParameter, HttpWebRequestParameter httpRequestParameter)
        {
            this.url = httpWebRequestParameter.Url;
            this.methodName = httpWebRequestParameter.MethodName;
            this.httpRequestParameter = httpRequestParameter;
        }

        internal HttpWebRequest GetHttpWebRequest()
        {
            // The "as" cast yields null when the URL scheme does not create an HttpWebRequest, and
            // the next line would then throw.
            HttpWebRequest req = HttpWebRequest.Create(this.url) as HttpWebRequest;
            // Example: namespace ".../albeno.wpos.server/" and "TicketV3" give
            // ".../albeno.wpos.server/TicketV3".
            req.Headers.Add(this.httpRequestParameter.Headers, string.Format("{0}{1}", WebServiceSoapStringConstant.TargetNamespace, this.methodName));
            req.ContentType = this.httpRequestParameter.ContentType;
            req.Accept = this.httpRequestParameter.Accept;
            req.Method = this.httpRequestParameter.Method;

            return req;
        }
    }
}

/*
 * Read-only contract exposing a request URL and a method name as strings.
 */
using System;

namespace WebServiceBonitet {
    interface IHttpWebRequestParameter {
        String Url { get; }

        String MethodName { get; }
    }
}

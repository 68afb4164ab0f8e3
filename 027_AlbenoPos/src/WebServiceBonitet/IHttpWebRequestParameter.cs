/*
 * Declares the same read-only contract with URL and method-name strings, marked internal.
 */
namespace WebServiceBonitet
{
    internal interface IHttpWebRequestParameter
    {
        string Url { get; }
        string MethodName { get; }
    }
}

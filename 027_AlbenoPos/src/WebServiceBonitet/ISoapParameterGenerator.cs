/*
 * Declares the same extension, adding a string-to-string dictionary to the URL and method name.
 */
using System.Collections.Generic;

namespace WebServiceBonitet
{
    internal interface ISoapParameterGenerator : IHttpWebRequestParameter
    {
        Dictionary<string, string> GetDictionary { get; }        
    }
}

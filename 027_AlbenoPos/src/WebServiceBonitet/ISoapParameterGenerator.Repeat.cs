/*
 * Extends the URL and method-name contract with a string-keyed dictionary of string values.
 */
using System;
using System.Collections.Generic;

namespace WebServiceBonitet {
    interface ISoapParameterGenerator: IHttpWebRequestParameter {
        Dictionary<String, String> GetDictionary { get; }
    }
}

/*
 * Declares the same read-only contract: a SoapStringParameter list plus a method-name string.
 */
using System.Collections.Generic;

namespace WebServiceBonitet
{
    internal interface ISoapGenerator
    {
        IList<SoapStringParameter> GetSoapStringParameter { get; }

        string MethodName { get; }
    }
}

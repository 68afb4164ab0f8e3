/*
 * Read-only contract exposing a list of SoapStringParameter items alongside a method name.
 */
using System;
using System.Collections.Generic;

namespace WebServiceBonitet {
    interface ISoapGenerator {
        IList<SoapStringParameter> GetSoapStringParameter { get; }

        String MethodName { get; }
    }
}

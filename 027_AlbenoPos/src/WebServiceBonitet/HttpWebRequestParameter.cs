namespace WebServiceBonitet
{
    /// <summary>
    /// The HTTP side of a SOAP 1.1 call: the action header's name, the content type and the method.
    /// </summary>
    class HttpWebRequestParameter
    {
        internal string Headers
        {
            get { return "SOAPAction"; }
        }

        internal string ContentType
        {
            get { return "text/xml; charset=utf-8"; }
        }

        internal string Accept
        {
            get { return "text/xml"; }
        }

        internal string Method
        {
            get { return "POST"; }
        }
    }
}

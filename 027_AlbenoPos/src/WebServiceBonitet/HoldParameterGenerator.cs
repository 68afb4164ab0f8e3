using System.Collections.Generic;

namespace WebServiceBonitet
{
    /// <summary>
    /// Supplies the SOAP body parameters and the target URL for a Hold call: the document sold on
    /// credit and the amount to hold against the partner.
    /// </summary>
    class HoldParameterGenerator : ISoapParameterGenerator, IHttpWebRequestParameter
    {
        private Dictionary<string, string> buffer;
        private string url;

        internal HoldParameterGenerator(string unit, string sector, string partner, string ptr, string number, string date, string document, string hold, string url)
        {
            this.buffer = new Dictionary<string, string>();
            this.buffer.Add("unit", unit);
            this.buffer.Add("sector", sector);
            this.buffer.Add("partner", partner);
            this.buffer.Add("ptr", ptr);
            this.buffer.Add("number", number);
            this.buffer.Add("date", date);
            this.buffer.Add("document", document);
            this.buffer.Add("hold", hold);
            this.url = url;
        }

        public Dictionary<string, string> GetDictionary
        {
            get { return this.buffer; }
        }

        public string MethodName
        {
            get { return WebServiseConstants.WposMethodHold; }
        }

        public string Url
        {
            get { return this.url; }
        }
    }
}

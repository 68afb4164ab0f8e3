/*
 * Supplies the parameters for the TicketV3 call: the unit and partner values keyed by name, the
 * fixed method name and the endpoint URL. WposParameterGenerator builds the SOAP body from it, and
 * WebRequestUtil reads it through its two interfaces.
 */
using System.Collections.Generic;

namespace WebServiceBonitet
{
    class TicketV3ParameterGenerator : ISoapParameterGenerator, IHttpWebRequestParameter
    {
        private Dictionary<string, string> buffer;
        private string url;

        internal TicketV3ParameterGenerator(string unit, string partner, string url)
        {
            this.buffer = new Dictionary<string, string>();
            // Dictionary.Add throws on a duplicate key, and these two key names become the SOAP
            // parameter names.
            this.buffer.Add("unit", unit);
            this.buffer.Add("partner", partner);
            this.url = url;
        }

        #region ISoapParameterGenerator

        public Dictionary<string, string> GetDictionary
        {
            // Returns the live dictionary rather than a copy, so a caller that edits it changes
            // what is sent.
            get { return this.buffer; }
        }

        public string MethodName
        {
            get { return WebServiseConstants.WposMethodTicketV3; }
        }
        #endregion

        #region IHttpWebRequestParameter member
        public string Url
        {
            get { return this.url; }
        }
        #endregion
    }
}

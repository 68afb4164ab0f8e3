using System.Security;
using System.Text;

namespace WebServiceBonitet
{
    /// <summary>
    /// Builds the SOAP 1.1 envelope for one call: the method element in the service's target
    /// namespace, with one child element per parameter, in the generator's order.
    /// </summary>
    class SoapStringGenerator
    {
        private readonly ISoapGenerator generator;
        private string buffer = string.Empty;

        internal SoapStringGenerator(ISoapGenerator generator)
        {
            this.generator = generator;
        }

        internal void GenerateBuffer()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.Append("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            sb.Append("<soap:Body>");
            sb.AppendFormat("<{0} xmlns=\"{1}\">", this.generator.MethodName, WebServiceSoapStringConstant.TargetNamespace);
            foreach (SoapStringParameter parameter in this.generator.GetSoapStringParameter)
            {
                sb.AppendFormat("<{0}>{1}</{0}>", parameter.Name, SecurityElement.Escape(parameter.Value ?? string.Empty));
            }
            sb.AppendFormat("</{0}>", this.generator.MethodName);
            sb.Append("</soap:Body>");
            sb.Append("</soap:Envelope>");
            this.buffer = sb.ToString();
        }

        internal string Buffer
        {
            get { return this.buffer; }
        }
    }
}

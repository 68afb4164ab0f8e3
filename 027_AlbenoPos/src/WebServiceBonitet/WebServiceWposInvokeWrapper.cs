/*
 * Runs one web service call end to end. It builds the HTTP request and the SOAP body from the same
 * parameter generator, then returns the raw reply or Error element text.
 */
using Albeno.Pos.Properties;

namespace WebServiceBonitet
{
    class WebServiceWposInvokeWrapper
    {
        private ISoapParameterGenerator parameterGenerator;

        internal WebServiceWposInvokeWrapper(ISoapParameterGenerator parameterGenerator)
        {
            this.parameterGenerator = parameterGenerator;
        }

        internal string ResultBuffer()
        {
            WebRequestUtil requestCreator = new WebRequestUtil(this.parameterGenerator, new HttpWebRequestParameter());
            WebServiceInvoker invoker = new WebServiceInvoker(requestCreator.GetHttpWebRequest());

            SoapStringGenerator t = new SoapStringGenerator(new WposParameterGenerator(this.parameterGenerator));
            // Must run before Invoke, which writes soapStr.Buffer.
            t.GenerateBuffer();

            return invoker.Invoke(t);
        }
    }
}

/*
 * Adapts an ISoapParameterGenerator into the ISoapGenerator form that SoapStringGenerator reads.
 * It copies the method name and turns each dictionary entry into a SoapStringParameter once, at
 * construction.
 */
using System.Collections.Generic;

namespace WebServiceBonitet
{
    class WposParameterGenerator : ISoapGenerator
    {
        #region Fields

        private IList<SoapStringParameter> getSoapStringParameter;
        private string methodName;

        #endregion

        #region Const

        internal WposParameterGenerator(ISoapParameterGenerator parameters)
        {
            this.methodName = parameters.MethodName;

            this.getSoapStringParameter = new List<SoapStringParameter>();
            // Entries are copied now, so later changes to the source dictionary do not reach the
            // SOAP body. The list follows the dictionary's enumeration order.
            foreach (KeyValuePair<string, string> keyValue in parameters.GetDictionary)
            {
                this.getSoapStringParameter.Add(new SoapStringParameter(keyValue.Key, keyValue.Value));
            }
        }

        #endregion

        #region Methods

        public IList<SoapStringParameter> GetSoapStringParameter
        {
            get { return this.getSoapStringParameter; }
        }

        public string MethodName
        {
            get { return this.methodName; }
        }
        #endregion
    }
}

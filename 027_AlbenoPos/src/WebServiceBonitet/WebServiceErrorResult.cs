using System;
using System.Xml;

namespace WebServiceBonitet
{
    /// <summary>
    /// Finds the error in a reply: the invoker's own "&lt;Error&gt;" text, or the service's SOAP fault.
    /// </summary>
    class WebServiceErrorResult
    {
        private readonly XmlDocument document;

        internal WebServiceErrorResult(XmlDocument document)
        {
            this.document = document;
        }

        /// <summary>
        /// Null when the reply carries no error.
        /// </summary>
        internal ErrorsWebService OnErrorsWebService()
        {
            if (this.document.DocumentElement != null && this.document.DocumentElement.Name == "Error")
                return new ErrorsWebService(this.document.DocumentElement.InnerText);

            XmlNodeList faults = this.document.GetElementsByTagName("faultstring");
            if (faults.Count > 0)
                return new ErrorsWebService(faults[0].InnerText);

            return null;
        }
    }

    class ErrorsWebService
    {
        private readonly string error;

        internal ErrorsWebService(string error)
        {
            this.error = error;
        }

        internal string Error
        {
            get { return this.error; }
        }
    }

    class ResultErrorException : Exception
    {
        internal ResultErrorException(string message) : base(message)
        {
        }
    }
}

using System;
using System.Xml;

namespace WebServiceBonitet
{
    /// <summary>
    /// Turns the raw Hold reply into Holds; every failure ends up in Error.
    /// </summary>
    class HoldResults
    {
        private string buffer;

        internal HoldResults(string buffer)
        {
            this.buffer = buffer;
        }

        internal Holds GetHolds()
        {
            Holds holds = new Holds();
            XmlDocument d = new XmlDocument();
            try
            {
                d.LoadXml(this.buffer);
                ErrorsWebService ew = new WebServiceErrorResult(d).OnErrorsWebService();
                if (ew != null)
                    throw new ResultErrorException(ew.Error);
            }
            catch (ResultErrorException erre)
            {
                holds.Error = erre.Message;
            }
            catch (Exception z)
            {
                holds.Error = string.Format("{0}:{1}", "Greška prilikom generisanja objekta [Holds]", z.Message);
            }
            return holds;
        }
    }

    /// <summary>
    /// The Hold answer: empty Error when the service took the hold.
    /// </summary>
    class Holds
    {
        public string Error { get; set; }
    }
}

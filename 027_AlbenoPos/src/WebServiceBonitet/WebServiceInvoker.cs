/*
 * Sends a prepared SOAP body over an HttpWebRequest and returns the reply text. Failures are not
 * thrown. A failure while writing the request, or while getting or reading the response, comes
 * back as a message wrapped in an Error element.
 */
using System;
using System.IO;
using System.Net;

namespace WebServiceBonitet
{
    class WebServiceInvoker
    {
        HttpWebRequest req;
        /// <summary>
        /// Static, so it is shared by every instance: only one thread at a time waits for and reads
        /// a response.
        /// </summary>
        static readonly object _object = new object();

        internal WebServiceInvoker(HttpWebRequest req)
        {
            this.req = req;
        }

        internal string Invoke(SoapStringGenerator soapStr)
        {
            try
            {
                // Disposing the writer and stream finishes the request body, which must happen
                // before GetResponse.
                using (Stream s = req.GetRequestStream())
                {
                    using (StreamWriter sw = new StreamWriter(s))
                    {
                        sw.Write(soapStr.Buffer);
                    }
                }
            }
            catch (Exception e)
            {
                return string.Format("<Error>{0}</Error>", "Servis boniteta nije dostupan:" + e.Message);
            }


            lock (_object)
            {
                string srcBuffer = string.Empty;

                try
                {
                    Stream s = req.GetResponse().GetResponseStream();
                    // A null stream leaves the reply as empty text rather than an Error element.
                    if (s != null)
                    {
                        using (StreamReader sr = new StreamReader(s))
                        {
                            srcBuffer = sr.ReadToEnd();
                        }
                    }
                }
                catch (Exception e)
                {
                    return string.Format("<Error>{0}</Error>", e.Message);
                }

                return srcBuffer;

            }

        }
    }
}

using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Albeno.Pos.UtilityBillPayment
{
    /// <summary>
    /// Sends one HUB3 XML message over TLS and reads the server's XML answer.
    /// </summary>
    internal static class UBP
    {
        internal static GetSslStreamResponce SslStreamResponce(string ipAddress, int port, XDocument xDocument, XDocumentType xDocumentType, string encodingType, int sendTimeout, int receiveTimeout)
        {
            GetSslStreamResponce responce = new GetSslStreamResponce { ErrorType = ErrorType.NoError, MessageRecieved = string.Empty };
            Encoding encoding = Encoding.GetEncoding(encodingType);
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.SendTimeout = sendTimeout;
                    client.ReceiveTimeout = receiveTimeout;
                    client.Connect(ipAddress, port);
                    using (SslStream ssl = new SslStream(client.GetStream(), false))
                    {
                        ssl.ReadTimeout = receiveTimeout;
                        ssl.WriteTimeout = sendTimeout;
                        ssl.AuthenticateAsClient(ipAddress);

                        byte[] request = encoding.GetBytes(xDocument.Declaration + xDocument.ToString(SaveOptions.DisableFormatting));
                        ssl.Write(request);
                        ssl.Flush();

                        // The answer is complete when it reads as a whole XML document or the
                        // server closes the connection.
                        MemoryStream received = new MemoryStream();
                        byte[] buffer = new byte[4096];
                        int read;
                        while ((read = ssl.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            received.Write(buffer, 0, read);
                            responce.MessageRecieved = encoding.GetString(received.ToArray());
                            try
                            {
                                XDocument.Parse(responce.MessageRecieved);
                                break;
                            }
                            catch (XmlException)
                            {
                            }
                        }
                    }
                }
            }
            catch (IOException exception) when (exception.InnerException is SocketException socket && socket.SocketErrorCode == SocketError.TimedOut)
            {
                responce.ErrorType = ErrorType.Timeout;
                responce.MessageError = exception.Message;
            }
            catch (Exception exception)
            {
                responce.ErrorType = ErrorType.Error;
                responce.MessageError = exception.Message;
            }
            return responce;
        }
    }
}

/*
 * Bundles the socket objects of one NCR listener so they travel together, for example inside
 * message event arguments. The listener and port are fixed at construction, while the stream,
 * buffer and client can be set later. ScoListener creates it with a null stream, buffer and
 * client, assigns the client on accept and the stream before each read.
 */
using System.Net.Sockets;

namespace MITAVEL
{
    public class ScoUtilListenerStream
    {
        private NetworkStream nwStream;
        private TcpListener tcpServerListener;
        private byte[] buffer;
        private int port;
        private TcpClient TcpClientListener;

        /// <summary>
        /// Konstruktor za inicijalizaiju komunikacionog servera NCR SSCO Utility-a
        /// </summary>
        /// <param name="_nwStream"></param>
        /// <param name="_tcpServerListener"></param>
        /// <param name="_buffer"></param>
        /// <param name="_port"></param>
        /// <param name="_tcpClientListener"></param>
        public ScoUtilListenerStream(NetworkStream _nwStream, TcpListener _tcpServerListener, byte[] _buffer, int _port, TcpClient _tcpClientListener)
        {
            // Values are stored as given with no null checks.
            nwStream = _nwStream;
            tcpServerListener = _tcpServerListener;
            buffer = _buffer;
            port = _port;
            TcpClientListener = _tcpClientListener;

        }
        public NetworkStream NetworkStreamer
        {
            get { return nwStream; }
            set { nwStream = value; }
        }

        public TcpListener TCP_SERVER_LISTENER
        {
            get { return tcpServerListener; }
        }

        public byte[] BufferByte
        {
            get { return buffer; }
            set { buffer = value; }
        }

        public int Port
        {
            get { return port; }
        }

        /// <summary>
        /// Stays null until a client is accepted, and is not cleared after that client closes.
        /// </summary>
        public TcpClient TCP_CLIENT_LISTENER
        {
            get { return TcpClientListener; }
            set { TcpClientListener = value; }
        }

    }
}

using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MITAVEL
{
    /// <summary>
    /// Listens on one IP endpoint, accepts a single TCP client on a background thread and raises
    /// EpOnMessageNcrCommunique for each non-empty chunk read from it; when that connection ends it
    /// stops listening and raises EpOnMessageNcr_OnLostConnectionRestartPos. Construct it,
    /// subscribe to the events, then call OnStart.
    /// </summary>
    public class ScoListener
    {
        private readonly TcpListener TcpServerListenerMain;
        /// <summary>
        /// Holds the listener, accepted client, stream and buffer shared with the listener thread;
        /// the client, stream and buffer start as null and ListenerMain fills them in.
        /// </summary>
        public ScoUtilListenerStream ScoUtilListenerStream;

        private readonly IPEndPoint ipPointMain;
        public Errors errorInternal;

        /// <summary>
        /// Written by the constructor, by OnStart and later by the listener thread, so a value read
        /// from another thread may change at any time.
        /// </summary>
        public ScoUtilListenerStreamStatus scoUtilListenerStreamStatus;
        /// <summary>
        /// The field: target puts NonSerialized on the generated delegate field, so subscribers are
        /// left out if this object is serialized.
        /// </summary>
        [field: NonSerialized]
        public event EpOnMessageNcrEventHandler EpOnMessageNcr;
        private EpOnMessageNcrEventArgs eArgs;

        private TcpClient TcpClientListenerMain;
        [field: NonSerialized]
        public event EpOnMessageNcrEventHandler EpOnMessageNcr_ShutdownComplete;

        public delegate void EpOnMessageNcrEventHandler(object sender, EpOnMessageNcrEventArgs e);

        [field: NonSerialized]
        public event EpOnMessageNcrEventHandler EpOnMessageNcr_OnLostConnectionRestartPos;
        [field: NonSerialized]
        public event EpOnMessageNcrCommuniqueEventHandler EpOnMessageNcrCommunique;

        public delegate void EpOnMessageNcrCommuniqueEventHandler(object sender, EpOnMessageNcrCommuniqueEventArgs e);

        public ScoListener(int portMain, string ipAddress)
        {
            try
            {
                // An out-of-range port only sets errorInternal and construction goes on; if
                // IPAddress.Parse or IPEndPoint then throws, the catch replaces that error with
                // the exception message and sets Broken.
                if (portMain < 1 || portMain > 65095)
                {
                    errorInternal = new Errors("Konfiguracija SSCO-NCR nije validna. Proverite broj porta (mora biti u opsegu [1-65095])");
                }

                TcpClientListenerMain = null;
                ipPointMain = new IPEndPoint(IPAddress.Parse(ipAddress), portMain);

                TcpServerListenerMain = new TcpListener(ipPointMain);
                // The stream, buffer and client do not exist until a client connects, so the
                // holder is built with nulls and only the listener and port are usable at first.
                NetworkStream nwStream = null;

                byte[] buffer = null;

                ScoUtilListenerStream = new ScoUtilListenerStream(nwStream, TcpServerListenerMain, buffer, ipPointMain.Port, TcpClientListenerMain);
                scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Undefined;
            }
            catch (Exception ex)
            {
                errorInternal = new Errors(ex.Message);
                scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Broken;
            }
        }

        public bool OnStart()
        {
            try
            {
                // ListenerMain blocks in AcceptTcpClient and Read, so it runs on its own thread;
                // as a background thread it does not keep the process alive, and its bool result
                // is discarded.
                Thread listenerMainThread = new Thread(() => ListenerMain(this.ScoUtilListenerStream));
                listenerMainThread.IsBackground = true;
                listenerMainThread.Start();

                // Stated is set as soon as the thread starts, before any client connects; the
                // listener thread later overwrites it with Stopped and then Broken.
                scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Stated;
                return true;
            }
            catch
            {
                scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Broken;
                return false;
            }
        }

        /// <summary>
        /// Serves exactly one client: after the first accepted connection ends, the listener is
        /// stopped and the method returns. It returns false on every path, because the loop only
        /// exits once checkConnection is false.
        /// </summary>
        private bool ListenerMain(ScoUtilListenerStream _ScoUtilListenerStream)
        {
            try
            {
                bool checkConnection = true;
                string receivedData = String.Empty;
                _ScoUtilListenerStream.TCP_SERVER_LISTENER.Start();
                // Blocks until the first client connects; no further clients are accepted while
                // this one is being read.
                _ScoUtilListenerStream.TCP_CLIENT_LISTENER = _ScoUtilListenerStream.TCP_SERVER_LISTENER.AcceptTcpClient();

                while (checkConnection)
                {
                    try
                    {
                        _ScoUtilListenerStream.NetworkStreamer = _ScoUtilListenerStream.TCP_CLIENT_LISTENER.GetStream();
                        if (_ScoUtilListenerStream.NetworkStreamer.CanRead)
                        {
                            if (_ScoUtilListenerStream.BufferByte != null)
                            {
                                // The old buffer is zeroed before being replaced by a fresh array
                                // of ReceiveBufferSize bytes on every pass.
                                Array.Clear(_ScoUtilListenerStream.BufferByte, 0, _ScoUtilListenerStream.BufferByte.Length);
                            }

                            _ScoUtilListenerStream.BufferByte = new byte[_ScoUtilListenerStream.TCP_CLIENT_LISTENER.ReceiveBufferSize];
                            Int32 iBytesRead = _ScoUtilListenerStream.NetworkStreamer.Read(_ScoUtilListenerStream.BufferByte, 0, _ScoUtilListenerStream.TCP_CLIENT_LISTENER.ReceiveBufferSize);
                            // Read returns 0 when the peer has closed its side, so the client is
                            // closed and the loop ends after this pass.
                            if (iBytesRead == 0)
                            {
                                _ScoUtilListenerStream.TCP_CLIENT_LISTENER.Close();
                                checkConnection = false;
                            }
                            // With 0 bytes read this yields an empty string, so no message event
                            // is raised for the closing read. Each Read result becomes one
                            // message; TCP keeps no message boundaries, so a handler may get part
                            // of a message or several joined.
                            receivedData = Encoding.UTF8.GetString(_ScoUtilListenerStream.BufferByte, 0, iBytesRead);
                        }
                        else
                        {
                            _ScoUtilListenerStream.TCP_CLIENT_LISTENER.Close();
                            _ScoUtilListenerStream.NetworkStreamer.Close();
                            checkConnection = false;
                        }

                        // Handlers run on the listener thread, and the next Read waits until they
                        // return.
                        if (receivedData != String.Empty && EpOnMessageNcrCommunique != null)
                            EpOnMessageNcrCommunique(this, new EpOnMessageNcrCommuniqueEventArgs(_ScoUtilListenerStream, receivedData, scoUtilListenerStreamStatus));
                        receivedData = String.Empty;
                    }

                    catch
                    {
                        // Any exception while reading or in a handler ends the loop and leads to
                        // the shutdown steps below.
                        checkConnection = false;
                    }

                    // Stopping the listener means no new client can connect until listening is
                    // started again; the restart event is raised with null event args.
                    if (!checkConnection)
                    {
                        _ScoUtilListenerStream.TCP_SERVER_LISTENER.Stop();
                        scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Stopped;

                        if (EpOnMessageNcr_OnLostConnectionRestartPos != null)
                            EpOnMessageNcr_OnLostConnectionRestartPos(this, null);
                    }
                }
                // Reached only after a shutdown, so the Stopped status set just above is replaced
                // by Broken.
                scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Broken;
                return checkConnection;
            }
            catch
            {
                scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Broken;
                return false;
            }
        }
    }

    /// <summary>
    /// Mutable container passed to the listener thread and to event handlers through
    /// EpOnMessageNcrCommuniqueEventArgs; the listener and port are fixed at construction, while
    /// the stream, buffer and client can be replaced.
    /// </summary>
    public class ScoUtilListenerStream
    {
        private NetworkStream nwStream;
        private readonly TcpListener tcpServerListener;
        private byte[] buffer;
        private int port;
        private TcpClient TcpClientListener;

        public ScoUtilListenerStream(NetworkStream _nwStream, TcpListener _tcpServerListener, byte[] _buffer, int _port, TcpClient _tcpClientListener)
        {
            nwStream = _nwStream;
            tcpServerListener = _tcpServerListener;
            buffer = _buffer;
            port = _port;
            TcpClientListener = _tcpClientListener;
        }

        public NetworkStream NetworkStreamer
        {
            get
            {
                return nwStream;
            }
            set
            {
                nwStream = value;
            }
        }

        public TcpListener TCP_SERVER_LISTENER
        {
            get
            {
                return tcpServerListener;
            }
        }

        public byte[] BufferByte
        {
            get
            {
                return buffer;
            }
            set
            {
                buffer = value;
            }
        }

        public int Port
        {
            get
            {
                return port;
            }
        }

        public TcpClient TCP_CLIENT_LISTENER
        {
            get
            {
                return TcpClientListener;
            }
            set
            {
                TcpClientListener = value;
            }
        }
    }

    /// <summary>
    /// Undefined after a successful constructor, Stated after OnStart, Stopped when the connection
    /// ends, and Broken on construction or start failure and after the listener thread returns.
    /// </summary>
    public enum ScoUtilListenerStreamStatus
    {
        Undefined,
        Broken,
        Stated,
        Stopped
    }

    /// <summary>
    /// The explicit values 0 to 2 fix each member's integer value, so these numbers stay the same
    /// if members are reordered.
    /// </summary>
    public enum PaymentsSCO
    {
        Cash = 0,
        Card = 1,
        Cheque = 2
    }

    /// <summary>
    /// Read-only record of a tender exception; every value is set once in the constructor, and the
    /// amount is kept as the string it was given.
    /// </summary>
    public class TenderExceptionData
    {
        private PaymentsSCO payment;
        private string amount;
        private int exceptionType;
        private int exceptionId;
        private string message;
        private string tenderType;

        public TenderExceptionData(PaymentsSCO _payment, string _amount, int _exceptionType, int _exceptionId, string _message, string _tenderType)
        {
            payment = _payment;
            amount = _amount;
            exceptionType = _exceptionType;
            exceptionId = _exceptionId;
            message = _message;
            tenderType = _tenderType;
        }

        public PaymentsSCO Payments
        {
            get
            {
                return this.payment;
            }
        }

        public String Amount
        {
            get
            {
                return this.amount;
            }
        }

        public int ExceptionType
        {
            get
            {
                return this.exceptionType;
            }
        }

        public int ExceptionId
        {
            get
            {
                return this.exceptionId;
            }
        }

        public string Message
        {
            get
            {
                return this.message;
            }
        }

        public string TenderType
        {
            get
            {
                return this.tenderType;
            }
        }
    }
}

using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MITAVEL
{
    /// <summary>
    /// Accepts one self-checkout connection on a background thread and raises
    /// EpOnMessageNcrCommunique for each non-empty message read from it. The status field tracks
    /// the listener's lifecycle.
    /// </summary>
    public class ScoListener
    {

        // NCR => SSCO komunikacija definisana na osnovu projektne dokumentacije. Messages se prenose preko TCP Framing protokola 
        // koji se sastoji iz 4-bajt zaglavlja koji definise duzinu poruke.
        private const int MaxMessageLength = 1048576; // 1 MB, safety cap against bogus/oversized lengths

        public ScoUtilListenerStream ScoUtilListenerStream;
        public Errors errorInternal;
        public ScoUtilListenerStreamStatus scoUtilListenerStreamStatus;

        private EpOnMessageNcrEventArgs eArgs;

        private TcpListener TcpServerListenerMain;
        private TcpClient TcpClientListenerMain;
        private IPEndPoint ipPointMain;

        // Two wire framings are accepted: the 4-byte length prefix above, or XML sent
        // with no prefix at all. The mode is detected from the first read and kept for the rest of the connection.
        private enum FramingMode { Unknown, LengthPrefixed, Raw }
        /// <summary>
        /// Nothing shown resets this, so it keeps the mode detected on the first connection for as
        /// long as the object lives.
        /// </summary>
        private FramingMode framingMode = FramingMode.Unknown;

        // Human-readable summary of what the first read looked like.
        public string FramingInfo { get; private set; }
        public delegate void EpOnMessageNcrEventHandler(Object sender, EpOnMessageNcrEventArgs e);
        public event EpOnMessageNcrEventHandler EpOnMessageNcr;

        public event EpOnMessageNcrEventHandler EpOnMessageNcr_ShutdownComplete;
        public event EpOnMessageNcrEventHandler EpOnMessageNcr_OnLostConnectionRestartPos;

        public delegate void EpOnMessageNcrCommuniqueEventHandler(Object sender, EpOnMessageNcrCommuniqueEventArgs e);
        public event EpOnMessageNcrCommuniqueEventHandler EpOnMessageNcrCommunique;

        // Read exactly `count` bytes; returns false if the connection closed before that.
        private static bool ReadExact(NetworkStream ns, byte[] buffer, int offset, int count)
        {
            // Read may return fewer bytes than asked, so keep reading until count reaches zero.
            while (count > 0)
            {
                int got = ns.Read(buffer, offset, count);
                // Zero from Read means the peer closed. Whatever was partly filled is then dropped
                // by the caller, which sees false.
                if (got == 0)
                    return false; // connection closed

                offset += got;
                count -= got;
            }
            return true;
        }

        // Reads one chunk of a message sent without a length prefix. Returns null when the client disconnects.
        // If alreadyRead is provided, those bytes are the start of a raw message already
        // consumed while sniffing the framing.
        private string ReadRaw(NetworkStream ns, TcpClient client, byte[] alreadyRead)
        {
            // At least 8192 bytes, so the 4 header bytes consumed while sniffing always fit ahead
            // of the new data.
            int size = Math.Max(client.ReceiveBufferSize, 8192);
            byte[] buf = new byte[size];
            int used = 0;
            if (alreadyRead != null)
            {
                Array.Copy(alreadyRead, buf, alreadyRead.Length);
                used = alreadyRead.Length;
            }

            // A single Read, so the returned text is whatever arrived in this one call.
            int got = ns.Read(buf, used, buf.Length - used);
            // If header bytes were passed in, a close at this point still returns those bytes as
            // text rather than null.
            if (got == 0 && used == 0)
                return null;

            return Encoding.UTF8.GetString(buf, 0, used + got);
        }

        // Reads a single NCR message, tolerating both framings.
        // Returns null when the client disconnects. Throws InvalidDataException if the
        // length prefix is bogus in a way that clearly means we are out of sync.
        private string ReadMessage(NetworkStream ns, TcpClient client)
        {
            if (framingMode == FramingMode.Raw)
                return ReadRaw(ns, client, null);

            // Length-prefixed: 4-byte big-endian length, then the XML itself.
            byte[] header = new byte[4];
            if (!ReadExact(ns, header, 0, 4))
                return null;

            // Big-endian, so bytes 00 00 01 2C give 300. A first byte of 0x80 or above makes the
            // int negative, which the range check rejects.
            int length = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];

            // Raw XML begins with '<' (0x3C), so read as a header it gives at least 0x3C000000 =
            // 1006632960. That is far above the 1 MB cap, and this is what tells the two framings
            // apart. A zero length also fails this test.
            if (length > 0 && length <= MaxMessageLength)
            {
                // Only the first valid header fixes the mode. Later headers are checked against
                // it.
                if (framingMode == FramingMode.Unknown)
                {
                    framingMode = FramingMode.LengthPrefixed;
                    FramingInfo = "length-prefixed (first header " + BitConverter.ToString(header) + ", length " + length + ")";
                }

                byte[] buff = new byte[length];
                if (!ReadExact(ns, buff, 0, length))
                    return null;
                return Encoding.UTF8.GetString(buff);
            }

            // The "length" wasn't sane. If we had already locked onto length-prefixing this
            // means we lost sync; otherwise treat it as raw XML (which starts with '<').
            if (framingMode == FramingMode.LengthPrefixed)
                throw new InvalidDataException("NCR stream out of sync, invalid length header " + BitConverter.ToString(header));

            // From here on every read is raw. The sniffed header bytes are handed on so the start
            // of the message is not lost.
            framingMode = FramingMode.Raw;
            FramingInfo = "raw/unframed (first bytes " + BitConverter.ToString(header) + ")";
            return ReadRaw(ns, client, header);
        }
        #region USPOSTAVLJANJE_I_INICIJALIZACIJA_SERVERA

        /// <summary>
        /// Parametarizovani kostruktor TCP konekcije
        /// </summary>
        /// <param name="portMain">port nad datom IP adresom</param>
        /// <param name="ipAddress">IP adresa TCP konekcije</param>
        public ScoListener(int portMain, string ipAddress)
        {

            // proverava ispravnost porta
            try
            {
                // proverava ispravnost porta koji mora da bude u rangu [1, 65095]
                if (portMain < 1 || portMain > 65095) errorInternal = new Errors("Konfiguracija SSCO-NCR nije validna. Proverite broj porta (mora biti u opsegu [1-65095])");
                // inicijalizuje komunikacionu konekciju ka NCR SSCO terminalima
                TcpClientListenerMain = null;
                // IPAddress.Parse throws on a malformed address, which lands in the catch and
                // leaves the status Broken.
                ipPointMain = new IPEndPoint(IPAddress.Parse(ipAddress), portMain);
                // Only created here. Start and AcceptTcpClient run later on the listener thread.
                TcpServerListenerMain = new TcpListener(ipPointMain);
                // inicijalizuje se defaultni konstruktor SCO util-a
                NetworkStream nwStream = null;
                byte[] buffer = null;
                // Stream and client are null until a terminal connects, and ListenerMain fills
                // them in.
                ScoUtilListenerStream = new ScoUtilListenerStream(nwStream, TcpServerListenerMain, buffer, ipPointMain.Port, TcpClientListenerMain);
                scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Undefined;
            }
            catch (Exception _ex)
            {
                errorInternal = new Errors(_ex.Message);
                scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Broken;
            }

        }
        #endregion

        #region START_SERVICE_v2

        /// <summary>
        /// Metoda koja inicaliuzje komunikacionu platformu sa NCR SCO terminalom.
        /// </summary>
        /// <returns></returns>
        public bool OnStart()
        {
            Thread ScoUtilListenerThread;
            try
            {
                // This thread owns the accept and read loop. Events are raised on it, not on the
                // caller's thread.
                ScoUtilListenerThread = new System.Threading.Thread(() => ListenerMain(this.ScoUtilListenerStream));
                ScoUtilListenerThread.IsBackground = true;
                ScoUtilListenerThread.Start();
                // Set as soon as the thread starts, before the socket is bound or a client
                // accepted. A bind failure shows up only later, as Broken.
                scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Running;
                return true;
            }

            catch
            {
                scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Broken;
                return false;
            }


        }
        #endregion

        #region LISTEN_v1

        /// <summary>
        /// Metoda koja definise konekciju ka NCR SCO terminalu
        /// </summary>
        /// <returns></returns>
        private bool ListenerMain(ScoUtilListenerStream _ScoUtilListenerStream)
        {

            try
            {
                bool StreamCommunicationFlagMain = true;
                _ScoUtilListenerStream.TCP_SERVER_LISTENER.Start();
                // Blocks until one terminal connects. No further clients are accepted by this
                // loop.
                _ScoUtilListenerStream.TCP_CLIENT_LISTENER = _ScoUtilListenerStream.TCP_SERVER_LISTENER.AcceptTcpClient();
                // The 4-byte length header is consumed by ReadMessage, so the full XML payload arrives intact regardless of size.
                // A closed client yields null, which ends the loop.
                while (StreamCommunicationFlagMain)
                {
                    try
                    {
                        NetworkStream nwStream = _ScoUtilListenerStream.TCP_CLIENT_LISTENER.GetStream();
                        _ScoUtilListenerStream.NetworkStreamer = nwStream;

                        // Null means the terminal disconnected. An InvalidDataException on lost
                        // sync goes to the catch below and also ends the loop.
                        string _XmlMessageNCRComunique = ReadMessage(nwStream, _ScoUtilListenerStream.TCP_CLIENT_LISTENER);

                        if (_XmlMessageNCRComunique == null)
                        {
                            _ScoUtilListenerStream.TCP_CLIENT_LISTENER.Close();
                            nwStream.Close();
                            StreamCommunicationFlagMain = false;
                        }
                        else if (_XmlMessageNCRComunique.Length > 0)
                        {
                            // Handlers run synchronously on this thread, so a slow subscriber
                            // delays the next read.
                            if (EpOnMessageNcrCommunique != null)
                                EpOnMessageNcrCommunique(this, new EpOnMessageNcrCommuniqueEventArgs(_ScoUtilListenerStream, _XmlMessageNCRComunique, scoUtilListenerStreamStatus));
                        }
                    }
                    catch
                    {
                        // Any failure here is treated as a dead connection, including an exception
                        // thrown by a subscriber.
                        StreamCommunicationFlagMain = false;
                    }

                    // Service shutdown / dead connection.
                    if (!StreamCommunicationFlagMain)
                    {
                        // Once the listener is stopped, this instance accepts no reconnect. The
                        // restart event is raised with null args, so handlers must not read e.
                        _ScoUtilListenerStream.TCP_SERVER_LISTENER.Stop();
                        scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Stopped;
                        if (EpOnMessageNcr_OnLostConnectionRestartPos != null)
                            EpOnMessageNcr_OnLostConnectionRestartPos(this, null);
                    }
                }

                // Reached only after the loop exits, so Stopped is overwritten with Broken and the
                // method returns false.
                scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Broken;
                return StreamCommunicationFlagMain;
            }
            catch
            {
                scoUtilListenerStreamStatus = ScoUtilListenerStreamStatus.Broken;
                return false;
            }
        }
        #endregion

    }


    /// <summary>
    /// Klasa koja predstalja tender vrste sredstava placanja u SSCO sistemu
    /// </summary>
    public class TenderExceptionData
    {
        /// <summary>
        /// Set once in the constructor and exposed read-only. The amount is kept as the text
        /// received.
        /// </summary>
        private PaymentsSCO payment;
        private string amount;
        private int exceptionType;
        private int exceptionId;
        private string message;
        private string tenderType;

        /// <summary>
        /// Konstruktor koji definise tender podatak koji se salje iz SSCO-a u POS/PPOS sistem.
        /// </summary>
        /// <param name="_payment">Vrsta plaćanja</param>
        /// <param name="_amount">Iznos plaćanja</param>
        /// <param name="_exceptionType">ID tipa gresaka koje mogu da se dese prilikom placanja</param>
        /// <param name="_exceptionId"> ID greske poslate iz SSCO u slucaju da nastane greska prilikom placanja</param>
        /// <param name="_message">Tekst greske koju prihvatate u slucaju da hostna greska nastane prilikom plaćanja u SSCO</param>
        /// <param name="_tenderType"> Tip tendera, osnovni tipovi tendera su Cash/OtherTender/Cheque/MerchandiseCredit</param>
        public TenderExceptionData(PaymentsSCO _payment, string _amount, int _exceptionType, int _exceptionId, string _message, string _tenderType)
        {
            payment = _payment;
            amount = _amount;
            exceptionType = _exceptionType;
            exceptionId = _exceptionId;
            message = _message;
            tenderType = _tenderType;
        }
        /// <summary>
        /// Vrsta placanja u poruci tendera.
        /// </summary>
        public PaymentsSCO Payments
        {
            get { return payment; }
        }

        /// <summary>
        /// Ukupan iznos placanja u poruci tendera
        /// </summary>
        public string Amount
        {
            get { return amount; }
        }

        /// <summary>
        /// Tip greske koja se desava. Ako nema greske ova vrednost je 0. Za procitati vrende idhi u semu opisa greseka ili u definiciju izuzetaka tendera ili plaćanja
        /// </summary>
        public int ExceptionType
        {
            get { return exceptionType; }
        }
        /// <summary>
        /// Cod greske koja se desava pri plaćanju karticama. Ako nema greske ova vrednost je 0. Za procitati vrende idhi u semu opisa greseka ili u definiciju izuzetaka tendera ili plaćanja
        /// </summary>
        public int ExceptionId
        {
            get { return exceptionId; }
        }

        /// <summary>
        /// Tekst poruke o statusu transakcije u SSCO-u
        /// </summary>
        public string Message
        {
            get { return message; }
        }

        /// <summary>
        /// Vrsta placanja koja je zativena iz SSCO-a u POS
        /// </summary>
        public string TenderType
        {
            get { return tenderType; }
        }


    }

}

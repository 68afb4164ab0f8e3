/*
 * Talks to an ePay terminal over TCP, wrapping each UTF-8 message in an STX ... ETX NL frame. A
 * background receiver thread reads frames, decodes them with Factory.Decode, passes asynchronous
 * messages to MessageReceived, and hands every other response to the oldest PendingRequest in a
 * FIFO queue. The send paths connect on demand and enqueue the request under the same lock that
 * the receiver uses to dequeue. A timeout, a failed send or a disconnect completes waiting
 * requests with a null response. The queue is the shared state and also the lock object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dratetia.ePay.Messages;
using Dratetia.ePay.Messages.Async;
using Dratetia.ePay.Messages.Internal;
using System.Diagnostics;

namespace Dratetia.ePay
{
    internal class ePayComm : IDisposable
    {
        #region Members

        /// <summary>
        /// Used as name for logging
        /// </summary>
        const string _name = "ePayInterface";

        #region InitialCtrlBytes

        /// <summary>
        /// STX opens each frame, and ETX followed by NL closes it, both when SendBytes builds a
        /// frame and when ReceiveBytes scans for one.
        /// </summary>
        private const byte STX = 2;
        private const byte ETX = 3;
        private const byte NL = 10;

        private const byte CAN = 24;

        #endregion

        IPAddress _ip;
        int _port;
        /// <summary>
        /// Response timeout in milliseconds, used whenever a caller passes no timeout of its own.
        /// </summary>
        int _timeout;
        int _connectTimeout;
        /// <summary>
        /// When false, a terminating response closes the socket, and the next send reconnects.
        /// </summary>
        bool _holdConnectionOpen;
        Socket _socket;
        bool _verboseLogging;

        public delegate void AsyncMessageReceivedEventHandler(IePayAsnycMessage message);
        public event AsyncMessageReceivedEventHandler MessageReceived;

        /// <summary>
        /// Responses are matched to requests purely by order. Because CanSend refuses or cancels
        /// while anything is pending, the queue normally holds one entry.
        /// </summary>
        private Queue<PendingRequest> _pendingRequests = new Queue<PendingRequest>();
        #endregion

        internal ePayComm(string ip, int port, int timeout, int connectTimeout, bool holdConnectionOpen, bool verboseLogging)
        {
            if (timeout <= 0) throw new ArgumentOutOfRangeException("timeout", "Timeout must be a positive number (milliseconds).");
            if (connectTimeout <= 0) throw new ArgumentOutOfRangeException("connectTimeout", "Connect timeout must be a positive number (milliseconds).");

            _ip = IPAddress.Parse(ip);
            _port = port;
            _timeout = timeout;
            _connectTimeout = connectTimeout;
            _holdConnectionOpen = holdConnectionOpen;
            _verboseLogging = verboseLogging;

            // The thread is started here and runs for the object's lifetime. As a background
            // thread, it does not keep the process alive.
            Thread t = new Thread(Receiver);
            t.IsBackground = true;
            t.Name = "ePayReceiver";
            t.Start();
        }

        private void Receiver()
        {
            while (true)
            {
                try
                {
                    PendingRequest pr = null;
                    lock (_pendingRequests)
                    {
                        if (_pendingRequests.Count > 0)
                        {
                            pr = _pendingRequests.Peek();
                            // A timeout of zero or less disables expiry. For example, with a
                            // timeout of 30000 and SinceUtc at 12:00:00, the request is dropped on
                            // the first pass after 12:00:30.
                            if (pr.Timeout > 0)
                            {
                                //drop request, if timeout
                                if (pr.SinceUtc.AddMilliseconds(pr.Timeout) < DateTime.UtcNow)
                                {
                                    Logger.Warning(_name, "Timeout while waiting for response.");
                                    // Disconnect takes the same lock again, which Monitor allows
                                    // because it is reentrant, and completes every queued request
                                    // with null.
                                    Disconnect();
                                    if (TryDequeue(out pr))
                                        pr.TriggerCallback(null);
                                    continue;
                                }
                            }
                        }
                    }

                    // No connection is opened here; only a send opens one, so the thread idles in
                    // 10 ms steps until then.
                    if (!IsConnected())
                    {
                        Thread.Sleep(10);
                        continue;
                    }

                    // The 5000 ms limit is idle time between bytes. A null result just loops back,
                    // so the timeout check above runs again.
                    var bytes = ReceiveBytes(5000);
                    if (bytes == null)
                    {
                        continue;
                    }

                    var jsonMessage = Encoding.UTF8.GetString(bytes);
                    if (_verboseLogging)
                        Logger.Debug(_name, "Received from ePay: {0}", jsonMessage);

                    IePayResponse iepayResponse;
                    try
                    {
                        iepayResponse = Factory.Decode(jsonMessage);
                        if (iepayResponse == null)
                        {
                            Logger.Warning(_name, "Not valid IePayResponse");
                            continue;
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.Warning(_name, "Error decoding into IePayResponse", ex);
                        continue;
                    }

                    //In any case handle async as first
                    if (iepayResponse.IsAsyncMessage)
                    {
                        // pr is the head that was peeked, not dequeued. Restarting its window
                        // keeps a request that is still producing progress messages from expiring.
                        if (pr != null)
                            pr.SinceUtc = DateTime.UtcNow;

                        var asyncMessage = iepayResponse as IePayAsnycMessage;
                        if (asyncMessage == null)
                        {
                            Logger.Error(_name, "Received response type {0} which couldn't be parsed as IePayAsnycMessage", iepayResponse.GetType());
                            continue;
                        }

                        if (MessageReceived != null)
                        {
                            try
                            {
                                MessageReceived(asyncMessage);
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(_name, "Exception occurred while processing asynchronous message.", ex);
                            }
                        }
                        else
                        {
                            Logger.Error(_name, "Received async message but nobody is listening. Details: {0}.", asyncMessage);
                        }

                        continue;
                    }

                    // Any non-asynchronous response completes the oldest pending request.
                    if (!TryDequeue(out pr))
                    {
                        Logger.Warning(_name, "Received response from ePay, but no pending requests. Don't know who to inform. ActualMessage {0}.", iepayResponse.ActualMessage.ToString());
                        continue;
                    }

                    //Disconnect if terminating
                    if (iepayResponse.IsTerminatingMessage)
                    {
                        // pr has already left the queue, so the Disconnect inside this block
                        // cannot complete it with null; it still receives the real response below.
                        if (!_holdConnectionOpen)
                            Disconnect();
                    }

                    pr.TriggerCallback(iepayResponse);
                }
                catch (Exception ex)
                {
                    Logger.Error(_name, "Failed in Receiver task.", ex);
                }
            }
        }

        private bool TryDequeue(out PendingRequest pr)
        {
            lock (_pendingRequests)
            {
                if (_pendingRequests.Count > 0)
                {
                    pr = _pendingRequests.Dequeue();
                    return true;
                }
                else
                {
                    pr = null;
                    return false;
                }
            }
        }

        internal bool IsConnected()
        {
            return _socket != null && _socket.Connected;
        }

        /// <summary>
        /// Drops any current socket first, which fails its pending requests. It then opens a
        /// blocking socket with 5 s send and receive limits and waits at most _connectTimeout for
        /// the connection.
        /// </summary>
        internal bool Connect()
        {
            Disconnect();
            try
            {
                _socket = new Socket(_ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                _socket.SendTimeout = 5000;
                _socket.ReceiveTimeout = 5000;
                _socket.Blocking = true;

                IAsyncResult r = _socket.BeginConnect(new IPEndPoint(_ip, _port), null, null);
                if (!r.AsyncWaitHandle.WaitOne(_connectTimeout) || !_socket.Connected)
                {
                    Logger.Warning(_name, "Could not establish connection with ePay {0}:{1}", _ip, _port);
                    Disconnect();
                    return false;
                }

                // Linger enabled with zero seconds makes closing the socket reset the connection
                // at once instead of waiting for unsent data.
                LingerOption lingerOption = new LingerOption(true, 0);
                _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, lingerOption);

                Logger.Debug(_name, "Connected to ePay");
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(_name, "Could not connect to ePay.", ex);
                return false;
            }
        }

        /// <summary>
        /// Shuts the socket down, then completes every pending request with null so that blocked
        /// callers such as SendAndReceive wake up.
        /// </summary>
        internal void Disconnect()
        {
            if (_socket != null)
            {
                try
                {
                    if (_socket.Connected)
                    {
                        _socket.Shutdown(SocketShutdown.Both);
                        _socket.Disconnect(false);
                        Logger.Debug(_name, "Communication with ePay is now disconnected.");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(_name, "Could not disconnect.", ex);
                }
                // Cleared even if the shutdown threw, so IsConnected reports false and the next
                // send reconnects.
                _socket = null;
            }

            lock (_pendingRequests)
            {
                PendingRequest pr;
                while (TryDequeue(out pr))
                {
                    Logger.Info(_name, "Triggering callback due to disconnect!");
                    pr.TriggerCallback(null);
                }
            }
        }

        /// <summary>
        /// Connects lazily: the first send, or the first send after a disconnect, opens the socket.
        /// </summary>
        private bool Send(string data)
        {
            if (!IsConnected())
            {
                if (!Connect())
                    return false;
            }

            if (_verboseLogging)
                Logger.Debug(_name, "Sending to ePay: {0}", data);

            return SendBytes(Encoding.UTF8.GetBytes(data));
        }

        internal bool Send(IePayRequest request)
        {
            return Send(request.Encode());
        }

        /// <summary>
        /// The callback receives null when the request is blocked, the send fails, the timeout
        /// expires or the connection drops; otherwise it receives the response. It runs on another
        /// thread.
        /// </summary>
        internal void SendAndRegisterAsync(IePayRequest request, Action<IePayResponse> cb, int? timeout = null)
        {
            timeout = timeout ?? _timeout;

            if (!CanSend())
            {
                Logger.Warning(_name, "Blocked by previous request.");
                cb(null);
                return;
            }

            var pr = new PendingRequest(request, timeout.Value, true, (y) => { cb(y.Response); });

            // Sending and enqueuing under one lock means the receiver's TryDequeue cannot take the
            // queue before this request is in it, even if the reply arrives at once.
            lock (_pendingRequests)
            {
                if (!Send(request.Encode()))
                {
                    cb(null);
                    return;
                }

                _pendingRequests.Enqueue(pr);
            }
        }

        /// <summary>
        /// Blocking form of SendAndRegisterAsync. It returns true only with a non-null response.
        /// </summary>
        internal bool SendAndReceive(IePayRequest request, out IePayResponse response, int? timeout = null)
        {
            timeout = timeout ?? _timeout;

            if (!CanSend())
            {
                Logger.Warning(_name, "Blocked by previous request.");
                response = null;
                return false;
            }

            var mre = new ManualResetEvent(false);

            IePayResponse tmprsp = null;
            var pr = new PendingRequest(request, timeout.Value, false, (x) =>
            {
                tmprsp = x.Response;
                mre.Set();
            });

            lock (_pendingRequests)
            {
                if (!Send(request.Encode()))
                {
                    response = null;
                    return false;
                }

                _pendingRequests.Enqueue(pr);
            }

            // There is no timeout on this wait. It ends only when the callback fires, whether from
            // a response, the receiver's timeout check or a disconnect.
            mre.WaitOne();
            response = tmprsp;
            return response != null;
        }

        /// <summary>
        /// Returns true when nothing is pending. It returns false when the head request cannot be
        /// aborted, which applies to everything except ScreenReq. Otherwise it sends a cancel and
        /// polls every 10 ms for up to 2000 ms for the receiver to empty the queue. If the queue is
        /// still not empty, it disconnects, which completes the request with null, and returns
        /// true.
        /// </summary>
        private bool CanSend()
        {
            lock (_pendingRequests)
            {
                if (_pendingRequests.Count() == 0)
                    return true;  //Nothing Pending, no abort needed

                if (!_pendingRequests.Peek().CanBeAborted)
                    return false; //Pending but cannot abort
            }

            AbortCurrentCommandInternal();

            //Check result for max 2s
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < 2000)
            {
                if (_pendingRequests.Count() == 0)
                    return true; //Pending. ABORT went through

                Thread.Sleep(10);
            }

            //Abort failed (maybe Mpos is not SCA-Compliant).
            //Disconnect now!
            Logger.Warning(_name, "Abort command not received or not supported. Disconnecting by force!");
            Disconnect();
            return true;
        }

        /// <summary>
        /// A 4-byte payload becomes 7 bytes: STX at index 0, the payload at 1 to 4, ETX at 5 and NL
        /// at 6.
        /// </summary>
        private bool SendBytes(byte[] data)
        {
            byte[] dataToSend = new byte[data.Length + 3]; //stx + etx + nl

            //prefix the stream with stx
            dataToSend[0] = STX;
            Array.Copy(data, 0, dataToSend, 1, data.Length);

            //and terminate it with etx + nl
            dataToSend[data.Length + 1] = ETX;
            dataToSend[data.Length + 2] = NL;

            if (_verboseLogging)
                Logger.Info(_name, "Sending {0}: {1}", dataToSend.Length, BitConverter.ToString(dataToSend));

            // A local copy keeps the null check and the Send on the same socket if another thread
            // clears _socket in between.
            Socket socket = _socket;
            if (socket == null)
                return false;

            int bytesSent = socket.Send(dataToSend);

            if (bytesSent != dataToSend.Length)
            {
                Logger.Error(_name, "Could not send all data. Data.Length = {0}, bytes sent = {1}", dataToSend.Length, bytesSent);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads one byte at a time until a complete frame arrives and returns the payload without
        /// the framing. It returns null on timeout, disconnect or error. If the idle time runs out
        /// with part of a frame received, it disconnects to discard that part; with nothing
        /// received, it keeps the connection.
        /// </summary>
        private byte[] ReceiveBytes(int timeout)
        {
            try
            {
                Stopwatch sw = new Stopwatch(); sw.Start();

                byte[] b = new byte[1]; //One byte at a time
                var intarr = new List<byte>();

                while (true)
                {
                    if (timeout > 0)
                    {
                        if (sw.ElapsedMilliseconds > timeout)
                        {
                            if (intarr.Count > 0)
                            {
                                Logger.Warning(_name, "Timeout {0} on receive exceeded... At least one byte received: '{1}'.", sw.ElapsedMilliseconds, BitConverter.ToString(intarr.ToArray()));
                                Disconnect();
                            }

                            return null;
                        }
                    }

                    if (_socket == null)
                        return null;

                    // Waits at most one second (1,000,000 microseconds) for data, so the timeout
                    // and the null socket are rechecked regularly.
                    if (!_socket.Poll(1000000, SelectMode.SelectRead))
                        continue;

                    if (_socket == null || !_socket.Connected)
                    {
                        Logger.Warning(_name, "After Poll: Socket disconnected.");
                        return null;
                    }

                    int received = _socket.Receive(b);

                    // Zero bytes from a readable socket means the peer closed the connection.
                    if (received != 1)
                    {
                        if (_socket == null || !_socket.Connected)
                        {
                            Logger.Warning(_name, "Receive: Socket disconnected.");
                            return null;
                        }

                        Disconnect();
                        return null;
                    }

                    // Restarting the stopwatch on every byte makes the timeout an idle limit
                    // rather than a limit on the whole message.
                    sw.Restart();

                    intarr.Add(b[0]);

                    // The frame needs at least four bytes: STX, one or more payload bytes, ETX and
                    // NL. For example, 02 7B 7D 03 0A yields the payload 7B 7D.
                    if (intarr.Count > 3 && intarr[0] == STX && intarr[intarr.Count - 2] == ETX && intarr[intarr.Count - 1] == NL)
                    {
                        //Remove stx, etx, nl and return
                        if (_verboseLogging)
                            Logger.Info(_name, "Received {0}: {1}", intarr.ToArray().Length, BitConverter.ToString(intarr.ToArray()));
                        return intarr.Skip(1).Take(intarr.Count - 3).ToArray();
                    }
                }
            }
            catch (SocketException ex)
            {
                if (ex.ErrorCode == 10054)
                // Connection forcibly closed.
                    Logger.Error(_name, ex.Message + " Disconnecting now.");
                else
                    Logger.Error(_name, "Exception on Receive.", ex);

                Disconnect();
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error(_name, "Exception on Receive.", ex);
                Disconnect();
                return null;
            }
        }

        /// <summary>
        /// A timeout of -1 waits indefinitely, any other negative value returns false, and
        /// milliseconds are converted to the microseconds Poll expects. It returns true only if the
        /// socket is readable and has bytes available, so a closed connection yields false.
        /// </summary>
        private static bool PollSocket(ref Socket socket, int timeout)
        {
            if (timeout == -1)
                return socket.Poll(-1, SelectMode.SelectRead) && socket.Available > 0;
            
            if (timeout < 0)
                return false;
            
            return socket.Poll(timeout * 1000, SelectMode.SelectRead) && socket.Available > 0;
        }

        /// <summary>
        /// Closes the connection and fails pending requests. The receiver thread has no exit and
        /// ends with the process.
        /// </summary>
        public void Dispose()
        {
            if (IsConnected())
                Disconnect();
        }

        internal void AbortCurrentCommand()
        {
            lock (_pendingRequests)
            {
                if (_pendingRequests.Count == 0)
                    return;
            }

            // The abort outcome is left to the receiver, which dequeues the head request when the
            // terminal replies.
            Logger.Info(_name, "Aborting... {0} command(s) pending.", _pendingRequests.Count);
            AbortCurrentCommandInternal();

        }

        /// <summary>
        /// The cancel is sent without being queued. A non-asynchronous reply to it therefore
        /// completes the head pending request, which is how CanSend sees the queue empty.
        /// </summary>
        private void AbortCurrentCommandInternal()
        {
            Send(new CancelReq());
        }
    }
}

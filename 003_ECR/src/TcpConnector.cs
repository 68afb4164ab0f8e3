/*
 * Carries the V3 protocol over TCP instead of a serial line. openPort parses an "ip:port" string
 * and connects. writeMessage and the send methods push frames or single control bytes; readChar
 * waits for one ACK or NAK byte, and readMessage collects a frame up to ETX plus the check
 * character after it. The read, write and send methods report their outcome through the static
 * success flag rather than a return value. Read data goes into the static readResult, the reads
 * also set EcrConnectorV3.timeout, and successful calls signal EcrConnectorV3.progress. openPort
 * must succeed first, since every read and write uses the client and stream it creates; closePort
 * releases both.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;

namespace ECR
{
    /// <summary>
    /// This is TCP Version of ScrCommunicationPort 						
    /// </summary>
    class TcpConnector
    {
        private const int maxMessageLenth = 1024;
        /// <summary>
        /// Shared by all instances. It holds the boxed int from readChar or the char array from
        /// readMessage, and keeps its previous value when a read fails.
        /// </summary>
        internal static object readResult = null;
        private TcpClient tcpClient = null;
        private NetworkStream tcpClientStream = null;
        /// <summary>
        /// Outcome of the latest operation, shared across instances; callers check it right after
        /// each call.
        /// </summary>
        internal static bool success = false;
        /// <summary>
        /// Expected in the form "address:port"; openPort splits and parses it.
        /// </summary>
        private string ipaddress;

        /// <summary>Class constructor</summary>
        public TcpConnector()
        {
            // Takes the address from Configuration and also writes it to the console.
            System.Console.WriteLine(Configuration.ipaddress);
            this.ipaddress = Configuration.ipaddress;
        }

        public TcpConnector(string ipaddress)
        {
            this.ipaddress = ipaddress;
        }

        internal void writeMessage(Object data)
        {
            // The cast sits outside the try block, so an object that is not an ECR2POSMessage_00V3
            // throws to the caller instead of setting success to false.
            ECR2POSMessage_00V3 message = (ECR2POSMessage_00V3)data;
            try
            {
                char[] dataToWrite = message.toCharArray();
                byte[] d = new byte[dataToWrite.Length];
                int i = 0;
                foreach (char c in dataToWrite)
                {
                    // Chars 0 to 255 map one to one to bytes; Convert.ToByte throws
                    // OverflowException above 255, which the catch turns into success = false.
                    d[i++] = Convert.ToByte(c);
                }

                // The whole frame goes out in a single Write call.
                tcpClientStream.Write(d, 0, d.Length);

                //Logging
                if (Configuration.enableLogging)
                {
                    EcrLog.Write(new string(dataToWrite), true, LogMessageType.MSG);
                }

                success = true;
                // progress is signalled only on success; after a failure the event stays
                // unsignalled.
                EcrConnectorV3.progress.Set();
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in tcp write message", e);
                success = false;
            }
        }

        internal void writeCancelMessage(Object data)
        {
            try
            {
                // Unlike writeMessage, this takes an already built char array and sends it
                // unchanged.
                char[] dataToWrite = (char[])data;
                byte[] d = new byte[dataToWrite.Length];
                int i = 0;
                foreach (char c in dataToWrite)
                {
                    d[i++] = Convert.ToByte(c);
                }

                tcpClientStream.Write(d, 0, d.Length);

                //Logging
                if (Configuration.enableLogging)
                {
                    EcrLog.Write(new string(dataToWrite), true, LogMessageType.MSG);
                }

                success = true;
                EcrConnectorV3.progress.Set();
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in tcp write message", e);
                success = false;
            }
        }

        internal void waitForAck()
        {
            // ACK and NAK are single bytes, so waiting for one is a one-character read.
            this.readChar();
        }

        /// <summary>Reads one character over TCP from the device</summary>
        internal void readChar()
        {
            byte[] d = new byte[1];
            DateTime starttime;
            DateTime endtime;
            long interv;
            TimeSpan ts;
            bool timeoutFlag = true;

            EcrConnectorV3.timeout = false;


            try
            {
                starttime = DateTime.Now;
                //Loop until timeout expires
                while (timeoutFlag)
                {
                    // ReceiveTimeout limits each blocking ReadByte to 5000 ms, while the overall
                    // wait is measured separately against Configuration.waitForAckTimeout.
                    tcpClient.ReceiveTimeout = 5000;
                    // Polls Available so that ReadByte is called only when a byte is waiting; the
                    // loop checks again with no pause until data arrives or time runs out.
                    if (tcpClient.Available > 0)
                    {
                        int tcpInputValue = tcpClientStream.ReadByte();

                        // ReadByte returns -1 at end of stream; in that case nothing is stored and
                        // polling continues.
                        if (tcpInputValue != -1)
                        {
                            readResult = tcpInputValue;
                            break;
                        }
                    }

                    endtime = DateTime.Now;
                    ts = endtime - starttime;
                    interv = (long)ts.TotalMilliseconds;
                    // Elapsed time counts from the start of the call; e.g. with waitForAckTimeout
                    // at 3000, a byte arriving at 2900 ms is accepted, while no byte by 3001 ms
                    // raises the timeout.
                    if (interv > Configuration.waitForAckTimeout)
                    {
                        // Caught below and turned into success = false with EcrConnectorV3.timeout
                        // = true.
                        throw new TimeoutException("The operation has timed out. No reply from device");
                    }
                }

                //Logging
                if (Configuration.enableLogging)
                {
                    // The ACK test only chooses the log entry; the byte is stored either way, and
                    // the caller decides what it means.
                    if ((int)readResult == COMChars.ACK)
                    {
                        EcrLog.WriteAckNack(readResult.ToString(), false, LogMessageType.ACK, false);
                    }
                    else
                    {
                        EcrLog.WriteAckNack(readResult.ToString(), false, LogMessageType.NAK, false);
                    }
                }

                success = true;
                EcrConnectorV3.timeout = false;
                EcrConnectorV3.progress.Set();
            }
            catch (TimeoutException e)
            {
                EcrLog.WriteException("in tcp read char", e);
                success = false;
                EcrConnectorV3.timeout = true;
            }
            catch (Exception e)
            {
                // Any other failure sets success to false but leaves timeout false, so the caller
                // can tell it apart from a timeout.
                EcrLog.WriteException("in tcp read char", e);
                success = false;
                EcrConnectorV3.timeout = false;
            }
        }

        internal void waitForMessage()
        {
            this.readMessage();
        }

        /// <summary>Reads the message over TCP from the device</summary>
        internal void readMessage()
        {
            DateTime starttime;
            DateTime endtime;
            long interv;
            TimeSpan ts;
            bool timeoutFlag = true;
            Boolean foundETX = false;

            try
            {
                int tcpInputValue = 0;
                List<char> buffer = new List<char>();

                // Each ReadByte blocks at most 5000 ms; the message wait as a whole uses
                // Configuration.functionTimeout rather than the ACK timeout.
                tcpClient.ReceiveTimeout = 5000;

                starttime = DateTime.Now;
                // loop until timeout expires
                while (timeoutFlag)
                {
                    // Two phases: bytes are collected until ETX, then exactly one more byte, the
                    // check character, is read and the loop ends.
                    if (foundETX == false)
                    {
                        if (tcpClient.Available > 0)
                        {
                            tcpInputValue = tcpClientStream.ReadByte();
                            // Every byte, STX and ETX included, goes into the buffer, so
                            // readResult holds the frame as received, with its trailing check
                            // character.
                            buffer.Add((char)tcpInputValue);
                            if (tcpInputValue == COMChars.ETX) foundETX = true;
                        }
                    }
                    else
                    {
                        //Read the LRC char after ETX
                        if (tcpClient.Available > 0)
                        {
                            char tcpInputValue2 = (char)tcpClientStream.ReadByte();
                            buffer.Add(tcpInputValue2);
                            timeoutFlag = false;
                        }
                    }

                    //Cancel Transaction
                    if (EcrConnectorV3.CancelTransactionFlag == (int)CancelTransactionStatus.Cancelling)
                    {
                        // A cancel request seen while waiting ends the loop early and marks the
                        // cancel Completed; whatever was buffered so far is then stored as a
                        // successful read.
                        EcrConnectorV3.CancelTransactionPerformed = true;
                        EcrConnectorV3.CancelTransactionFlag = (int)CancelTransactionStatus.Completed;

                        timeoutFlag = false; //to exit the loop
                    }

                    endtime = DateTime.Now;
                    ts = endtime - starttime;
                    interv = (long)ts.TotalMilliseconds;
                    // The clock starts once before the loop, so functionTimeout bounds the whole
                    // frame rather than the gap between bytes.
                    if (interv > Configuration.functionTimeout)
                    {
                        throw new TimeoutException("The operation has timed out. No reply from device");
                    }
                }
                //Logging
                if (Configuration.enableLogging)
                {
                    EcrLog.Write(new string(buffer.ToArray()), false, LogMessageType.MSG);
                }

                //So we get out of the waitFor method
                readResult = buffer.ToArray();

                success = true;
                EcrConnectorV3.timeout = false;
                EcrConnectorV3.progress.Set();
            }
            catch (TimeoutException e)
            {
                EcrLog.WriteException("in tcp read message", e);
                success = false;
                EcrConnectorV3.timeout = true;
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in tcp read message", e);
                success = false;
                EcrConnectorV3.timeout = false;
            }
        }

        /// <summary>Sends NAK over TCP to the device</summary>
        internal void sendNAK()
        {
            try
            {
                // Sends the single control byte on its own, with no frame or checksum.
                tcpClientStream.WriteByte(Convert.ToByte(COMChars.NAK));

                //Logging
                if (Configuration.enableLogging)
                {
                    int NAK = COMChars.NAK;
                    EcrLog.WriteAckNack(NAK.ToString(), true, LogMessageType.NAK, false);
                }

                success = true;
                EcrConnectorV3.progress.Set();
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in tcp send NAK", e);
                success = false;
            }
        }

        /// <summary>Sends ACK over TCP to the device</summary>
        internal void sendACK()
        {
            try
            {
                tcpClientStream.WriteByte(Convert.ToByte(COMChars.ACK));

                //Logging
                if (Configuration.enableLogging)
                {
                    int ACK = COMChars.ACK;
                    EcrLog.WriteAckNack(ACK.ToString(), true, LogMessageType.ACK, false);
                }

                success = true;
                EcrConnectorV3.progress.Set();
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in tcp send ACK", e);
                success = false;
            }
        }

        /// <summary>Sends message AS24 over TCP</summary>
        internal void sendAs24()
        {
            // A fixed frame sent as it stands; none of its bytes come from a parameter.
            char[] dataToWrite = { '\x02', '2', '8', '0', '0', '0', '0', '0', '0', '1', '2', '3', '4', '5', '6', '\x03', '\x0e' };
            try
            {
                byte[] d = new byte[dataToWrite.Length];
                int i = 0;
                foreach (char c in dataToWrite)
                {
                    d[i++] = Convert.ToByte(c);
                }

                tcpClientStream.Write(d, 0, d.Length);

                //Logging
                if (Configuration.enableLogging)
                {
                    EcrLog.Write(new string(dataToWrite), true, LogMessageType.MSG);

                }

                success = true;
                EcrConnectorV3.progress.Set();
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in tcp write message As24", e);
                success = false;
            }
        }

        public bool IsConnected()
        {
            // tcpClient starts as null, so this throws a NullReferenceException until openPort has
            // created the client.
            return tcpClient.Connected;
        }


        internal int openPort()
        {
            // Starts as INVALID_INPUT, so a string without exactly one colon, an unparsable
            // address or a non-numeric port returns INVALID_INPUT without trying to connect.
            int responseCode = ResponseCodes.INVALID_INPUT;

            try
            {
                //IP adress string parsing

                string[] splitString = this.ipaddress.Split(new string[] { ":" }, StringSplitOptions.None);

                if (splitString.Length == 2)
                {
                    IPAddress ip;
                    //IP validity check
                    if (System.Net.IPAddress.TryParse(splitString[0], out ip))
                    {
                        int port;
                        //Port validity check
                        if (Int32.TryParse(splitString[1], out port))
                        {
                            tcpClient = new TcpClient();
                            // Connect blocks until it connects or fails. A port outside the valid
                            // range, such as 70000, parses as an int but makes Connect throw
                            // ArgumentOutOfRangeException, giving INVALID_INPUT; other socket
                            // failures give POS_SOCKET_UNREACHABLE.
                            tcpClient.Connect(ip, port);
                            tcpClientStream = tcpClient.GetStream();

                            responseCode = ResponseCodes.SUCCESS;
                        }
                    }
                }
            }

            catch (ArgumentNullException e)
            {
                EcrLog.WriteException("in opening tcp socket ", e);
                responseCode = ResponseCodes.INVALID_INPUT;
            }
            catch (ArgumentOutOfRangeException e)
            {
                EcrLog.WriteException("in opening tcp socket ", e);
                responseCode = ResponseCodes.INVALID_INPUT;
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in opening tcp socket ", e);
                responseCode = ResponseCodes.POS_SOCKET_UNREACHABLE;
            }

            return responseCode;
        }

        /// <summary>Releases resources occupied by communication port</summary>
        internal void closePort()
        {
            // The stream and the client are closed in separate try blocks, so a failure closing
            // one does not stop the other from closing; errors are ignored.
            try
            {
                if (tcpClientStream != null)
                {
                    tcpClientStream.Close();
                }
            }
            catch (Exception) { }

            try
            {
                if (tcpClient != null)
                {
                    tcpClient.Close();
                }
            }
            catch (Exception) { }
        }
        /// <summary>Frees up occupied resources</summary>
        internal void Dispose()
        {
        }
    }
}

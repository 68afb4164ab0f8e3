/*
 * Serial transport for the V3 protocol, built the same way as CommunicationPortV2 but wired to
 * EcrConnectorV3. Outgoing ECR2POSMessage_00V3 frames and caller-built cancel frames are turned
 * into bytes, one char per byte, before writing, and readMessage can be ended early through
 * EcrConnectorV3.CancelTransactionFlag. Results travel through the static readResult and success
 * fields; each successful operation sets EcrConnectorV3.progress, and read timeouts set
 * EcrConnectorV3.timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;


namespace ECR
{
    class CommunicationPortV3 : SerialPort
    {
        const int maxMessageLenth = 1024;
        /// <summary>
        /// Static and shared by every instance: a boxed int after readChar, a char[] after
        /// readMessage.
        /// </summary>
        internal static object readResult;
        internal static bool success = false;

        /// <summary>
        /// Settings come from Configuration; parity and stopBits pass through their string form
        /// into the enums, so Configuration.stopBits = 2 becomes StopBits.Two, and a parity name
        /// with no matching member throws out of the constructor.
        /// </summary>
        public CommunicationPortV3()
        {
            this.PortName = Configuration.portName;
            this.BaudRate = Configuration.baudRate;
            this.DataBits = Configuration.dataBits;
            this.Parity = (Parity)Enum.Parse(typeof(Parity), Configuration.parity.ToString());
            this.StopBits = (StopBits)Enum.Parse(typeof(StopBits), Configuration.stopBits.ToString());
        }

        public CommunicationPortV3(string portName, int baudRate, int dataBits, Parity parity, StopBits stopBits)
        {
            this.PortName = portName;
            this.BaudRate = baudRate;
            this.DataBits = dataBits;
            this.Parity = parity;
            this.StopBits = stopBits;
        }

        public CommunicationPortV3(string portName, int baudRate)
        {
            this.PortName = portName;
            this.BaudRate = baudRate;
            this.DataBits = 8;
            this.Parity = Parity.None;
            this.StopBits = StopBits.One;
        }

        /// <summary>
        /// The cast and the first log call sit outside the try, so a wrong argument type throws to
        /// the caller rather than setting success to false.
        /// </summary>
        internal void writeMessage(object data)
        {
            ECR2POSMessage_00V3 message = (ECR2POSMessage_00V3)data;
            EcrLog.Write(new string(message.toCharArray()), true, LogMessageType.MSG);
            try
            {
                char[] buffOut = message.toCharArray();
                //Convert char array to byte array
                byte[] bufOut = new byte[buffOut.Length];
                int i = 0;

                foreach (char ch in buffOut)
                {
                    // Convert.ToByte keeps each char up to 255 as its own byte value and throws
                    // OverflowException above that; the catch then sets success = false and
                    // nothing has been written.
                    bufOut[i++] = Convert.ToByte(ch);
                }
                // Writing bytes bypasses the port's Encoding, so a char such as 0xE9 goes out as
                // that single byte instead of the '?' that ASCII encoding would give.
                Write(bufOut, 0, bufOut.Length);

                //Logging
                if (Configuration.enableLogging)
                {
                    EcrLog.Write(new string(buffOut), true, LogMessageType.MSG);
                }

                success = true;
                EcrConnectorV3.progress.Set();
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in write message", e);
                success = false;
            }
        }

        /// <summary>
        /// Writes a caller-built char[] byte by byte and adds no framing of its own; the cast to
        /// char[] sits inside the try, so a wrong type only clears success.
        /// </summary>
        internal void writeCancelMessage(object data)
        {
            try
            {
                char[] charData = (char[])data;
                byte[] bufOut = new byte[charData.Length];
                int i = 0;

                foreach (char ch in charData)
                {
                    bufOut[i++] = Convert.ToByte(ch);
                }
                Write(bufOut, 0, bufOut.Length);

                //Logging
                if (Configuration.enableLogging)
                {
                    EcrLog.Write(new string(charData), true, LogMessageType.MSG);
                }
                success = true;
                EcrConnectorV3.progress.Set();
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in write message", e);
                success = false;
            }
        }

        internal void waitForAck()
        {
            readChar();
        }

        /// <summary>
        /// Waits up to Configuration.waitForAckTimeout milliseconds, measured from entry, for a
        /// single reply character; timeout becomes true only when that limit is passed.
        /// </summary>
        internal void readChar()
        {
            bool repeat = true;

            EcrConnectorV3.timeout = false;

            try
            {
                DateTime startTime = DateTime.Now;
                while (repeat)
                {
                    if (BytesToRead > 0)
                    {
                        readResult = ReadChar();
                        break;
                    }

                    DateTime presentTime = DateTime.Now;
                    TimeSpan timeSpan = presentTime - startTime;
                    long milliseconds = (long)timeSpan.TotalMilliseconds;
                    if (milliseconds > Configuration.waitForAckTimeout)
                    {
                        throw new TimeoutException("The operation has timed out. No reply from device");
                    }
                }

                if (Configuration.enableLogging)
                {
                    // Everything that is not ACK is logged under NAK, with the decimal code as the
                    // text.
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
                EcrLog.WriteException("in read char", e);
                success = false;
                EcrConnectorV3.timeout = true;
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in read char", e);
                success = false;
                EcrConnectorV3.timeout = false;
            }
        }

        internal void waitForMessage()
        {
            readMessage();
        }

        /// <summary>
        /// Unlike CommunicationPortV2, this keeps ETX: for input STX '1' '0' ETX x, readResult
        /// becomes { STX, '1', '0', ETX, x }. The loop ends in one of three ways: the trailing
        /// character arrives, the cancel flag is seen, or functionTimeout passes.
        /// </summary>
        internal void readMessage()
        {
            bool repeat = true;
            bool messageIsStarted = false;

            try
            {
                int buffIn = 0;
                List<char> msg = new List<char>();
                DateTime startTime = DateTime.Now;
                while (repeat)
                {
                    if (!messageIsStarted)
                    {
                        if (BytesToRead > 0)
                        {
                            buffIn = ReadByte();
                            msg.Add((char)buffIn);
                            // ETX is added to msg before the flag flips, so the stored frame keeps
                            // its terminator.
                            if (buffIn == COMChars.ETX)
                            {
                                messageIsStarted = true;
                            }
                        }
                    }
                    else
                    {
                        if (BytesToRead > 0)
                        {
                            char c = (char)ReadChar();

                            msg.Add(c);
                            repeat = false;
                        }
                    }

                    //If user pressed "Cancel" button, repeat=false should be set in this method. Additional conditions has been added.
                    if (EcrConnectorV3.CancelTransactionFlag == 1)
                    {
                        EcrConnectorV3.CancelTransactionPerformed = true;
                        EcrConnectorV3.CancelTransactionFlag = 9;
                        repeat = false;
                    }

                    // The timeout check still runs after a cancel in the same pass, so a cancel
                    // seen once functionTimeout has expired still ends in TimeoutException.
                    DateTime presentTime = DateTime.Now;
                    TimeSpan timeSpan = presentTime - startTime;
                    long milliseconds = (long)timeSpan.TotalMilliseconds;
                    if (milliseconds > Configuration.functionTimeout)
                    {
                        throw new TimeoutException("The operation has timed out. No reply from device");
                    }
                }

                

                if (Configuration.enableLogging)
                {
                    EcrLog.Write(new string(msg.ToArray()), false, LogMessageType.MSG);
                }

                // A timeout or other exception skips this, leaving readResult with the previous
                // operation's value.
                readResult = msg.ToArray();
                success = true;
                EcrConnectorV3.timeout = false;
                EcrConnectorV3.progress.Set();
            }
            catch (TimeoutException e)
            {
                EcrLog.WriteException("in read message", e);
                success = false;
                EcrConnectorV3.timeout = true;
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in read message", e);
                success = false;
                EcrConnectorV3.timeout = false;
            }
        }

        /// <summary>
        /// Sends NAK through Write(char[]), which encodes with the port's Encoding rather than byte
        /// by byte as writeMessage does; the log text is the decimal code 21.
        /// </summary>
        internal void sendNAK()
        {
            try
            {
                char[] buffOut = { COMChars.NAK };
                Write(buffOut, 0, buffOut.Length);
                //Logging
                if (Configuration.enableLogging)
                {
                    EcrLog.WriteAckNack(((int)COMChars.NAK).ToString(), true, LogMessageType.NAK, false);
                }

                success = true;
                EcrConnectorV3.progress.Set();
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in send NAK", e);
                success = false;
            }
        }

        internal void sendACK()
        {
            try
            {
                char[] buffOut = { COMChars.ACK };
                Write(buffOut, 0, buffOut.Length);
                //Logging
                if (Configuration.enableLogging)
                {
                    EcrLog.WriteAckNack(((int)COMChars.ACK).ToString(), true, LogMessageType.ACK, false);
                }

                success = true;
                EcrConnectorV3.progress.Set();
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in send ACK", e);
                success = false;
            }
        }

        /// <summary>
        /// Writes one fixed, pre-built frame from STX through ETX plus one trailing character;
        /// nothing in it depends on caller input or state.
        /// </summary>
        internal void sendAs24()
        {
            try
            {
                char[] buffOut = { COMChars.STX, '2', '8', '0', '0', '0', '0', '0', '0',
                                   '1', '2', '3', '4', '5', '6', COMChars.ETX, '\u000E'};
                Write(buffOut, 0, buffOut.Length);
                //Logging
                if (Configuration.enableLogging)
                {
                    EcrLog.Write(new string(buffOut), true, LogMessageType.MSG);
                }

                success = true;
                EcrConnectorV3.progress.Set();
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in send As24", e);
                success = false;
            }
        }

        /// <summary>
        /// Maps any Open failure to COM_UNAVAILABLE; after a successful open both buffers are
        /// emptied so that stale bytes do not mix into the first exchange.
        /// </summary>
        internal int openPort()
        {
            try
            {
                this.Open();
                this.DiscardOutBuffer();
                this.DiscardInBuffer();
                return ResponseCodes.SUCCESS;
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in opening serial port ", e);
                return ResponseCodes.COM_UNAVAILABLE;
            }
        }

        /// <summary>
        /// Does nothing when the port is closed and swallows any error from Close.
        /// </summary>
        internal void closePort()
        {
            try
            {
                if (this.IsOpen)
                    this.Close();
            }
            catch (Exception)
            {
            }
        }


    }
}

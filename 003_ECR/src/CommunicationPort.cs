/*
 * Serial-port transport for the ECR link. AutoBufferDiscardingSerialPort hides the basic read and
 * write calls so that each one first clears the opposite buffer. CommunicationPortV2 opens the
 * port with settings from Configuration or from its arguments, writes ECR2POSMessage_00 frames and
 * lone ACK or NAK bytes, and reads either one reply character or a frame ending in ETX plus one
 * more character. Every operation reports through the static readResult and success fields, and
 * each success signals EcrConnectorV2.progress; read timeouts also set EcrConnectorV2.timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;

namespace ECR
{
    /// <summary>
    /// The methods use new rather than override, so the clearing happens only when the object is
    /// called through an AutoBufferDiscardingSerialPort reference; calls made through a SerialPort
    /// reference go straight to the base methods.
    /// </summary>
    class AutoBufferDiscardingSerialPort : SerialPort
    {
        public new int ReadByte()
        {
            DiscardOutBuffer();
            return base.ReadByte();
       }

        public new void Write(string text)
        {
            // Unread input is cleared before writing, so any reply bytes that arrived before this
            // write are lost and the next read sees only data received after the discard.
            DiscardInBuffer();
            base.Write(text);
        }
        public new void Write(char[] buffer, int offset, int count)
        {
            DiscardInBuffer();
            base.Write(buffer, offset, count);
        }
        public new void Write(byte[] buffer, int offset, int count)
        {
            DiscardInBuffer();
            base.Write(buffer, offset, count);
        }


        public new string ReadLine()
        {
            DiscardOutBuffer();
            return base.ReadLine();
        }
       
        public new string ReadExisting()
        {
            DiscardOutBuffer();
            return base.ReadExisting();

        }
    }

    class CommunicationPortV2 : SerialPort
    {
        const int maxMessageLenth = 1024;
        /// <summary>
        /// Shared by all instances: holds the last value read, a boxed int from readChar or a
        /// char[] from readMessage, and each read overwrites it.
        /// </summary>
        internal static object readResult;
        /// <summary>
        /// True when the most recent operation on any instance finished without an exception.
        /// </summary>
        internal static bool success = false;

        /// <summary>
        /// Takes every setting from Configuration; parity is a name and stopBits a number, both
        /// turned into enums by Enum.Parse, e.g. "None" gives Parity.None and 1 becomes "1", i.e.
        /// StopBits.One, while a name that matches no member throws ArgumentException out of the
        /// constructor.
        /// </summary>
        public CommunicationPortV2()
        {
            this.PortName = Configuration.portName;
            this.BaudRate = Configuration.baudRate;
            this.DataBits = Configuration.dataBits;
            this.Parity = (Parity)Enum.Parse(typeof(Parity), Configuration.parity.ToString());
            this.StopBits = (StopBits)Enum.Parse(typeof(StopBits), Configuration.stopBits.ToString());
        }

        public CommunicationPortV2(string portName, int baudRate, int dataBits, Parity parity, StopBits stopBits)
        {
            this.PortName = portName;
            this.BaudRate = baudRate;
            this.DataBits = dataBits;
            this.Parity = parity;
            this.StopBits = stopBits;
        }

        public CommunicationPortV2(string portName, int baudRate)
        {
            this.PortName = portName;
            this.BaudRate = baudRate;
            this.DataBits = 8;
            this.Parity = Parity.None;
            this.StopBits = StopBits.One;
        }

        /// <summary>
        /// The cast runs before the try, so an argument that is not an ECR2POSMessage_00 throws
        /// InvalidCastException to the caller instead of clearing success.
        /// </summary>
        internal void writeMessage(object data)
        {
            ECR2POSMessage_00 message = (ECR2POSMessage_00)data;
            try
            {
                char[] buffOut = message.toCharArray();

                // SerialPort encodes these chars with its Encoding property, ASCII by default, so
                // a character above 127 goes out as '?'.
                Write(buffOut, 0, buffOut.Length);
                //Logging
                if (Configuration.enableLogging)
                {
                    EcrLog.Write(new string(buffOut), true, LogMessageType.MSG);
                }

                success = true;
                // progress is signalled only on success; a failed write logs, clears success and
                // leaves the event unset.
                EcrConnectorV2.progress.Set();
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
        /// Polls BytesToRead until a character arrives or more than Configuration.waitForAckTimeout
        /// milliseconds have passed since entry; with 3000, the first check after 3000 ms throws
        /// TimeoutException, which the catch turns into timeout = true.
        /// </summary>
        internal void readChar()
        {
            bool repeat = true;

            // Cleared up front so that a timeout flag left by an earlier call does not carry into
            // this one.
            EcrConnectorV2.timeout = false;

            try
            {
                DateTime startTime = DateTime.Now;
                while (repeat)
                {
                    if (BytesToRead > 0)
                    {
                        // ReadChar decodes one character with the port's Encoding and returns it
                        // as an int, so readResult holds a boxed int.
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
                    // Any reply other than ACK is logged as NAK, and the logged text is the
                    // decimal code, e.g. "6" for ACK.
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
                EcrConnectorV2.timeout = false;
                EcrConnectorV2.progress.Set();
            }
            catch (TimeoutException e)
            {
                EcrLog.WriteException("in read char", e);
                success = false;
                EcrConnectorV2.timeout = true;
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in read char", e);
                success = false;
                EcrConnectorV2.timeout = false;
            }
        }

        internal void waitForMessage()
        {
            readMessage();
        }

        /// <summary>
        /// Reads bytes up to ETX, then exactly one more character, and stores them without the ETX:
        /// for input STX '1' '0' ETX x, readResult becomes { STX, '1', '0', x }. The whole read,
        /// not each byte, is bounded by Configuration.functionTimeout milliseconds.
        /// </summary>
        internal void readMessage()
        {
            bool repeat = true;
            // Becomes true once ETX has been read; after that the loop takes exactly one more
            // character and stops.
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
                            // Bytes before ETX are read raw with ReadByte, while the character
                            // after ETX is read with ReadChar, which goes through the port's
                            // Encoding.
                            buffIn = ReadByte();
                            if (buffIn == COMChars.ETX)
                            {
                                messageIsStarted = true;
                            }
                            else
                            {
                                msg.Add((char)buffIn);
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

                    // The elapsed check runs on every pass, including passes where no byte was
                    // waiting, so a silent device ends the loop once functionTimeout is exceeded.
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

                // readResult is written only here, after the full frame is in; a timeout leaves it
                // holding whatever the previous operation stored.
                readResult = msg.ToArray();
                success = true;
                EcrConnectorV2.timeout = false;
                EcrConnectorV2.progress.Set();
            }
            catch (TimeoutException e)
            {
                EcrLog.WriteException("in read message", e);
                success = false;
                EcrConnectorV2.timeout = true;
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in read message", e);
                success = false;
                EcrConnectorV2.timeout = false;
            }
        }

        /// <summary>
        /// Sends a lone NAK and logs its decimal code, 21; success and progress follow the same
        /// pattern as writeMessage.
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
                EcrConnectorV2.progress.Set();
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
                EcrConnectorV2.progress.Set();
            }
            catch (Exception e)
            {
                EcrLog.WriteException("in send ACK", e);
                success = false;
            }
        }

        /// <summary>
        /// Any exception from Open, for example a missing port or one held by another program, is
        /// logged and mapped to COM_UNAVAILABLE; after a successful open both buffers are emptied
        /// so that bytes left from before the open are not read as part of the first reply.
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
        /// Closes only when the port is open and swallows any error from Close, so it can also be
        /// called on a port that never opened.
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

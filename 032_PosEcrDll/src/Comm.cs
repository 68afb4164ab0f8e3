/*
 * Drives a serial link to a payment terminal. Open sets up and opens the port, and frames go out
 * through Send. Incoming bytes are parsed into framed replies and raised as events. Received bytes
 * build up in ms and are scanned by port_DataReceived. The wait_etx and wait_lrc flags and
 * dataindex persist across reads, so a frame may arrive in several pieces. A bare ACK or NAK is
 * judged against lastcommand, the command last passed to Send, and leads to a success reply, a
 * retransmit or a timeout reply. A complete frame is checked by an XOR checksum, answered with ACK
 * or NAK, parsed into an ECRReply and passed to DataReceived subscribers.
 */
using System;
using System.IO.Ports;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace PosEcrDll
{
	public class Comm
	{
	#region Internal Data

		//resultcodes
        public enum resultcodes {Ok = 0, Error = 1};
        /// <summary>
        /// Fixed library identifier returned by GetVersion, kept apart from the file version that
        /// GetAssemblyVersion reads.
        /// </summary>
        private const string version = "POS-Y30/R107";

		//com port stream
		private SerialPort port;

		//last received buffer
		MemoryStream ms = new MemoryStream();
		/// <summary>
		/// Holds the frame being assembled, from its STX through the checksum byte, while ms holds
		/// every byte read since the last reset.
		/// </summary>
		MemoryStream packagedata = new MemoryStream();

		//COM port error
		private ComError m_error;

		//processed output event
		//event for when a full
		//message is received and processed

		//ayrı bir eventler kümesi oluşturuldu
		//bkz. gelen veriyi bulunduran arg
		public event PosEcrEventHandler DataReceived;
        /// <summary>
        /// Raised for checksum failures, reply parse failures and an exhausted send try count;
        /// Open, Close and raw write failures only set LastError.
        /// </summary>
        public event PosEcrErrorEventHandler ErrorReceived;
        /// <summary>
        /// Raised after each successful port write with the bytes written, including the ACK and
        /// NAK answers this class sends itself.
        /// </summary>
        public event PosEcrBytesSent BytesSent;
        /// <summary>
        /// Raised with a copy of just the bytes of each read, before any framing is applied.
        /// </summary>
        public event PosEcrBytesSent BytesReceived;
		#endregion


		public Comm()
		{
			port = new SerialPort();
		}


        public static string GetVersion()
        {
            return version;
        }

        public static string GetAssemblyVersion()
        {
            Assembly dll = System.Reflection.Assembly.GetExecutingAssembly();
            // Reads the file version resource of the assembly file on disk, so it follows the
            // built file rather than the version constant.
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(dll.Location);
            return versionInfo.FileVersion;
        }

        /// <summary>
        /// Holds the most recent failure; before any failure it is the default struct, whose
        /// Description is null.
        /// </summary>
        public ComError LastError
        {
            get { return m_error; }
        }

        /// <summary>
        /// Returns Error instead of throwing when the port cannot be set up or opened, keeping the
        /// message in LastError; a portNumber of 3 opens COM3.
        /// </summary>
        public resultcodes Open(uint portNumber)
        {
            resultcodes result = resultcodes.Ok;

			try
			{
				//set port properties
                port.PortName = "COM" + portNumber;
                port.Parity = Parity.None;
                // Line settings are fixed at 19200 baud, 8 data bits, no parity and one stop bit;
                // the argument only picks the port name.
                port.BaudRate = 19200;
                port.StopBits = StopBits.One;
                port.DataBits = 8;
				//open the port
				port.Open();
				
				//setup event for 
				//when data is received
				port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
				// The error and pin-change handlers only write to the log and raise no events.
				port.ErrorReceived += new SerialErrorReceivedEventHandler(port_ErrorReceived);
				port.PinChanged += new SerialPinChangedEventHandler(port_PINChanged);
				// Mono raises no DataReceived on Linux, so a worker thread reads the port instead.
				if (Environment.OSVersion.Platform == PlatformID.Unix)
					new System.Threading.Thread(ReadPort) { IsBackground = true }.Start(port);
				Log(port.PortName + " opened");
			}
			catch( Exception ex )
			{
				Log(ex.Message + "\n" + ex.StackTrace);
                m_error = new ComError(ex.Message, 0);
                result = resultcodes.Error;
			}

            return result;
        }

#region events
        //processed output event delgate
        public delegate void PosEcrEventHandler(Reply reply);

        //error output event delegate
        public delegate void PosEcrErrorEventHandler(ComError error);

        public delegate void PosEcrBytesSent(byte[] bytes);
#endregion
        /// <summary>
        /// Formats the first length bytes as lowercase two-digit hex with no separators, so {0x02,
        /// 0x41} becomes "0241"; length must not exceed the array size.
        /// </summary>
        private static string ByteArrayToString(byte[] ba, int length)
        {
            StringBuilder hex = new StringBuilder(length * 2);
            for (int i = 0; i < length; i++)
            {
                hex.AppendFormat("{0:x2}", ba[i]);
            }
            return hex.ToString();
        }
        private void Log(string message)
        {
            // Every log line goes through Trace with a fixed prefix and a millisecond timestamp,
            // so where it appears depends on the configured trace listeners.
            Trace.WriteLine("POSECRDLL:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + ":" + message);
        }

        private void Log(string message, byte[] binMsg, int length)
        {            
            Log(message + ByteArrayToString(binMsg, length));
        }

        /// <summary>
        /// Framing state: wait_etx is set between STX and ETX, and wait_lrc for the one byte after
        /// ETX; both false means the parser is between frames.
        /// </summary>
        bool wait_etx = false;
        bool wait_lrc = false;

        /// <summary>
        /// Count of bytes in ms already examined, so each read scans only the newly appended bytes
        /// even though readData copies the whole buffer.
        /// </summary>
        int dataindex = 0;

        /// <summary>
        /// Command most recently passed to Send(ECRCommand); its SendTime decides whether a later
        /// ACK or NAK counts as an answer to it.
        /// </summary>
        private ECRCommand lastcommand;

        /// <summary>
        /// Drops all partial input and returns the parser to the between-frames state; called
        /// before each command is sent and after each handled ACK, NAK or frame.
        /// </summary>
        private void resetState()
        {
            wait_etx = false; wait_lrc = false; 
            packagedata = new MemoryStream();
            ms = new MemoryStream();
            dataindex = 0;
        }

        /// <summary>
        /// Polling loop that stands in for the port event: every 10 ms it hands any available bytes
        /// to port_DataReceived, and it ends when the port closes or a read throws.
        /// </summary>
        private void ReadPort(object sender)
        {
            SerialPort sp = (SerialPort)sender;
            try
            {
                while (sp.IsOpen)
                {
                    if (sp.BytesToRead > 0)
                        port_DataReceived(sp, null);
                    else
                        System.Threading.Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        void port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            Log(e.EventType.ToString());
        }

        void port_PINChanged(object sender, SerialPinChangedEventArgs e)
        {
            if (e.EventType == SerialPinChange.DsrChanged)
                Log("DSR:" + port.DsrHolding.ToString());
            if (e.EventType == SerialPinChange.CtsChanged)
                Log("CTS:" + port.CtsHolding.ToString());
            if (e.EventType == SerialPinChange.CDChanged)
                Log("CDC:" + port.CDHolding.ToString());
        }

        
        /// <summary>
        /// Runs on the thread that delivers the port event or on the ReadPort thread; it reads up
        /// to 1024 bytes per call, appends them to ms and walks the unscanned bytes one by one.
        /// </summary>
        void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] arrByte = new byte[1024];
            SerialPort sp = sender as SerialPort;
            if (sp.BytesToRead <= 0)
            {
                Log("Error in receiving. Check your cable or app level quality!");
                return;
            }

            int readCount = sp.Read(arrByte, 0, arrByte.Length);
            Log("Rx:", arrByte, readCount);
            ms.Write(arrByte, 0, readCount);
            if (BytesReceived != null && readCount > 0)
            {
                byte[] recb = new byte[readCount];
                Array.Copy(arrByte, recb, readCount);
                BytesReceived(recb);
            }

            byte[] readData = ms.ToArray();
            for (int i = dataindex; i < readData.Length; i++)
            {
                dataindex++;
                // STX, ACK and NAK are acted on only between frames; inside a frame the switch
                // falls out and the byte is stored as frame data below.
                switch (readData[i])
                {
                    case 0x02: // STX
                        if( wait_etx == false && wait_lrc == false )
                        {
                            // Starts a fresh frame with the STX byte itself; the continue skips
                            // the wait_etx branch below so STX is not stored twice.
                            packagedata = new MemoryStream();
                            packagedata.Write(readData, i, 1);
                            wait_etx = true;
                            continue;
                        }
                        break;

                    case 0x06: // ACK
                        if (wait_etx == false && wait_lrc == false)
                        {
                            //to prevent echo from ECR
                            TimeSpan t = lastcommand == null ? TimeSpan.MaxValue : (DateTime.Now - lastcommand.SendTime);
                            // An ACK counts only within 3 seconds of the last send; with no
                            // command sent, TimeSpan.MaxValue always fails this test and the host
                            // gets a TimeOutedReply holding 0x06.
                            if (t.TotalSeconds <= 3)
                            {
                                sendEcrReplytoHost(new ACKReply());
                            }
                            else
                            {
                                byte[] t1 = new byte[] { 0x06 };
                                sendEcrReplytoHost(new TimeOutedReply(t1));
                            }

                            resetState();
                            // Keeps only the bytes after the ACK in the fresh buffer.
                            ms.Write(readData, i + 1, readData.Length - i - 1);
                            //command sent completed, no error... 
                        }
                        break;

                    case 0x15: // NAK
                        if (wait_etx == false && wait_lrc == false)
                        {
                            //to prevent echo from ECR
                            Log("nack received");
                            TimeSpan t = lastcommand == null ? TimeSpan.MaxValue : (DateTime.Now - lastcommand.SendTime);
                            if (t.TotalSeconds <= 3)
                            {
                                // A NAK within 3 seconds resends the same command, which raises
                                // its try count, so repeated NAKs end in Send refusing and raising
                                // an error.
                                Send(lastcommand);
                            }
                            else
                            {
                                byte[] t1 = new byte[] { 0x15 };
                                sendEcrReplytoHost(new TimeOutedReply(t1));
                            }
                            resetState();
                            ms.Write(readData, i + 1, readData.Length - i - 1);
                        }
                        break;

                }

                // Every frame byte after STX, ETX included, goes into packagedata; ETX switches
                // the parser to wait for the single checksum byte.
                if( wait_etx )
                {
                    packagedata.Write(readData, i, 1);
                    if (readData[i] == 0x03) // ETX
                    {
                        wait_etx = false;
                        wait_lrc = true;
                    }
                }
                else if( wait_lrc )
                {
                    wait_lrc = false;
                    packagedata.Write(readData, i, 1);

                    StringBuilder sb = new StringBuilder();
                    byte[] pData = packagedata.ToArray();
                    
                    byte calculateLrc = 0;
                    // The checksum is the XOR of every byte after STX up to and including ETX; for
                    // STX 'A' ETX, 0x41 XOR 0x03 gives an expected 0x42.
                    for (int j = 1; j < pData.Length-1; j++) //remove STX and LRC
                    {
                        // sb only feeds the log, and {0:X} does not pad, so 0x05 shows as 5.
                        sb.Append(String.Format("{0:X}", pData[j]));
                        calculateLrc ^= pData[j];
                    }

                    if(calculateLrc != pData[pData.Length-1])
                    {
                        Log( "lrc error. expected:" + string.Format("0x{0:X}", calculateLrc));
                        resetState();
                        Log( sb.ToString() );

                        byte[] command = new byte[] { 0x15 };
                        // Asks the terminal to resend with NAK and tells the host through
                        // ErrorReceived.
                        Send(command);

                        //if total sum failed, backtoold. get new data
                        sendEcrErrortoHost( new ComError("lrc error", 0));
                        //aralıklarla okunuyorsa, byte larda kaçırma ya da tam lrc toplamı algılayamama olabilir... 
                    }
                    else
                    {
                        //create reply
                        byte[] data = new byte[pData.Length - 3];
                        // The body is the frame without STX in front and ETX plus checksum behind,
                        // so a 10-byte frame yields 7 bytes.
                        Array.Copy(pData, 1, data, 0, pData.Length - 3); //remove STX and ETX+LRC

                        try
                        {
                            // A parse failure in setData becomes an ErrorReceived event with
                            // LastError set, and the frame is still acknowledged below because its
                            // checksum matched.
                            ECRReply ecrreply = new ECRReply();
                            ecrreply.setData(data);

                            Log("package recognized and sent to app");
                            sendEcrReplytoHost(ecrreply);
                        }
                        catch (Exception ex)
                        {
                            Log(ex.Message + "\n" + ex.StackTrace);
                            m_error = new ComError(ex.Message, 0);
                            sendEcrErrortoHost(LastError);
                        }

                        byte[] command = new byte[] { 0x06 };
                        Send(command);
                    }
                    // Processing of this read ends once a complete frame is handled, with the
                    // buffers cleared.
                    resetState();                    
                    return;
                }
            }
        }

        // Fires an event.
        private void sendEcrReplytoHost(Reply reply)
        {
            // Subscribers run synchronously on the receiving thread.
            if (DataReceived != null)  //there are some listeners
                DataReceived(reply);
        }

        // Fires an event.
        private void sendEcrErrortoHost(ComError reply)
        {
            if (ErrorReceived != null)  //there are some listeners
                ErrorReceived(reply);
        }

        public resultcodes Send(ECRCommand command)
        {
            // Reading Data first means a command without data throws before its try count or
            // SendTime change.
            byte[] data = command.Data;

            command.SendTime = DateTime.Now;
            command.SendTryCount = command.SendTryCount + 1; 
            lastcommand = command;
            resetState();
            // The count rises before this check, so a command is written at most twice: first send
            // makes it 1, a NAK resend 2, and the next resend reaches 3 and is refused.
            if (command.SendTryCount >= 3)
            {
                m_error = new ComError( "Send try limit exceeded" , 0);
                sendEcrErrortoHost(m_error);
                Log("Send try limit exceeded");
                return resultcodes.Error;
            }
            
            resultcodes rt = Send(data);
            return rt;
        }

        /// <summary>
        /// Raw write used for commands and for the ACK and NAK answers; those answers leave
        /// lastcommand and the try count untouched.
        /// </summary>
        private resultcodes Send(byte[] data)
        {
            resultcodes result = resultcodes.Ok;
            
            try
            {
                port.Write(data, 0, data.Length);
                Log("Tx:", data, data.Length);
                if (BytesSent != null)
                    BytesSent(data);
            }
            catch (Exception ex)
            {
                Log("Error in sending. Check your cable or app level quality!");
                Log(ex.Message + "\n" + ex.StackTrace);
                // Unlike Open and Close, the stored description here includes the stack trace.
                m_error = new ComError(ex.Message + "\n" + ex.StackTrace, 0);
                result = resultcodes.Error;
            }

            return result;
        }

		//close the com port
		public resultcodes Close()
		{
            resultcodes result = resultcodes.Ok;

			try
			{
				// Closing only an open port lets repeated Close calls return Ok; a closed port
				// also ends the ReadPort loop.
				if( port.IsOpen )
				{
                    port.Close();
                    Log(port.PortName + " closed");
				}
			}
			catch( Exception ex )
			{
				Log(ex.Message + "\n" + ex.StackTrace);
                m_error = new ComError(ex.Message, 0);
                result = resultcodes.Error;
            }

            return result;
		}
	}
}

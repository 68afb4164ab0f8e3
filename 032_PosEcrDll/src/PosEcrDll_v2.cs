/*
 * Wraps Comm for COM clients and defines the reply and command types carried over the link. PosEcr
 * creates its Comm in Initialize, which must run before the port, send and error methods. It turns
 * each Comm event into a MyEventArgs carrying a type name or description and the raw bytes.
 * Outgoing commands are ECRCommand frames built from fixed-width ASCII fields with a trailing XOR
 * checksum. Incoming frame bodies are split by ECRReply.setData into fixed-width string fields,
 * followed by optional end-of-day totals.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace PosEcrDll
{
    /// <summary>
    /// Arg1 names the event kind or holds an error description, and Arg2 carries the bytes; both
    /// are readable from COM clients.
    /// </summary>
    [ComVisible(true), Guid("F9C6A669-2FA8-493e-A9AD-B62A8A13DFCA"), ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class MyEventArgs : EventArgs
    {
        public string Arg1 { get; set; }
        public byte[] Arg2 { get; set; }
    }

    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [Guid("E166377D-99D3-4cbe-951E-4D8A092B1151")]
    [ComSourceInterfaces(typeof(IPosEcrEvents))]
    public class PosEcr : IPosEcrInterface
    {
        private Comm comm;
        /// <summary>
        /// Per-instance counter that numbers commands 1, 2, 3 in call order, starting again for
        /// each new PosEcr.
        /// </summary>
        private int commandnumber;
        public event MyEventWithArgsHandler COMDataReceived;
        public event MyEventWithArgsHandler COMErrorReceived;
        public event MyEventWithArgsHandler COMBytesSent;
        public event MyEventWithArgsHandler COMBytesReceived;

        /// <summary>
        /// A second call keeps the existing Comm, so the Comm handlers are attached only once.
        /// </summary>
        [ComVisible(true)]
        public void Initialize()
        {
            if (comm != null)
                return;

            comm = new Comm();
            comm.DataReceived += new Comm.PosEcrEventHandler(comm_DataReceived);
            comm.ErrorReceived += new Comm.PosEcrErrorEventHandler(comm_ErrorReceived);
            comm.BytesSent += new Comm.PosEcrBytesSent(comm_BytesSent);
            comm.BytesReceived += new Comm.PosEcrBytesSent(comm_BytesReceived);
        }

        private void comm_BytesReceived(byte[] bytes)
        {
            MyEventArgs e = new MyEventArgs();
            // Populate the MyEventArgs instance.
            e.Arg1 = "";
            e.Arg2 = bytes;
            
            // Raise the event in a thread-safe manner using the ?. operator.
            COMBytesReceived?.Invoke(this, e);
        }

        private void comm_BytesSent(byte[] bytes)
        {
            MyEventArgs e = new MyEventArgs();
            // Populate the MyEventArgs instance.
            e.Arg1 = "";
            e.Arg2 = bytes;
            
            // Raise the event in a thread-safe manner using the ?. operator.
            COMBytesSent?.Invoke(this, e);
        }

        void comm_ErrorReceived(ComError error)
        {
            MyEventArgs e = new MyEventArgs();
            // Populate the MyEventArgs instance.
            e.Arg1 = error.Description;
            // Error events carry the description in Arg1 and a null Arg2.
            e.Arg2 = null;
            
            // Raise the event in a thread-safe manner using the ?. operator.
            COMErrorReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Arg1 names the reply class and Arg2 holds its Data: an ACK gives {0x06}, a timeout gives
        /// its single control byte, and an unmatched type leaves "unknown" with an empty array.
        /// </summary>
        void comm_DataReceived(Reply reply)
        {
            MyEventArgs e = new MyEventArgs();
            e.Arg1 = "unknown";
            e.Arg2 = new byte[0];
            if (reply is ACKReply)
            {
                e.Arg1 = "ACKReply";
                e.Arg2 = ((ACKReply)reply).Data;
            }
            else if (reply is NACKReply)
            {
                e.Arg1 = "NACKReply";
                e.Arg2 = ((NACKReply)reply).Data;
            }
            else if (reply is TimeOutedReply)
            {
                e.Arg1 = "TimeOutedReply";
                e.Arg2 = ((TimeOutedReply)reply).Data;
            }


            if (reply is ECRReply)
            {
                e.Arg1 = "ECRReply";
                ECRReply er = reply as ECRReply;
                e.Arg2 = er.Data;
            }            
            
            // Raise the event in a thread-safe manner using the ?. operator.
            COMDataReceived?.Invoke(this, e);
        }

        [ComVisible(true)]
        public string GetAssemblyVersion()
        {
            return Comm.GetAssemblyVersion();
        }

        [ComVisible(true)]
        public string GetVersion()
        {
            return Comm.GetVersion();
        }

        [ComVisible(true)]
        public int OpenPort(int portNumber)
        {      
            // The int is cast to uint, and Comm's result maps to 0 for Ok and -1 for Error, with
            // the message available from GetLastError.
            Comm.resultcodes result = comm.Open((uint)portNumber);
            if (result != Comm.resultcodes.Ok)
                return -1;

            return 0;
        }

        [ComVisible(true)]
        public int Close()
        {
            Comm.resultcodes result = comm.Close();

            if (result != Comm.resultcodes.Ok)
                return -1;

            return 0;
        }


        [ComVisible(true)]
        public string GetLastError()
        {
            // Null before any failure, since LastError is then a default struct.
            return comm.LastError.Description;
        }

        [ComVisible(true)]
        public int SendEcrCommand(int EcrNumber, int Amount, int InstallmentCount, int CommandType, string AuthorizationCode, int ProcessID, int InstalmentAmount)
        {
            // The counter rises even when the send later fails.
            commandnumber++;

            Comm.resultcodes result;
            // The constructor takes command number and type before amount and instalment count, an
            // order that differs from this method's parameters.
            ECRCommand command = new ECRCommand(EcrNumber, commandnumber, CommandType, Amount, InstallmentCount, AuthorizationCode, ProcessID, InstalmentAmount);
            result = comm.Send(command);

            if (result != Comm.resultcodes.Ok)
                return -1;

            return 0;
        }


    }

    //structs & classes
    #region structs, classes
    public struct ComError
    {
        private string _desc;
        /// <summary>
        /// The code is stored, but only the description is exposed.
        /// </summary>
        private int _code;
        public ComError(string description, int code)
        {
            _desc = description;
            _code = code;
        }
        public string Description
        {
            get { return _desc; }
        }
    }

    /// <summary>
    /// Base of all reply types; each subclass fills m_data and exposes it through its own Data
    /// property.
    /// </summary>
    public class Reply
    {
        protected byte[] m_data;
    }

    /// <summary>
    /// Marker attribute with no members, placed on the displayable fields of replies and commands.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ListAttribute : Attribute
    { }

    /// <summary>
    /// One end-of-day entry: a 4-character currency code and a 12-character total, both kept as
    /// text.
    /// </summary>
    public struct EodTotal
    {
        [List]
        public string CurrencyCode { get; set; }
        [List]
        public string Total { get; set; }
    }

    public class ECRReply : Reply, IViewable
    {
        [List]
        public string MessageType { get; set; }
        [List]
        public string TillNo { get; set; }
        [List]
        public string ComandNumber;
        [List]
        public string ComandType;
        [List]
        public string Amount { get; set; }
        [List]
        public string EncashmentCount { get; set; }
        [List]
        public string ReplyCode { get; set; }
        [List]
        public string AuthCode { get; set; }
        [List]
        public string PosTransactionType { get; set; }
        [List]
        public string SpecialInput { get; set; }
        [List]
        public string TermId { get; set; }
        [List]
        public string Batch { get; set; }
        [List]
        public string TransactionCode { get; set; }
        [List]
        public string Pan { get; set; }
        [List]
        public string Date { get; set; }
        [List]
        public string Time { get; set; }
        [List]
        public string MerchantNo { get; set; }
        [List]
        public string PosEntyMode { get; set; }
        [List]
        public string PosConditionCode { get; set; }
        [List]
        public string CardHolderVerificationCharacter { get; set; }
        [List]
        public string RRN { get; set; }
        [List]
        public string TVR { get; set; }
        [List]
        public string ApplicationID { get; set; }
        [List]
        public string TC { get; set; }
        [List]
        public string ApplicationLabel { get; set; }
        [List]
        public string VisualHostResponse{ get; set; }
        [List]
        public string NetworkId { get; set; }
        [List]
        public string EodTotalCount { get; set; }
        [List]
        public List<EodTotal> EodTotals { get; set; }

        /// <summary>
        /// Reads fixed-width ASCII fields in order, advancing pos by each width; the fixed part
        /// ends at offset 277. Bodies under 61 bytes throw at the first check, and any body shorter
        /// than the fixed part throws from GetString.
        /// </summary>
        public void setData(byte[] data)
        {
            int pos = 0;
            if (data.Length < 61) { throw new Exception("not enough data for reply"); }
            m_data = data;
            
            MessageType = Encoding.ASCII.GetString(data, 0, 2); pos += 2;
            TillNo = Encoding.ASCII.GetString(data, pos, 4); pos += 4;
            ComandNumber = Encoding.ASCII.GetString(data, pos, 4); pos += 4;
            ComandType = Encoding.ASCII.GetString(data, pos, 2); pos += 2;
            Amount = Encoding.ASCII.GetString(data, pos, 12); pos += 12;
            EncashmentCount = Encoding.ASCII.GetString(data, pos, 2); pos += 2;
            ReplyCode = Encoding.ASCII.GetString(data, pos, 3); pos += 3;
            AuthCode = Encoding.ASCII.GetString(data, pos, 6); pos += 6;
            PosTransactionType = Encoding.ASCII.GetString(data, pos, 3); pos += 3;
            SpecialInput = Encoding.ASCII.GetString(data, pos, 24); pos += 24;
            TermId = Encoding.ASCII.GetString(data, pos, 8); pos += 8;
            Batch = Encoding.ASCII.GetString(data, pos, 6); pos += 6;
            TransactionCode = Encoding.ASCII.GetString(data, pos, 6); pos += 6;
            Pan = Encoding.ASCII.GetString(data, pos, 19); pos += 19;
            Date = Encoding.ASCII.GetString(data, pos, 6); pos += 6;
            Time = Encoding.ASCII.GetString(data, pos, 4); pos += 4;
            MerchantNo = Encoding.ASCII.GetString(data, pos, 15); pos += 15;
            PosEntyMode = Encoding.ASCII.GetString(data, pos, 3); pos += 3;
            PosConditionCode = Encoding.ASCII.GetString(data, pos, 2); pos += 2;
            CardHolderVerificationCharacter = Encoding.ASCII.GetString(data, pos, 1); pos += 1;
            RRN = Encoding.ASCII.GetString(data, pos, 12); pos += 12;
            TVR = Encoding.ASCII.GetString(data, pos, 10); pos += 10;
            ApplicationID = Encoding.ASCII.GetString(data, pos, 32); pos += 32;
            TC = Encoding.ASCII.GetString(data, pos, 16); pos += 16;
            ApplicationLabel = Encoding.ASCII.GetString(data, pos, 32); pos += 32;
            NetworkId = Encoding.ASCII.GetString(data, pos, 3); pos += 3;

            // The 40-byte host response is decoded as ISO-8859-5 only when NetworkId is "013", and
            // as ASCII otherwise.
            if (NetworkId == "013")
            {
                VisualHostResponse = Encoding.GetEncoding("ISO-8859-5").GetString(data, pos, 40); pos += 40;
            }
            else
            {
                VisualHostResponse = Encoding.ASCII.GetString(data, pos, 40); pos += 40;                
            }

            EodTotals = new List<EodTotal>();
            EodTotalCount = "00";
            //eod fields come last, only if present in the reply
            if (data.Length >= (pos + 2))
            {
                EodTotalCount = Encoding.ASCII.GetString(data, pos, 2); pos += 2;
                int eodcount = Int32.Parse(EodTotalCount);
                if (data.Length >= (pos + eodcount * 16))
                {
                    for (int k = 0; k < eodcount; k++)
                    {
                        // EodTotal is a struct, so Add stores a copy; each entry is filled
                        // completely before it is added.
                        EodTotal et = new EodTotal();
                        et.CurrencyCode = Encoding.ASCII.GetString(data, pos, 4); pos += 4;
                        et.Total = Encoding.ASCII.GetString(data, pos, 12); pos += 12;
                        EodTotals.Add(et);
                    }
                }
            }
        }
        /// <summary>
        /// The setter needs at least 3 bytes, while setData stores its array without that check.
        /// </summary>
        public byte[] Data
        {
            set
            {
                if (value.Length < 3) { throw new Exception("not enough data for reply"); }
                m_data = value;
            }
            get
            {
                return m_data;
            }
        }
    }

    public class ACKReply : Reply, IViewable
    {
        public ACKReply()
        {
            // Stores the single ACK byte directly, bypassing the Data setter, which would reject a
            // one-byte array.
            m_data = new byte[] { (byte)0x06 };
        }
        public byte[] Data
        {
            set
            {
                if (value.Length < 3) { throw new Exception("not enough data for reply"); }
                m_data = value;
            }
            get
            {
                if (m_data == null) { throw new ArgumentNullException("m_data"); }
                return m_data;
            }
        }
    }

    public class NACKReply : Reply, IViewable
    {
        public NACKReply()
        {
            m_data = new byte[] { (byte)0x15 };
        }
        public byte[] Data
        {
            set
            {
                if (value.Length < 3) { throw new Exception("not enough data for reply"); }
                m_data = value;
            }
            get
            {
                if (m_data == null) { throw new ArgumentNullException("m_data"); }
                return m_data;
            }
        }
    }

    public class TimeOutedReply : Reply, IViewable
    {
        /// <summary>
        /// Comm passes one-byte arrays holding the late ACK or NAK; the constructor stores them
        /// without the setter's length check.
        /// </summary>
        public TimeOutedReply(byte[] data)
        {
            m_data = data;
        }
        public byte[] Data
        {
            set
            {
                if (value.Length < 3) { throw new Exception("not enough data for reply"); }
                m_data = value;
            }
            get
            {
                if (m_data == null) { throw new ArgumentNullException("m_data"); }
                return m_data;
            }
        }
    }


    /// <summary>
    /// Outgoing frame with its displayable fields, plus the retry count and send time that
    /// Comm.Send maintains.
    /// </summary>
    public class ECRCommand : IViewable
    {
        protected byte[] m_data;

        [List]
        public string EcrNumber { get; set; }
        [List]
        public string CommandNumber { get; set; }
        [List]
        public string CommandType { get; set; }
        [List]
        public string Amount { get; set; }
        [List]
        public string InstalmentAmount { get; set; }
        [List]
        public string InstalmentNumber { get; set; }
        [List]
        public string AuthorizationCode { get; set; }
        [List]
        public string ProcessID { get; set; }
        private int _sendtrycount;
        /// <summary>
        /// Defaults to construction time; Comm.Send overwrites it before each write.
        /// </summary>
        private DateTime _sendtime = DateTime.Now;


        /// <summary>
        /// For subclasses that supply their own m_data, such as ENQCommand.
        /// </summary>
        protected ECRCommand() {}

        public ECRCommand(int ecrnumber, int commandnumber, int commandtype, int amount, int installmentcount, string authorizationCode, int processID, int instalmentAmount)
        {
            // 56-byte frame: STX at 0, five fixed ASCII bytes at 1 to 5, fields at 6 (4), 10 (4),
            // 14 (2), 16 (12), 28 (2), 30 (12), 42 (6) and 48 (6), ETX at 54 and the checksum at
            // 55.
            m_data = new byte[56];
            m_data[0] = 0x02;
            m_data[1] = (byte)'B';
            m_data[2] = (byte)'S';
            m_data[3] = (byte)'2';
            m_data[4] = (byte)'0';
            m_data[5] = (byte)'1';

            // Short authorization codes are right-padded with spaces to six characters, so "12"
            // gains four spaces; only the first six characters are copied, and a null code throws
            // here.
            if (authorizationCode.Length < 6)
            {
                authorizationCode += new string(' ', 6 - authorizationCode.Length);
            }

            // Numbers become zero-padded decimal text: ecrnumber 7 gives "0007" and amount 1500
            // gives "000000001500".
            EcrNumber = String.Format("{0:D4}", ecrnumber);
            Encoding.ASCII.GetBytes(EcrNumber, 0, 4, m_data, 6);
            CommandNumber = String.Format("{0:D4}", commandnumber);
            Encoding.ASCII.GetBytes(CommandNumber, 0, 4, m_data, 10);
            CommandType = String.Format("{0:D2}", commandtype);
            Encoding.ASCII.GetBytes(CommandType, 0, 2, m_data, 14);
            Amount = String.Format("{0:D12}", amount);
            Encoding.ASCII.GetBytes(Amount, 0, 12, m_data, 16);
            InstalmentNumber = String.Format("{0:D2}", installmentcount);
            Encoding.ASCII.GetBytes(InstalmentNumber, 0, 2, m_data, 28);
            InstalmentAmount = String.Format("{0:D12}", instalmentAmount);
            Encoding.ASCII.GetBytes(InstalmentAmount, 0, 12, m_data, 30);
            AuthorizationCode = String.Format("{0:6}", authorizationCode);
            Encoding.ASCII.GetBytes(AuthorizationCode, 0, 6, m_data, 42);
            ProcessID = String.Format("{0:D6}", processID);
            Encoding.ASCII.GetBytes(ProcessID, 0, 6, m_data, 48);

            m_data[54] = 0x03;

            m_data[55] = 0;
            // The checksum is the XOR of bytes 1 through 54, ETX included, the same rule Comm
            // checks on received frames.
            for (int i = 1; i < m_data.Length - 1; i++)
            {
                m_data[55] ^= m_data[i];
            }
        }

        public byte[] Data
        {
            set
            {
                if (value.Length < 3) { throw new Exception("not enough data for reply"); }

                m_data = value;
            }
            get
            {
                if (m_data == null)
                    throw new ArgumentNullException("m_data");

                return m_data;
            }
        }

        /// <summary>
        /// Readable form: the first byte in hex, the bytes up to ETX as characters, then ETX and
        /// the checksum in hex.
        /// </summary>
        public virtual string getAscii()
        {
            if (m_data == null)
                throw new ArgumentNullException("m_data");

            string s = String.Format("x{0:X} ", m_data[0]);
            for (int i = 1; i < m_data.Length - 2; i++)
            {
                s += String.Format("{0}", (Char)m_data[i]);
            }
            s += String.Format(" x{0:X}", m_data[m_data.Length - 2]);
            s += String.Format(" x{0:X}", m_data[m_data.Length - 1]);
            return s;
        }

        /// <summary>
        /// Raised by one on each Comm.Send call; Comm refuses the send once it reaches 3.
        /// </summary>
        public int SendTryCount
        {
            set { _sendtrycount = value; }
            get { return _sendtrycount; }
        }

        public DateTime SendTime
        {
            set { _sendtime = value; }
            get { return _sendtime; }
        }
    }

    /// <summary>
    /// Single-byte ENQ (0x05) command that bypasses the 56-byte layout; its getAscii returns " x5".
    /// </summary>
    public class ENQCommand : ECRCommand
    {
        public ENQCommand()
        {
            m_data = new byte[] { 0x05 };
        }

        public override string getAscii()
        {
            return String.Format(" x{0:X}", 0x05);
        }
    }
    #endregion
}

/*
 * Drives a device on a Windows serial port through a framed request and reply protocol, and
 * exposes receipt, item, payment, report, display, drawer and clock operations behind IFiscal.
 * Start opens the port for overlapped I/O; until it succeeds _Port is zero and the commands return
 * Errors(0). A command clears the shared _Flags, builds one frame in _Writer with Writer, collects
 * the answer in _Reader with Reader, and checks and unpacks it with Parser into _Parser and _Flags
 * before reading comma-separated fields or status bits. These buffers and the sequence tag are
 * shared fields with no lock, so one exchange has to finish before the next starts. The Maps
 * methods convert text between Unicode and the single-byte codes the frames carry, and public
 * methods return null on success or an Errors value otherwise.
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Pos.Formats;
    using Albeno.Pos.UI.Forms;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Collections.Specialized;
    using System.Threading;
    using log4net;
    using Albeno.Commons.Binary;
    using Albeno.Pos;
    using Albeno.Pos.SCO;
    using Albeno.Pos.UI;
    using System.Collections.Generic;

    /// <summary>
    /// Most public members share one result scheme: null for success; Errors(0) when no port is
    /// open or an argument is null; 0x19 when Writer fails, Parser rejects the reply or a field
    /// cannot be read; 0x1b when Reader gets no complete reply. When bit 0x20 of _Flags[0] is set,
    /// or expected data is missing, they return 30 if bit 0x01 of _Flags[2] is set and 0x1f
    /// otherwise.
    /// </summary>
    internal class Fp550mk : FiscalBase, IFiscal
    {
        /// <summary>
        /// Number of data chars Parser copied into _Parser from the last reply; reset to 0 at the
        /// start of every Parser call, so it stays 0 when a reply is rejected.
        /// </summary>
        private uint _Parse;
        /// <summary>
        /// Count of bytes Reader has stored in _Reader, including the closing byte 3.
        /// </summary>
        private uint _Read;
        /// <summary>
        /// Total length of the frame Writer built, 10 plus the data length; Write sends exactly
        /// this many bytes of _Writer.
        /// </summary>
        private uint _Write;
        private bool useDiscount = false;
        private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;

        /// <summary>
        /// CalculateItemAmount and CalculateItemPrice delegate all item arithmetic to this
        /// calculator.
        /// </summary>
        private readonly IItemAmountCalculator amountCalculator = new AppliedPriceItemAmountCalculator();

        /// <summary>
        /// One-byte target of each overlapped ReadFile; Reader copies every byte from here into
        /// _Reader.
        /// </summary>
        private byte[] _Buffer = new byte[1];
        /// <summary>
        /// Signalled when an overlapped read or write completes; the constructor binds their
        /// handles into the overlapped structures that Read and Write wait on.
        /// </summary>
        private AutoResetEvent _EventRead = new AutoResetEvent(false);
        private AutoResetEvent _EventWrite = new AutoResetEvent(false);
        /// <summary>
        /// Six status bytes copied from each valid reply. Every command clears them first, so after
        /// a failed exchange they are all zero and Fiscalized, HasDocument and HasReceipt report
        /// false.
        /// </summary>
        private byte[] _Flags = new byte[6];
        private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
        private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
        /// <summary>
        /// Data part of the last valid reply; 198 slots match the largest possible _Parse, 215
        /// reply bytes minus 17 framing bytes.
        /// </summary>
        private char[] _Parser = new char[0xc6];
        /// <summary>
        /// Port handle from Start; IntPtr.Zero means not started, and Started and every command
        /// test this value.
        /// </summary>
        private IntPtr _Port = IntPtr.Zero;
        /// <summary>
        /// Raw reply bytes; Reader stops after filling index 214, the last of these 215 slots.
        /// </summary>
        private byte[] _Reader = new byte[0xd7];
        /// <summary>
        /// Sequence byte placed in each frame and echoed by the reply. Starting at 0x7F makes the
        /// first Writer call wrap it to 0x20, so frames carry values 0x20–0x7F.
        /// </summary>
        private byte _Tag = 0x7f;
        /// <summary>
        /// Operator whose Ptr and Password SetOperatorName sends and whose Name it updates.
        /// </summary>
        private User _User = new User(4, string.Empty, "0000");
        /// <summary>
        /// Outgoing frame; its 213 bytes hold the longest frame Writer accepts, just under 0xD6.
        /// </summary>
        public byte[] _Writer = new byte[0xd5];
        private int paperwidth = 35;

        /// <summary>
        /// Binds the two event handles into the overlapped structures before any I/O and passes
        /// _Buffer, _Writer and both overlapped arrays, the memory handed to ReadFile and
        /// WriteFile, to Serials.Pin; _Reader is not among them because it is filled in managed
        /// code from _Buffer.
        /// </summary>
        public Fp550mk()
        {
            this._OverlappedRead[0].hEvent = this._EventRead.Handle;
            this._OverlappedWrite[0].hEvent = this._EventWrite.Handle;
            Serials.Pin(this._Buffer, this._Writer, this._OverlappedRead, this._OverlappedWrite);
        }

        /// <summary>
        /// Reads the device clock and three tax rates, then runs the same command 0x45 with "1"
        /// that PrintZReport sends and fills result from that reply. Totals arrive as whole
        /// hundredths and are divided by 100; the method returns null once the second reply's
        /// status bit 0x20 is clear, even if filling the rate amounts throws.
        /// </summary>
        public Errors PrintZReportLogged(ReportZResultFiscal result)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            int index;
            for (index = 0; index < 6; index++)
            {
                this._Flags[index] = 0;
            }
            
            // Time(ref DateTime) replaces datetm with the device clock when the 0x3E reply parses;
            // its Errors result, a clock mismatch included, is ignored, so FiscalDateTime keeps
            // local time only when that reply is missing or unreadable.
            DateTime datetm = DateTime.Now;
            Time(ref datetm);

            ReportFiscalTaxRatesCollection fiscalTaxRatesCollection = new ReportFiscalTaxRatesCollection();
            string content = string.Empty;
            result.FiscalDateTime = datetm;

            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            // Command 0x61 is sent with no data; its reply supplies the rate fields read below.
            if (!this.Writer(0x61, content))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            // When the rate request reports bit 0x20, no rates are added and the method goes on to
            // the second command instead of returning.
            if ((this._Flags[0] & 0x20) == 0)
            {
                // Only the first _Parse chars are split. Fields 0–2 are the three tax rates, keyed
                // 1–3 in the collection.
                string[] rates = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });

                fiscalTaxRatesCollection.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(rates[0]), 1));
                fiscalTaxRatesCollection.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(rates[1]), 2));
                fiscalTaxRatesCollection.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(rates[2]), 3));

            }
            for (int j = 0; j < 6; j++)
            {
                this._Flags[j] = 0;
            }
            // Same command and data as PrintZReport; only this reply's status decides the result.
            if (!this.Writer(0x45, "1"))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            if ((this._Flags[0] & 0x20) == 0)
            {
                // Field 1 is a whole number of hundredths: a field of 1234567 gives a Total of
                // 12345.67. Fields 2–4 hold the per-rate amounts in the same unit.
                string[] totals = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                result.Total = ((decimal)Converter.Convert2Long(totals[1])) / 100M;

                // Fields 2–4 update the rates keyed 1–3; any exception in this block is swallowed,
                // leaving the TotalTaxRate properties as they were.
                try
                {
                    fiscalTaxRatesCollection.UpdateValue(1, ((decimal)Converter.Convert2Long(totals[2])) / 100M);
                    fiscalTaxRatesCollection.UpdateValue(2, ((decimal)Converter.Convert2Long(totals[3])) / 100M);
                    fiscalTaxRatesCollection.UpdateValue(3, ((decimal)Converter.Convert2Long(totals[4])) / 100M);

                    result.TotalTaxRate1 = fiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(1);
                    result.TotalTaxRate2 = fiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(2);
                    result.TotalTaxRate3 = fiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(3);                    

                }
                catch {};

                return null;
            }
            return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
        }

        /// <summary>
        /// Sends command 0x44 with no data and stores the first reply field, parsed as an integer,
        /// in ReportsFreeSpace; a reply with bit 0x20 set gives the status-based error instead.
        /// </summary>
        public Errors RemainingZReport(ReportZResultFiscal result)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x44, string.Empty))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) == 0)
            {
                string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                result.ReportsFreeSpace = Converter.Convert2Int(fields[0]);
                return null;
            }
            return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
        }

        /// <summary>
        /// Converts single-byte codes from device replies to Unicode: printable ASCII passes
        /// through, two contiguous blocks shift up by 0x350, the listed codes map one by one, and
        /// anything else becomes '?'. Each input char yields exactly one output char; null or empty
        /// input gives an empty string.
        /// </summary>
        private string Maps(string buffer)
        {
            string result = string.Empty;
            if ((buffer != null) && (buffer.Length > 0))
            {
                int code = 0;
                foreach (char ch in buffer)
                {
                    code = ch;
                    // 0x20–0x7E, the printable ASCII range, is copied unchanged.
                    if ((code >= 0x20) && (code < 0x7f))
                    {
                        result = result + ch;
                        continue;
                    }
                    // Worked: 0xC0 becomes 0x410 and 0xF8 becomes 0x448; Maps(string, int, bool)
                    // and Maps2 shift the same blocks back down.
                    if (((code >= 0xc0) && (code < 0xd9)) || ((code >= 0xe0) && (code < 0xf9)))
                    {
                        result = result + ((char)(code + 0x350));
                        continue;
                    }
                    switch (code)
                    {
                        case 0x80:
                            result = result + 'Ђ';
                            continue;

                        case 0x81:
                            result = result + 'Ѓ';
                            continue;

                        case 0x8a:
                            result = result + 'Љ';
                            continue;

                        case 0x8c:
                            result = result + 'Њ';
                            continue;

                        case 0x8d:
                            result = result + 'Ќ';
                            continue;

                        case 0x8e:
                            result = result + 'Ћ';
                            continue;

                        case 0x8f:
                            result = result + 'Џ';
                            continue;

                        case 0x90:
                            result = result + 'ђ';
                            continue;

                        case 0x9a:
                            result = result + 'љ';
                            continue;

                        case 0x9c:
                            result = result + 'њ';
                            continue;

                        case 0x9e:
                            result = result + 'ћ';
                            continue;

                        case 0x9f:
                            result = result + 'џ';
                            continue;

                        case 0xa3:
                            result = result + 'Ј';
                            continue;

                        case 0xbc:
                            result = result + 'ј';
                            continue;

                        case 0xbd:
                            result = result + 'Ѕ';
                            continue;

                        case 0xdc:
                            result = result + 'Ć';
                            continue;

                        case 0xfc:
                            result = result + 'ć';
                            continue;

                        case 0xda:
                            result = result + 'Đ';
                            continue;

                        case 0xfa:
                            result = result + 'đ';
                            continue;

                        case 0xdd:
                            result = result + 'Č';
                            continue;

                        case 0xfd:
                            result = result + 'č';
                            continue;

                        case 0xde:
                            result = result + 'Š';
                            continue;

                        case 0xfe:
                            result = result + 'š';
                            continue;

                        case 0xdb:
                            result = result + 'Ž';
                            continue;

                        case 0xfb:
                            result = result + 'ž';
                            continue;

                        // Any code not handled above becomes '?', so the output length always
                        // equals the input length.
                        default:
                            result = result + '?';
                            continue;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Converts Unicode text into the single-byte codes Writer sends, so every output char is
        /// below 0x100 and survives Writer's cast to byte; unmapped chars become '?'. point turns
        /// commas into dots before mapping, a positive length cuts the result, and null input gives
        /// an empty string.
        /// </summary>
        private string Maps(string buffer, int length, bool point)
        {
            string result = string.Empty;
            if (buffer != null)
            {
                // Commas separate fields in several command strings built here, such as ptr,
                // password and name in SetOperatorName, so a comma in the text would add an extra
                // separator.
                if (point)
                {
                    buffer = buffer.Replace(",", ".");
                }
                if (buffer.Length > 0)
                {
                    int code = 0;
                    foreach (char ch in buffer)
                    {
                        code = ch;
                        if ((code >= 0x20) && (code < 0x7f))
                        {
                            result = result + ch;
                            continue;
                        }
                        // Reverse of the shift in Maps(string): 0x410 becomes 0xC0 and 0x448
                        // becomes 0xF8.
                        if (((code >= 0x410) && (code < 0x429)) || ((code >= 0x430) && (code < 0x449)))
                        {
                            result = result + ((char)(code - 0x350));
                            continue;
                        }
                        switch (code)
                        {
                            case 0x106:
                                result = result + 'Ü';
                                continue;

                            case 0x107:
                                result = result + 'ü';
                                continue;

                            case 0x10c:
                                result = result + 'Ý';
                                continue;

                            case 0x10d:
                                result = result + 'ý';
                                continue;

                            case 0x110:
                                result = result + 'Ú';
                                continue;

                            case 0x111:
                                result = result + 'ú';
                                continue;

                            case 0x160:
                                result = result + 'Þ';
                                continue;

                            case 0x161:
                                result = result + 'þ';
                                continue;

                            case 0x17d:
                                result = result + 'Û';
                                continue;

                            case 0x17e:
                                result = result + 'û';
                                continue;

                            case 0x402:
                                result = result + '\x0080';
                                continue;

                            case 0x403:
                                result = result + '\x0081';
                                continue;

                            case 0x405:
                                result = result + '½';
                                continue;

                            case 0x408:
                                result = result + '£';
                                continue;

                            case 0x409:
                                result = result + '\x008a';
                                continue;

                            case 0x40a:
                                result = result + '\x008c';
                                continue;

                            case 0x40b:
                                result = result + '\x008e';
                                continue;

                            case 0x40c:
                                result = result + '\x008d';
                                continue;

                            case 0x40f:
                                result = result + '\x008f';
                                continue;

                            case 0x452:
                                result = result + '\x0090';
                                continue;

                            case 0x458:
                                result = result + '¼';
                                continue;

                            case 0x459:
                                result = result + '\x009a';
                                continue;

                            case 0x45a:
                                result = result + '\x009c';
                                continue;

                            case 0x45b:
                                result = result + '\x009e';
                                continue;

                            case 0x45f:
                                result = result + '\x009f';
                                continue;

                            default:
                                result = result + '?';
                                continue;
                        }
                    }
                    // Truncation runs on the mapped text, and since each input char yields one
                    // output char, length also counts input chars. With length 4, "abcdef" becomes
                    // "abcd"; a length of 0 or less keeps everything.
                    if ((length > 0) && (result.Length > length))
                    {
                        result = result.Substring(0, length);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same mapping as Maps(string, int, bool) except that the case-listed Latin letters fold
        /// to plain ASCII letters and commas are kept; Display uses it for its text. Null or empty
        /// input gives an empty string, and a positive length cuts the result.
        /// </summary>
        private string Maps2(string buffer, int length)
        {
            string result = string.Empty;
            if ((buffer != null) && (buffer.Length > 0))
            {
                int code = 0;
                foreach (char ch in buffer)
                {
                    code = ch;
                    if ((code >= 0x20) && (code < 0x7f))
                    {
                        result = result + ch;
                        continue;
                    }
                    if (((code >= 0x410) && (code < 0x429)) || ((code >= 0x430) && (code < 0x449)))
                    {
                        result = result + ((char)(code - 0x350));
                        continue;
                    }
                    switch (code)
                    {
                        // Here 0x106 and 0x10C both give 'C' and 0x160 gives 'S', where
                        // Maps(string, int, bool) gives each of them its own single-byte code.
                        case 0x106:
                            result = result + 'C';
                            continue;

                        case 0x107:
                            result = result + 'c';
                            continue;

                        case 0x10c:
                            result = result + 'C';
                            continue;

                        case 0x10d:
                            result = result + 'c';
                            continue;

                        case 0x110:
                            result = result + 'D';
                            continue;

                        case 0x111:
                            result = result + 'd';
                            continue;

                        case 0x160:
                            result = result + 'S';
                            continue;

                        case 0x161:
                            result = result + 's';
                            continue;

                        case 0x17d:
                            result = result + 'Z';
                            continue;

                        case 0x17e:
                            result = result + 'z';
                            continue;

                        case 0x402:
                            result = result + '\x0080';
                            continue;

                        case 0x403:
                            result = result + '\x0081';
                            continue;

                        case 0x405:
                            result = result + '½';
                            continue;

                        case 0x408:
                            result = result + '£';
                            continue;

                        case 0x409:
                            result = result + '\x008a';
                            continue;

                        case 0x40a:
                            result = result + '\x008c';
                            continue;

                        case 0x40b:
                            result = result + '\x008e';
                            continue;

                        case 0x40c:
                            result = result + '\x008d';
                            continue;

                        case 0x40f:
                            result = result + '\x008f';
                            continue;

                        case 0x452:
                            result = result + '\x0090';
                            continue;

                        case 0x458:
                            result = result + '¼';
                            continue;

                        case 0x459:
                            result = result + '\x009a';
                            continue;

                        case 0x45a:
                            result = result + '\x009c';
                            continue;

                        case 0x45b:
                            result = result + '\x009e';
                            continue;

                        case 0x45f:
                            result = result + '\x009f';
                            continue;

                        default:
                            result = result + '?';
                            continue;
                    }
                }
                if ((length > 0) && (result.Length > length))
                {
                    result = result.Substring(0, length);
                }
            }
            return result;
        }

        /// <summary>
        /// Validates the frame Reader left in _Reader against the frame last sent in _Writer and,
        /// on success, copies the six status bytes into _Flags and the data into _Parser with its
        /// count in _Parse. On any mismatch it returns false and leaves _Flags as the caller
        /// cleared them, with _Parse at 0.
        /// </summary>
        private bool Parser()
        {
            this._Parse = 0;
            // A reply needs at least 17 bytes: byte 0 is 1, bytes 2 and 3 echo the sent tag and
            // command id, and counting from the end there is a 4 before six status bytes, a 5
            // before four trailing bytes, and a final 3.
            if ((((this._Read > 0x10) && (this._Reader[0] == 1)) && ((this._Reader[2] == this._Writer[2]) && (this._Reader[3] == this._Writer[3]))) && (((this._Reader[this._Read - 13] == 4) && (this._Reader[this._Read - 6] == 5)) && (this._Reader[this._Read - 1] == 3)))
            {
                Array.Copy(this._Reader, (long)(this._Read - 12), this._Flags, (long)0, (long)6);
                // Data length is the total minus 17 (4 header bytes, separator, 6 status bytes,
                // separator, 4 trailing bytes, terminator). Worked: a reply carrying "1,2" has 20
                // bytes, with data at indexes 4–6, the 4 at 7, status at 8–13, the 5 at 14 and the
                // 3 at 19.
                this._Parse = this._Read - 0x11;
                if (this._Parse > 0)
                {
                    Array.Copy(this._Reader, 4, this._Parser, 0, this._Parse);
                }
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Printer flags: {0}", ByteArrayHexFormatter.Format(this._Flags));
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads one byte into _Buffer through the overlapped structure bound to _EventRead. An
        /// immediate completion, or a pending read finished within wait milliseconds, returns true
        /// only if exactly one byte arrived; any other ReadFile error returns false.
        /// </summary>
        private bool Read(int wait)
        {
            uint lpNumberOfBytesRead = 0;
            if (Serials.ReadFile(this._Port, this._Buffer, 1, ref lpNumberOfBytesRead, ref this._OverlappedRead[0]))
            {
                return (lpNumberOfBytesRead == 1);
            }
            if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
            {
                // On timeout the read is cancelled and GetOverlappedResult is asked without
                // waiting, so the count it reports decides the result. The 10 s
                // ReadTotalTimeoutConstant set in Start lets the driver end a silent read before
                // the 11 s (0x2AF8 ms) wait passed by Reader runs out.
                if (!this._EventRead.WaitOne(wait, false)) Serials.CancelIo(this._Port);
                Serials.GetOverlappedResult(this._Port, ref this._OverlappedRead[0], ref lpNumberOfBytesRead, false);
                return (lpNumberOfBytesRead == 1);
            }
            return false;
        }

        /// <summary>
        /// Collects one reply frame into _Reader byte by byte, waiting up to 11 s for each. Returns
        /// true when byte 3 arrives and is stored as the last byte; returns false on a read
        /// failure, on a third byte 21, or when 215 bytes arrive without a 3. Parser has to run
        /// afterwards to check the frame.
        /// </summary>
        private bool Reader()
        {
            byte naks = 0;
            this._Read = 0;
            do
            {
                if (!this.Read(0x2af8))
                {
                    return false;
                }
                switch (this._Buffer[0])
                {
                    // Byte 21 makes it resend the unchanged frame still held in _Writer and start
                    // collecting from scratch; the first and second occurrences trigger a resend,
                    // while the third, or a failed resend, ends with false.
                    case 21:
                        naks = (byte)(naks + 1);
                        if ((naks < 3) && this.Write(0x2af8))
                        {
                            this._Read = 0;
                            continue;
                        }
                        return false;

                    // Byte 22 is dropped without being stored, and collecting continues with the
                    // next byte.
                    case 22:
                        continue;

                    case 3:
                        this._Reader[this._Read++] = 3;
                        return true;
                }
                this._Reader[this._Read++] = this._Buffer[0];
            }
            while (this._Read <= 0xd6);
            return false;
        }

        /// <summary>
        /// Turns a tariff letter from a device reply into its number 1–9 and returns 0 for any
        /// other char; Tariffs(byte) is its inverse. Worked: char 0xC1 gives 2 and char 200 gives
        /// 7.
        /// </summary>
        private byte Tariffs(char tariff)
        {
            switch (((uint)tariff))
            {
                case 0xc0:
                    return 1;

                case 0xc1:
                    return 2;

                case 0xc2:
                    return 3;

                case 0xc3:
                    return 4;

                case 0xc5:
                    return 5;

                case 0xc6:
                    return 6;

                case 200:
                    return 7;

                case 0xa3:
                    return 8;

                case 0xca:
                    return 9;
            }
            return 0;
        }

        /// <summary>
        /// Inverse of Tariffs(char): numbers 1–9 give the chars placed into item text and any other
        /// value gives char 0. Every result is below 0x100, so item commands pass it to Writer
        /// without mapping. Worked: 8 gives '£', code 0xA3.
        /// </summary>
        private char Tariffs(byte tariff)
        {
            switch (tariff)
            {
                case 1:
                    return 'À';

                case 2:
                    return 'Á';

                case 3:
                    return 'Â';

                case 4:
                    return 'Ã';

                case 5:
                    return 'Å';

                case 6:
                    return 'Æ';

                case 7:
                    return 'È';

                case 8:
                    return '£';

                case 9:
                    return 'Ê';
            }
            return '\0';
        }

        /// <summary>
        /// Sends the first _Write bytes of _Writer through the overlapped structure bound to
        /// _EventWrite and returns true only when the reported count equals _Write.
        /// </summary>
        private bool Write(int wait)
        {
            uint lpNumberOfBytesWritten = 0;
            if (Serials.WriteFile(this._Port, this._Writer, this._Write, ref lpNumberOfBytesWritten, ref this._OverlappedWrite[0]))
            {
                return (lpNumberOfBytesWritten == this._Write);
            }
            if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
            {
                // Waits up to wait milliseconds, then takes whatever count GetOverlappedResult
                // reports without waiting further; unlike Read, a timed-out write is not
                // cancelled.
                this._EventWrite.WaitOne(wait, false);
                Serials.GetOverlappedResult(this._Port, ref this._OverlappedWrite[0], ref lpNumberOfBytesWritten, false);
                return (lpNumberOfBytesWritten == this._Write);
            }
            return false;
        }

        /// <summary>
        /// Builds one request frame in _Writer and sends it with an 11 s wait. Layout: 1, length
        /// byte, tag, id, data bytes, 5, four checksum bytes, 3. Content longer than 203 chars
        /// makes the frame 214 bytes or more, and the method returns false without sending. Each
        /// char of content is cast to byte, so only chars below 0x100 arrive intact.
        /// </summary>
        private bool Writer(byte id, string content)
        {
            char[] chars = content.ToCharArray();
            this._Write = (uint)(10 + chars.Length);
            if (this._Write < 0xd6)
            {
                // Advances the tag that Parser expects the reply to echo, wrapping from 0x7F to
                // 0x20.
                this._Tag = (byte)(this._Tag + 1);
                if (this._Tag > 0x7f)
                {
                    this._Tag = 0x20;
                }
                // The length byte is frame length minus 6 plus 0x20. Worked with content "1":
                // _Write is 11 and the length byte is 0x25.
                byte value = (byte)((this._Write - 6) + 0x20);
                // The checksum covers the length byte, tag, id, each data byte and the 5
                // separator.
                uint checksum = (uint)value + this._Tag + id + 5;
                this._Writer[0] = 1;
                this._Writer[1] = value;
                this._Writer[2] = this._Tag;
                this._Writer[3] = id;
                this._Writer[this._Write - 6] = 5;
                this._Writer[this._Write - 1] = 3;
                for (int i = 0; i < chars.Length; i++)
                {
                    value = (byte)chars[i];
                    this._Writer[i + 4] = value;
                    checksum += value;
                }
                int index = 0;
                // Its largest value, under 52,400 with 203 data bytes of 255, stays below 0xFFFF,
                // so X4 gives exactly four hex digits; subtracting 7 from A–F turns each digit n
                // into byte 0x30 + n. Worked for Writer(0x45, "1") with tag 0x20: 0x25 + 0x20 +
                // 0x45 + 0x31 + 5 = 0xC0, sent as 30 30 3C 30, giving 01 25 20 45 31 05 30 30 3C
                // 30 03.
                foreach (char ch in checksum.ToString("X4").ToCharArray())
                {
                    value = (byte)ch;
                    if (char.IsLetter(ch))
                    {
                        value = (byte)(value - 7);
                    }
                    this._Writer[this._Write - 5 + index++] = value;
                }
                return this.Write(0x2af8);
            }
            return false;
        }
      

        public string ReceiptNoLabeler()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns Errors(0xDE) without contacting the device.
        /// </summary>
        public Errors Cancel()
        {
            return new Errors(0xde);
        }

        /// <summary>
        /// Identifies the device in two exchanges: command 0x63, whose first 10 data chars become
        /// Owner through Maps, then command 90, whose fields give Version (first 6 chars of field
        /// 1) and Serial (field 5). Returns null when Fiscals.Version accepts Version against 1.01
        /// and "MK", Errors(0x1C) when it does not, and 0x19 when anything in the parsing block
        /// throws.
        /// </summary>
        public Errors Detects(Detects detects)
        {
            if ((this._Port == IntPtr.Zero) || (detects == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x63, string.Empty))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            // A first reply of 9 data chars or fewer skips the second command and gives the
            // status-based error.
            if (this._Parse > 9)
            {
                detects.Owner = this.Maps(new string(this._Parser, 0, 10));
                for (int j = 0; j < 6; j++)
                {
                    this._Flags[j] = 0;
                }
                if (!this.Writer(90, string.Empty))
                {
                    return new Errors(0x19);
                }
                if (!this.Reader())
                {
                    return new Errors(0x1b);
                }
                if (!this.Parser())
                {
                    return new Errors(0x19);
                }
                if (this._Parse > 0)
                {
                    try
                    {
                        string reply = new string(this._Parser, 0, (int)this._Parse);
                        string[] fields = reply.Split(new char[] { ',' });
                        detects.Version = fields[1].Substring(0, 6);
                        detects.Serial = this.Maps(fields[5]);
                        return Fiscals.Version(detects.Version, (decimal)1.01M, "MK") ? null : new Errors(0x1c);


                    }
                    catch
                    {
                    }
                    return new Errors(0x19);
                }
            }
            return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
        }

        /// <summary>
        /// Sends command 70 with amount as text, or with no data when amount is zero. A 43-char
        /// reply starting with 'P' fills Status, In and Out from fields 1–3; any other reply gives
        /// the status-based error, and a parse failure 0x19.
        /// </summary>
        public Errors Deposit(Albeno.Pos.Devices.Deposit deposit, decimal amount)
        {
            if ((this._Port == IntPtr.Zero) || (deposit == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(70, (amount == 0M) ? string.Empty : amount.ToString(Digits.Neutral)))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Parse == 0x2b) && (this._Parser[0] == 'P'))
            {
                try
                {
                    string reply = new string(this._Parser, 0, (int)this._Parse);
                    string[] fields = reply.Split(new char[] { ',' });
                    // Each field is a whole number of hundredths: a field of 150000 gives 1500.00.
                    deposit.Status = decimal.Parse(fields[1], Digits.Neutral) / 100M;
                    deposit.In = decimal.Parse(fields[2], Digits.Neutral) / 100M;
                    deposit.Out = decimal.Parse(fields[3], Digits.Neutral) / 100M;
                    return null;
                }
                catch
                {
                }
                return new Errors(0x19);
            }
            return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
        }

        /// <summary>
        /// Two exchanges: command 0x21 with no data, then command 100 with buffer folded by Maps2
        /// and cut to 40 chars. The first reply only has to parse; only the second reply's status
        /// bit 0x20 decides the result.
        /// </summary>
        public Errors Display(string buffer)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Displaying text {0}", buffer);
            }

            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            Logger.Log.Debug("Clearing display.");
            if (!this.Writer(0x21, string.Empty))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            for (int j = 0; j < 6; j++)
            {
                this._Flags[j] = 0;
            }
            Logger.Log.Debug("Showing text.");
            if (!this.Writer(100, this.Maps2(buffer, 40)))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Sends command 45 with no data; once the reply parses it returns null without looking at
        /// the status bytes.
        /// </summary>
        public Errors CutPaper()
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(45, string.Empty))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if (this._Parse > 0)
            {
                try
                {
                    char ch = this._Parser[0];
                }
                catch
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null without contacting the device; the next three non-fiscal receipt members do
        /// the same.
        /// </summary>
        public Errors CloseNonFiscalReceipt()
        {
            return null;
        }

        public Errors PrintNonFiscalText(string buffer)
        {
            return null;
        }

        public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
        {
            return null;
        }

        public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
        {
            return null;
        }

        /// <summary>
        /// Sends command 0x6A with no data and maps status bit 0x20 of the reply to the usual
        /// error.
        /// </summary>
        public Errors Drawer()
        {
            Logger.Log.Info("Opening drawer.");
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x6a, string.Empty))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        public Errors Duplicate()
        {
            return null;
        }

        public Errors Finish(ArrayList finish)
        {
            return null;
        }

        /// <summary>
        /// Sends command 0x2B with the header number followed by the text, mapped and cut to 36
        /// chars with commas kept. Numbers above 9 return Errors(0), so the number is one digit; a
        /// null buffer sends the digit alone. Worked: Header(5, "AB") sends "5AB".
        /// </summary>
        public Errors Header(uint header, string buffer)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Setting header/footer line {0} to {1}", header, buffer);
            }
            if ((this._Port == IntPtr.Zero) || (header > 9))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x2b, header.ToString() + ((buffer == null) ? string.Empty : this.Maps(buffer, 0x24, false))))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Sends command 0x35 with no data; RegisterPayment uses the same id with descriptions,
        /// payment type and amount.
        /// </summary>
        public Errors RegisterCashPaymentTotal()
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x35, string.Empty))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Returns Errors(0x1F) without contacting the device.
        /// </summary>
        public Errors DeleteReceiptItem(bool last)
        {
            return new Errors(0x1f);
        }

        /// <summary>
        /// Sends 0x56 when opens.VoidReceipt is set and 0x38 otherwise, and on a clear status bit
        /// 0x20 reads two four-digit counters from the reply into All and Receipt.
        /// </summary>
        public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
        {
            Logger.Log.Info(opens.VoidReceipt ? "Closing fiscal receipt [void]." : "Closing fiscal receipt.");
            if ((this._Port == IntPtr.Zero) || (opens == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(opens.VoidReceipt ? ((byte)0x56) : ((byte)0x38), string.Empty))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            // Chars 0–3 and 5–8 are read as decimal digits, with char 4 skipped. Worked: a reply
            // "0012,0345" gives All 12 and Receipt 345.
            opens.All = (((((this._Parser[0] - '0') * 0x3e8) + ((this._Parser[1] - '0') * 100)) + ((this._Parser[2] - '0') * 10)) + (this._Parser[3] - '0'));
            opens.Receipt = (((((this._Parser[5] - '0') * 0x3e8) + ((this._Parser[6] - '0') * 100)) + ((this._Parser[7] - '0') * 10)) + (this._Parser[8] - '0'));
            return null;
        }

        /// <summary>
        /// Opens a receipt with command 0x30 and data "ptr,password,1" from user, then reads the
        /// same two four-digit counters as CloseFiscalReceipt. For a void receipt it returns null
        /// at once; OpenVoidFiscalReceipt sends command 0x55 for that case.
        /// </summary>
        public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            // Past this return VoidReceipt is false, so the choices below resolve to the non-void
            // log text and command 0x30.
            if (statistics.VoidReceipt)
            {
                return null;
            }
            Logger.Log.Info(statistics.VoidReceipt ? "Opening fiscal receipt [void]." : "Opening fiscal receipt.");
            if (((this._Port == IntPtr.Zero) || (statistics == null)) || ((user == null) || (user.Password == null)))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(statistics.VoidReceipt ? ((byte)0x55) : ((byte)0x30), user.Ptr.ToString() + "," + user.Password + "," + "1"))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            statistics.All = (((((this._Parser[0] - '0') * 0x3e8) + ((this._Parser[1] - '0') * 100)) + ((this._Parser[2] - '0') * 10)) + (this._Parser[3] - '0'));
            statistics.Receipt = (((((this._Parser[5] - '0') * 0x3e8) + ((this._Parser[6] - '0') * 100)) + ((this._Parser[7] - '0') * 10)) + (this._Parser[8] - '0'));
            return null;
        }

        /// <summary>
        /// Sends command 0x35 with one payment record: optional descriptions from
        /// AdditionalInfoNonFiscalTextList, a tab, the payment type as a char, a sign and the
        /// amount. Returns Errors(0) without sending when no port is open or amount is zero or
        /// negative.
        /// </summary>
        public Errors RegisterPayment(Payment payment, decimal amount)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Registering payment {0}, amount = {1}", payment.Fiscal, amount);
            }

            if ((this._Port == IntPtr.Zero) || (amount <= 0))
            {
                return new Errors(0);
            }            
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }

            string desc1 = "";
            char ch_delimiter = (char)10;
            string desc2 = "";
            char tab_delimiter = (char)9;

            // The char is the numeric value of the PaymentType after LocalModelConverter, so a
            // Cheque is sent with Credit's value.
            char paymentType = (char)this.LocalModelConverter(payment.Fiscal);
            // Amounts of zero or less returned above, so this sign is "+".
            string sign = amount >= 0 ? "+" : "-";
            string amountStr = amount.ToString(Digits.Neutral);

            if (this.additionalInfoNonFiscalTextList != null)
            {
                if (this.additionalInfoNonFiscalTextList.Count > 0)
                {
                    // Entries 0 and 2 are read, entry 2 only when the list has it.
                    // Both texts are cut to 32 chars with commas turned into dots.
                    string desc1Raw = this.additionalInfoNonFiscalTextList[0];
                    desc1 = this.Maps(desc1Raw, 32,true);

                    string desc2Raw = this.additionalInfoNonFiscalTextList.Count > 2 ? this.additionalInfoNonFiscalTextList[2] : string.Empty;
                    desc2 = this.Maps(desc2Raw, 32,true);                                                                           
                }
            }            
            // Layout: desc1, then a newline and desc2 only when desc2 is non-empty, then tab, type
            // char, sign and amount. Worked with desc1 "Thanks", no desc2 and amount 25: "Thanks",
            // tab, type char, "+25"; a null or empty list leaves just tab, type char and "+25".
            string m1 = String.Format("{0}" + (desc2 == string.Empty ? "" : ("" + ch_delimiter + "{1}")) + tab_delimiter + "{2}" + sign + "{3}", desc1, desc2, paymentType, amountStr);



            if (!this.Writer(0x35, m1))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Sends Cheque payments as Credit and leaves every other type unchanged.
        /// </summary>
        private PaymentType LocalModelConverter(PaymentType input)
        {
            if (input == PaymentType.Cheque)
            {
                return PaymentType.Credit; 
            }
            return input;
        }


        /// <summary>
        /// Registers one item in two exchanges, command 0x33 with data "00" and then command 0x34
        /// with the item text, each rejected when its status bit 0x20 is set. The quantity sent is
        /// 1 and the price comes from tradeItem.Price.
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            int i;
            for (i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }

            string NaplataKarticomIliChekom = "0";
            string TipKartice = "0";
            // The two "0" strings join to the data "00"; a failure in this first exchange stops
            // before the item is sent.
            string content = NaplataKarticomIliChekom + TipKartice;

            if (!this.Writer(0x33, content))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Registering receipt item PLU = {0}, price = {1}", tradeItem.Ptr, tradeItem.Price);
            }

            string operation0 = "+";
            decimal count = 1;

            if (this._Port != IntPtr.Zero)
            {
                if (tradeItem == null)
                {
                    return new Errors(0);
                }
            }
            for (i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }

            // Item text: IdItem, newline, name trimmed at the end and mapped to 20 chars with
            // commas as dots, tab, ItemTagFiscal, tariff char, "+", price, "*" and count.
            string param0 = tradeItem.IdItem + "\n" + this.Maps(tradeItem.Name.TrimEnd(), 20, true);
            char ch0 = '\t';
            string fiscalTag = tradeItem.ItemTagFiscal;
            char ch1 = this.Tariffs(tradeItem.Tariff);
            string param1 = tradeItem.Price.ToString(Digits.Neutral);
            string param2 = "*" + count.ToString(Digits.Neutral);
            // Worked: IdItem "17", Name "Milk", empty ItemTagFiscal, Tariff 2 and Price 1.5 give
            // "17", newline, "Milk", tab, char 0xC1 and then "+1.5*1". A Tariff outside 1–9 puts
            // char 0 in the text.
            string parameter1 = string.Format(param0 + ch0 + fiscalTag + ch1 + operation0 + param1 + param2, new object[0]);

            if (!this.Writer(0x34, parameter1))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;            
        }

        /// <summary>
        /// Same two exchanges as the three-argument overload, except that quantity follows "*" and
        /// the name is not trimmed; a negative quantity returns null without sending anything.
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
        {
            if (quantity < 0)
            {
                return null;
            }
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }

            int i;
            for (i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }

            string NaplataKarticomIliChekom = "0";
            string TipKartice = "0";
            string content = NaplataKarticomIliChekom + TipKartice;

            if (!this.Writer(0x33, content))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Registering receipt item PLU = {0}, price = {1}", tradeItem.Ptr, tradeItem.Price);
            }

            TradeItem checkedTradeItem = new TradeItem();
            this.GetTradeItem(checkedTradeItem, tradeItem.Ptr);
            Logger.Log.DebugFormat("Trade item has been checked with the printer successfully. Proceeding with registering receipt item.");

            string operation0 = "+";

            if (this._Port != IntPtr.Zero)
            {
                if (tradeItem == null)
                {
                    return new Errors(0);
                }
            }

            for (i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }

            string param0 = tradeItem.IdItem + "\n" + this.Maps(tradeItem.Name, 20, true);
            char ch0 = '\t';
            string fiscalTag = tradeItem.ItemTagFiscal;
            char ch1 = this.Tariffs(tradeItem.Tariff);
            string param1 = tradeItem.Price.ToString(Digits.Neutral);
            string param2 = "*" + quantity.ToString(Digits.Neutral);
            string parameter1 = string.Format(param0 + ch0 + fiscalTag + ch1 + operation0 + param1 + param2, new object[0]);

            if (!this.Writer(0x34, parameter1))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }

            return null;
        }

        /// <summary>
        /// Sends command 0x4C with "T" and reads up to four comma fields from any non-empty reply
        /// without checking status bit 0x20. An empty reply gives the status-based error and a
        /// parse failure 0x19.
        /// </summary>
        public Errors GetFiscalTransactionState(FiscalTransactionState state)
        {
            Logger.Log.Info("Getting fiscal transaction state.");
            if ((this._Port == IntPtr.Zero) || (state == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x4c, "T"))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if (this._Parse > 0)
            {
                try
                {
                    string reply = new string(this._Parser, 0, (int)this._Parse);
                    string[] fields = reply.Split(new char[] { ',' });
                    // Worked: "1,3,1250,2000" gives Open true, Records 3, Amount 12.50 and Tender
                    // 20.00; with only three fields Tender is 0.
                    state.Open = fields[0][0] == '1';
                    state.Records = int.Parse(fields[1]);
                    state.Amount = decimal.Parse(fields[2], Digits.Neutral) / 100M;
                    state.Tender = (fields.Length > 3) ? (decimal.Parse(fields[3], Digits.Neutral) / 100M) : 0M;
                    return null;
                }
                catch
                {
                    // ignored
                }
                return new Errors(0x19);
            }
            return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
        }

        public Errors DeleteTradeItem(int ptr)
        {
            return null;
        }

        public Errors DeleteTradeItemAll()
        {
            return null;
        }

        /// <summary>
        /// Returns null without contacting the device and leaves tradeItem as it is; CheckTradeItem
        /// and the four-argument RegisterReceiptItem call it.
        /// </summary>
        public Errors GetTradeItem(TradeItem tradeItem, int ptr)
        {
            return null;
        }

        public Errors SetTradeItem(TradeItem tradeItem, bool names)
        {
            return null;
        }

        /// <summary>
        /// Fills tradeItem from the device: sends command 0x6B with "F" and copies Ptr, Tariff,
        /// Price and Name from fields 1, 2, 3 and 5. Returns Errors(0x17) when the reply starts
        /// with 'F' or 'N', 0x19 when a field cannot be parsed, and the status-based error on an
        /// empty reply.
        /// </summary>
        public Errors SetTradeItem(TradeItem tradeItem)
        {
            if ((this._Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x6b, "F"))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if (this._Parse > 0)
            {
                if ((this._Parser[0] == 'F') || (this._Parser[0] == 'N'))
                {
                    return new Errors(0x17);
                }
                try
                {
                    string reply = new string(this._Parser, 0, (int)this._Parse);
                    string[] fields = reply.Split(new char[] { ',' });
                    tradeItem.Ptr = int.Parse(fields[1], Digits.Neutral);
                    tradeItem.Name = this.Maps(fields[5]);
                    tradeItem.Price = decimal.Parse(fields[3], Digits.Neutral);
                    // The first char of field 2 goes through Tariffs(char), so an unknown letter
                    // gives Tariff 0.
                    tradeItem.Tariff = this.Tariffs(fields[2][0]);
                    return null;


                }
                catch
                {
                    // ignored
                }
                return new Errors(0x19);
            }
            return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
        }

        public Errors SetTradeItem(ref List<object> records, byte id, string content)
        {
            return null;
        }

        /// <summary>
        /// Reads the stored item through GetTradeItem. On success it reports a differing tariff
        /// through tariff and calls UpdateTradeItem when the price differs; on Errors with Ptr
        /// 0x17, the code SetTradeItem(TradeItem) returns for an 'F' or 'N' reply, it calls
        /// SetTradeItem(tradeItem, names); other errors pass through.
        /// </summary>
        public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Checking trade item, ptr = {0}", tradeItem.Ptr);
            }

            if ((this._Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(0);
            }
            TradeItem item = new TradeItem();
            Errors errors = this.GetTradeItem(item, tradeItem.Ptr);
            if (errors == null)
            {
                // tariff is written only when the two differ; otherwise the caller's value stays.
                if (tradeItem.Tariff != item.Tariff)
                {
                    tariff = item.Tariff;
                }

                if (tradeItem.Price != item.Price)
                {
                    return this.UpdateTradeItem(tradeItem, tradeItem.Price);
                }
                return null;
            }
            if (errors.Ptr == 0x17)
            {
                return this.SetTradeItem(tradeItem, names);
            }
            return errors;
        }

        public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
        {
            return null;
        }

        /// <summary>
        /// Sends command 0x6B with "I" and reads Name, Capacity and Count from the first three
        /// integer fields of a non-empty reply.
        /// </summary>
        public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
        {
            if ((this._Port == IntPtr.Zero) || (tradeItems == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x6b, "I"))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if (this._Parse > 0)
            {
                try
                {
                    string reply = new string(this._Parser, 0, (int)this._Parse);
                    string[] fields = reply.Split(new char[] { ',' });
                    tradeItems.Name = int.Parse(fields[0], Digits.Neutral);
                    tradeItems.Capacity = int.Parse(fields[1], Digits.Neutral);
                    tradeItems.Count = int.Parse(fields[2], Digits.Neutral);
                    return null;
                }
                catch
                {
                    // ignored
                }
                return new Errors(0x19);
            }
            return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
        }

        /// <summary>
        /// Sends command 0x47 with no data and maps status bit 0x20 of the reply to the usual
        /// error.
        /// </summary>
        public Errors PrintDiagnosticReport()
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x47, string.Empty))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Sends command 0x6F with "1" when all is set and "0" otherwise.
        /// </summary>
        public Errors PrintTradeItemsReport(bool all)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x6f, all ? "1" : "0"))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Rejects a start later than stop with Errors(0x28) before any exchange, then sends
        /// command 0x4F with both dates.
        /// </summary>
        public Errors PrintPeriodicReport(DateTime start, DateTime stop)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            if (start > stop)
            {
                return new Errors(0x28);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            // Each date becomes two-digit day, month and year with no separators, the two joined
            // by a comma; the time of day is dropped.
            if (!this.Writer(0x4f, start.ToString("ddMMyy") + "," + stop.ToString("ddMMyy")))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Sends command 0x45, the id PrintZReport uses, with a different argument and no fields
        /// read back.
        /// </summary>
        public Errors PrintXReport(bool partial)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            // partial sends "2" and a full report sends "3".
            if (!this.Writer(0x45, partial ? "2" : "3"))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Sends command 0x45 with "1", the request PrintZReportLogged also sends, without reading
        /// any fields from the reply.
        /// </summary>
        public Errors PrintZReport()
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }

            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x45, "1"))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Opens COM port port.PortNumber and configures it, returning null on success. Returns
        /// Errors(20) when already started or when a Win32 step fails, closing the handle and
        /// resetting _Port then; a null port or a number below 1 or above
        /// SerialPortCommunicatorUtil.ComPortMaxValue gives Errors(0).
        /// </summary>
        public Errors Start(Serials.Port port)
        {
            if (this.Started)
            {
                return new Errors(20);
            }
            if (((port == null) || (port.PortNumber < 1)) || (port.PortNumber > SerialPortCommunicatorUtil.ComPortMaxValue))
            {
                return new Errors(0);
            }

            // Read and write access, no sharing, open existing, and FILE_FLAG_OVERLAPPED
            // (0x40000000), which the overlapped ReadFile and WriteFile calls in Read and Write
            // need.
            this._Port = Serials.CreateFile("\\\\.\\COM" + port.PortNumber, 0xc0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);


            // -1 is INVALID_HANDLE_VALUE, what CreateFile returns when the port cannot be opened.
            if (this._Port.ToInt32() != -1)
            {
                // Requests 1024-byte input and output driver queues; the result is not checked.
                Serials.SetupComm(this._Port, 0x400, 0x400);
                Serials.DCB lpDCB = new Serials.DCB();
                lpDCB.DCBlength = (uint)Marshal.SizeOf(lpDCB);

                if (Serials.GetCommState(this._Port, ref lpDCB))
                {
                    // Baud rate from port, no parity, 8 data bits and one stop bit; the mask
                    // clears selected bits of the DCB bit fields and keeps the rest as
                    // GetCommState read them.
                    lpDCB.BaudRate = port.BaudRate;
                    lpDCB.Parity = 0;
                    lpDCB.ByteSize = 8;
                    lpDCB.StopBits = 0;
                    lpDCB.fBitFields &= 0xffffcf83;

                    if (Serials.SetCommState(this._Port, ref lpDCB))
                    {
                        // A gap over 100 ms between bytes or 10 s in total ends a read; a write is
                        // allowed 100 ms per byte plus 10 s.
                        Serials.COMMTIMEOUTS lpCommTimeouts = new Serials.COMMTIMEOUTS
                        {
                            ReadIntervalTimeout = 100,
                            ReadTotalTimeoutConstant = 10000,
                            WriteTotalTimeoutMultiplier = 100,
                            WriteTotalTimeoutConstant = 10000
                        };

                        if (Serials.SetCommTimeouts(this._Port, ref lpCommTimeouts))
                        {
                            return null;
                        }
                    }
                }
                // Reached when GetCommState, SetCommState or SetCommTimeouts fails.
                Serials.CloseHandle(this._Port);
            }
            this._Port = IntPtr.Zero;
            return new Errors(20);
        }

        /// <summary>
        /// Sends command 0x4A with no data; besides the result, the refreshed _Flags feed
        /// Fiscalized, HasDocument and HasReceipt.
        /// </summary>
        public Errors Status()
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x4a, string.Empty))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Closes the handle and resets _Port, so Started becomes false; nothing happens when not
        /// started.
        /// </summary>
        public void Stop()
        {
            if (this.Started)
            {
                Serials.CloseHandle(this._Port);
                this._Port = IntPtr.Zero;
            }
        }

        public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
        {
            return tradeItemFiscal;
        }

        /// <summary>
        /// Sends command 0x53 with no data and, when status bit 0x20 is clear, fills tariffs.Used
        /// from the chars of field 3 and tariffs.Tariff from fields 4 onward, one per entry of
        /// tariffs.Tariff.
        /// </summary>
        public Errors Tariffs(Tariffs tariffs)
        {
            if ((this._Port == IntPtr.Zero) || (tariffs == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x53, string.Empty))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            try
            {
                string reply = new string(this._Parser, 0, (int)this._Parse);
                string[] fields = reply.Split(new char[] { ',' });
                for (int j = 0; j < tariffs.Tariff.Length; j++)
                {
                    try
                    {
                        // Each entry is parsed in its own try, so a short reply leaves the
                        // remaining entries unchanged and still returns null. Worked: field 3
                        // "110" marks entries 0 and 1 used and entry 2 unused.
                        tariffs.Used[j] = fields[3][j] == '1';
                        tariffs.Tariff[j] = decimal.Parse(fields[j + 4], Digits.Neutral);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                return null;
            }
            catch
            {
                // ignored
            }
            return new Errors(0x19);
        }

        /// <summary>
        /// Writes the local clock with command 0x3D, then reads it back with command 0x3E, without
        /// checking status bits. A non-empty read-back is returned as an Errors carrying
        /// Strings.List[0x2F9] and the device time, so that path gives a non-null result; null
        /// comes only from an empty read-back, and 0x19 from a parse failure.
        /// </summary>
        public Errors SetTime()
        {
            try
            {
                if (this._Port == IntPtr.Zero)
                {
                    return new Errors(0);
                }
                int index;
                for (index = 0; index < 6; index++)
                {
                    this._Flags[index] = 0;
                }
                DateTime now = DateTime.Now;
                // The 17-char layout dd-MM-yy HH:mm:ss is the one parsed back below.
                string nowText = now.ToString("dd-MM-yy HH:mm:ss");

                if (!this.Writer(0x3d, nowText))
                {
                    return new Errors(0x19);
                }
                if (!this.Reader())
                {
                    return new Errors(0x1b);
                }
                if (!this.Parser())
                {
                    return new Errors(0x19);
                }
                if (this._Port == IntPtr.Zero)
                {
                    return new Errors(0);
                }
                int j;
                for (j = 0; j < 6; j++)
                {
                    this._Flags[j] = 0;
                }
                if (!this.Writer(0x3e, string.Empty))
                {
                    return new Errors(0x19);
                }
                if (!this.Reader())
                {
                    return new Errors(0x1b);
                }
                if (!this.Parser())
                {
                    return new Errors(0x19);
                }
                if (this._Parse > 0)
                {
                    string reply = new string(this._Parser, 0, (int)this._Parse);
                    // Two-digit fields at offsets 0, 3, 6, 9 and 12 give day, month, year (2000
                    // plus yy), hour and minute; seconds at offset 15 are read only when the reply
                    // is longer than 16 chars.
                    DateTime time = new DateTime(0x7d0 + int.Parse(reply.Substring(6, 2)), int.Parse(reply.Substring(3, 2)), int.Parse(reply.Substring(0, 2)), int.Parse(reply.Substring(9, 2)), int.Parse(reply.Substring(12, 2)), (reply.Length > 0x10) ? int.Parse(reply.Substring(15, 2)) : 0);
                    return new Errors(Strings.List[0x2f9] + ": " + time.ToString());
                }
                return null;
            }
            catch
            {
                // ignored
            }
            return new Errors(0x19);
        }

        /// <summary>
        /// Sends command 0x3C with "0" when back is set and "1" otherwise, and maps status bit 0x20
        /// to the usual error.
        /// </summary>
        public Errors Time(bool back)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x3c, back ? "0" : "1"))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Returns the raw 0x3E reply text in date, unparsed; an empty reply gives the status-based
        /// error.
        /// </summary>
        public Errors Time(ref string date)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x3e, string.Empty))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if (this._Parse > 0)
            {
                date = new string(this._Parser, 0, (int)this._Parse);
                return null;
            }
            return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
        }

        /// <summary>
        /// Reads the device clock with command 0x3E into date and compares it with local time to
        /// the minute. Returns null when they match, an Errors text with both times when they
        /// differ, 0x19 when the reply cannot be parsed, and the status-based error on an empty
        /// reply. date is set before the comparison, so it holds the device time on a mismatch too.
        /// </summary>
        public Errors Time(ref DateTime date)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x3e, string.Empty))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if (this._Parse > 0)
            {
                try
                {
                    string reply = new string(this._Parser, 0, (int)this._Parse);
                    // Seconds are set to 0, matching the minute-level local time built next.
                    date = new DateTime(0x7d0 + int.Parse(reply.Substring(6, 2)), int.Parse(reply.Substring(3, 2)), int.Parse(reply.Substring(0, 2)), int.Parse(reply.Substring(9, 2)), int.Parse(reply.Substring(12, 2)), 0);
                    DateTime now = DateTime.Now;
                    // Formatting and reparsing local time drops seconds and milliseconds, so
                    // 14:05:59 locally counts as equal to a device time of 14:05.
                    string tillTime = now.ToString("dd-MM-yy HH:mm");
                    now = new DateTime(0x7d0 + int.Parse(tillTime.Substring(6, 2)), int.Parse(tillTime.Substring(3, 2)), int.Parse(tillTime.Substring(0, 2)), int.Parse(tillTime.Substring(9, 2)), int.Parse(tillTime.Substring(12, 2)), 0);
                    if (date != now)
                    {
                        return new Errors(Strings.List[0x2f8] + "\n" + Strings.List[0x2f9] + ": " + date.ToString() + "\n" + Strings.List[0x2fa] + ": " + now.ToString());
                    }
                    return null;
                }
                catch
                {
                    // ignored
                }
                return new Errors(0x19);
            }
            return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
        }

        public Errors CheckServer(string parameter)
        {
            return null;
        }

        /// <summary>
        /// Sends command 0x66 with "ptr,password,name" taken from User, the name mapped and cut to
        /// 24 chars with commas as dots. On a clear status bit 0x20 it stores the unmapped, uncut
        /// name in User.Name.
        /// </summary>
        public Errors SetOperatorName(string name)
        {
            if ((this._Port == IntPtr.Zero) || (name == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x66, string.Format("{0},{1},{2}", this.User.Ptr, this.User.Password, this.Maps(name, 0x18, true))))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            this.User.Name = name;
            return null;
        }
        
        public decimal CalculateItemAmount(SaleItem item)
        {
            return this.amountCalculator.CalculateAmount(item);
        }

        public decimal CalculateItemPrice(SaleItem item)
        {
            return amountCalculator.CalculatePrice(item);
        }


        public void EnablePercentualDiscount(bool enable)
        {
            
        }
        

        public event CancelEventHandler LoopEvent;

        private void OnLoopEvent(CancelEventArgs e)
        {
            if (this.LoopEvent != null)
            {
                this.LoopEvent(this, e);
            }
        }

        public event CancelEventHandler WaitChanged;

        private void OnWaitChanged(CancelEventArgs e)
        {
            if (this.WaitChanged != null)
            {
                this.WaitChanged(this, e);
            }
        }

        public int Capacity { get { return 0xfdff; } }

        public decimal FaultLimit { get { return 5M; } }

        public bool FinishAll { get { return false; } }

        public bool FlagBacks { get { return true; } }

        public bool FlagCancel { get { return false; } }

        public bool FlagDetect { get { return true; } }

        public bool FlagDuplicate { get { return false; } }

        public bool FlagPaidFault { get { return true; } }

        public int FlagPaidReprintDisplay { get { return 0x177; } }

        public bool FlagSkipOff { get { return false; } }

        public bool FlagTimeAdjust { get { return false; } }

        public bool FlagTimeAdjustOne { get { return false; } }

        public bool FlagZeroPrint { get { return true; } }

        /// <summary>
        /// Fiscalized, HasDocument and HasReceipt read _Flags as the last exchange left it: bit
        /// 0x08 of byte 5, bit 0x20 of byte 2 and bit 0x08 of byte 2.
        /// </summary>
        public bool Fiscalized { get { return (this._Flags[5] & 8) != 0; } }

        public bool HasDocument { get { return (this._Flags[2] & 0x20) != 0; } }

        public bool HasReceipt { get { return (this._Flags[2] & 8) != 0; } }

        public uint Line1 { get { return 6; } }

        public uint Line2 { get { return 9; } }

        public uint LinePtr { get { return 5; } }

        public uint LineUser { get { return 7; } }

        public bool PaidBorder { get { return false; } }

        public int PaidHeader { get { return 8; } }

        public bool PaidPartner { get { return false; } }

        public bool RaiseLoop { get { return false; } }

        public bool RaiseWait { get { return false; } }

        /// <summary>
        /// True between a successful Start and Stop; the commands test the same _Port field.
        /// </summary>
        public bool Started { get { return (this._Port != IntPtr.Zero); } }

        public bool StatusOnRecord { get { return false; } }

        public int TariffLimit { get { return 9; } }

        public User User { get { return this._User; } }
        public bool ChangeablePrice
        {
            get
            {
                return true;
            }
        }
        public bool UseDiscount
        {
            get
            {
                return this.useDiscount;
            }
            set
            {
                this.useDiscount = value;
            }
        }
        public FiscalItemDiscountDisplay FiscalItemDiscountDisplay
        {
            get
            {
                return this.fiscalItemDiscountDisplay;                
            }
            set
            {
                this.fiscalItemDiscountDisplay = value;
            }
        }

        /// <summary>
        /// Card payments report no cashback; every other type reports it.
        /// </summary>
        public bool IsCashbackEnabled(PaymentType type)
        {
            if (type == PaymentType.Card)
                return false;
            
            return true;
        }

        public bool RoundTotalOnPayment { get { return true; } }

        public bool NotCloseBillInstitutionOnFiscal { get { return true; } }
        
        public bool NoVoidItemOnFiscal { get { return true; } }

        public override int PaperWidth { get { return this.paperwidth; } }



        public bool SetTimeSynchronizeWithPOS
        {
            get { return true; }
        }

        public bool FlagNonFiscalReceiptAllowed
        {
            get { return false; }
        }

        /// <summary>
        /// RegisterPayment reads entries 0 and 2 of this list; a null or empty list sends no
        /// descriptions.
        /// </summary>
        IList<string> additionalInfoNonFiscalTextList = new List<string>();
        public IList<string> AdditionalInfoNonFiscalTextList
        {
            get
            {
                return additionalInfoNonFiscalTextList;
            }
            set
            {
                additionalInfoNonFiscalTextList = value;
            }
        }

        public bool OnLineFiscalization
        {
            get { return false; }
        }

        /// <summary>
        /// Sets headers 5, 7 and 6, ignoring their results, then opens a void receipt with command
        /// 0x55 and data "ptr,password,1" and reads the two four-digit counters like
        /// OpenFiscalReceipt. The header calls run before the port check, so with no port each
        /// returns Errors(0) unseen.
        /// </summary>
        public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            // Header number 5 gets Strings.List[54]; numbers 7 and 6 get empty text, so their
            // commands carry just the digit.
            this.Header(5, Strings.List[54]);
            this.Header(7, "");
            this.Header(6, "");

            Logger.Log.Info("Opening fiscal receipt [void].");
            if ((this._Port == IntPtr.Zero) || (statistics == null) || ((user == null) || (user.Password == null)))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x55, user.Ptr.ToString() + "," + user.Password + "," + "1"))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            statistics.All = (((((this._Parser[0] - '0') * 0x3e8) + ((this._Parser[1] - '0') * 100)) + ((this._Parser[2] - '0') * 10)) + (this._Parser[3] - '0'));
            statistics.Receipt = (((((this._Parser[5] - '0') * 0x3e8) + ((this._Parser[6] - '0') * 100)) + ((this._Parser[7] - '0') * 10)) + (this._Parser[8] - '0'));
            return null;           
        }

        /// <summary>
        /// Sends one item with command 0x34, as RegisterReceiptItem does but without the 0x33
        /// exchange: IdItem cut to 8 chars, a space instead of a newline, the name, tab,
        /// ItemTagFiscal, tariff char from TariffFiscal, "+", PriceOff, "*" and Count.
        /// </summary>
        public Errors RegisterVoidReceiptItem(Back tradeItem)
        {
            char ch0 = '\t';
            string param0 = string.Empty;
            string itemText = string.Empty;

            string operation0 = "+";

            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }

            int i;
            for (i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Registering receipt on backs (VOID) item id = {0}, price = {1}", tradeItem.Ptr, tradeItem.PriceOff);
            }

            // Worked: IdItem "1234567890" and Name "Milk " give "12345678 Milk"; ids of 8 chars or
            // fewer pass whole.
            itemText = ((tradeItem.IdItem.Length > 8) ? tradeItem.IdItem.Substring(0, 8) : tradeItem.IdItem) + " " + this.Maps(tradeItem.Name.TrimEnd(), 20, true);
            string fiscalTag = tradeItem.ItemTagFiscal;
            char ch1 = this.Tariffs((byte)tradeItem.TariffFiscal);
            string price = tradeItem.PriceOff.ToString(Digits.Neutral);
            string count = "*" + tradeItem.Count.ToString(Digits.Neutral);            
            param0 = string.Format(itemText + ch0 + fiscalTag +  ch1 + operation0 + price + count, new object[0]);           

            if (!this.Writer(0x34, param0))
            {
                return new Errors(0x19);
            }
            if (!this.Reader())
            {
                return new Errors(0x1b);
            }
            if (!this.Parser())
            {
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors(((this._Flags[2] & 1) != 0) ? 30 : 0x1f);
            }
            return null;
        }

        public event OnMessageReceivedHandler OnMessageReceived;

        /// <summary>
        /// Returns null without contacting the device.
        /// </summary>
        public Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters)
        {
            return null;
        }
    }
}

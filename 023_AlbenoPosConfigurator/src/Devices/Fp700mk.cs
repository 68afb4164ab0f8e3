/*
 * Drives a fiscal printer over a serial port using a framed request/reply exchange. Start opens
 * and configures the COM port; each public command then clears _Flags, builds and sends a frame
 * with Writer, collects the reply byte by byte with Reader, and checks it and copies it apart with
 * Parser. The data goes to _Parser and the status bytes to _Flags, where the command and the
 * status properties read them. All exchanges share the same buffers, tag counter and port handle,
 * so only one command may be in progress at a time. The Maps and Tariffs overloads convert text
 * and tariff codes between .NET strings and the printer's single-byte characters.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using Albeno.Pos.Configurator.Formats;

namespace Albeno.Pos.Configurator.Devices
{
    /// <summary>
    /// Most commands return null on success or an Errors value. Errors(0) means no open port or a
    /// missing argument, 0x19 a failed send or a reply Parser rejected, 0x1b a failed or timed-out
    /// read. 0x1f or 30 is chosen by bit 0 of _Flags[2] when the reply reports an error.
    /// </summary>
    internal class Fp700mk : IFiscal
    {

        /// <summary>
        /// One-byte receive buffer: Read fills it with a single byte, and Reader inspects that byte
        /// before storing it in _Reader.
        /// </summary>
        private byte[] _Buffer = new byte[1];
        /// <summary>
        /// Signaled when an overlapped read completes; the constructor stores its handle in
        /// _OverlappedRead so that Read can wait on it with a timeout.
        /// </summary>
        private AutoResetEvent _EventRead = new AutoResetEvent(false);
        /// <summary>
        /// Signaled when an overlapped write completes; wired into _OverlappedWrite in the
        /// constructor and waited on by Write.
        /// </summary>
        private AutoResetEvent _EventWrite = new AutoResetEvent(false);
        /// <summary>
        /// Six status bytes copied from the last accepted reply. Every command zeroes them first,
        /// so after a failed exchange the status properties read as all bits clear.
        /// </summary>
        private byte[] _Flags = new byte[6];
        /// <summary>
        /// Number of data characters Parser copied into _Parser; zero when the reply had no data or
        /// was rejected.
        /// </summary>
        private UInt32 _Parse;
        /// <summary>
        /// Reply data area: 198 characters, which is the 215-byte _Reader minus the 17 framing
        /// bytes Parser strips.
        /// </summary>
        private char[] _Parser = new char[198];
        /// <summary>
        /// Count of bytes stored in _Reader for the current reply; Reader resets it to zero at
        /// start and after each resend.
        /// </summary>
        private UInt32 _Read;
        /// <summary>
        /// Raw reply bytes, start byte through terminator. Reader fails once more than 214 bytes
        /// arrive, so the 215-byte array never overflows.
        /// </summary>
        private byte[] _Reader = new byte[215];
        /// <summary>
        /// Port handle; IntPtr.Zero means not started, and every command checks it before touching
        /// the port.
        /// </summary>
        private IntPtr _Port = IntPtr.Zero;
        /// <summary>
        /// Single-element arrays, so each OVERLAPPED lives in a heap array that Serials.Pin
        /// receives and whose element zero is passed by reference to the read and write calls.
        /// </summary>
        private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
        private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
        /// <summary>
        /// Sequence tag placed in byte 2 of each request and matched against byte 2 of the reply.
        /// Starting at 127 makes the first Writer call wrap to 32, so tags cycle through 32..127.
        /// </summary>
        private byte _Tag = (byte)127;
        private User _User = new User((UInt32)4, String.Empty, "0000");
        /// <summary>
        /// Length of the frame currently in _Writer, set by Writer and used by Write as the byte
        /// count to send and to confirm.
        /// </summary>
        private UInt32 _Write;
        /// <summary>
        /// Request frame buffer. Writer accepts only frames shorter than 214 bytes, so at most 213
        /// bytes are used, which is 203 content characters plus 10 framing bytes.
        /// </summary>
        public byte[] _Writer = new byte[213];

        /// <summary>
        /// Binds each OVERLAPPED structure to its AutoResetEvent and hands the I/O buffers and
        /// structures to Serials.Pin once, before any port is opened.
        /// </summary>
        public Fp700mk() : base()
        {
            this._OverlappedRead[0].hEvent = this._EventRead.Handle;
            this._OverlappedWrite[0].hEvent = this._EventWrite.Handle;
            Serials.Pin(this._Buffer, this._Writer, this._OverlappedRead, this._OverlappedWrite);
        }

        /// <summary>
        /// Sends the local time to the printer, then reads the printer clock back and shows the
        /// value it reports in a message box. Both exchanges use the same check-port, clear-flags,
        /// write, read, parse sequence as the other commands.
        /// </summary>
        public Errors SetTime()
        {
            try
            {
                if (this._Port == IntPtr.Zero)
                {
                    return new Errors(0);
                }
                // Flags are cleared before each exchange so that a rejected reply cannot leave the
                // previous command's status bits behind.
                for (int i = 0; i < 6; i++)
                {
                    this._Flags[i] = 0;
                }
                DateTime now = DateTime.Now;
                // The time goes out as text such as "dd-MM-yy HH:mm:ss", 17 characters, with the
                // two-digit year the printer's reply also uses.
                string text = now.ToString("dd-MM-yy HH:mm:ss");
                if (!this.Writer(0x3d, text))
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
                // Second exchange: command 0x3e carries no content and is the same request Time
                // uses to read the printer clock.
                if (this._Port == IntPtr.Zero)
                {
                    return new Errors(0);
                }
                for (int j = 0; j < 6; j++)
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
                // An empty reply skips the message box and still returns success.
                if (this._Parse > 0)
                {
                    string reply = new string(this._Parser, 0, (int)this._Parse);
                    // Reply layout by position: day at 0-1, month at 3-4, two-digit year at 6-7
                    // (plus 2000, 0x7d0), hour at 9-10, minute at 12-13. Seconds at 15-16 are read
                    // only when the reply is longer than 16 characters, so a reply without seconds
                    // gives 0. A malformed reply throws and lands in the catch below.
                    now = new DateTime(0x7d0 + int.Parse(reply.Substring(6, 2)), int.Parse(reply.Substring(3, 2)), int.Parse(reply.Substring(0, 2)), int.Parse(reply.Substring(9, 2)), int.Parse(reply.Substring(12, 2)), (reply.Length > 0x10) ? int.Parse(reply.Substring(15, 2)) : 0);
                    MessageBox.Show("DateTime on printer set: " + now.ToString());
                }
                return null;
            }
            catch
            {
                return new Errors(0x19);
            }
        }

        /// <summary>
        /// Reads the printer clock into date and compares it, to the minute, with the local clock.
        /// Returns null when they match. When they differ, it returns an Errors carrying a question
        /// whether to resynchronize, which a caller can answer by calling SetTime.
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
            // With an empty reply, date is left unchanged and the flag-based error code at the end
            // is returned.
            if (this._Parse > 0)
            {
                try
                {
                    string reply = new string(this._Parser, 0, (int)this._Parse);
                    // Same positional parse as SetTime, except seconds are always set to 0 because
                    // only minutes are compared.
                    date = new DateTime(0x7d0 + int.Parse(reply.Substring(6, 2)), int.Parse(reply.Substring(3, 2)), int.Parse(reply.Substring(0, 2)), int.Parse(reply.Substring(9, 2)), int.Parse(reply.Substring(12, 2)), 0);
                    DateTime now = DateTime.Now;
                    // The local time is formatted and parsed back through the same positions,
                    // which drops seconds and fractions so that both sides compare at minute
                    // precision. Example: printer 14:30 and POS 14:30:59 are equal; printer 14:30
                    // and POS 14:31:00 are not.
                    string tillTime = now.ToString("dd-MM-yy HH:mm");
                    now = new DateTime(0x7d0 + int.Parse(tillTime.Substring(6, 2)), int.Parse(tillTime.Substring(3, 2)), int.Parse(tillTime.Substring(0, 2)), int.Parse(tillTime.Substring(9, 2)), int.Parse(tillTime.Substring(12, 2)), 0);
                    if (date == now)
                    {
                        return null;
                    }
                    return new Errors("DateTime difference between printer and POS. Do you want to synchronize printer datetime with POS?\nPrinter: " + date.ToString() + "\nPOS: " + now.ToString());
                }
                catch
                {
                    return new Errors(0x19);
                }
            }
            return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
        }

        /// <summary>
        /// Maps decodes printer text to Unicode. Printable ASCII passes through unchanged.
        /// 0xC0..0xD8 and 0xE0..0xF8 shift up by 0x350 into Cyrillic, so 0xC0 becomes U+0410. The
        /// listed bytes map to Latin and Serbian letters, and anything else becomes '?'. Null or
        /// empty input returns an empty string.
        /// </summary>
        private string Maps(string buffer)
        {
            string result = string.Empty;
            if ((buffer != null) && (buffer.Length > 0))
            {
                int code = 0;
                foreach (char chr in buffer)
                {
                    code = chr;
                    if ((code >= 0x20) && (code < 0x7f))
                    {
                        result = result + chr;
                        continue;
                    }
                    // Both ranges stop before the 0xD9 and 0xF9 boundaries; the bytes listed in
                    // the switch below, such as 0xDA..0xDE and 0xFA..0xFE, fall outside these
                    // ranges and are decoded by their own cases.
                    if (((code >= 0xc0) && (code < 0xd9)) || ((code >= 0xe0) && (code < 0xf9)))
                    {
                        result = result + ((char)(code + 0x350));
                        continue;
                    }
                    switch (code)
                    {
                        case 220:
                            {
                                result = result + 'Ć';
                                continue;
                            }
                        case 0xfc:
                            {
                                result = result + 'ć';
                                continue;
                            }
                        case 0xda:
                            {
                                result = result + 'Đ';
                                continue;
                            }
                        case 250:
                            {
                                result = result + 'đ';
                                continue;
                            }
                        case 0xdd:
                            {
                                result = result + 'Č';
                                continue;
                            }
                        case 0xfd:
                            {
                                result = result + 'č';
                                continue;
                            }
                        case 0xde:
                            {
                                result = result + 'Š';
                                continue;
                            }
                        case 0xfe:
                            {
                                result = result + 'š';
                                continue;
                            }
                        case 0xdb:
                            {
                                result = result + 'Ž';
                                continue;
                            }
                        case 0xfb:
                            {
                                result = result + 'ž';
                                continue;
                            }
                        case 0x80:
                            {
                                result = result + 'Ђ';
                                continue;
                            }
                        case 0xa3:
                            {
                                result = result + 'Ј';
                                continue;
                            }
                        case 0x8a:
                            {
                                result = result + 'Љ';
                                continue;
                            }
                        case 140:
                            {
                                result = result + 'Њ';
                                continue;
                            }
                        case 0x8e:
                            {
                                result = result + 'Ћ';
                                continue;
                            }
                        case 0x8f:
                            {
                                result = result + 'Џ';
                                continue;
                            }
                        case 0x90:
                            {
                                result = result + 'ђ';
                                continue;
                            }
                        case 0xbc:
                            {
                                result = result + 'ј';
                                continue;
                            }
                        case 0x9a:
                            {
                                result = result + 'љ';
                                continue;
                            }
                        case 0x9c:
                            {
                                result = result + 'њ';
                                continue;
                            }
                        case 0x9e:
                            {
                                result = result + 'ћ';
                                continue;
                            }
                        case 0x9f:
                            {
                                result = result + 'џ';
                                continue;
                            }
                    }
                    result = result + '?';
                }
            }
            return result;
        }

        /// <summary>
        /// Inverse of the one-argument Maps: it encodes Unicode text into the printer's single-byte
        /// characters before Writer copies each char into a byte. Cyrillic U+0410..U+0428 and
        /// U+0430..U+0448 shift down by 0x350, so U+0410 becomes 0xC0. Listed Latin and Serbian
        /// letters go to their byte values, and anything else becomes '?'. Null returns an empty
        /// string. A positive length truncates the encoded result; zero or a negative value keeps
        /// it whole.
        /// </summary>
        private string Maps(string buffer, int length, bool point)
        {
            string result = string.Empty;
            if (buffer != null)
            {
                // With point set, commas become dots before encoding. Record builds its content
                // with commas between fields, so a name cannot add a field of its own.
                if (point)
                {
                    buffer = buffer.Replace(",", ".");
                }
                if (buffer.Length > 0)
                {
                    int code = 0;
                    foreach (char chr in buffer)
                    {
                        code = chr;
                        if ((code >= 0x20) && (code < 0x7f))
                        {
                            result = result + chr;
                            continue;
                        }
                        // This step is needed because Writer stores each character with a plain
                        // byte cast, which keeps only the low 8 bits; unencoded Cyrillic would
                        // turn into unrelated bytes.
                        if (((code >= 0x410) && (code < 0x429)) || ((code >= 0x430) && (code < 0x449)))
                        {
                            result = result + ((char)(code - 0x350));
                            continue;
                        }
                        switch (code)
                        {
                            case 0x106:
                                {
                                    result = result + 'Ü';
                                    continue;
                                }
                            case 0x107:
                                {
                                    result = result + 'ü';
                                    continue;
                                }
                            case 0x10C:
                                {
                                    result = result + 'Ý';
                                    continue;
                                }
                            case 0x10D:
                                {
                                    result = result + 'ý';
                                    continue;
                                }
                            case 0x110:
                                {
                                    result = result + 'Ú';
                                    continue;
                                }
                            case 0x111:
                                {
                                    result = result + 'ú';
                                    continue;
                                }
                            case 0x160:
                                {
                                    result = result + 'Þ';
                                    continue;
                                }
                            case 0x161:
                                {
                                    result = result + 'þ';
                                    continue;
                                }
                            case 0x17D:
                                {
                                    result = result + 'Û';
                                    continue;
                                }
                            case 0x17E:
                                {
                                    result = result + 'û';
                                    continue;
                                }
                            case 0x402:
                                {
                                    result = result + '\x0080';
                                    continue;
                                }
                            case 0x408:
                                {
                                    result = result + '£';
                                    continue;
                                }
                            case 0x409:
                                {
                                    result = result + '\x008A';
                                    continue;
                                }
                            case 0x40a:
                                {
                                    result = result + '\x008C';
                                    continue;
                                }
                            case 0x40b:
                                {
                                    result = result + '\x008E';
                                    continue;
                                }
                            case 0x40f:
                                {
                                    result = result + '\x008F';
                                    continue;
                                }
                            case 0x452:
                                {
                                    result = result + '\x0090';
                                    continue;
                                }
                            case 0x458:
                                {
                                    result = result + '¼';
                                    continue;
                                }
                            case 0x459:
                                {
                                    result = result + '\x009A';
                                    continue;
                                }
                            case 0x45a:
                                {
                                    result = result + '\x009C';
                                    continue;
                                }
                            case 0x45b:
                                {
                                    result = result + '\x009E';
                                    continue;
                                }
                            case 0x45f:
                                {
                                    result = result + '\x009F';
                                    continue;
                                }
                        }
                        result = result + '?';
                    }
                    // Truncation counts encoded characters, which are one per input character, so
                    // 30 input characters with a length of 0x1e pass whole.
                    if ((length > 0) && (result.Length > length))
                    {
                        result = result.Substring(0, length);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Encodes like the three-argument Maps but without comma replacement, and turns the Latin
        /// letters with diacritics (Ć, Č, Đ, Š, Ž and their lowercase forms) into plain ASCII C, D,
        /// S, Z. The Cyrillic and Serbian Cyrillic mappings are the same. Null or empty input
        /// returns an empty string; a positive length truncates the result.
        /// </summary>
        private string Maps2(string buffer, int length)
        {
            string result = string.Empty;
            if ((buffer != null) && (buffer.Length > 0))
            {
                int code = 0;
                foreach (char chr in buffer)
                {
                    code = chr;
                    if ((code >= 0x20) && (code < 0x7f))
                    {
                        result = result + chr;
                        continue;
                    }
                    if (((code >= 0x410) && (code < 0x429)) || ((code >= 0x430) && (code < 0x449)))
                    {
                        result = result + ((char)(code - 0x350));
                        continue;
                    }
                    switch (code)
                    {
                        case 0x106:
                        case 0x10C:
                            {
                                result = result + 'C';
                                continue;
                            }
                        case 0x107:
                        case 0x10D:
                            {
                                result = result + 'c';
                                continue;
                            }
                        case 0x110:
                            {
                                result = result + 'D';
                                continue;
                            }
                        case 0x111:
                            {
                                result = result + 'd';
                                continue;
                            }
                        case 0x160:
                            {
                                result = result + 'S';
                                continue;
                            }
                        case 0x161:
                            {
                                result = result + 's';
                                continue;
                            }
                        case 0x17D:
                            {
                                result = result + 'Z';
                                continue;
                            }
                        case 0x17E:
                            {
                                result = result + 'z';
                                continue;
                            }
                        case 0x402:
                            {
                                result = result + '\x0080';
                                continue;
                            }
                        case 0x408:
                            {
                                result = result + '£';
                                continue;
                            }
                        case 0x409:
                            {
                                result = result + '\x008A';
                                continue;
                            }
                        case 0x40a:
                            {
                                result = result + '\x008C';
                                continue;
                            }
                        case 0x40b:
                            {
                                result = result + '\x008E';
                                continue;
                            }
                        case 0x40f:
                            {
                                result = result + '\x008F';
                                continue;
                            }
                        case 0x452:
                            {
                                result = result + '\x0090';
                                continue;
                            }
                        case 0x458:
                            {
                                result = result + '¼';
                                continue;
                            }
                        case 0x459:
                            {
                                result = result + '\x009A';
                                continue;
                            }
                        case 0x45a:
                            {
                                result = result + '\x009C';
                                continue;
                            }
                        case 0x45b:
                            {
                                result = result + '\x009E';
                                continue;
                            }
                        case 0x45f:
                            {
                                result = result + '\x009F';
                                continue;
                            }
                    }
                    result = result + '?';
                }
                if ((length > 0) && (result.Length > length))
                {
                    result = result.Substring(0, length);
                }
            }
            return result;
        }

        /// <summary>
        /// Accepts a reply in _Reader only when it is framed as expected and answers the request
        /// just sent. Byte 0 must be 1, bytes 2 and 3 must equal the tag and command of _Writer,
        /// and the reply must end with 4, six flag bytes, 5, four checksum bytes and 3. On success
        /// it fills _Flags and _Parser and returns true. On failure _Parse is 0 and _Flags keeps
        /// the zeros the caller wrote.
        /// </summary>
        private bool Parser()
        {
            this._Parse = 0;
            // Layout for L data bytes: positions 0..3 header, 4..3+L data, 4+L the value 4,
            // 5+L..10+L flags, 11+L the value 5, 12+L..15+L checksum, 16+L the terminator 3, so
            // _Read = 17+L. Example: L=4 gives _Read=21, with 4 at 8, 5 at 15, and 3 at 20. The
            // minimum of 17 bytes (more than 0x10) allows L=0. The checksum bytes are not
            // compared.
            if (((this._Read > 0x10) && (this._Reader[0] == 1)) && (((this._Reader[2] == this._Writer[2]) && (this._Reader[3] == this._Writer[3])) && (((this._Reader[this._Read - 13] == 4) && (this._Reader[this._Read - 6] == 5)) && (this._Reader[this._Read - 1] == 3))))
            {
                // The flags start at _Read-12, which is 5+L in the layout above.
                Array.Copy(_Reader, (this._Read - 12), _Flags, 0, 6);
                this._Parse = this._Read - 0x11;
                if (this._Parse > 0)
                {
                    Array.Copy(_Reader, 4, _Parser, 0, this._Parse);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads exactly one byte into _Buffer. If the read is left pending, it waits up to wait
        /// milliseconds on _EventRead and cancels the I/O on timeout. It then collects the result
        /// without blocking, so a timed-out or cancelled read reports fewer than 1 byte and returns
        /// false.
        /// </summary>
        private bool Read(int wait)
        {
            uint dword = 0;
            if (!Serials.ReadFile(this._Port, _Buffer, 1, ref dword, ref this._OverlappedRead[0]))
            {
                int lastWin32Error = Marshal.GetLastWin32Error();
                if (lastWin32Error == Serials.ERROR_IO_PENDING)
                {
                    if (!this._EventRead.WaitOne(wait, false)) Serials.CancelIo(this._Port);
                    Serials.GetOverlappedResult(this._Port, ref this._OverlappedRead[0], ref dword, false);
                    return dword == 1;
                }
                return false;
            }
            return dword == 1;
        }

        /// <summary>
        /// Collects one reply frame into _Reader, waiting up to 11000 ms (0x2af8) for each byte.
        /// The byte 3 ends the frame and is stored. 0x16 bytes are skipped, and 0x15 triggers a
        /// resend of the frame still in _Writer and restarts collection. A third 0x15, a failed
        /// resend, a read timeout or more than 214 stored bytes return false.
        /// </summary>
        private bool Reader()
        {
            byte naks = 0;
            this._Read = 0;
            while (true)
            {
                if (!this.Read(0x2af8))
                {
                    return false;
                }
                switch (_Buffer[0])
                {
                    case 3:
                        {
                            _Reader[_Read++] = 3;
                            return true;
                        }
                    case 0x15:
                        {
                            // naks counts every 0x15 in this call: the first two cause a resend,
                            // and the third gives up, so a request is sent at most three times.
                            naks++;
                            if ((naks >= 3) || !this.Write(0x2af8))
                            {
                                return false;
                            }
                            // Bytes received before the 0x15 are discarded so that the reply to
                            // the resent frame starts at _Reader[0].
                            this._Read = 0;
                            break;
                        }
                    case 0x16:
                        {
                            break;
                        }
                    default:
                        {
                            _Reader[_Read++] = _Buffer[0];
                            if (_Read > 214)
                            {
                                return false;
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Converts a tariff character from a record reply into a tariff number 1..9; any unlisted
        /// character gives 0. It is the reverse of Tariffs(byte), so 0xC0 gives 1, and
        /// Tariffs((byte)1) gives 'À' (0xC0).
        /// </summary>
        private byte Tariffs(char tariff)
        {
            int num = tariff;
            switch (num)
            {
                case 0xc0:
                    {
                        return 1;
                    }
                case 0xc3:
                    {
                        return 2;
                    }
                case 0xc4:
                    {
                        return 3;
                    }
                case 0x80:
                    {
                        return 4;
                    }
                case 0xc5:
                    {
                        return 5;
                    }
                case 0xc6:
                    {
                        return 6;
                    }
                case 200:
                    {
                        return 7;
                    }
                case 0xa3:
                    {
                        return 8;
                    }
                case 0xca:
                    {
                        return 9;
                    }
            }
            return 0;
        }

        /// <summary>
        /// Converts a tariff number 1..9 into the character Record puts before the record number;
        /// any other number gives '\0', which Writer then sends as a zero byte.
        /// </summary>
        private char Tariffs(byte tariff)
        {
            byte num = tariff;
            switch (num)
            {
                case 1:
                    {
                        return 'À';
                    }
                case 2:
                    {
                        return 'Ã';
                    }
                case 3:
                    {
                        return 'Ä';
                    }
                case 4:
                    {
                        return '\x0080';
                    }
                case 5:
                    {
                        return 'Å';
                    }
                case 6:
                    {
                        return 'Æ';
                    }
                case 7:
                    {
                        return 'È';
                    }
                case 8:
                    {
                        return '£';
                    }
                case 9:
                    {
                        return 'Ê';
                    }
            }
            return '\0';
        }

        /// <summary>
        /// Sends the _Write bytes of _Writer. When the write is left pending, it waits up to wait
        /// milliseconds and then collects the result without blocking; it succeeds only if every
        /// byte of the frame was written. Reader also calls it to resend after a 0x15, which is why
        /// the frame stays in _Writer until the next Writer call.
        /// </summary>
        private bool Write(int wait)
        {
            uint dword = 0;
            if (!Serials.WriteFile(this._Port, _Writer, this._Write, ref dword, ref this._OverlappedWrite[0]))
            {
                int lastWin32Error = Marshal.GetLastWin32Error();
                if (lastWin32Error == Serials.ERROR_IO_PENDING)
                {
                    this._EventWrite.WaitOne(wait, false);
                    Serials.GetOverlappedResult(this._Port, ref this._OverlappedWrite[0], ref dword, false);
                    return dword == this._Write;
                }
                return false;
            }
            return dword == this._Write;
        }

        /// <summary>
        /// Builds a request frame in _Writer and sends it. The frame holds a start byte 1, a length
        /// byte, the next tag, the command id, the content bytes, the byte 5, four checksum digits
        /// and the terminator 3, 10 bytes plus the content. Content of 204 or more characters is
        /// refused without sending and without advancing the tag.
        /// </summary>
        private bool Writer(byte id, string content)
        {
            char[] chars = content.ToCharArray();
            this._Write = (uint)(10 + chars.Length);
            if (this._Write < 214)
            {
                this._Tag++;
                if (this._Tag > 0x7f)
                {
                    this._Tag = (byte)32;
                }
                // Length byte: frame length minus 6, plus 0x20. Example: one content character
                // gives _Write=11, so the byte is 11-6+32 = 37 (0x25).
                byte value = (byte)(this._Write - 6 + 0x20);
                // The checksum sums the bytes from the length byte through the 5 marker: length,
                // tag, id, each content byte, and 5. Example: length 0x25, tag 0x20, id 0x45 and
                // content '1' (0x31) give 0x25+0x20+0x45+0x31+5 = 0xC0.
                uint checksum = (uint)(((value + this._Tag) + id) + 5);
                this._Writer[0] = 1;
                this._Writer[1] = value;
                this._Writer[2] = this._Tag;
                this._Writer[3] = id;
                this._Writer[this._Write - 6] = 5;
                this._Writer[this._Write - 1] = 3;
                for (int i = 0; i < chars.Length; i++)
                {
                    // Each char is cast straight to a byte, so callers must pass text already
                    // encoded by Maps; anything above 0xFF would lose its high bits.
                    value = (byte)chars[i];
                    this._Writer[i + 4] = value;
                    checksum += value;
                }
                // The checksum is written as four hex digits, each sent as 0x30 plus the nibble:
                // letters have 7 subtracted, so 'A' (0x41) becomes 0x3A. Example: 0xC0 gives
                // "00C0", which is sent as 0x30 0x30 0x3C 0x30. A sum above 0xFFFF would give more
                // than four digits, and only the first four are used.
                char[] checksumDigits = checksum.ToString("X4").ToCharArray();
                int index = 0;
                while (index < 4)
                {
                    char chr = checksumDigits[index];
                    value = (byte)chr;
                    if (char.IsLetter(chr))
                    {
                        value = (byte)(value - 7);
                    }
                    this._Writer[(int)(this._Write - 5) + index] = value;
                    index++;
                }
                return this.Write(0x2af8);
            }
            return false;
        }

        /// <summary>
        /// Accepts any bytes and does nothing, returning success.
        /// </summary>
        public Errors SetBytes(byte[] bytes)
        {
            return null;
        }

        /// <summary>
        /// Reads device identity in two exchanges. Command 0x63 supplies the first 10 reply
        /// characters, decoded into detects.Owner. Command 90 supplies a comma-separated reply:
        /// field 1's first six characters become Version and field 5 becomes Serial. Result: null
        /// when Fiscals.Version accepts the version against 1.00 and "MK", 0x1c when it does not,
        /// and 0x19 when the reply has too few fields or too short a version.
        /// </summary>
        public Errors Detects(Fiscals.Detects detects)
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
            // A first reply shorter than 10 characters skips the second exchange and falls through
            // to the flag-based error at the end.
            if (this._Parse > 9)
            {
                detects.Owner = this.Maps(new string((char[])this._Parser, (int)0, (int)10));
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
                        string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                        detects.Version = fields[1].Substring(0, 6);
                        detects.Serial = this.Maps(fields[5]);
                        return Fiscals.Version(detects.Version, 1.00M, "MK") ? null : new Errors(0x1c);
                    }
                    catch
                    {
                    }
                    return new Errors(0x19);
                }
            }
            return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
        }

        /// <summary>
        /// Sends command 0x27 with no content. Document(opens, buffer) calls it last, after the
        /// lines. It returns an error only when bit 0x20 of _Flags[0] is set.
        /// </summary>
        public Errors Document()
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x27, string.Empty))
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
                return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
            }
            return null;
        }

        /// <summary>
        /// Sends one text line with command 0x2a. The line is encoded by Maps and cut to 30
        /// characters (0x1e); commas are kept. A null line is sent as empty content.
        /// </summary>
        public Errors Document(string buffer)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x2a, (buffer != null) ? this.Maps(buffer, 0x1e, false) : string.Empty))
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
                return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
            }
            return null;
        }

        /// <summary>
        /// Sends command 0x26 and expects a reply of exactly four decimal characters, which it
        /// stores in opens.All when opens is given. Example: "0123" gives 0*1000 + 1*100 + 2*10 + 3
        /// = 123. The characters are not checked to be digits. Any other reply length returns 10 or
        /// 8, chosen by bit 0 of _Flags[2].
        /// </summary>
        public Errors Document(Fiscals.Opens opens)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x26, string.Empty))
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
            if (this._Parse == 4)
            {
                if (opens != null)
                {
                    opens.All = (((((this._Parser[0] - '0') * 0x3e8) + ((this._Parser[1] - '0') * 100)) + ((this._Parser[2] - '0') * 10)) + (this._Parser[3] - '0'));
                }
                return null;
            }
            return new Errors(((this._Flags[2] & 1) == 0) ? 10 : 8);
        }

        /// <summary>
        /// Runs a whole document: Document(opens), then Document(line) for each entry in order,
        /// then Document(). The first error stops the sequence and is returned, so later lines and
        /// the closing command are not sent. A null or empty collection returns Errors(0) without
        /// contacting the printer.
        /// </summary>
        public Errors Document(Fiscals.Opens opens, StringCollection buffer)
        {
            if ((buffer != null) && (buffer.Count != 0))
            {
                Errors errors;
                if ((errors = this.Document(opens)) != null)
                {
                    return errors;
                }
                for (int i = 0; i < buffer.Count; i++)
                {
                    if ((errors = this.Document(buffer[i])) != null)
                    {
                        return errors;
                    }
                }
                return this.Document();
            }
            return new Errors(0);
        }

        /// <summary>
        /// Sends command 0x6b with "D" followed by ptr in the current culture's integer format.
        /// Only the error bit of the reply is checked.
        /// </summary>
        public Errors Record(int ptr)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x6b, "D" + ptr.ToString()))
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
                return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
            }
            return null;
        }

        /// <summary>
        /// Not carried out for this device: it always returns Errors(0xde) without checking the
        /// port.
        /// </summary>
        public Errors Record(int start, int end)
        {
            return new Errors(0xde);
        }

        /// <summary>
        /// Writes one record with command 0x6b. The content is "P" when names is set and "p"
        /// otherwise, then the tariff character, the record number, a comma, the price formatted
        /// with Digits.Neutral, a comma, and the name encoded with commas turned into dots and cut
        /// to 32 characters (0x20). Example: names true, tariff 1, Ptr 5 gives
        /// "PÀ5,&lt;price&gt;,&lt;name&gt;". A null record or name returns Errors(0).
        /// </summary>
        public Errors Record(Fiscals.Record record, bool names)
        {
            if (((this._Port == IntPtr.Zero) || (record == null)) || (record.Name == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x6b, (names ? "P" : "p") + this.Tariffs(record.Tariff) + record.Ptr.ToString() + "," + record.Price.ToString(Digits.Neutral) + "," + this.Maps(record.Name, 0x20, true)))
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
                return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
            }
            return null;
        }

        /// <summary>
        /// Sends command 0x6b with "F" and fills record from a comma-separated reply: field 1 is
        /// the number, field 2's first character the tariff, field 3 the price, field 5 the encoded
        /// name. Missing fields or unparsable numbers return 0x19.
        /// </summary>
        public Errors Record(Fiscals.Record record)
        {
            if ((this._Port == IntPtr.Zero) || (record == null))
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
                // A reply whose first character is 'F' or 'N' carries no record fields and returns
                // Errors(0x17) without changing record.
                if (((this._Parser[0] == 'F') || (this._Parser[0] == 'N')))
                {
                    return new Errors(0x17);
                }
                try
                {
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    record.Ptr = int.Parse(fields[1], Digits.Neutral);
                    record.Name = this.Maps(fields[5]);
                    record.Price = decimal.Parse(fields[3], Digits.Neutral);
                    record.Tariff = this.Tariffs(fields[2][0]);
                    return null;
                }
                catch
                {
                }
                return new Errors(0x19);
            }
            return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
        }

        /// <summary>
        /// Sends command 0x6b with "I" and reads three comma-separated integers from the reply into
        /// records.Name, Capacity and Count, in that order. Fewer fields or non-numeric text return
        /// 0x19; an empty reply returns the flag-based error.
        /// </summary>
        public Errors Record(Fiscals.Records records)
        {
            if ((this._Port == IntPtr.Zero) || (records == null))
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
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    records.Name = int.Parse(fields[0], Digits.Neutral);
                    records.Capacity = int.Parse(fields[1], Digits.Neutral);
                    records.Count = int.Parse(fields[2], Digits.Neutral);
                    return null;
                }
                catch
                {
                }
                return new Errors(0x19);
            }
            return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
        }

        /// <summary>
        /// Does nothing for this device and returns success, leaving records unchanged.
        /// </summary>
        public Errors Record(ref List<object> records, byte id, string content)
        {
            return null;
        }

        /// <summary>
        /// Sends command 0x6f with "1" when all is set and "0" otherwise; only the error bit of the
        /// reply is checked.
        /// </summary>
        public Errors Report(bool all)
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
                return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
            }
            return null;
        }

        public Errors ReportX(bool partial)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            // "2" is sent for partial and "3" otherwise. ReportZ sends the same command with "1".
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
                return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
            }
            return null;
        }

        /// <summary>
        /// Sends command 0x45 with "1"; ReportX uses the same command with "2" or "3".
        /// </summary>
        public Errors ReportZ()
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
                return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
            }
            return null;
        }

        /// <summary>
        /// Opens COM&lt;port.Ptr&gt; for overlapped read and write access (0xc0000000,
        /// OPEN_EXISTING 3, FILE_FLAG_OVERLAPPED 0x40000000) and sets 1024-byte queues, the given
        /// baud, 8 data bits, no parity and one stop bit. Returns null only when every step
        /// succeeds. Any failed step closes the handle, resets _Port to zero and returns
        /// Errors(20). A port number outside 1..PortBindableItem.comPortMaxValue or a null port
        /// returns Errors(0). Calling it while already started returns Errors(20) and leaves the
        /// open port alone.
        /// </summary>
        public Errors Start(Serials.Port port)
        {
            if (!this.Started)
            {
                if ((port == null) || (port.Ptr < 1) || (((long)port.Ptr) > UI.Forms.PortBindableItem.comPortMaxValue))
                {
                    return new Errors(0);
                }
                this._Port = Serials.CreateFile("\\\\.\\COM" + port.Ptr.ToString(), 0xc0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);
                // CreateFile signals failure with INVALID_HANDLE_VALUE, which is -1.
                if (this._Port.ToInt32() != -1)
                {
                    Serials.SetupComm(this._Port, 0x400, 0x400);
                    Serials.DCB lpDCB = new Serials.DCB();
                    lpDCB.DCBlength = (uint)Marshal.SizeOf(lpDCB);
                    if (Serials.GetCommState(this._Port, ref lpDCB))
                    {
                        lpDCB.BaudRate = port.Baud;
                        lpDCB.Parity = 0;
                        lpDCB.ByteSize = 8;
                        lpDCB.StopBits = 0;
                        // Clears selected DCB bit fields before the state is applied; the mask is
                        // kept as written.
                        lpDCB.fBitFields &= 0xffffcf83;
                        if (Serials.SetCommState(this._Port, ref lpDCB))
                        {
                            Serials.COMMTIMEOUTS lpCommTimeouts = new Serials.COMMTIMEOUTS();
                            // 100 ms between bytes and a 10000 ms constant (0x2710) bound each
                            // driver-level read; Read and Reader add their own 11000 ms wait on
                            // top of this.
                            lpCommTimeouts.ReadIntervalTimeout = 100;
                            lpCommTimeouts.ReadTotalTimeoutConstant = 0x2710;
                            lpCommTimeouts.WriteTotalTimeoutMultiplier = 100;
                            lpCommTimeouts.WriteTotalTimeoutConstant = 0x2710;
                            if (Serials.SetCommTimeouts(this._Port, ref lpCommTimeouts))
                            {
                                return null;
                            }
                        }
                    }
                    Serials.CloseHandle(this._Port);
                }
                this._Port = IntPtr.Zero;
            }
            return new Errors(20);
        }

        /// <summary>
        /// Sends command 0x4a with no content to refresh _Flags; the status properties can then be
        /// read. Only the error bit is checked here.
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
                return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
            }
            return null;
        }

        /// <summary>
        /// Closes the port handle when one is open and clears _Port, so Started becomes false and
        /// later commands return Errors(0). Calling it when not started does nothing.
        /// </summary>
        public void Stop()
        {
            if (this.Started)
            {
                Serials.CloseHandle(this._Port);
                this._Port = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Sends command 0x53 and fills tariffs from a comma-separated reply. Field 3 is a string
        /// whose j-th character marks tariff j as used when it is '1', and field j+4 holds the rate
        /// for tariff j. The loop runs for every slot of tariffs.Tariff; a missing or unparsable
        /// entry is skipped, so that slot keeps its old values and the call still returns null.
        /// </summary>
        public Errors Tariffs(Fiscals.Tariffs tariffs)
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
                return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
            }
            try
            {
                string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                for (int j = 0; j < tariffs.Tariff.Length; j++)
                {
                    try
                    {
                        tariffs.Used[j] = fields[3][j] == '1';
                        tariffs.Tariff[j] = decimal.Parse(fields[j + 4], Digits.Neutral);
                    }
                    catch
                    {
                    }
                }
                return null;
            }
            catch
            {
            }
            return new Errors(0x19);
        }

        /// <summary>
        /// These properties read bits of _Flags from the most recent command. They are all false
        /// after a rejected reply or before any command, since each command zeroes _Flags first.
        /// </summary>
        public bool Bit3
        {
            get
            {
                return ((this._Flags[0] & 8) != 0);
            }
        }

        public bool Detect
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The same bit the commands test to decide whether to return a flag-based error.
        /// </summary>
        public bool Error
        {
            get
            {
                return ((this._Flags[0] & 0x20) != 0);
            }
        }

        public bool ErrorModule
        {
            get
            {
                return ((this._Flags[4] & 0x20) != 0);
            }
        }

        public bool Fiscalized
        {
            get
            {
                return ((this._Flags[5] & 8) != 0);
            }
        }

        public bool HasDocument
        {
            get
            {
                return ((this._Flags[2] & 0x20) != 0);
            }
        }

        public bool HasReceipt
        {
            get
            {
                return ((this._Flags[2] & 8) != 0);
            }
        }

        /// <summary>
        /// True while _Port holds a handle opened by Start; Stop or a failed Start sets it back to
        /// false.
        /// </summary>
        public bool Started
        {
            get
            {
                return (this._Port != IntPtr.Zero);
            }
        }

        /// <summary>
        /// A fixed user created in the field initializer; the same instance is returned on every
        /// call.
        /// </summary>
        public User User
        {
            get
            {
                return this._User;
            }
        }

        public bool NoSetup
        {
            get
            {
                return true;
            }
        }

    }
}

/*
 * Drives a fiscal printer over a Windows serial port through overlapped I/O, as one implementation
 * of IFiscal. Each public operation that talks to the device follows the same path. It clears the
 * six status bytes, builds one request frame with Writer and sends it through Write. It then
 * collects the reply byte by byte with Reader and Read, and checks and unpacks it with Parser into
 * _Parser (data characters) and _Flags (status bytes). A reply is matched against the tag and
 * command id still held in _Writer, so exchanges must run one at a time. Start must succeed first;
 * until then those operations return Errors(0).
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Threading;

namespace Albeno.Pos.Configurator.Devices
{
    class Fp550cg : IFiscal
    {
        /// <summary>
        /// One-byte receive buffer. Every Read fills it, and Reader decides what to do from
        /// _Buffer[0] alone.
        /// </summary>
        private byte[] _Buffer = new byte[1];
        private AutoResetEvent _EventRead = new AutoResetEvent(false);
        private AutoResetEvent _EventWrite = new AutoResetEvent(false);
        /// <summary>
        /// Six status bytes copied from each valid reply. Every operation zeroes them before its
        /// exchange, and Parser copies them only on success, so after a failed exchange the status
        /// properties read false rather than reporting an older reply.
        /// </summary>
        private byte[] _Flags = new byte[6];
        /// <summary>
        /// Each OVERLAPPED sits in a one-element array. This lets the same element be handed to
        /// Serials.Pin once and passed by ref to every ReadFile, WriteFile and GetOverlappedResult
        /// call.
        /// </summary>
        private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
        private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
        /// <summary>
        /// Sized to the largest data part a reply can carry: Reader accepts at most 215 bytes, and
        /// 215 - 17 framing bytes leaves 198.
        /// </summary>
        private char[] _Parser = new char[198];
        private IntPtr _Port = IntPtr.Zero;
        /// <summary>
        /// Raw reply bytes, with _Read as the count. Reader never stores past index 214.
        /// </summary>
        private byte[] _Reader = new byte[215];
        /// <summary>
        /// Starts at 0x7F, so the first Writer call wraps it to 0x20. Tags then run 0x20..0x7F and
        /// repeat.
        /// </summary>
        private byte _Tag = 0x7F;
        private User _User = new User(4, string.Empty, "0000");
        /// <summary>
        /// Number of data characters Parser copied into _Parser. It is 0 after a failed parse or a
        /// reply with no data.
        /// </summary>
        private uint _Parse;
        private uint _Read;
        /// <summary>
        /// Length of the frame in _Writer. Write sends exactly this many bytes, which lets Reader
        /// resend the same frame without rebuilding it.
        /// </summary>
        private uint _Write;
        /// <summary>
        /// Outgoing frame. It stays as Writer left it until the next Writer call. Reader resends it
        /// unchanged, and Parser compares its bytes 2 and 3 with the reply.
        /// </summary>
        public byte[] _Writer = new byte[213];

        public Fp550cg()
        {
            // The auto-reset events become the completion events of the two overlapped operations.
            // Read and Write wait on them after ReadFile or WriteFile reports a pending operation.
            this._OverlappedRead[0].hEvent = this._EventRead.Handle;
            this._OverlappedWrite[0].hEvent = this._EventWrite.Handle;
            Serials.Pin(this._Buffer, this._Writer, this._OverlappedRead, this._OverlappedWrite);
        }

        /// <summary>
        /// Converts text received from the device into Unicode, one character at a time. Characters
        /// 0x20..0x7E pass through, and a few single bytes map to Latin letters with carons or
        /// strokes. Any other value becomes '?'. Null or empty input gives an empty string.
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
                    if ((code >= 0x20) && (code < 0x7f))
                    {
                        result = result + ch;
                    }
                    else if (((code >= 0xC0) && (code < 0xd9)) || ((code >= 0xE0) && (code < 0xf9)))
                    {
                        // Bytes 0xC0..0xD8 and 0xE0..0xF8 are shifted up by 0x350: 0xC0 becomes
                        // U+0410. The range test runs before the switch, so bytes inside these
                        // ranges always take this path.
                        result = result + ((char)(code + 0x350));
                    }
                    else
                    {
                        switch (code)
                        {
                            case 0x8B:
                                result = result + 'Š';
                                break;

                            case 0x8E:
                                result = result + 'Ž';
                                break;

                            case 0x9B:
                                result = result + 'š';
                                break;

                            case 0x9E:
                                result = result + 'ž';
                                break;

                            case 0xC6:
                                result = result + 'Ć';
                                break;

                            case 200:
                                result = result + 'Č';
                                break;

                            case 0xD0:
                                result = result + 'Đ';
                                break;

                            case 0xE6:
                                result = result + 'ć';
                                break;

                            case 0xE8:
                                result = result + 'č';
                                break;

                            case 240:
                                result = result + 'đ';
                                break;

                            default:
                                result = result + '?';
                                break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Converts Unicode text into single-byte device characters, the reverse of the
        /// one-argument Maps. U+0410..U+0428 and U+0430..U+0448 shift down by 0x350, so U+0410
        /// becomes 0xC0. Listed Latin letters map to single bytes, for example U+010C (Č) to 0xC8,
        /// and anything else unmapped becomes '?'. Null gives an empty string.
        /// </summary>
        private string Maps(string buffer, int length, bool point)
        {
            string result = string.Empty;
            if (buffer != null)
            {
                if (point)
                {
                    // With point set, commas become periods before mapping. Record uses this for
                    // an item name, which then cannot add a ',' separator to the comma-separated
                    // command it ends.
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
                        }
                        else if (((code >= 0x410) && (code < 0x429)) || ((code >= 0x430) && (code < 0x449)))
                        {
                            result = result + ((char)(code - 0x350));
                        }
                        else
                        {
                            switch (code)
                            {
                                case 0x106:
                                    result = result + 'Æ';
                                    break;

                                case 0x107:
                                    result = result + 'æ';
                                    break;

                                case 0x10C:
                                    result = result + 'È';
                                    break;

                                case 0x10D:
                                    result = result + 'è';
                                    break;

                                case 0x110:
                                    result = result + 'Ð';
                                    break;

                                case 0x111:
                                    result = result + 'ð';
                                    break;

                                case 0x160:
                                    result = result + '\x008b';
                                    break;

                                case 0x161:
                                    result = result + '\x009b';
                                    break;

                                case 0x17D:
                                    result = result + '\x008e';
                                    break;

                                case 0x17E:
                                    result = result + '\x009e';
                                    break;

                                default:
                                    result = result + '?';
                                    break;
                            }
                        }
                    }
                    // The cut counts mapped characters. A length of 0 or less means no limit:
                    // "ABCDEF" with length 4 gives "ABCD", and with length 0 stays whole.
                    if ((length > 0) && (result.Length > length))
                    {
                        result = result.Substring(0, length);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same mapping and truncation as the three-argument Maps, without the comma-to-period
        /// step.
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
                    }
                    else if (((code >= 0x410) && (code < 0x429)) || ((code >= 0x430) && (code < 0x449)))
                    {
                        result = result + ((char)(code - 0x350));
                    }
                    else
                    {
                        switch (code)
                        {
                            case 0x106:
                                result = result + 'Æ';
                                break;

                            case 0x107:
                                result = result + 'æ';
                                break;

                            case 0x10C:
                                result = result + 'È';
                                break;

                            case 0x10D:
                                result = result + 'è';
                                break;

                            case 0x110:
                                result = result + 'Ð';
                                break;

                            case 0x111:
                                result = result + 'ð';
                                break;

                            case 0x160:
                                result = result + '\x008b';
                                break;

                            case 0x161:
                                result = result + '\x009b';
                                break;

                            case 0x17D:
                                result = result + '\x008e';
                                break;

                            case 0x17E:
                                result = result + '\x009e';
                                break;

                            default:
                                result = result + '?';
                                break;
                        }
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
        /// Checks the reply in _Reader and splits it. The layout is 1, length, tag, id, n data
        /// bytes, 4, six status bytes, 5, four checksum bytes, 3, so the total is n + 17. It
        /// requires tag and id to equal bytes 2 and 3 of the request in _Writer. On success it
        /// fills _Flags and _Parser and sets _Parse to n.
        /// </summary>
        private bool Parser()
        {
            this._Parse = 0;
            // _Read must exceed 16 before any index below is taken. This keeps _Read - 13, _Read -
            // 17 and the other unsigned offsets from wrapping around.
            if (((this._Read > 0x10) && (this._Reader[0] == 1)) && ((this._Reader[2] == this._Writer[2]) && (this._Reader[3] == this._Writer[3])))
            {
                byte[] sourceArray = this._Reader;
                uint sourceIndex = this._Read - 13;
                if (((sourceArray[sourceIndex] == 4) && (this._Reader[this._Read - 6] == 5)) && (this._Reader[this._Read - 1] == 3))
                {
                    Array.Copy(sourceArray, (long)((ulong)(sourceIndex + 1)), this._Flags, (long)0, (long)6);
                    // With _Read = 17 the data part is empty and _Parse is 0. The byte 4 then sits
                    // at index 4, straight after the id.
                    this._Parse = this._Read - 17;
                    if (this._Parse > 0)
                    {
                        Array.Copy(this._Reader, (long)4, this._Parser, (long)0, (long)((ulong)this._Parse));
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads exactly one byte into _Buffer, waiting up to wait milliseconds when the read is
        /// pending. On timeout it cancels the I/O, then takes the result without waiting. A
        /// cancelled or empty read gives a count other than 1, so the method returns false.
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
                if (!this._EventRead.WaitOne(wait, false)) Serials.CancelIo(this._Port);
                Serials.GetOverlappedResult(this._Port, ref this._OverlappedRead[0], ref lpNumberOfBytesRead, false);
                return (lpNumberOfBytesRead == 1);
            }
            return false;
        }

        /// <summary>
        /// Collects one reply frame into _Reader, one byte per Read, with a timeout of 11000 ms per
        /// byte. The frame ends at byte 3, which is stored. Any Read failure or an overlong frame
        /// returns false.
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
                switch (this._Buffer[0])
                {
                    case 3:
                        this._Reader[this._Read++] = 3;
                        return true;

                    // A 0x15 byte resends the same request and restarts collection from index 0.
                    // The third one counts past the limit, so the method returns false after two
                    // resends. It also returns false at once if a resend fails.
                    case 0x15:
                        naks = (byte)(naks + 1);
                        if (((naks < 3) && this.Write(0x2af8)))
                        {
                            this._Read = 0;
                        }
                        else
                        {
                            return false;
                        }
                        break;

                    // Byte 0x16 is skipped and not stored. Collection goes on waiting for the real
                    // frame.
                    case 0x16:
                        break;

                    default:
                        this._Reader[this._Read++] = this._Buffer[0];
                        break;
                }
                // Index 214 is the last one stored. If the bytes so far run past it without ending
                // in 3, the frame is dropped. A 3 landing at index 214 still returns true with
                // _Read = 215.
                if (this._Read > 214)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Maps tariff letters 'A'..'H' to 1..8, and any other character to 0. The byte overload
        /// below does the reverse, giving '\0' for values outside 1..8.
        /// </summary>
        private byte Tariffs(char tariff)
        {
            switch (tariff)
            {
                case 'A':
                    return 1;

                case 'B':
                    return 2;

                case 'C':
                    return 3;

                case 'D':
                    return 4;

                case 'E':
                    return 5;

                case 'F':
                    return 6;

                case 'G':
                    return 7;

                case 'H':
                    return 8;
            }
            return 0;
        }

        private char Tariffs(byte tariff)
        {
            switch (tariff)
            {
                case 1:
                    return 'A';

                case 2:
                    return 'B';

                case 3:
                    return 'C';

                case 4:
                    return 'D';

                case 5:
                    return 'E';

                case 6:
                    return 'F';

                case 7:
                    return 'G';

                case 8:
                    return 'H';
            }
            return '\0';
        }

        /// <summary>
        /// Sends the _Write bytes of _Writer and waits up to wait milliseconds if the write is
        /// pending. It succeeds only when the reported count equals _Write.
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
                this._EventWrite.WaitOne(wait, false);
                Serials.GetOverlappedResult(this._Port, ref this._OverlappedWrite[0], ref lpNumberOfBytesWritten, false);
                return (lpNumberOfBytesWritten == this._Write);
            }
            return false;
        }

        /// <summary>
        /// Builds a request frame in _Writer and sends it. With n content characters the frame is
        /// 10 + n bytes: 1, length, tag, id, content, 5, four checksum bytes, 3. A frame of 214
        /// bytes or more (n ≥ 204) is refused before anything is sent.
        /// </summary>
        private bool Writer(byte id, string content)
        {
            char[] chars = content.ToCharArray();
            this._Write = (uint)(10 + chars.Length);
            if (this._Write >= 0xd6)
            {
                return false;
            }
            this._Tag = (byte)(this._Tag + 1);
            if (this._Tag > 0x7f)
            {
                this._Tag = 0x20;
            }
            // Length byte is 0x20 plus the count of bytes from index 1 through the 5. For empty
            // content _Write is 10, so it is 0x24.
            byte value = (byte)((this._Write - 6) + 0x20);
            // Checksum is the sum of length, tag, id, the 5 and every content byte. The loop below
            // adds the content bytes.
            uint checksum = (((value + (uint)this._Tag) + id) + 5);
            this._Writer[0] = 1;
            this._Writer[1] = value;
            this._Writer[2] = this._Tag;
            this._Writer[3] = id;
            this._Writer[this._Write - 6] = 5;
            this._Writer[this._Write - 1] = 3;
            for (int i = 0; i < chars.Length; i++)
            {
                // The cast keeps only the low 8 bits of each character. Text must therefore
                // already be in single-byte device form, which callers get from Maps.
                value = (byte)chars[i];
                this._Writer[i + 4] = value;
                checksum += value;
            }
            // Four uppercase hex digits, with letters lowered by 7 so each digit lands in
            // 0x30..0x3F. For example, a checksum of 0x01AB gives "01AB", sent as 0x30 0x31 0x3A
            // 0x3B.
            char[] checksumDigits = checksum.ToString("X4").ToCharArray();
            int index = 0;
            while (index <= 3)
            {
                char c = checksumDigits[index];
                value = (byte)c;
                if (char.IsLetter(c))
                {
                    value = (byte)(value - 7);
                }
                this._Writer[(int)(this._Write - 5) + index] = value;
                index++;
            }
            return this.Write(0x2af8);
        }

        public Errors SetBytes(byte[] bytes)
        {
            return null;
        }

        public Errors SetTime()
        {
            return null;
        }

        public Errors Time(ref DateTime date)
        {
            return null;
        }

        /// <summary>
        /// Runs two exchanges. The first (id 0x63) gives the owner from the first 8 reply
        /// characters. The second (id 0x5A) gives comma fields: version from the first 6 characters
        /// of field 0, and serial from field 4. A version rejected by Fiscals.Version for 2.1 and
        /// "CG" gives Errors(0x1c). Too few fields or too short a version throws and becomes
        /// Errors(0x19).
        /// </summary>
        public Errors Detects(Fiscals.Detects detects)
        {
            if ((this._Port != IntPtr.Zero) && (detects != null))
            {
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
                if (this._Parse > 0)
                {
                    detects.Owner = this.Maps(new string(this._Parser, 0, 8));
                    for (int j = 0; j < 6; j++)
                    {
                        this._Flags[j] = 0;
                    }
                    if (!this.Writer(0x5a, string.Empty))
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
                            detects.Version = fields[0].Substring(0, 6);
                            detects.Serial = this.Maps(fields[4]);
                            return (Fiscals.Version(detects.Version, 2.1M, "CG") ? null : new Errors(0x1c));
                        }
                        catch
                        {
                            return new Errors(0x19);
                        }
                    }
                }
                // Reached when either reply had no data. The code then depends on bit 0 of status
                // byte 2: 0x1f if clear, 30 if set.
                return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
            }
            return new Errors(0);
        }

        /// <summary>
        /// Sends id 0x27 with no data. Failures map the same way as in the other exchanges: 0x19
        /// for a failed send or bad frame, 0x1b for a failed receive. A set bit 0x20 in status byte
        /// 0 gives 0x1f or 30, depending on bit 0 of status byte 2.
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
            // Sends one text line as id 0x2A. Null sends empty content, and other text is mapped
            // and cut to 30 characters.
            if (this.Writer(0x2a, (buffer == null) ? string.Empty : this.Maps(buffer, 30, false)))
            {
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
            return new Errors(0x19);
        }

        /// <summary>
        /// Sends id 0x26 and expects exactly four data characters. Any other count gives Errors(10)
        /// when bit 0 of status byte 2 is clear, else Errors(8).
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
                    // The four characters are read as decimal digits. "0123" gives 0*1000 + 1*100
                    // + 2*10 + 3 = 123. When opens is null the value is not stored, but the result
                    // is still success.
                    opens.All = (((((this._Parser[0] - '0') * 0x3e8) + ((this._Parser[1] - '0') * 100)) + ((this._Parser[2] - '0') * 10)) + (this._Parser[3] - '0'));
                }
                return null;
            }
            return new Errors(((this._Flags[2] & 1) == 0) ? 10 : 8);
        }

        /// <summary>
        /// Sends a whole document: open through Document(opens), each line through
        /// Document(string), then Document() to close. It returns at the first error, so a failing
        /// line stops the sequence before the closing command. A null or empty list returns
        /// Errors(0) with nothing sent.
        /// </summary>
        public Errors Document(Fiscals.Opens opens, StringCollection buffer)
        {
            if ((buffer == null) || (buffer.Count == 0))
            {
                return new Errors(0);
            }
            Errors errors = this.Document(opens);
            if (errors == null)
            {
                for (int i = 0; i < buffer.Count; i++)
                {
                    errors = this.Document(buffer[i]);
                    if (errors != null)
                    {
                        return errors;
                    }
                }
                return this.Document();
            }
            return errors;
        }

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
            // Content is "D" followed by the number, for example "D12". The two-argument overload
            // sends "D" + start + "," + end, such as "D1,50".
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

        public Errors Record(int start, int end)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x6b, "D" + start.ToString() + "," + end.ToString()))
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

        public Errors Record(Fiscals.Record record, bool names)
        {
            if (((this._Port != IntPtr.Zero) && (record != null)) && (record.Name != null))
            {
                for (int i = 0; i < 6; i++)
                {
                    this._Flags[i] = 0;
                }
                // Sends id 0x6B with "P", the tariff letter, Ptr, a comma, the price, ",0," and
                // the name. The name is mapped with commas turned to periods and cut to 32
                // characters. Tariff 1, Ptr 5 and name "Milk" give "PA5,<price>,0,Milk". The names
                // argument does not affect the command.
                if (!this.Writer(0x6b, string.Concat(new object[] { "P", this.Tariffs(record.Tariff), record.Ptr, ",", record.Price.ToString(Formats.Digits.Neutral), ",0,", this.Maps(record.Name, 0x20, true) })))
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
            return new Errors(0);
        }

        public Errors Record(Fiscals.Record record)
        {
            if ((this._Port != IntPtr.Zero) && (record != null))
            {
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
                if (this._Parse <= 0)
                {
                    return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
                }
                // A reply starting with 'F' or 'N' gives Errors(0x17) and leaves record untouched.
                if ((this._Parser[0] == 'F') || (this._Parser[0] == 'N'))
                {
                    return new Errors(0x17);
                }
                try
                {
                    // Expected fields: 1 is the number, 2 the tariff letter (first character
                    // only), 3 the price, 5 the name. A missing field or a parse failure throws.
                    // Fields already assigned keep their new values, and the result is
                    // Errors(0x19).
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    record.Ptr = int.Parse(fields[1], Formats.Digits.Neutral);
                    record.Name = this.Maps(fields[5]);
                    record.Price = decimal.Parse(fields[3], Formats.Digits.Neutral);
                    record.Tariff = this.Tariffs(fields[2][0]);
                    return null;
                }
                catch
                {
                }
                return new Errors(0x19);
            }
            return new Errors(0);
        }

        public Errors Record(Fiscals.Records records)
        {
            if ((this._Port != IntPtr.Zero) && (records != null))
            {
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
                if (this._Parse <= 0)
                {
                    return new Errors(((this._Flags[2] & 1) == 0) ? 0x1f : 30);
                }
                try
                {
                    // The "I" reply holds three integers in order: name, capacity and count. Fewer
                    // fields or non-numeric text gives Errors(0x19).
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    records.Name = int.Parse(fields[0], Formats.Digits.Neutral);
                    records.Capacity = int.Parse(fields[1], Formats.Digits.Neutral);
                    records.Count = int.Parse(fields[2], Formats.Digits.Neutral);
                    return null;
                }
                catch
                {
                }
                return new Errors(0x19);
            }
            return new Errors(0);
        }

        public Errors Record(ref List<object> records, byte id, string content)
        {
            return null;
        }

        /// <summary>
        /// Sends id 0x6F with "1" when all is true, else "2". ReportX sends id 0x45 with "2" or
        /// "3", and ReportZ sends id 0x45 with "0a". All three read the result from status byte 0
        /// in the same way.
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
            if (!this.Writer(0x6f, all ? "1" : "2"))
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
            if (!this.Writer(0x45, "0a"))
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
        /// Opens COMn for overlapped I/O with FILE_FLAG_OVERLAPPED, which Read and Write rely on.
        /// It sets 1024-byte queues, the port's baud rate with 8 data bits and parity and stop-bit
        /// fields of 0, and the timeouts. A null port or a number outside 1..comPortMaxValue
        /// returns Errors(0).
        /// </summary>
        public Errors Start(Serials.Port port)
        {
            // While a port is already open, no new handle is made. The call returns Errors(20) and
            // the open port stays in use.
            if (!this.Started)
            {
                if ((port == null) || (port.Ptr < 1) || (port.Ptr > Albeno.Pos.Configurator.UI.Forms.PortBindableItem.comPortMaxValue))
                {
                    return new Errors(0);
                }
                this._Port = Serials.CreateFile("\\\\.\\COM" + port.Ptr.ToString(), 0xc0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);
                if (this._Port.ToInt32() != -1)
                {
                    Serials.DCB lpDCB;
                    Serials.COMMTIMEOUTS lpCommTimeouts;
                    // Any failure from here on falls through to close the handle. _Port is then
                    // reset, so Started reads false and the result is Errors(20).
                    Serials.SetupComm(this._Port, 0x400, 0x400);
                    lpDCB = new Serials.DCB();
                    lpDCB.DCBlength = (uint)Marshal.SizeOf(lpDCB);
                    if (Serials.GetCommState(this._Port, ref lpDCB))
                    {
                        lpDCB.BaudRate = port.Baud;
                        lpDCB.Parity = 0;
                        lpDCB.ByteSize = 8;
                        lpDCB.StopBits = 0;
                        lpDCB.fBitFields &= 0xffffcf83;
                        if (Serials.SetCommState(this._Port, ref lpDCB))
                        {
                            lpCommTimeouts = new Serials.COMMTIMEOUTS();
                            // Timeouts in milliseconds: 100 between received bytes and 10000 total
                            // for a read. A write gets 100 per byte plus 10000.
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
        /// Closes the handle and clears _Port so Start can open a port again. It does nothing when
        /// no port is open.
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
        /// Runs two exchanges. Id 0x53 gives field 2, a string whose first 8 characters mark
        /// tariffs 1..8 as used when '1'. Id 0x61 gives 8 comma fields parsed as decimal rates.
        /// Slot 8 of both arrays is always set to false or 0. An error flag gives 0x1f whatever
        /// status byte 2 holds, and any parse or index failure gives Errors(0x19).
        /// </summary>
        public Errors Tariffs(Fiscals.Tariffs tariffs)
        {
            if ((this._Port != IntPtr.Zero) && (tariffs != null))
            {
                try
                {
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
                        return new Errors(0x1f);
                    }
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    for (int j = 0; j < 8; j++)
                    {
                        tariffs.Used[j] = fields[2][j] == '1';
                    }
                    tariffs.Used[8] = false;
                    for (int k = 0; k < 6; k++)
                    {
                        this._Flags[k] = 0;
                    }
                    if (!this.Writer(0x61, string.Empty))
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
                        return new Errors(0x1f);
                    }
                    fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    for (int m = 0; m < 8; m++)
                    {
                        tariffs.Tariff[m] = decimal.Parse(fields[m], Formats.Digits.Neutral);
                    }
                    tariffs.Tariff[8] = new decimal();
                    return null;
                }
                catch
                {
                    return new Errors(0x19);
                }
            }
            return new Errors(0);
        }

        /// <summary>
        /// The status properties below test bits of the six bytes from the last valid reply. Each
        /// reads false after a failed exchange, since _Flags is zeroed first.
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
        /// True from a successful Start until Stop. Every device operation checks the same field.
        /// </summary>
        public bool Started
        {
            get
            {
                return (this._Port != IntPtr.Zero);
            }
        }

        public User User
        {
            get
            {
                return this._User;
            }
        }

        public bool NoSetup
        {
            get { return false; }
        }
    }
}

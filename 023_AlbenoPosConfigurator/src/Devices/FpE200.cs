/*
 * Drives a fiscal device over a Windows serial port through a framed request and reply exchange,
 * behind the IFiscal interface. Start opens and configures the COM handle. Each public command
 * then clears the six status bytes, builds a frame with Writer and sends it with the overlapped
 * Write, gathers the reply one byte at a time through Reader and Read, and checks and unpacks it
 * with Parser into _Parser and _Flags. The port handle, the frame tag and these buffers are shared
 * instance state, so commands must not overlap, and a reply is only valid until the next command.
 * Maps and Maps2 translate text between device bytes and .NET strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Threading;

namespace Albeno.Pos.Configurator.Devices
{
    internal class FpE200 : IFiscal
    {
        /// <summary>
        /// Number of payload characters Parser copied into _Parser from the last reply; zero when
        /// the reply held no data or failed validation.
        /// </summary>
        private uint _Parse = 0;
        /// <summary>
        /// Count of bytes Reader has stored in _Reader for the current reply, including the closing
        /// 0x03.
        /// </summary>
        private uint _Read = 0;
        /// <summary>
        /// Total length of the frame Writer built in _Writer; Write sends exactly this many bytes
        /// and compares the sent count against it.
        /// </summary>
        private uint _Write = 0;
        /// <summary>
        /// Turns device bytes (held as chars 0–255) into display text, one char at a time.
        /// Printable ASCII passes through, two ranges are shifted up by 0x350 (0xC0 becomes 0x410),
        /// ten listed codes map to single chars, and anything else becomes '?'. Null or empty input
        /// gives an empty string.
        /// </summary>
        private string Maps(string buffer)
        {
            var s = string.Empty;
            if (buffer != null && buffer.Length > 0)
            {
                var i = 0;
                foreach (var c in buffer)
                {
                    i = c;
                    if (i >= 32 && i < 127) s += c;
                    else if ((i >= 0xc0 && i < 0xd9) || (i >= 0xe0 && i < 0xf9)) s += (char)(i + 0x350);
                    else switch (i)
                        {
                            case 0xc6: s += '\x0106'; break;
                            case 0xe6: s += '\x0107'; break;
                            case 0x8b: s += '\x0160'; break;
                            case 0x9b: s += '\x0161'; break;
                            case 0xd0: s += '\x0110'; break;
                            case 0xf0: s += '\x0111'; break;
                            case 0x8e: s += '\x017D'; break;
                            case 0x9e: s += '\x017E'; break;
                            case 0xc8: s += '\x010C'; break;
                            case 0xe8: s += '\x010D'; break;
                            default: s += '?'; break;
                        }
                }
            }
            return s;
        }
        /// <summary>
        /// Reverse of the one-argument Maps, used for text sent to the device. It shifts
        /// 0x410–0x428 and 0x430–0x448 down by 0x350, maps the listed chars to single bytes, turns
        /// the rest into '?', and cuts the result to length when length is positive. With point
        /// set, commas become dots first, because request fields are comma-separated and a comma
        /// inside a name would split it.
        /// </summary>
        private string Maps(string buffer, int length, bool point)
        {
            var s = string.Empty;
            if (buffer != null)
            {
                if (point) buffer = buffer.Replace(",", ".");
                if (buffer.Length > 0)
                {
                    var i = 0;
                    foreach (var c in buffer)
                    {
                        i = c;
                        if (i >= 32 && i < 127) s += c;
                        else if ((i >= 0x410 && i < 0x429) || (i >= 0x430 && i < 0x449)) s += (char)(i - 0x350);
                        else switch (i)
                            {
                                case 0x106: s += '\xC6'; break;
                                case 0x110: s += '\xD0'; break;
                                case 0x10c: s += '\xC8'; break;
                                case 0x107: s += '\xE6'; break;
                                case 0x111: s += '\xF0'; break;
                                case 0x10d: s += '\xE8'; break;
                                case 0x160: s += '\x8B'; break;
                                case 0x17d: s += '\x8E'; break;
                                case 0x161: s += '\x9B'; break;
                                case 0x17e: s += '\x9E'; break;
                                default: s += '?'; break;
                            }
                    }
                    // Truncation counts output chars, which match input chars one for one, so
                    // "ABCDEF" with length 4 becomes "ABCD"; a length of zero or less keeps the
                    // full text.
                    if (length > 0 && s.Length > length) s = s.Substring(0, length);
                }
            }
            return s;
        }
        /// <summary>
        /// Same translation and truncation as the three-argument Maps with point false.
        /// </summary>
        private string Maps2(string buffer, int length)
        {
            var s = string.Empty;
            if (buffer != null && buffer.Length > 0)
            {
                var i = 0;
                foreach (var c in buffer)
                {
                    i = c;
                    if (i >= 32 && i < 127) s += c;
                    else if ((i >= 0x410 && i < 0x429) || (i >= 0x430 && i < 0x449)) s += (char)(i - 0x350);
                    else switch (i)
                        {
                            case 0x106: s += '\xC6'; break;
                            case 0x110: s += '\xD0'; break;
                            case 0x10c: s += '\xC8'; break;
                            case 0x107: s += '\xE6'; break;
                            case 0x111: s += '\xF0'; break;
                            case 0x10d: s += '\xE8'; break;
                            case 0x160: s += '\x8B'; break;
                            case 0x17d: s += '\x8E'; break;
                            case 0x161: s += '\x9B'; break;
                            case 0x17e: s += '\x9E'; break;
                            default: s += '?'; break;
                        }
                }
                if (length > 0 && s.Length > length) s = s.Substring(0, length);
            }
            return s;
        }
        /// <summary>
        /// Checks the frame Reader collected against the request in _Writer and unpacks it. Layout:
        /// 0x01, a length byte, echoed tag and command, the payload from index 4, 0x04, six status
        /// bytes, 0x05, four check bytes, 0x03. The status bytes go to _Flags and the payload to
        /// _Parser. The check bytes themselves are not compared.
        /// </summary>
        private bool Parser()
        {
            _Parse = 0;
            // Requiring more than 16 bytes keeps every index below in range. The tag and command
            // echo must match the request at indexes 2 and 3, so a late reply to an earlier frame
            // is rejected.
            if (_Read > 0x10 && _Reader[0] == 0x01 && _Reader[2] == _Writer[2] && _Reader[3] == _Writer[3] &&
                _Reader[_Read - 13] == 0x04 && _Reader[_Read - 6] == 0x05 && _Reader[_Read - 1] == 0x03)
            {
                // The status bytes sit at _Read-12 through _Read-7, between the 0x04 and 0x05
                // markers.
                Array.Copy(_Reader, _Read - 12, _Flags, 0, 6);
                // Payload runs from index 4 up to _Read-14, giving _Read-17 chars: a 20-byte reply
                // carries 3. The largest _Read of 215 gives 198, which is the size of _Parser.
                _Parse = _Read - 0x11;
                if (_Parse > 0) Array.Copy(_Reader, 4, _Parser, 0, (int)_Parse);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads one byte into _Buffer through overlapped I/O. An immediate completion returns at
        /// once. A pending read waits up to wait milliseconds on _EventRead, and on timeout cancels
        /// the I/O so that GetOverlappedResult reports 0 bytes and the method returns false. Any
        /// other failure also returns false.
        /// </summary>
        private bool Read(int wait)
        {
            uint bytes = 0;
            if (Serials.ReadFile(_Port, _Buffer, 1, ref bytes, ref _OverlappedRead[0])) return (bytes == 1);
            if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
            {
                if (!_EventRead.WaitOne(wait, false)) Serials.CancelIo(_Port);
                // bWait is false, so this reports the count without blocking; after CancelIo the
                // count is 0.
                Serials.GetOverlappedResult(_Port, ref _OverlappedRead[0], ref bytes, false);
                return (bytes == 1);
            }
            return false;
        }
        /// <summary>
        /// Collects one reply frame into _Reader, giving each byte up to 11 seconds. 0x03 ends the
        /// frame and is stored. 0x16 is skipped without being stored, and 0x15 resends the last
        /// frame and starts collecting again.
        /// </summary>
        private bool Reader()
        {
            var chs = (byte)0;
            _Read = 0;
            while (true)
            {
                if (!Read(11000)) return false;
                switch (_Buffer[0])
                {
                    case 0x3: _Reader[_Read++] = 0x3; return true;
                    // chs counts 0x15 bytes: the first two resend _Writer and reset _Read, and the
                    // third makes Reader fail. A failed resend also fails at once.
                    case 0x15: if (++chs < 3 && Write(11000)) { _Read = 0; break; } return false;
                    case 0x16: break;
                    // _Reader holds 215 bytes (indexes 0–214). After storing index 214, _Read is
                    // 215 and Reader gives up, so a stray byte can never overflow the buffer.
                    default: _Reader[_Read++] = _Buffer[0]; if (_Read > 214) return false; break;
                }
            }
        }
        /// <summary>
        /// Converts a tariff letter 'A'–'H' from a reply into 1–8; any other char gives 0.
        /// </summary>
        private byte Tariffs(char tariff)
        {
            switch (tariff)
            {
                case 'A': return 0x1;
                case 'B': return 0x2;
                case 'C': return 0x3;
                case 'D': return 0x4;
                case 'E': return 0x5;
                case 'F': return 0x6;
                case 'G': return 0x7;
                case 'H': return 0x8;
            }
            return 0x0;
        }
        /// <summary>
        /// Converts tariff numbers 1–8 into letters 'A'–'H' for requests; any other value gives
        /// '\0', which is then sent as a zero byte.
        /// </summary>
        private char Tariffs(byte tariff)
        {
            switch (tariff)
            {
                case 0x1: return 'A';
                case 0x2: return 'B';
                case 0x3: return 'C';
                case 0x4: return 'D';
                case 0x5: return 'E';
                case 0x6: return 'F';
                case 0x7: return 'G';
                case 0x8: return 'H';
            }
            return '\0';
        }
        /// <summary>
        /// Sends _Write bytes of _Writer through overlapped I/O and succeeds only when the full
        /// count was written. A pending write waits up to wait milliseconds on _EventWrite and then
        /// reads the result without blocking. Unlike Read, it does not cancel the I/O on timeout.
        /// </summary>
        private bool Write(int wait)
        {
            uint bytes = 0;
            if (Serials.WriteFile(_Port, _Writer, _Write, ref bytes, ref _OverlappedWrite[0])) return (bytes == _Write);
            if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
            {
                _EventWrite.WaitOne(wait, false);
                Serials.GetOverlappedResult(_Port, ref _OverlappedWrite[0], ref bytes, false);
                return (bytes == _Write);
            }
            return false;
        }
        /// <summary>
        /// Builds a request frame for command id with content as its payload and sends it. The
        /// frame is the payload plus ten bytes: 0x01, length byte, tag, id, payload, 0x05, four
        /// check digits, 0x03. Each payload char is cast to a byte, so callers pass text already
        /// translated by Maps.
        /// </summary>
        private bool Writer(byte id, string content)
        {
            var data = content.ToCharArray();
            _Write = (uint)(10 + data.Length);
            // _Writer is 213 bytes long, so frames up to 213 bytes (a payload of 203) are built;
            // longer content fails without writing anything.
            if (_Write < 214)
            {
                _Tag++;
                // _Tag starts at 127, so the first frame uses 32 and later frames count 33, 34 …
                // 127 and then wrap back to 32. Parser matches each reply against this value.
                if (_Tag > 127) _Tag = 32;
                // Length byte is the frame length minus six plus 32: an empty payload gives 10 - 6
                // + 32 = 36.
                var ch1 = (byte)(_Write - 6 + 32);
                // Checksum covers every byte from index 1 through the 0x05 marker; the payload
                // bytes are added in the loop below.
                var sum = ch1 + _Tag + id + 5;
                _Writer[0] = 0x01;
                _Writer[1] = ch1;
                _Writer[2] = _Tag;
                _Writer[3] = id;
                _Writer[_Write - 6] = 0x05;
                _Writer[_Write - 1] = 0x03;
                int i;
                for (i = 0; i < data.Length; i++)
                {
                    ch1 = (byte)data[i];
                    _Writer[i + 4] = ch1;
                    sum += ch1;
                }
                // The sum becomes four hex digits. Subtracting 7 from a letter turns 'A'–'F' into
                // 0x3A–0x3F, so each digit is sent as 0x30 plus its value. Example: length 36, tag
                // 32, id 0x4A (74) and 5 sum to 147, "0093", which is sent as 0x30 0x30 0x39 0x33.
                var bytes = sum.ToString("X4").ToCharArray();
                for (i = 0; i < 4; i++)
                {
                    var ch2 = bytes[i];
                    ch1 = (byte)ch2;
                    if (char.IsLetter(ch2)) ch1 -= 0x7;
                    _Writer[_Write - 5 + i] = ch1;
                }
                return Write(11000);
            }
            return false;
        }
        /// <summary>
        /// One-byte landing buffer for each overlapped read.
        /// </summary>
        private byte[] _Buffer = new byte[1];
        private AutoResetEvent _EventRead = new AutoResetEvent(false);
        private AutoResetEvent _EventWrite = new AutoResetEvent(false);
        /// <summary>
        /// Six status bytes from the last reply. Each command clears them before sending, so after
        /// a failed exchange every flag property reads false.
        /// </summary>
        private byte[] _Flags = new byte[6];
        private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
        private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
        /// <summary>
        /// Sized for the largest payload Parser can extract, 215 - 17 = 198 chars.
        /// </summary>
        private char[] _Parser = new char[198];
        private IntPtr _Port = IntPtr.Zero;
        private byte[] _Reader = new byte[0xd7];
        private byte _Tag = 127;
        private User _User = new User(4, string.Empty, "0000");
        /// <summary>
        /// Outgoing frame buffer. Reader resends its contents after 0x15, so it must still hold the
        /// last request at that point.
        /// </summary>
        public byte[] _Writer = new byte[0xd5];
        /// <summary>
        /// Binds each OVERLAPPED to its own event, so read and write completions are waited on
        /// separately. It also passes the I/O buffers and OVERLAPPED arrays to Serials.Pin, because
        /// the asynchronous calls refer to them after returning.
        /// </summary>
        public FpE200()
        {
            _OverlappedRead[0].hEvent = _EventRead.Handle;
            _OverlappedWrite[0].hEvent = _EventWrite.Handle;
            Serials.Pin(_Buffer, _Writer, _OverlappedRead, _OverlappedWrite);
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
        /// Queries the device with command 0x63 and fills detects.Owner from the reply. It then
        /// sends 0x5a and takes Version from the first four chars of field 0 and Serial from field
        /// 4. Success returns null only when Fiscals.Version accepts the version against 2.0M;
        /// rejection gives Errors(28).
        /// </summary>
        public Errors Detects(Fiscals.Detects detects)
        {
            if (_Port == IntPtr.Zero || detects == null) return new Errors(0);
            int i;
            for (i = 0; i < 6; i++) _Flags[i] = 0;
            if (!Writer(0x63, string.Empty)) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            // Status bits are tested in this order, so a set 0x2 in byte 1 wins over the other two
            // checks.
            if ((_Flags[1] & 0x2) > 0) return new Errors(224);
            if ((_Flags[1] & 0x4) > 0) return new Errors(225);
            if ((_Flags[2] & 0x4) == 0) return new Errors(226);
            if (_Parse > 0)
            {
                detects.Owner = Maps(new string(_Parser, 0, (int)_Parse));
                for (i = 0; i < 6; i++) _Flags[i] = 0;
                if (!Writer(0x5a, string.Empty)) return new Errors(25);
                if (!Reader()) return new Errors(27);
                if (!Parser()) return new Errors(25);
                if (_Parse > 0)
                {
                    try
                    {
                        string[] data = (new string(_Parser, 0, (int)_Parse)).Split(',');
                        detects.Version = data[0].Substring(0, 4);
                        detects.Serial = Maps(data[4]);
                        // A reply with fewer than five fields or a field 0 shorter than four chars
                        // throws, and the catch turns that into Errors(25).
                        return (Fiscals.Version(detects.Version, 2.0M, string.Empty) ? null : new Errors(28));
                    }
                    catch { return new Errors(25); }
                }
            }
            // Reached when either reply carried no payload. The result depends on bit 0x20 of
            // status byte 3, the same choice every command here makes on failure.
            return new Errors((_Flags[3] & 0x20) > 0 ? 223 : 31);
        }
        public Errors Document()
        {
            if (_Port == IntPtr.Zero) return new Errors(0);
            for (int i = 0; i < 6; i++) _Flags[i] = 0;
            if (!Writer(0x27, string.Empty)) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            // Bit 0x20 of status byte 0 (what Error reads) marks a failed command even when the
            // frame itself was valid.
            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[3] & 0x20) > 0 ? 223 : 31);
            return null;
        }
        public Errors Document(string buffer)
        {
            if (_Port == IntPtr.Zero) return new Errors(0);
            for (int i = 0; i < 6; i++) _Flags[i] = 0;
            // Each line is translated and cut to 30 chars before sending; a null line sends an
            // empty payload.
            if (!Writer(0x2a, (buffer == null ? string.Empty : Maps(buffer, 30, false)))) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[3] & 0x20) > 0 ? 223 : 31);
            return null;
        }
        /// <summary>
        /// Sends 0x26 and expects a plain integer payload. On success it stores that integer in
        /// opens.All when opens is not null; an empty or non-numeric payload gives the status-based
        /// error.
        /// </summary>
        public Errors Document(Fiscals.Opens opens)
        {
            if (_Port == IntPtr.Zero) return new Errors(0);
            for (int i = 0; i < 6; i++) _Flags[i] = 0;
            if (!Writer(0x26, string.Empty)) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            if (_Parse > 0)
            {
                try
                {
                    int ptr = int.Parse(new string(_Parser, 0, (int)_Parse));
                    if (opens != null) opens.All = ptr;
                    return null;
                }
                catch { /* ignore */ }
            }
            return new Errors((_Flags[3] & 0x20) > 0 ? 223 : 31);
        }
        public Errors Document(Fiscals.Opens opens, StringCollection buffer)
        {
            if (buffer == null || buffer.Count == 0) return new Errors(0);
            Errors error;
            // Runs the full sequence: the opening command (0x26), one 0x2a per line, then the
            // closing command (0x27). A null or empty collection sends nothing.
            if ((error = Document(opens)) == null)
            {
                for (int i = 0; i < buffer.Count; i++)
                {
                    // The first failing line ends the sequence, and its error is returned without
                    // sending the closing command.
                    if ((error = Document(buffer[i])) != null) return error;
                }
                return Document();
            }
            return error;
        }
        public Errors Record(int ptr)
        {
            if (_Port == IntPtr.Zero) return new Errors(0);
            for (int i = 0; i < 6; i++) _Flags[i] = 0;
            // Payload is "D" plus the number, for example "D12"; the range overload below sends
            // "D3,9".
            if (!Writer(0x6b, "D" + ptr.ToString())) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[3] & 0x20) > 0 ? 223 : 31);
            return null;
        }
        public Errors Record(int start, int end)
        {
            if (_Port == IntPtr.Zero) return new Errors(0);
            for (int i = 0; i < 6; i++) _Flags[i] = 0;
            if (!Writer(0x6b, "D" + start.ToString() + "," + end.ToString())) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[3] & 0x20) > 0 ? 223 : 31);
            return null;
        }
        public Errors Record(Fiscals.Record record, bool names)
        {
            if (_Port == IntPtr.Zero || record == null || record.Name == null) return new Errors(0);
            int i;
            for (i = 0; i < 6; i++) _Flags[i] = 0;
            // Payload fields are comma-separated: for tariff 2, Ptr 15 and name "Milk" it reads
            // "PB15,<price>,0,Milk". The price is formatted with Formats.Digits.Neutral, and the
            // name is cut to 32 chars with commas turned into dots.
            if (!Writer(0x6b, "P" + Tariffs(record.Tariff) + record.Ptr.ToString() + "," + record.Price.ToString(Albeno.Pos.Configurator.Formats.Digits.Neutral) + ",0," + Maps(record.Name, 32, true))) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[3] & 0x20) > 0 ? 223 : 31);

            return null;
        }
        /// <summary>
        /// Sends "F" and fills record from the reply fields: 1 is Ptr, 2 starts with the tariff
        /// letter, 3 is Price and 5 is the name. Replies starting with 'F' or 'N' give Errors(23).
        /// Parse failures give Errors(25), and an empty payload gives the status-based error.
        /// </summary>
        public Errors Record(Fiscals.Record record)
        {
            if (_Port == IntPtr.Zero || record == null) return new Errors(0);
            int i;
            for (i = 0; i < 6; i++) _Flags[i] = 0;
            if (!Writer(0x6b, "F")) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            if (_Parse > 0)
            {
                if (_Parser[0] == 'F' || _Parser[0] == 'N') return new Errors(23);
                try
                {
                    string[] data = (new string(_Parser, 0, (int)_Parse)).Split(',');
                    record.Ptr = int.Parse(data[1], Albeno.Pos.Configurator.Formats.Digits.Neutral);
                    record.Name = Maps(data[5]);
                    record.Price = decimal.Parse(data[3], Albeno.Pos.Configurator.Formats.Digits.Neutral);
                    record.Tariff = Tariffs(data[2][0]);
                    return null;
                }
                catch { /* ignore */ }
            }
            else return new Errors((_Flags[3] & 0x20) > 0 ? 223 : 31);
            return new Errors(25);
        }
        public Errors Record(Fiscals.Records records)
        {
            if (_Port == IntPtr.Zero || records == null) return new Errors(0);
            int i;
            for (i = 0; i < 6; i++) _Flags[i] = 0;
            if (!Writer(0x6b, "I")) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            if (_Parse > 0)
            {
                try
                {
                    if (_Parser[0] == 'F') return new Errors(25);
                    // The leading char of the reply is dropped before splitting, so "I5,100,7"
                    // would yield Name 5, Capacity 100, Count 7.
                    string[] data = (new string(_Parser, 0, (int)_Parse)).Substring(1).Split(',');
                    records.Name = int.Parse(data[0], Albeno.Pos.Configurator.Formats.Digits.Neutral);
                    records.Capacity = int.Parse(data[1], Albeno.Pos.Configurator.Formats.Digits.Neutral);
                    records.Count = int.Parse(data[2], Albeno.Pos.Configurator.Formats.Digits.Neutral);
                    return null;
                }
                catch { /* ignore */ }
            }
            else return new Errors((_Flags[3] & 0x20) > 0 ? 223 : 31);

            return new Errors(0x19);
        }
        public Errors Record(ref List<object> records, byte id, string content)
        {
            return null;
        }
        public Errors Report(bool all)
        {
            if (_Port == IntPtr.Zero) return new Errors(0);
            for (int i = 0; i < 6; i++) _Flags[i] = 0;
            // First field is "1" when all is set, otherwise "0", followed by the fixed ",1,65023".
            if (!Writer(0x6f, (all ? "1" : "0") + ",1,65023")) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[3] & 0x20) > 0 ? 223 : 31);
            return null;
        }
        public Errors ReportX(bool partial)
        {
            if (_Port == IntPtr.Zero) return new Errors(0);
            for (int i = 0; i < 6; i++) _Flags[i] = 0;
            // Shares command 0x45 with ReportZ; only the payload differs: "1" or "2" here and "0A"
            // there.
            if (!Writer(0x45, (partial ? "1" : "2"))) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[3] & 0x20) > 0 ? 223 : 31);
            return null;
        }
        public Errors ReportZ()
        {
            if (_Port == IntPtr.Zero) return new Errors(0);
            for (int i = 0; i < 6; i++) _Flags[i] = 0;
            if (!Writer(0x45, "0A")) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[3] & 0x20) > 0 ? 223 : 31);
            return null;
        }
        /// <summary>
        /// Opens COM port port.Ptr for overlapped read and write access. It sets a 1024-byte queue
        /// size, the port's baud rate with 8 data bits, and 100 ms interval and 10 s total
        /// timeouts. Success returns null; if any step fails, the handle is closed and _Port is
        /// reset.
        /// </summary>
        public Errors Start(Serials.Port port)
        {
            if (!Started)
            {
                // Port numbers outside 1 to PortBindableItem.comPortMaxValue, or a null port, give
                // Errors(0) without touching any handle.
                if (port == null || port.Ptr < 1 || port.Ptr > Albeno.Pos.Configurator.UI.Forms.PortBindableItem.comPortMaxValue)
                    return new Errors(0);

                // 0xC0000000 requests read and write access and 0x3 opens an existing device only.
                // 0x40000000 makes the handle overlapped, which the Read and Write methods depend
                // on.
                _Port = Serials.CreateFile("\\\\.\\COM" + port.Ptr.ToString(), 0xc0000000, 0, IntPtr.Zero, 0x3, 0x40000000, IntPtr.Zero);
                // An invalid handle value of -1 skips configuration and falls through to the error
                // path.
                if (_Port.ToInt32() != -1)
                {
                    Serials.SetupComm(_Port, 0x400, 0x400);
                    Serials.DCB dcb = new Serials.DCB();
                    dcb.DCBlength = (uint)Marshal.SizeOf(dcb);
                    if (Serials.GetCommState(_Port, ref dcb))
                    {
                        dcb.BaudRate = port.Baud;
                        dcb.Parity = 0;
                        dcb.ByteSize = 8;
                        dcb.StopBits = 0;
                        dcb.fBitFields = (dcb.fBitFields & 0xffffcf83);
                        if (Serials.SetCommState(_Port, ref dcb))
                        {
                            Serials.COMMTIMEOUTS com = new Serials.COMMTIMEOUTS();
                            com.ReadIntervalTimeout = 100;
                            com.ReadTotalTimeoutConstant = 10000;
                            com.WriteTotalTimeoutMultiplier = 100;
                            com.WriteTotalTimeoutConstant = 10000;
                            if (Serials.SetCommTimeouts(_Port, ref com)) return null;
                        }
                    }
                    Serials.CloseHandle(_Port);
                }
                _Port = IntPtr.Zero;
            }
            // Also returned when the port is already open, so Stop must run before Start can
            // reopen a port.
            return new Errors(0x14);
        }
        /// <summary>
        /// Sends 0x4a only to refresh _Flags; the payload is ignored, and the flag properties read
        /// the new status afterwards.
        /// </summary>
        public Errors Status()
        {
            if (_Port == IntPtr.Zero) return new Errors(0);
            for (int i = 0; i < 6; i++) _Flags[i] = 0;
            if (!Writer(0x4a, string.Empty)) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            return null;
        }
        public void Stop()
        {
            if (Started)
            {
                Serials.CloseHandle(_Port);
                _Port = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Sends 0x53 and reads one entry per slot in tariffs.Tariff. Char i of field 1 says
        /// whether tariff i is in use ('1'), and its rate is field i+2. An empty payload or a short
        /// field list throws and yields Errors(25).
        /// </summary>
        public Errors Tariffs(Fiscals.Tariffs tariffs)
        {
            if (_Port == IntPtr.Zero || tariffs == null) return new Errors(0);
            int i;
            for (i = 0; i < 6; i++) _Flags[i] = 0;
            if (!Writer(0x53, string.Empty)) return new Errors(25);
            if (!Reader()) return new Errors(27);
            if (!Parser()) return new Errors(25);
            try
            {
                string[] data = (new string(_Parser, 0, (int)_Parse)).Split(',');
                for (i = 0; i < tariffs.Tariff.Length; i++)
                {
                    tariffs.Used[i] = (data[1][i] == '1');
                    if (tariffs.Used[i]) tariffs.Tariff[i] = decimal.Parse(data[i + 2], Albeno.Pos.Configurator.Formats.Digits.Neutral);
                }
                return null;
            }
            catch { /* ignore */ }
            return new Errors(25);
        }
        /// <summary>
        /// This and the flag properties below read single bits of _Flags, so they report the status
        /// of the last command exchanged, not the live device state.
        /// </summary>
        public bool Bit3
        {
            get { return ((_Flags[0] & 0x8) > 0); }
        }
        public bool Detect
        {
            get { return true; }
        }
        public bool Error
        {
            get { return ((_Flags[0] & 0x20) > 0); }
        }
        public bool ErrorModule
        {
            get { return ((_Flags[4] & 0x20) > 0); }
        }
        public bool Fiscalized
        {
            get { return ((_Flags[5] & 0x8) > 0); }
        }
        public bool HasDocument
        {
            get { return ((_Flags[2] & 0x20) > 0); }
        }
        public bool HasReceipt
        {
            get { return ((_Flags[2] & 0x8) > 0); }
        }
        /// <summary>
        /// The port counts as open while _Port holds a handle; Start and Stop are the only places
        /// that change it.
        /// </summary>
        public bool Started
        {
            get { return (_Port != IntPtr.Zero); }
        }
        public User User
        {
            get { return _User; }
        }
        public bool NoSetup
        {
            get { return false; }
        }
    }
}

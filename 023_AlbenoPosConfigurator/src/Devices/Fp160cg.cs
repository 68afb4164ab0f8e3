/*
 * Drives a fiscal device over an overlapped Win32 serial port. Start opens and configures the COM
 * port, and Stop closes it. Each public command clears the six status bytes, and Writer builds and
 * sends a framed request from _Writer. Reader collects the reply byte by byte into _Reader, and
 * Parser checks its framing and copies the payload into _Parser and the status bytes into _Flags.
 * Every command reuses these shared buffers, so only one command may be in progress at a time, and
 * the status properties describe whichever reply was parsed last. The Maps methods convert text
 * between Unicode and the device's single-byte character codes.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Runtime.InteropServices;
using Albeno.Pos.Configurator.Formats;

namespace Albeno.Pos.Configurator.Devices
{
    /// <summary>
    /// Public commands return null on success and an Errors code otherwise: 0 when the port is not
    /// open or a required argument is null, 25 when a frame cannot be sent or the reply is
    /// malformed, 27 when no complete reply arrives, and 30 or 31 when the 32-bit of status byte 0
    /// is set; the choice between 30 and 31 depends on the 1-bit of status byte 2.
    /// </summary>
    class Fp160cg : IFiscal
    {
        /// <summary>
        /// Payload length of the last reply that passed Parser; it is set to 0 before each check.
        /// </summary>
        uint _Parse;
        /// <summary>
        /// Number of bytes collected into _Reader for the current reply.
        /// </summary>
        uint _Read;
        /// <summary>
        /// Total length of the frame in _Writer, which Reader also relies on when it resends the
        /// same frame.
        /// </summary>
        uint _Write;
        /// <summary>
        /// One-byte target for every overlapped ReadFile, so the port is read one byte at a time.
        /// </summary>
        byte[] _Buffer = new byte[1];
        AutoResetEvent _EventRead = new AutoResetEvent(false);
        AutoResetEvent _EventWrite = new AutoResetEvent(false);
        /// <summary>
        /// Six status bytes copied from the reply trailer; every command zeroes them before
        /// sending, so a failed exchange leaves all status properties false.
        /// </summary>
        byte[] _Flags = new byte[6];
        Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
        Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
        /// <summary>
        /// The size 198 equals the largest reply Reader keeps (215 bytes) minus the 17 framing
        /// bytes that Parser strips.
        /// </summary>
        char[] _Parser = new char[198];
        IntPtr _Port = IntPtr.Zero;
        /// <summary>
        /// Reader stops collecting once 215 bytes are stored, so this array is never overrun.
        /// </summary>
        byte[] _Reader = new byte[215];
        /// <summary>
        /// Starting at 127 makes the first Writer call wrap the tag to 32, after which tags cycle
        /// through 32..127.
        /// </summary>
        byte _Tag = 127;
        User _User = new User(4, string.Empty, "0000");
        /// <summary>
        /// Writer only builds frames shorter than 214 bytes, so frames fit in these 213 bytes and
        /// content is limited to 203 characters.
        /// </summary>
        public byte[] _Writer = new byte[213];

        /// <summary>
        /// Converts a device string to Unicode: the byte ranges 192..216 and 224..248 move up by
        /// 848 into Cyrillic (192 becomes 1040), a fixed table supplies the Latin letters with
        /// carons and strokes, and other non-ASCII bytes become '?'.
        /// </summary>
        string Maps(string buffer)
        {
            string result = string.Empty;

            // Null or empty input yields an empty string, and control characters below 32, such as
            // tab or newline, also become '?'.
            if (buffer != null && buffer.Length > 0)
                foreach (char item in buffer)
                {
                    int code = item;

                    if (code >= 32 && code < 127)
                    {
                        result += item;
                        continue;
                    }
                    if ((code >= 192 && code < 217) || (code >= 224 && code < 249))
                    {
                        result += (char)(code + 848);
                        continue;
                    }
                    switch (code)
                    {
                        case 198:
                            result += 'Ć';
                            break;
                        case 208:
                            result += 'Đ';
                            break;
                        case 200:
                            result += 'Č';
                            break;
                        case 138:
                            result += 'Š';
                            break;
                        case 142:
                            result += 'Ž';
                            break;
                        case 230:
                            result += 'ć';
                            break;
                        case 240:
                            result += 'đ';
                            break;
                        case 232:
                            result += 'č';
                            break;
                        case 154:
                            result += 'š';
                            break;
                        case 158:
                            result += 'ž';
                            break;
                        default:
                            result += '?';
                            break;
                    }
                }

            return result;
        }

        /// <summary>
        /// Does the reverse of Maps(string) and turns Unicode text into device codes held in chars.
        /// Cyrillic 1040..1064 and 1072..1096 move down by 848, so 1040 becomes 192. The Latin
        /// letters with carons and strokes get fixed codes, and anything else becomes '?'. When
        /// point is true, commas become dots before mapping, and a positive length truncates the
        /// result.
        /// </summary>
        string Maps(string buffer, int length, bool point)
        {
            string result = string.Empty;

            if (buffer != null)
            {
                if (point)
                    buffer = buffer.Replace(",", ".");

                // A single Replace pass halves runs of spaces rather than collapsing them: four
                // spaces become two, and three become two.
                buffer = buffer.Replace("  ", " ");

                if (buffer.Length > 0)
                {
                    foreach (char item in buffer)
                    {
                        int code = item;

                        if (code >= 32 && code < 127)
                        {
                            result += item;
                            continue;
                        }
                        if ((code >= 1040 && code < 1065) || (code >= 1072 && code < 1097))
                        {
                            result += (char)(code - 848);
                            continue;
                        }
                        switch (code)
                        {
                            case 262:
                                result += (char)198;
                                break;
                            case 272:
                                result += (char)208;
                                break;
                            case 268:
                                result += (char)200;
                                break;
                            case 352:
                                result += (char)0x8a;
                                break;
                            case 381:
                                result += (char)142;
                                break;
                            case 263:
                                result += (char)230;
                                break;
                            case 273:
                                result += (char)240;
                                break;
                            case 269:
                                result += (char)232;
                                break;
                            case 353:
                                result += (char)0x9a;
                                break;
                            case 382:
                                result += (char)0x9e;
                                break;
                            default:
                                result += '?';
                                break;
                        }
                    }

                    // Each input character yields exactly one output character, so truncation cuts
                    // after length source characters; for example, with length 20 a 25-character
                    // name keeps its first 20. Null or empty input returns an empty string
                    // whatever the length.
                    if (length > 0 && result.Length > length)
                        result = result.Substring(0, length);
                }
            }

            return result;
        }

        /// <summary>
        /// Applies the same Unicode-to-device mapping and truncation as Maps(buffer, length,
        /// false), but it leaves doubled spaces untouched.
        /// </summary>
        string Maps2(string buffer, int length)
        {
            string result = string.Empty;

            if (buffer != null && buffer.Length > 0)
            {
                foreach (char item in buffer)
                {
                    int code = item;

                    if (code >= 32 && code < 127)
                    {
                        result += item;
                        continue;
                    }
                    if ((code >= 1040 && code < 1065) || (code >= 1072 && code < 1097))
                    {
                        result += (char)(code - 848);
                        continue;
                    }
                    switch (code)
                    {
                        case 262:
                            result += (char)198;
                            break;
                        case 272:
                            result += (char)208;
                            break;
                        case 268:
                            result += (char)200;
                            break;
                        case 352:
                            result += (char)0x8a;
                            break;
                        case 381:
                            result += (char)142;
                            break;
                        case 263:
                            result += (char)230;
                            break;
                        case 273:
                            result += (char)240;
                            break;
                        case 269:
                            result += (char)232;
                            break;
                        case 353:
                            result += (char)0x9a;
                            break;
                        case 382:
                            result += (char)0x9e;
                            break;
                        default:
                            result += '?';
                            break;
                    }
                }

                if (length > 0 && result.Length > length)
                    result = result.Substring(0, length);
            }

            return result;
        }

        /// <summary>
        /// Accepts a reply only if it is longer than 16 bytes, starts with 1, ends with 3, and has
        /// 4 at _Read-13 and 5 at _Read-6. Its bytes 2 and 3 must also echo the tag and command of
        /// the frame just sent. For a 20-byte reply: payload 4..6, 4 at 7, status 8..13, 5 at 14,
        /// four bytes 15..18, and 3 at 19.
        /// </summary>
        bool Parser()
        {
            _Parse = 0;

            if (_Read > 16 && _Reader[0] == 1 && _Reader[2] == _Writer[2] && _Reader[3] == _Writer[3] && _Reader[_Read - 13] == 4 && _Reader[_Read - 6] == 5 && _Reader[_Read - 1] == 3)
            {
                Array.Copy(_Reader, _Read - 12, _Flags, 0, 6);
                // The 17 framing bytes are 4 header bytes, the 4 separator, 6 status bytes, the 5,
                // 4 checksum bytes and the closing 3. With _Read capped at 215, the payload is at
                // most 198 bytes.
                _Parse = (uint)(_Read - 17);

                if (_Parse > 0)
                    Array.Copy(_Reader, 4, _Parser, 0, (int)_Parse);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads exactly one byte into _Buffer, waiting up to wait milliseconds when the read
        /// completes asynchronously.
        /// </summary>
        bool Read(int wait)
        {
            uint read = 0;

            if (Serials.ReadFile(_Port, _Buffer, 1, ref read, ref _OverlappedRead[0]))
                return (read == 1);

            int lastError = Marshal.GetLastWin32Error();

            if (lastError == Serials.ERROR_IO_PENDING)
            {
                // A timed-out read is cancelled and leaves read at 0, which reports failure.
                if (!_EventRead.WaitOne(wait, false)) Serials.CancelIo(_Port);

                Serials.GetOverlappedResult(_Port, ref _OverlappedRead[0], ref read, false);

                return (read == 1);
            }

            // Any other error from ReadFile fails at once, which ends Reader's loop.
            return false;
        }

        /// <summary>
        /// Collects one reply frame into _Reader, allowing up to 11 seconds for each byte, and
        /// returns true only when byte 3 arrives. Bytes 21 and 22 are consumed as control bytes and
        /// never stored, so they cannot appear inside a parsed reply.
        /// </summary>
        bool Reader()
        {
            byte request = 0;
            _Read = 0;

            while (Read(11000))
            {
                switch (_Buffer[0])
                {
                    // Byte 21 discards what was gathered and resends the unchanged frame from
                    // _Writer, including the same tag. request reaches 1 and then 2, allowing two
                    // resends, and a third 21 fails the exchange.
                    case 21:
                        if (++request < 3 && Write(11000))
                        {
                            _Read = 0;
                            break;
                        }
                        return false;

                    // Byte 22 is skipped without storing, and the loop keeps waiting, so each 22
                    // restarts the per-byte timeout.
                    case 22:
                        break;

                    case 3:
                        _Reader[_Read++] = 3;
                        return true;

                    default:
                        _Reader[_Read++] = _Buffer[0];
                        break;
                }

                // At 215 stored bytes without a closing 3, the loop gives up and returns false.
                if (_Read > 214)
                    break;
            }

            return false;
        }

        /// <summary>
        /// Maps tariff letters 'A'..'H' to 1..8, and any other character to 0; the byte overload
        /// below reverses it, returning '\0' outside 1..8.
        /// </summary>
        byte Tariffs(char tariff)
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

        char Tariffs(byte tariff)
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
        /// Sends command 61 with the time as two-digit day, month and year, followed by 24-hour
        /// hours, minutes and seconds. It checks the reply like the other commands.
        /// </summary>
        Errors Time(DateTime date)
        {
            if (_Port == IntPtr.Zero)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            if (!Writer(61, date.ToString("dd-MM-yy HH:mm:ss")))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if ((_Flags[0] & 32) != 0)
                return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);

            return null;
        }

        /// <summary>
        /// Sends _Write bytes from _Writer and succeeds only if the written count equals _Write.
        /// </summary>
        bool Write(int wait)
        {
            uint write = 0;

            if (Serials.WriteFile(_Port, _Writer, _Write, ref write, ref _OverlappedWrite[0]))
                return (write == _Write);

            int lastError = Marshal.GetLastWin32Error();

            if (lastError == Serials.ERROR_IO_PENDING)
            {
                // The wait result is ignored and the pending write is not cancelled.
                // GetOverlappedResult is called without waiting, so a write still in progress
                // after the timeout does not report the full count.
                _EventWrite.WaitOne(wait, false);

                Serials.GetOverlappedResult(_Port, ref _OverlappedWrite[0], ref write, false);

                return (write == _Write);
            }
            return false;
        }

        /// <summary>
        /// Builds and sends a frame of 10 + content length bytes: 1, length byte, tag, command id,
        /// content, 5, four checksum bytes, 3. Content characters are cast straight to bytes, so
        /// text should already be mapped to device codes. For example, empty content gives a
        /// 10-byte frame with 5 at index 4, checksum at 5..8 and 3 at 9.
        /// </summary>
        bool Writer(byte id, string content)
        {
            char[] buffer = content.ToCharArray();
            _Write = 10 + (uint)buffer.Length;

            if (_Write < 214)
            {
                // _Tag is a byte, so 127 + 1 = 128 fails the range and wraps to 32.
                _Tag++;

                if (_Tag > 127)
                    _Tag = 32;

                // The length byte counts bytes 1 through the 5 separator, plus 32; empty content
                // gives 10 - 6 + 32 = 36.
                byte len = (byte)(_Write - 6 + 32);
                // The checksum adds the length byte, tag, command id, the 5 separator and every
                // content byte.
                uint sum = (uint)len + (uint)_Tag + id + 5;

                _Writer[0] = 1;
                _Writer[1] = len;
                _Writer[2] = _Tag;
                _Writer[3] = id;
                _Writer[_Write - 6] = 5;
                _Writer[_Write - 1] = 3;

                for (int i = 0; i < buffer.Length; i++)
                {
                    len = (byte)buffer[i];
                    _Writer[i + 4] = len;
                    sum += len;
                }

                // The worst case is content 203 × 255, plus 239, 127, 255 and 5, which totals
                // 52391 and still fits in four hex digits.
                char[] check = sum.ToString("X4").ToCharArray();

                for (int i = 0; i < 4; i++)
                {
                    char item = check[i];
                    len = (byte)item;

                    // Subtracting 7 from 'A'..'F' (65..70) gives 58..63, so every digit becomes
                    // 0x30 plus its nibble; for example, sum 0x01AF is sent as 0x30, 0x31, 0x3A,
                    // 0x3F.
                    if (Char.IsLetter(item))
                        len -= 7;

                    _Writer[_Write - 5 + i] = len;
                }

                return Write(11000);
            }

            return false;
        }

        public Fp160cg()
        {
            // Binds each OVERLAPPED structure to its own auto-reset event, so Read and Write can
            // wait on completion separately.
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
        /// Runs two queries. Command 99 fills Owner from field 0 of its reply. Command 90 then
        /// fills Version from the first six characters of field 0 and Serial from field 4. It
        /// returns 28 when Fiscals.Version rejects the version against 1.6 and "CG".
        /// </summary>
        public Errors Detects(Fiscals.Detects detects)
        {
            if (_Port == IntPtr.Zero || detects == null)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            if (!Writer(99, string.Empty))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if (_Parse > 0)
            {
                string buffer = new string(_Parser, 0, (int)_Parse);

                string[] table = buffer.Split(',');

                detects.Owner = Maps(table[0]);

                // The flags are zeroed again so that the second reply's status is not mixed with
                // the first.
                for (int i = 0; i < 6; i++)
                    _Flags[i] = 0;

                if (!Writer(90, string.Empty))
                    return new Errors(25);

                if (!Reader())
                    return new Errors(27);

                if (!Parser())
                    return new Errors(25);

                if (_Parse > 0)
                {
                    try
                    {
                        string buf = new string(_Parser, 0, (int)_Parse);

                        string[] tb = buf.Split(',');

                        // A field 0 shorter than six characters, or fewer than five fields, throws
                        // here and ends as error 25.
                        detects.Version = tb[0].Substring(0, 6);
                        detects.Serial = Maps(tb[4]);

                        return Fiscals.Version(detects.Version, 1.6M, "CG") ? null : new Errors(28);
                    }
                    catch { }

                    return new Errors(25);
                }
            }

            // This is reached when either reply has an empty payload; the error code then depends
            // only on status byte 2.
            return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
        }

        public Errors Document()
        {
            if (_Port == IntPtr.Zero)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            if (!Writer(39, string.Empty))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if ((_Flags[0] & 32) != 0)
                return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);

            return null;
        }

        public Errors Document(string buffer)
        {
            if (_Port == IntPtr.Zero)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            // Document lines are mapped to device codes and cut to 30 characters, and null is sent
            // as empty content.
            if (!Writer(42, buffer == null ? string.Empty : Maps(buffer, 30, false)))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if ((_Flags[0] & 32) != 0)
                return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);

            return null;
        }

        public Errors Document(Fiscals.Opens opens)
        {
            if (_Port == IntPtr.Zero)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            if (!Writer(38, string.Empty))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            // Command 38 must answer with exactly four digit characters, which are read as a
            // decimal number; for example, "0123" sets All to 123. Any other length gives 8 or 10
            // instead of the usual codes.
            if (_Parse == 4)
            {
                if (opens != null)
                    opens.All = (_Parser[0] - 48) * 1000 + (_Parser[1] - 48) * 100 + (_Parser[2] - 48) * 10 + (_Parser[3] - 48);

                return null;
            }

            return new Errors((_Flags[2] & 1) != 0 ? 8 : 10);
        }

        /// <summary>
        /// Opens with command 38, sends each line with command 42, and closes with command 39. The
        /// first failure returns at once, so later lines and the closing command are not sent. A
        /// null or empty collection fails with 0 before anything is sent.
        /// </summary>
        public Errors Document(Fiscals.Opens opens, StringCollection buffer)
        {
            if (buffer == null || buffer.Count == 0)
                return new Errors(0);

            Errors errors = Document(opens);

            if (errors != null)
                return errors;

            for (int item = 0; item < buffer.Count; item++)
            {
                errors = Document(buffer[item]);

                if (errors != null)
                    return errors;
            }

            return Document();
        }

        public Errors Record(int start, int end)
        {
            if (_Port == IntPtr.Zero)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            // Command 107 with "D" plus two comma-separated numbers; for example, start 1 and end
            // 5 send "D1,5".
            if (!Writer(107, "D" + start.ToString() + "," + end.ToString()))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if ((_Flags[0] & 32) != 0)
                return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);

            return null;
        }

        public Errors Record(int ptr)
        {
            if (_Port == IntPtr.Zero)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            if (!Writer(107, "D" + ptr.ToString()))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if ((_Flags[0] & 32) != 0)
                return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);

            return null;
        }

        public Errors Record(Fiscals.Record record)
        {
            if (_Port == IntPtr.Zero || record == null)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            if (!Writer(107, "F"))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if (_Parse > 0)
            {
                // A payload starting with 'F' or 'N' is reported as error 23 before any field is
                // parsed.
                if (_Parser[0] == 'F' || _Parser[0] == 'N')
                    return new Errors(23);

                try
                {
                    string buffer = new string(_Parser, 0, (int)_Parse);

                    string[] table = buffer.Split(',');

                    // Fields are read by position: 1 is the number, 2 the tariff letter, 3 the
                    // price and 5 the name. Any missing field or unparsable number ends as error
                    // 25.
                    record.Ptr = int.Parse(table[1], Digits.Neutral);
                    record.Name = Maps(table[5]);
                    record.Price = decimal.Parse(table[3], Digits.Neutral);
                    record.Tariff = Tariffs(table[2][0]);

                    return null;
                }
                catch { }

                return new Errors(25);
            }

            return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
        }

        public Errors Record(Fiscals.Record record, bool names)
        {
            if (_Port == IntPtr.Zero || record == null || record.Name == null)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            // Builds "P", the tariff letter, the number, the price, "0" and the name. For example,
            // tariff 1, number 12, price 3.50 and name "Milk" give "PA12,3.50,0,00012 Milk". The
            // name part is the number padded to five digits plus a space, so 14 characters remain
            // for the name within the 20-character limit, with commas turned into dots.
            if (!Writer(107, "P" + Tariffs(record.Tariff) + record.Ptr.ToString() + "," + record.Price.ToString(Digits.Neutral) + ",0," + Maps(record.Ptr.ToString("00000 ") + record.Name, 20, true)))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if ((_Flags[0] & 32) != 0)
                return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);

            return null;
        }

        public Errors Record(Fiscals.Records records)
        {
            if (_Port == IntPtr.Zero || records == null)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            // The reply to "I" carries three integers, read in order into Name, Capacity and
            // Count.
            if (!Writer(107, "I"))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if (_Parse > 0)
            {
                try
                {
                    string buffer = new string(_Parser, 0, (int)_Parse);

                    string[] table = buffer.Split(',');

                    records.Name = int.Parse(table[0], Digits.Neutral);
                    records.Capacity = int.Parse(table[1], Digits.Neutral);
                    records.Count = int.Parse(table[2], Digits.Neutral);

                    return null;
                }
                catch { }

                return new Errors(25);
            }

            return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
        }

        public Errors Record(ref System.Collections.Generic.List<object> records, byte id, string content)
        {
            return null;
        }

        public Errors Report(bool all)
        {
            if (_Port == IntPtr.Zero)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            // Command 111 takes "1" when all is true and "0" otherwise.
            if (!Writer(111, all ? "1" : "0"))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if ((_Flags[0] & 32) != 0)
                return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);

            return null;
        }

        public Errors ReportX(bool partial)
        {
            if (_Port == IntPtr.Zero)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            // Command 69 with "2" or "3" selects the two variants, while ReportZ below sends the
            // same command with no content.
            if (!Writer(69, partial ? "2" : "3"))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if ((_Flags[0] & 32) != 0)
                return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);

            return null;
        }

        public Errors ReportZ()
        {
            if (_Port == IntPtr.Zero)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            if (!Writer(69, string.Empty))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if ((_Flags[0] & 32) != 0)
                return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);

            return null;
        }

        /// <summary>
        /// Accepts port numbers 1 through PortBindableItem.comPortMaxValue. When the port is
        /// already open, nothing is checked and error 20 is returned.
        /// </summary>
        public Errors Start(Serials.Port port)
        {
            if (!Started)
            {
                if (port == null || port.Ptr < 1 || port.Ptr > Albeno.Pos.Configurator.UI.Forms.PortBindableItem.comPortMaxValue)
                    return new Errors(0);

                // Opens the port for reading and writing with exclusive access (share 0),
                // OPEN_EXISTING (3) and FILE_FLAG_OVERLAPPED (0x40000000). The overlapped flag is
                // what lets Read and Write use events and timeouts.
                _Port = Serials.CreateFile("\\\\.\\COM" + port.Ptr.ToString(), 0xc0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);
                if (_Port.ToInt32() != -1)
                {
                    Serials.SetupComm(_Port, 1024, 1024);

                    Serials.DCB dcb = new Serials.DCB();
                    Serials.COMMTIMEOUTS cto = new Serials.COMMTIMEOUTS();
                    dcb.DCBlength = (uint)Marshal.SizeOf(dcb);
                    // Sets a 100 ms gap between bytes and a 10000 ms read constant. Writes get 100
                    // ms per byte plus a 10000 ms constant.
                    cto.ReadIntervalTimeout = 0x64;
                    cto.ReadTotalTimeoutConstant = 0x2710;
                    cto.WriteTotalTimeoutMultiplier = 0x64;
                    cto.WriteTotalTimeoutConstant = 0x2710;

                    if (Serials.GetCommState(_Port, ref dcb))
                    {
                        dcb.BaudRate = port.Baud;
                        // Uses no parity, 8 data bits and one stop bit, with the baud rate taken
                        // from the port settings.
                        dcb.Parity = 0;
                        dcb.ByteSize = 8;
                        dcb.StopBits = 0;
                        // Clears bits 2–6 and 12–13 of the flag word. In the Win32 DCB layout
                        // these are CTS/DSR output flow control, DTR control, DSR sensitivity and
                        // RTS control.
                        dcb.fBitFields &= 0xffffcf83;

                        if (Serials.SetCommState(_Port, ref dcb) && Serials.SetCommTimeouts(_Port, ref cto))
                            return null;
                    }
                    // If setting state or timeouts fails, the handle is closed and _Port is reset,
                    // so Started stays false.
                    Serials.CloseHandle(_Port);
                }
                _Port = IntPtr.Zero;
            }

            return new Errors(20);
        }

        public Errors Status()
        {
            if (_Port == IntPtr.Zero)
                return new Errors(0);

            for (int item = 0; item < 6; item++)
                _Flags[item] = 0;

            if (!Writer(74, string.Empty))
                return new Errors(25);

            if (!Reader())
                return new Errors(27);

            if (!Parser())
                return new Errors(25);

            if ((_Flags[0] & 32) != 0)
                return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);

            return null;
        }

        /// <summary>
        /// Closes the handle only when the port is open, so calling it twice is harmless.
        /// </summary>
        public void Stop()
        {
            if (Started)
            {
                Serials.CloseHandle(_Port);
                _Port = IntPtr.Zero;
            }
        }

        // Returns the tax rate.
        public Errors Tariffs(Fiscals.Tariffs tariffs)
        {
            // Runs two queries. Command 83 returns, in field 2, eight '0' or '1' characters
            // marking tariffs A..H as used. Command 97 returns eight decimal rates, one per field.
            // Both target arrays need at least nine entries, because index 8 is always set to
            // false and 0.
            if (_Port == IntPtr.Zero || tariffs == null)
                return new Errors(0);

            try
            {
                for (int item = 0; item < 6; item++)
                    _Flags[item] = 0;

                if (!Writer(83, string.Empty))
                    return new Errors(25);

                if (!Reader())
                    return new Errors(27);

                if (!Parser())
                    return new Errors(25);

                // Here a set error bit returns 31 directly, without consulting status byte 2.
                if ((_Flags[0] & 32) != 0)
                    return new Errors(31);

                string buffer = new string(_Parser, 0, (int)_Parse);
                string[] result = buffer.Split(',');

                for (int i = 0; i < 8; i++)
                    tariffs.Used[i] = (result[2][i] == '1');

                tariffs.Used[8] = false;

                for (int i = 0; i < 6; i++)
                    _Flags[i] = 0;

                if (!Writer(97, string.Empty))
                    return new Errors(25);

                if (!Reader())
                    return new Errors(27);

                if (!Parser())
                    return new Errors(25);

                if ((_Flags[0] & 32) != 0)
                    return new Errors(31);

                buffer = new string(_Parser, 0, (int)_Parse);
                result = buffer.Split(',');

                for (int i = 0; i < 8; i++)
                    tariffs.Tariff[i] = decimal.Parse(result[i], Digits.Neutral);

                tariffs.Tariff[8] = 0M;

                return null;
            }
            catch { }

            return new Errors(25);
        }

        /// <summary>
        /// These status properties test single bits of _Flags from the last parsed reply. Bit3
        /// tests the 8-bit of status byte 0, and Error tests the same 32-bit that the commands
        /// check.
        /// </summary>
        public bool Bit3
        {
            get
            {
                return ((_Flags[0] & 8) != 0);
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
                return ((_Flags[0] & 32) != 0);
            }
        }

        /// <summary>
        /// ErrorModule tests the 32-bit of status byte 4, and Fiscalized tests the 8-bit of status
        /// byte 5.
        /// </summary>
        public bool ErrorModule
        {
            get
            {
                return ((_Flags[4] & 32) != 0);
            }
        }

        public bool Fiscalized
        {
            get
            {
                return ((_Flags[5] & 8) != 0);
            }
        }

        /// <summary>
        /// HasDocument tests the 32-bit and HasReceipt the 8-bit of status byte 2.
        /// </summary>
        public bool HasDocument
        {
            get
            {
                return ((_Flags[2] & 32) != 0);
            }
        }

        public bool HasReceipt
        {
            get
            {
                return ((_Flags[2] & 8) != 0);
            }
        }

        /// <summary>
        /// Start sets _Port and Stop resets it to zero, so Started is the only record that the port
        /// is open.
        /// </summary>
        public bool Started
        {
            get
            {
                return (_Port != IntPtr.Zero);
            }
        }

        public User User
        {
            get
            {
                return _User;
            }
        }

        public bool NoSetup
        {
            get
            {
                return false;
            }
        }
    }
}

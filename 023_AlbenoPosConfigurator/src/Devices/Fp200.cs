/*
 * Drives a fiscal printer over a Windows serial port using overlapped I/O. Start opens and
 * configures the COM port and must come before any command; Stop closes it. Each command clears
 * _Flags, builds a frame with Writer and sends it with Write. Reader then collects the reply byte
 * by byte, and Parser checks its framing and splits it into data characters (_Parser) and six
 * status bytes (_Flags). The public methods turn the outcome into an Errors object, where null
 * means success, and the properties test bits of the status bytes from the last reply. All
 * buffers, the frame tag and the status bytes are shared instance state, so one command must
 * finish before the next starts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;

using Albeno.Pos.Configurator.Formats;
using Albeno.Pos.Configurator.UI.Forms;

namespace Albeno.Pos.Configurator.Devices
{
    internal class Fp200 : IFiscal
    {
        /// <summary>
        /// Number of data characters that Parser copied into _Parser from the last reply; 0 when
        /// the reply was rejected.
        /// </summary>
        private uint _Parse = 0;
        /// <summary>
        /// Number of bytes of the current reply stored in _Reader, including the closing 0x03.
        /// </summary>
        private uint _Read = 0;
        /// <summary>
        /// Length in bytes of the frame in _Writer. Write sends this many bytes, and a resend after
        /// a 21 byte reuses it unchanged.
        /// </summary>
        private uint _Write = 0;
        /// <summary>
        /// One-byte receive buffer; Read fills it and Reader copies it into _Reader.
        /// </summary>
        private Byte[] _Buffer = new Byte[1];
        private AutoResetEvent _EventRead = new AutoResetEvent(false);
        private AutoResetEvent _EventWrite = new AutoResetEvent(false);
        /// <summary>
        /// Six status bytes taken from the last valid reply. Every command zeroes them first, so
        /// the status properties read false after a failed exchange.
        /// </summary>
        private Byte[] _Flags = new Byte[6];
        private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
        private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
        /// <summary>
        /// 198 is the 215-byte reply maximum minus the 17 framing bytes that Parser strips.
        /// </summary>
        private Char[] _Parser = new Char[198];
        private IntPtr _Port = IntPtr.Zero;
        /// <summary>
        /// Raw reply bytes. Reader stops with failure before more than 215 bytes are stored.
        /// </summary>
        private Byte[] _Reader = new Byte[215];
        /// <summary>
        /// Sequence tag echoed by the printer. It starts at 127 so the first Writer call wraps it
        /// to 0x20; it then cycles 0x20..127.
        /// </summary>
        private Byte _Tag = 127;
        private User _User = new User(4, string.Empty, "0000");
        /// <summary>
        /// Outgoing frame. Writer accepts frames of at most 213 bytes, so that is its size.
        /// </summary>
        public Byte[] _Writer = new Byte[213];

        public Fp200()
        {
            // Each overlapped structure carries the handle of its event, so a finished read or
            // write signals the event that Read or Write waits on.
            _OverlappedRead[0].hEvent = _EventRead.Handle;
            _OverlappedWrite[0].hEvent = _EventWrite.Handle;
            // These same array instances are passed to the overlapped calls later, so the fields
            // must not be replaced with new arrays.
            Serials.Pin(_Buffer, _Writer, _OverlappedRead, _OverlappedWrite);
        }

        /// <summary>
        /// Converts printer text back to local characters, the reverse of the three-argument Maps.
        /// Printable ASCII passes through. Codes 192..216 and 224..248 shift up by 848 into
        /// Cyrillic, for example 192 + 848 = 1040. Anything unmapped becomes '?'. Null or empty
        /// input gives an empty string.
        /// </summary>
        private String Maps(String buffer)
        {
            String result = String.Empty;

            if (buffer != null && buffer.Length > 0)
            {
                Int32 value = 0;

                foreach (Char @char in buffer)
                {
                    value = (Int32) @char;

                    if (value >= 32 && value < 127) result += @char;
                    else if (value >= 192 && value < 217 || value >= 224 && value < 249) result += (Char) (value + 848);
                    else
                    {
                        switch (value)
                        {
                            case 220:  result += 'Ć'; break;
                            case 252:  result += 'ć'; break;
                            case 218:  result += 'Đ'; break;
                            case 250:  result += 'đ'; break;
                            case 221:  result += 'Č'; break;
                            case 253:  result += 'č'; break;
                            case 222:  result += 'Š'; break;
                            case 254:  result += 'š'; break;
                            case 219:  result += 'Ž'; break;
                            case 251:  result += 'ž'; break;
                            case 128:  result += 'Ђ'; break;
                            case 163:  result += 'Ј'; break;
                            case 138:  result += 'Љ'; break;
                            case 140:  result += 'Њ'; break;
                            case 142:  result += 'Ћ'; break;
                            case 143:  result += 'Џ'; break;
                            case 144:  result += 'ђ'; break;
                            case 188:  result += 'ј'; break;
                            case 154:  result += 'љ'; break;
                            case 156:  result += 'њ'; break;
                            case 158:  result += 'ћ'; break;
                            case 159:  result += 'џ'; break;
                            default: result += '?'; break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts local text to printer text, the reverse of the one-argument Maps. For example,
        /// 'А' (1040) becomes 1040 - 848 = 192, and unmapped characters become '?'. When length is
        /// positive, the result is cut to that many characters; zero or less means no limit. Null
        /// gives an empty string.
        /// </summary>
        private String Maps(String buffer, Int32 length, Boolean point)
        {
            String result = String.Empty;

            if (buffer != null)
            {
                // Commas separate fields inside command data, so free text placed in a field swaps
                // them for dots when point is set.
                if (point) buffer = buffer.Replace(",", ".");

                if (buffer.Length > 0)
                {
                    Int32 value = 0;

                    foreach (Char @char in buffer)
                    {
                        value = (Int32) @char;

                        if (value >= 32 && value < 127) result += @char;
                        else if (value >= 1040 && value < 1065 || value >= 1072 && value < 1097) result += (Char) (value - 848);
                        else
                        {
                            switch (value)
                            {
                                case 262: result += 'Ü'; break;
                                case 263: result += 'ü'; break;
                                case 272: result += 'Ú'; break;
                                case 273: result += 'ú'; break;
                                case 268: result += 'Ý'; break;
                                case 269: result += 'ý'; break;
                                case 352: result += 'Þ'; break;
                                case 353: result += 'þ'; break;
                                case 381: result += 'Û'; break;
                                case 382: result += 'û'; break;
                                case 1026: result += '\x80'; break;
                                case 1032: result += '£'; break;
                                case 1033: result += '\x8A'; break;
                                case 1034: result += '\x8C'; break;
                                case 1035: result += '\x8E'; break;
                                case 1039: result += '\x8F'; break;
                                case 1106: result += '\x90'; break;
                                case 1112: result += '¼'; break;
                                case 1113: result += '\x9A'; break;
                                case 1114: result += '\x9C'; break;
                                case 1115: result += '\x9E'; break;
                                case 1119: result += '\x9F'; break;
                                default: result += '?'; break;
                            }
                        }
                    }

                    // Each input character yields exactly one output character, so this limit also
                    // counts input characters.
                    if ((length > 0) && (result.Length > length)) result = result.Substring(0, length);
                }
            }

            return result;
        }

        /// <summary>
        /// Works like the three-argument Maps, without comma replacement, except that the Latin
        /// letters with diacritics are reduced to plain ASCII letters. For example, 352 ('Š')
        /// becomes 'S'. The length limit works the same way.
        /// </summary>
        private String Maps2(String buffer, Int32 length)
        {
            String result = String.Empty;

            if (buffer != null && buffer.Length > 0)
            {
                Int32 value = 0;

                foreach (Char @char in buffer)
                {
                    value = (Int32) @char;

                    if (value >= 32 && value < 127) result += @char;
                    else if (value >= 1040 && value < 1065 || value >= 1072 && value < 1097) result += (Char) (value - 848);
                    else
                    {
                        switch (value)
                        {
                            case 262: result += 'C'; break;
                            case 263: result += 'c'; break;
                            case 272: result += 'D'; break;
                            case 273: result += 'd'; break;
                            case 268: result += 'C'; break;
                            case 269: result += 'c'; break;
                            case 352: result += 'S'; break;
                            case 353: result += 's'; break;
                            case 381: result += 'Z'; break;
                            case 382: result += 'z'; break;
                            case 1026: result += '\x80'; break;
                            case 1032: result += '£'; break;
                            case 1033: result += '\x8A'; break;
                            case 1034: result += '\x8C'; break;
                            case 1035: result += '\x8E'; break;
                            case 1039: result += '\x8F'; break;
                            case 1106: result += '\x90'; break;
                            case 1112: result += '¼'; break;
                            case 1113: result += '\x9A'; break;
                            case 1114: result += '\x9C'; break;
                            case 1115: result += '\x9E'; break;
                            case 1119: result += '\x9F'; break;
                            default: result += '?'; break;
                        }
                    }
                }

                if ((length > 0) && (result.Length > length)) result = result.Substring(0, length);
            }

            return result;
        }

        private bool Parser()
        {
            // Cleared first, so a rejected reply never leaves an old data count behind.
            _Parse = 0;

            // A valid reply has 0x01 first and echoes the tag and command id of the frame sent. It
            // ends with 0x04, six status bytes, 0x05, four check bytes and 0x03, so 0x04 sits 13
            // bytes and 0x05 sits 6 bytes from the end. At least 17 bytes are needed.
            if (_Read > 16 && _Reader[0] == 1 && _Reader[2] == _Writer[2] && _Reader[3] == _Writer[3] && _Reader[_Read - 13] == 4 && _Reader[_Read - 6] == 5 && _Reader[_Read - 1] == 3)
            {
                // The six status bytes lie between the 0x04 and 0x05 markers.
                Array.Copy(_Reader, _Read - 12, _Flags, 0, 6);

                // Four header bytes plus 13 trailing bytes make 17 framing bytes. A 30-byte reply,
                // for example, carries 30 - 17 = 13 data characters starting at index 4.
                _Parse = _Read - 17;

                if (_Parse > 0) Array.Copy(_Reader, 4, _Parser, 0, _Parse);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads one byte into _Buffer. A read that completes at once is checked directly. A
        /// pending read waits up to wait milliseconds on _EventRead. Any other failure returns
        /// false.
        /// </summary>
        private bool Read(int wait)
        {
            UInt32 read = 0;

            if (Serials.ReadFile(_Port, _Buffer, 1, ref read, ref _OverlappedRead[0])) return read == 1;
            else
            {
                Int32 lastError = Marshal.GetLastWin32Error();

                if (lastError == Serials.ERROR_IO_PENDING)
                {
                    // On timeout the pending read is cancelled, so the later result reports 0
                    // bytes and the method returns false instead of leaving a read outstanding on
                    // _Buffer.
                    if (!_EventRead.WaitOne(wait, false)) Serials.CancelIo(_Port);

                    // The call does not wait, because completion or cancellation has already been
                    // settled above.
                    Serials.GetOverlappedResult(_Port, ref _OverlappedRead[0], ref read, false);

                    return read == 1;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects one reply into _Reader, allowing each byte up to 11 seconds, until the 0x03
        /// terminator. It fails on a read timeout, on too many 21 bytes or on overflow.
        /// </summary>
        private bool Reader()
        {
            Byte check = 0;

            _Read = 0;

            while (true)
            {
                if (!Read(11000)) return false;

                switch (_Buffer[0])
                {
                    // The terminator is stored too, because Parser expects it as the last byte.
                    case 3:
                        _Reader[_Read++] = 0x03; 
                        
                        return true;

                    // A 21 byte makes the same frame be sent again, at most twice. The third 21,
                    // or a failed resend, ends the exchange with false. Partial data is discarded
                    // before the resend.
                    case 21:
                        if (++check < 3 && Write(11000))
                        {
                            _Read = 0;

                            continue;
                        }
                        else return false;

                    // 22 bytes are skipped and never stored, so they do not affect the frame
                    // positions Parser checks.
                    case 22:  continue;
                    // Storing stops once 215 bytes are held, which keeps the terminator within
                    // _Reader.
                    default:  _Reader[_Read++] = _Buffer[0]; if (_Read > 214) return false; break;
                }
            }
        }

        /// <summary>
        /// Turns a tariff character from a reply into its number 1..9; any other character gives 0.
        /// </summary>
        private Byte Tariffs(Char tariff)
        {
            switch (tariff)
            {
                case 'À': return 0x01;
                case 'Ã': return 0x02;
                case 'Ä': return 0x03;
                case '\x80': return 0x04;
                case 'Å': return 0x05;
                case 'Æ': return 0x06;
                case 'È': return 0x07;
                case '£': return 0x08;
                case 'Ê': return 0x09;
                default: return 0x00;
            }
        }

        /// <summary>
        /// Reverse of the character overload: numbers 1..9 give their tariff character, and
        /// anything else gives '\0'.
        /// </summary>
        private Char Tariffs(Byte tariff)
        {
            switch (tariff)
            {
                case 0x01: return 'À';
                case 0x02: return 'Ã';
                case 0x03: return 'Ä';
                case 0x04: return '\x80';
                case 0x05: return 'Å';
                case 0x06: return 'Æ';
                case 0x07: return 'È';
                case 0x08: return '£';
                case 0x09: return 'Ê';
                default:   return '\x00';
            }
        }

        /// <summary>
        /// Sends _Write bytes of _Writer. Success needs the byte count reported by the system to
        /// equal _Write.
        /// </summary>
        private bool Write(int wait)
        {
            UInt32 write = 0;

            if (Serials.WriteFile(_Port, _Writer, _Write, ref write, ref _OverlappedWrite[0])) return write == _Write;
            else
            {
                Int32 lastError = Marshal.GetLastWin32Error();

                if (lastError == Serials.ERROR_IO_PENDING)
                {
                    // The wait result is not checked. The byte count from GetOverlappedResult
                    // alone decides success, so a write still pending after the wait counts as
                    // failed.
                    _EventWrite.WaitOne(wait, false);

                    Serials.GetOverlappedResult(_Port, ref _OverlappedWrite[0], ref write, false);

                    return write == _Write;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds and sends a frame: 0x01, a length byte, the tag, the command id, the data, 0x05,
        /// four check characters and 0x03. Returns false without sending when the data exceeds 203
        /// characters.
        /// </summary>
        private bool Writer(Byte id, String content)
        {
            Char[] chars = content.ToCharArray();

            // Ten framing bytes plus one byte per data character; empty data gives a 10-byte
            // frame.
            _Write = (UInt32) (10 + chars.Length);

            if (_Write < 214)
            {
                // A new tag is taken only for a frame that fits, so a rejected call does not
                // consume one.
                _Tag++;

                if (_Tag > 127) _Tag = 0x20;

                Byte value = 0;

                // The length byte is the frame length minus 6, plus 32; for empty data that is 10
                // - 6 + 32 = 36. The check sum starts with this byte, the tag, the id and the 0x05
                // marker, and the data bytes are added in the loop.
                UInt32 bcc = value = (Byte) (_Write - 6 + 32); bcc += (UInt32) (_Tag + id + 5);

                _Writer[0] = 1;
                _Writer[1] = value;
                _Writer[2] = _Tag;
                _Writer[3] = id;
                _Writer[_Write - 6] = 0x05;
                _Writer[_Write - 1] = 0x03;

                // The cast keeps only the low 8 bits of each character, which is why callers pass
                // text through Maps first.
                for (int i = 0; i < chars.Length; i++) { value = (Byte) chars[i]; _Writer[i + 4] = value; bcc += value; }

                // The sum is written as four hex digits, with letters lowered by 7 so every digit
                // becomes 0x30 plus its value. For example, empty data with tag 0x20 and id 99
                // gives 36 + 32 + 99 + 5 = 172 = "00AC", sent as 0x30 0x30 0x3A 0x3C.
                Char[] bytes = bcc.ToString("X4").ToCharArray();

                for (int i = 0; i < 4; i++)
                {
                    Char @char = bytes[i];

                    value = (Byte) @char;

                    if (char.IsLetter(@char)) value -= 7;

                    _Writer[_Write - 5 + i] = value;
                }

                return Write(11000);
            }
            else return false;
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
        /// Uses command 99 to read the owner text from the first ten data characters. It then uses
        /// command 90 to read a comma-separated reply, taking the version from the first six
        /// characters of field 0 and the serial from field 4.
        /// </summary>
        public Errors Detects(Fiscals.Detects detects)
        {
            if (_Port != IntPtr.Zero && detects != null)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                if (Writer(99, string.Empty))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            if (_Parse >= 9)
                            {
                                // Ten characters are read here even though the guard above allows
                                // nine.
                                detects.Owner = Maps(new string(_Parser, 0, 10));

                                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                                if (Writer(90, string.Empty))
                                {
                                    if (Reader())
                                    {
                                        if (Parser())
                                        {
                                            if (_Parse > 0)
                                            {
                                                try
                                                {
                                                    string buffer = new string(_Parser, 0, (int) _Parse);
                                                    String[] value = buffer.Split(',');
                                                    detects.Version = value[0].Substring(0, 6);
                                                    detects.Serial = Maps(value[4]);

                                                    // The result is null when Fiscals.Version accepts
                                                    // the version with 1m and "SR", and Errors(28) when
                                                    // it does not.
                                                    Errors result = Fiscals.Version(detects.Version, 1m, "SR") ? null : new Errors(28);

                                                    return result;
                                                }
                                                catch { }

                                                return new Errors(25);
                                            }
                                        }
                                        else return new Errors(25);
                                    }
                                    else return new Errors(27);
                                }
                                else return new Errors(25);
                            }

                            // Reached when the command 99 reply is too short, or when the command
                            // 90 reply parses with no data. Bit 0 of the third status byte then
                            // picks code 30 or 31.
                            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            // Errors(0) means the port is not open or no target object was given; nothing is sent.
            return new Errors(0);
        }

        /// <summary>
        /// Sends command 39 with no data, the command Document(opens, buffer) issues last.
        /// </summary>
        public Errors Document()
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                if (Writer(39, string.Empty))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            // The same check follows most commands here: bit 0x20 of the first
                            // status byte flags a failure, and bit 0 of the third status byte
                            // selects code 30 or 31.
                            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

                            return null;
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends one text line with command 42, mapped to printer characters and limited to 30
        /// characters. A null line is sent as empty data.
        /// </summary>
        public Errors Document(string buffer)
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                if (Writer(42, buffer == null ? string.Empty : Maps(buffer, 30, false)))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

                            return null;
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 38 and expects exactly six data characters. The first four are decimal
        /// digits turned into a number; for example, "0012" gives 0*1000 + 0*100 + 1*10 + 2 = 12.
        /// </summary>
        public Errors Document(Fiscals.Opens opens)
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                if (Writer(38, string.Empty))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            if (_Parse == 6)
                            {
                                if (opens != null) opens.All = (_Parser[0] - 48) * 1000 + (_Parser[1] - 48) * 100 + (_Parser[2] - 48) * 10 + (_Parser[3] - 48);

                                return null;
                            }

                            // A reply of any other length gives code 8 or 10, chosen by bit 0 of
                            // the third status byte.
                            return new Errors((_Flags[2] & 0x01) != 0 ? 8 : 10);
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Runs command 38, then one command 42 per line, then command 39, stopping at the first
        /// failure and returning its Errors. A null or empty collection returns Errors(0) without
        /// sending anything.
        /// </summary>
        public Errors Document(Fiscals.Opens opens, StringCollection buffer)
        {
            if (buffer != null && buffer.Count > 0)
            {
                Errors result;

                if ((result = Document(opens)) == null)
                {
                    for (int i = 0; i < buffer.Count; i++) if ((result = Document(buffer[i])) != null) return result;

                    return Document();
                }
                else return result;
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 107 with "D" followed by the decimal number.
        /// </summary>
        public Errors Record(Int32 ptr)
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                if (Writer(107, "D" + ptr.ToString()))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

                            return null;
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            return new Errors(0);
        }

        public Errors Record(int start, int end)
        {
            return new Errors(222);
        }

        /// <summary>
        /// Sends command 107 with "P" when names is set and "p" otherwise, then the tariff
        /// character, the number, the price formatted with Digits.Neutral, and the name. The name
        /// is limited to 32 characters, with commas changed to dots so they cannot split fields.
        /// For number 5 and name "Bread, white", the data ends "5,&lt;price&gt;,Bread. white".
        /// </summary>
        public Errors Record(Fiscals.Record record, Boolean names)
        {
            if (_Port != IntPtr.Zero && record != null && record.Name != null)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                Byte value = (Byte) 107;

                if (Writer((Byte) value, (names ? "P" : "p") + Tariffs(record.Tariff) + record.Ptr + "," + record.Price.ToString(Digits.Neutral) + "," + Maps(record.Name, 32, true)))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

                            return null;
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 107 with "F" and reads the comma-separated reply into record: field 1 is
        /// the number, field 2 starts with the tariff character, field 3 is the price and field 5
        /// is the name.
        /// </summary>
        public Errors Record(Fiscals.Record record)
        {
            if (_Port != IntPtr.Zero && record != null)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                if (Writer(107, "F"))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            if (_Parse > 0)
                            {
                                // A reply starting with 'F' or 'N' is returned as Errors(23)
                                // before any field is parsed.
                                if (_Parser[0] == 'F' || _Parser[0] == 'N') return new Errors(23);

                                try
                                {
                                    String buffer = new String(_Parser, 0, (int) _Parse);
                                    String[] value = buffer.Split(',');
                                    record.Ptr = int.Parse(value[1], Digits.Neutral);
                                    record.Name = Maps(value[5]);
                                    record.Price = decimal.Parse(value[3], Digits.Neutral);
                                    record.Tariff = Tariffs(value[2][0]);

                                    return null;
                                }
                                catch { }

                                return new Errors(25);
                            }

                            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 107 with "I" and parses the first three comma-separated fields as integers
        /// into Name, Capacity and Count.
        /// </summary>
        public Errors Record(Fiscals.Records records)
        {
            if (_Port != IntPtr.Zero && records != null)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                if (Writer(107, "I"))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            if (_Parse > 0)
                            {
                                try
                                {
                                    String buffer = new String(_Parser, 0, (int) _Parse);
                                    String[] value = buffer.Split(',');
                                    records.Name = int.Parse(value[0], Digits.Neutral);
                                    records.Capacity = int.Parse(value[1], Digits.Neutral);
                                    records.Count = int.Parse(value[2], Digits.Neutral);

                                    return null;
                                }
                                catch { }

                                return new Errors(25);
                            }

                            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            return new Errors(0);
        }

        public Errors Record(ref List<object> records, byte id, string content)
        {
            return null;
        }

        /// <summary>
        /// Sends command 111 with data "1" when all is set, otherwise "0".
        /// </summary>
        public Errors Report(Boolean all)
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                if (Writer(111, all ? "1" : "0"))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

                            return null;
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 69 with "1" when partial is set, otherwise "2". ReportZ uses the same
        /// command id with "0A".
        /// </summary>
        public Errors ReportX(Boolean partial)
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                if (Writer(69, partial ? "1" : "2"))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

                            return null;
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Command 69 with data "0A".
        /// </summary>
        public Errors ReportZ()
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                if (Writer(69, "0A"))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

                            return null;
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Opens COM1 up to PortBindableItem.comPortMaxValue for exclusive overlapped access.
        /// Calling it while a port is open, or any failure after the port number check, gives
        /// Errors(20). A null port or a number out of range gives Errors(0).
        /// </summary>
        public Errors Start(Serials.Port port)
        {
            if (!Started)
            {
                if (port != null && port.Ptr >= 1 && port.Ptr <= PortBindableItem.comPortMaxValue)
                {
                    _Port = Serials.CreateFile("\\\\.\\COM" + port.Ptr.ToString(),

                    Serials.GENERIC_READ | Serials.GENERIC_WRITE,
                    0,
                    IntPtr.Zero,
                    Serials.OPEN_EXISTING,
                    Serials.FILE_FLAG_OVERLAPPED,
                    IntPtr.Zero);

                    if (_Port.ToInt32() != Serials.INVALID_HANDLE_VALUE)
                    {
                        // Sets 1024-byte input and output queues before the line settings are
                        // applied.
                        Serials.SetupComm(_Port, 1024, 1024);

                        Serials.DCB state = new Serials.DCB();

                        state.DCBlength = (uint) Marshal.SizeOf(state);

                        if (Serials.GetCommState(_Port, ref state))
                        {
                            state.BaudRate  = (uint) port.Baud;
                            // Parity 0 and StopBits 0 are the Win32 values for no parity and one
                            // stop bit, so the line runs at 8N1 at the requested baud rate.
                            state.Parity    = 0;
                            state.ByteSize  = 8;
                            state.StopBits  = 0;
                            // In the Win32 DCB bit layout, this mask clears CTS/DSR output flow
                            // control, DTR control, DSR sensitivity and RTS control.
                            state.fBitFields &= ~(UInt32) 0x307C;

                            if (Serials.SetCommState(_Port, ref state))
                            {
                                Serials.COMMTIMEOUTS timeouts = new Serials.COMMTIMEOUTS();

                                // Driver-level limits: a read ends after 100 ms between bytes or
                                // 10 s in total, and a write may take 100 ms per byte plus 10 s.
                                timeouts.ReadIntervalTimeout         = 100;
                                timeouts.ReadTotalTimeoutConstant    = 10000;
                                timeouts.WriteTotalTimeoutMultiplier = 100;
                                timeouts.WriteTotalTimeoutConstant   = 10000;

                                if (Serials.SetCommTimeouts(_Port, ref timeouts)) return null;
                            }
                        }

                        // Any failed setup step closes the handle, and _Port goes back to zero, so
                        // Started stays false.
                        Serials.CloseHandle(_Port);
                    }

                    _Port = IntPtr.Zero;
                }
                else return new Errors(0);
            }

            return new Errors(20);
        }

        /// <summary>
        /// Sends command 74 with no data. Only the status bytes of the reply are checked.
        /// </summary>
        public Errors Status()
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                if (Writer(74, string.Empty))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

                            return null;
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Does nothing when no port is open; otherwise closes the handle so Start can be called
        /// again.
        /// </summary>
        public void Stop()
        {
            if (Started)
            {
                Serials.CloseHandle(_Port);

                _Port = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Sends command 83. Field 1 of the reply holds one '1' or other character per tariff,
        /// marking it used, and fields from index 2 hold the rates. The loop length comes from
        /// tariffs.Tariff, so a shorter reply throws and ends as Errors(25).
        /// </summary>
        public Errors Tariffs(Fiscals.Tariffs tariffs)
        {
            if (_Port != IntPtr.Zero && tariffs != null)
            {
                for (int i = 0; i < 6; i++) _Flags[i] = 0;

                if (Writer(83, string.Empty))
                {
                    if (Reader())
                    {
                        if (Parser())
                        {
                            if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
                            else
                            {
                                try
                                {
                                    String buffer = new String(_Parser, 0, (int) _Parse);
                                    String[] value = buffer.Split(',');

                                    for (int i = 0; i < tariffs.Tariff.Length; i++)
                                    {
                                        tariffs.Used[i] = value[1][i] == '1';
                                        tariffs.Tariff[i] = decimal.Parse(value[i + 2], Digits.Neutral);
                                    }

                                    return null;
                                }
                                catch { }
                            }

                            return new Errors(25);
                        }
                        else return new Errors(25);
                    }
                    else return new Errors(27);
                }
                else return new Errors(25);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Like the other status properties, this reads bits of the last reply's status bytes,
        /// which are zeroed at the start of each command.
        /// </summary>
        public bool Bit3
        {
            get
            {
                return (_Flags[0] & 0x08) != 0;
            }
        }

        /// <summary>
        /// Always true for this printer.
        /// </summary>
        public bool Detect
        {
            get { return true; }
        }

        /// <summary>
        /// The same bit the command methods test to report code 30 or 31.
        /// </summary>
        public bool Error
        {
            get
            {
                return (_Flags[0] & 0x20) != 0;
            }
        }

        public bool ErrorModule
        {
            get
            {
                return (_Flags[4] & 0x20) != 0;
            }
        }

        public bool Fiscalized
        {
            get
            {
                return (_Flags[5] & 0x08) != 0;
            }
        }

        public bool HasDocument
        {
            get
            {
                return (_Flags[2] & 0x20) != 0;
            }
        }

        public bool HasReceipt
        {
            get
            {
                return (_Flags[2] & 0x08) != 0; 
            }
        }

        /// <summary>
        /// True from a successful Start until Stop.
        /// </summary>
        public bool Started
        {
            get
            {
                return _Port != IntPtr.Zero;
            }
        }

        public User User
        {
            get
            {
                return _User;
            }
        }

        /// <summary>
        /// Always false for this printer.
        /// </summary>
        public bool NoSetup
        {
            get { return false; }
        }
    }
}

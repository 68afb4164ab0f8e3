/*
 * Drives a serial fiscal printer through a Win32 COM handle with overlapped I/O, implementing
 * IFiscal on top of FiscalBase. Most command methods follow one sequence: clear the six status
 * bytes, let Writer frame a command byte and payload with a sequence tag and checksum and send it,
 * let Reader collect reply bytes up to an end byte, and let Parser validate the frame and split it
 * into data (_Parser, _Parse) and status (_Flags). Start must open the port first, and commands
 * that check the port return error 0 while none is open. A null Errors means success; most methods
 * give 25 for write or frame failures, 27 for read failures, and 30 or 31 when a status bit is
 * set. All methods share one set of buffers and one sequence tag, so calls on one instance must
 * run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Threading;
using Albeno.Pos.Configuration;
using Albeno.Pos.UI.Forms;


namespace Albeno.Pos.Devices
{
    using System.Collections;
    using System.ComponentModel;
    using System.Linq;

    using Albeno.Commons.Binary;
    using Albeno.Pos.Configuration;
    using Albeno.Pos.Fiscal;
    using Albeno.Pos.Formats;

    /// <summary>
    /// All command methods share the frame buffers, the status bytes and the sequence tag declared
    /// near the end of the class, so one instance serves one port.
    /// </summary>
    class Fp200cg : FiscalBase, IFiscal
    {
        /// <summary>
        /// Length of the data part of the last reply that passed Parser. It is zero when the reply
        /// had no data or failed validation.
        /// </summary>
        private uint _Parse;
        /// <summary>
        /// Number of bytes Reader has stored in _Reader for the current reply.
        /// </summary>
        private uint _Read;
        /// <summary>
        /// Total length of the frame Writer built in _Writer. Write sends exactly this many bytes,
        /// both for the first send and for a resend after a rejection.
        /// </summary>
        private uint _Write;

        /// <summary>
        /// Set through UseDiscount. It is combined with each item's own settings to choose the item
        /// builder and the amount calculator.
        /// </summary>
        private bool useDiscount;      
        /// <summary>
        /// Held for the FiscalItemDiscountDisplay property. The item builders in this class are
        /// created with FiscalItemDiscountDisplay.Default.
        /// </summary>
        private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;

        /// <summary>
        /// Starts as the discount calculator. EnablePercentualDiscount replaces it whenever
        /// UseDiscount is set.
        /// </summary>
        private IItemAmountCalculator amountCalculator = new DiscountItemAmountCalculator();

        /// <summary>
        /// Prints the Z report through PrintZReport and returns the same codes. The result object
        /// is not filled.
        /// </summary>
        public Errors PrintZReportLogged(ReportZResultFiscal result)
        {
            return PrintZReport();
        }

        /// <summary>
        /// Returns success without talking to the printer.
        /// </summary>
        public Errors RemainingZReport(ReportZResultFiscal result)
        {
            return null;
        }

        /// <summary>
        /// Converts single-byte text from the printer to Unicode. Printable ASCII passes through
        /// unchanged. Codes 192-216 and 224-248 move up by 848 into the Cyrillic block, so 192
        /// becomes 1040 ('А'). The listed codes become Latin letters with caron or stroke, and
        /// anything else becomes '?'. Null or empty input gives an empty string.
        /// </summary>
        private string Maps(string buffer)
        {
            String result = String.Empty;
            if (buffer != null && buffer.Length > 0)
            {
                var code = 0;
                foreach (var character in buffer)
                {
                    code = character;
                    // Characters are compared by code value, so the input is expected to hold
                    // printer bytes widened to char, as Detects and GetTradeItem build it from the
                    // reply buffer.
                    if (code >= 32 && code < 127)
                        result += character;
                    else if (code >= 192 && code < 217 || code >= 224 && code < 249)
                        result += (char)(code + 848);

                    else
                        switch (code)
                        {
                            case 138: result += 'Š'; break;
                            case 142: result += 'Ž'; break;
                            case 154: result += 'š'; break;
                            case 158: result += 'ž'; break;
                            case 198: result += 'Ć'; break;
                            case 200: result += 'Č'; break;
                            case 208: result += 'Đ'; break;
                            case 230: result += 'ć'; break;
                            case 231:
                            case 199: result += '?'; break;
                            case 232: result += 'č'; break;
                            case 240: result += 'đ'; break;

                            default: result += '?'; break;
                        }
                }
            }
            return result;
        }

        /// <summary>
        /// Converts Unicode text to the printer's single-byte codes for outgoing commands, the
        /// reverse of the one-argument Maps. Cyrillic 1040-1064 and 1072-1096 move down by 848, so
        /// 'А' (1040) becomes 192. A null buffer gives an empty string, and a length of zero or
        /// less means no truncation.
        /// </summary>
        private string Maps(string buffer, int length, bool point)
        {
            String result = String.Empty;
            if (buffer != null)
            {
                // With point set, commas become dots because command payloads use commas to
                // separate fields. SetTradeItem and SetOperatorName pass true for names placed
                // inside such a list.
                if (point)
                    buffer = buffer.Replace(",", ".");

                // Replace makes a single pass, so a run of four spaces shrinks to two. The text is
                // trimmed before mapping, and text made only of spaces ends as an empty string.
                buffer = buffer.Replace("  ", " ").Trim();
                if (buffer.Length > 0)
                {
                    var code = 0;
                    foreach (var character in buffer)
                    {
                        code = character;
                        if (code >= 32 && code < 127)
                            result += character;

                        else if (code >= 1040 && code < 1065 || code >= 1072 && code < 1097)
                            result += (char)(code - 848);

                        else
                            switch (code)
                            {
                                // Every mapped result stays below 256. This matters because Writer
                                // casts each character to one byte.
                                case 262: result += 'Æ'; break;
                                case 263: result += 'æ'; break;
                                case 268: result += 'È'; break;
                                case 269: result += 'è'; break;
                                case 270:
                                case 271: result += '?'; break;
                                case 272: result += 'Ð'; break;
                                case 273: result += 'ð'; break;
                                case 352: result += '\x8A'; break;
                                case 353: result += '\x9A'; break;
                                case 381: result += '\x8E'; break;
                                case 382: result += '\x9E'; break;

                                default: result += '?'; break;
                            }
                    }
                    // Truncation happens after mapping and uses the mapped length: with length 30,
                    // a 35-character line keeps its first 30 characters.
                    if (length > 0 && result.Length > length)
                        result = result.Substring(0, length);
                }
            }
            return result;
        }

        /// <summary>
        /// Same mapping as the three-argument Maps, but without comma replacement, space collapsing
        /// or trimming. Display uses it for its text line, and null or empty input gives an empty
        /// string.
        /// </summary>
        private string Maps2(string buffer, int length)
        {
            String result = String.Empty;
            if (buffer != null && buffer.Length > 0)
            {
                var code = 0;
                foreach (var character in buffer)
                {
                    code = character;
                    if (code >= 32 && code < 127)
                        result += character;

                    else if (code >= 1040 && code < 1065 || code >= 1072 && code < 1097)
                        result += (char)(code - 848);

                    else
                        switch (code)
                        {
                            case 262: result += 'Æ'; break;
                            case 263: result += 'æ'; break;
                            case 268: result += 'È'; break;
                            case 269: result += 'è'; break;
                            case 270:
                            case 271: result += '?'; break;
                            case 272: result += 'Ð'; break;
                            case 273: result += 'ð'; break;
                            case 352: result += '\x8A'; break;
                            case 353: result += '\x9A'; break;
                            case 381: result += '\x8E'; break;
                            case 382: result += '\x9E'; break;

                            default: result += '?'; break;
                        }
                }
                if (length > 0 && result.Length > length)
                    result = result.Substring(0, length);
            }

            return result;
        }

        /// <summary>
        /// Validates the reply in _Reader against the frame just sent, then copies its status bytes
        /// into _Flags and its data into _Parser. Returns false, with _Parse at zero, when the
        /// frame does not match.
        /// </summary>
        private bool Parser()
        {
            _Parse = 0;
            // The frame must have at least 17 bytes: start byte 1, the tag and command at
            // positions 2 and 3 echoing _Writer, byte 4 at _Read-13, byte 5 at _Read-6 and end
            // byte 3 last. A reply to an earlier frame fails the tag test.
            if (_Read > 16 && _Reader[0] == 1 && _Reader[2] == _Writer[2] && _Reader[3] == _Writer[3]
                && _Reader[_Read - 13] == 4 && _Reader[_Read - 6] == 5 && _Reader[_Read - 1] == 3)
            {
                // The six status bytes sit between the 4 and 5 markers. For _Read 20, data is
                // bytes 4-6, marker 4 is at 7, flags are 8-13, marker 5 is at 14, the checksum is
                // 15-18 and the end byte is 19, giving _Parse 3.
                Array.Copy(_Reader, _Read - 12, _Flags, 0, 6);
                _Parse = _Read - 17;
                if (_Parse > 0)
                    Array.Copy(_Reader, 4, _Parser, 0, _Parse);

                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Printer flags: {0}", ByteArrayHexFormatter.Format(_Flags));
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads one byte into _Buffer with overlapped I/O. Returns true only if a byte arrived
        /// within wait milliseconds.
        /// </summary>
        private bool Read(int wait)
        {
            var read = 0u;
            if (Serials.ReadFile(_Port, _Buffer, 1, ref read, ref _OverlappedRead[0]))
                return (read == 1);

            var lastError = Marshal.GetLastWin32Error();
            // A pending read waits on the event. On timeout the I/O is cancelled, and
            // GetOverlappedResult without waiting then reports the count, so the result is true
            // only if the byte did arrive.
            if (lastError == Serials.ERROR_IO_PENDING)
            {
                if (!_EventRead.WaitOne(wait, false)) Serials.CancelIo(_Port);
                Serials.GetOverlappedResult(_Port, ref _OverlappedRead[0], ref read, false);
                return (read == 1);
            }
            // Any other error counts as no byte.
            return false;
        }

        /// <summary>
        /// Collects one reply into _Reader byte by byte until end byte 3. Each byte gets its own
        /// 11-second wait, so a printer that keeps sending bytes keeps the loop going with no
        /// overall limit.
        /// </summary>
        private bool Reader()
        {
            var naks = default(byte);
            _Read = 0;
            while (Read(11000))
            {
                switch (_Buffer[0])
                {
                    // Byte 21 rejects the frame: the frame is resent from _Writer and collection
                    // restarts, with at most two resends. A third 21, or a resend that fails, ends
                    // with false.
                    case 21:
                        naks++;
                        if (naks < 3 && Write(11000))
                            _Read = 0;
                        else 
                            return false;

                        break;
                    // Byte 22 is neither stored nor counted; reading simply continues.
                    case 22:
                        break;

                    // The end byte is stored too, because Parser checks it at _Read-1.
                    case 3:
                        _Reader[_Read++] = 3;
                        return true;

                    default:
                        _Reader[_Read++] = _Buffer[0];
                        // Beyond 214 stored bytes the reply is dropped. The 215-byte buffer still
                        // has room for an end byte arriving at index 214.
                        if (_Read > 214)
                        {
                            return false;
                        }
                        break;
                }
            }
            // Reached when Read timed out or failed.
            return false;
        }

        /// <summary>
        /// Turns letters 'A' to 'H' into 1 to 8, as GetTradeItem reads them from a reply. Any other
        /// character gives 0.
        /// </summary>
        private byte Tariffs(char tariff)
        {
            switch (tariff)
            {
                case 'A': return 1;
                case 'B': return 2;
                case 'C': return 3;
                case 'D': return 4;
                case 'E': return 5;
                case 'F': return 6;
                case 'G': return 7;
                case 'H': return 8;
            }
            return 0;
        }

        /// <summary>
        /// Reverse of the char overload, used by SetTradeItem to put the tariff letter before the
        /// item number. Values outside 1-8 give the zero character.
        /// </summary>
        private char Tariffs(byte tariff)
        {
            switch (tariff)
            {
                case 1: return 'A';
                case 2: return 'B';
                case 3: return 'C';
                case 4: return 'D';
                case 5: return 'E';
                case 6: return 'F';
                case 7: return 'G';
                case 8: return 'H';
            }
            return (char)0;
        }

        /// <summary>
        /// Returns success without sending; clock changes go through Time(bool).
        /// </summary>
        public Errors SetTime()
        {
            return null;
        }

        /// <summary>
        /// Sets the printer clock with command 61, sending the date as dd-MM-yy HH:mm:ss. Only
        /// Time(bool) calls it, after reading the current time.
        /// </summary>
        private Errors Time(DateTime date)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            // Clearing the status bytes first means that, if the exchange fails, Fiscalized,
            // HasDocument and HasReceipt see zero bits rather than those of an earlier reply. Most
            // exchanges in this class start this way.
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(61, date.ToString("dd-MM-yy HH:mm:ss")))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            // A set bit 32 in the first status byte makes the call fail: error 30 if bit 1 of the
            // third status byte is set, otherwise 31. Most command methods end with this same
            // test.
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Sends the _Write bytes of _Writer with overlapped I/O and returns true only if every
        /// byte was written. A pending write waits up to wait milliseconds; the count is then read
        /// without waiting, so a write still running at that point counts as failed.
        /// </summary>
        private bool Write(int wait)
        {
            var write = 0u;
            if (Serials.WriteFile(_Port, _Writer, _Write, ref write, ref _OverlappedWrite[0]))
                return (write == _Write);

            var lastError = Marshal.GetLastWin32Error();
            if (lastError == Serials.ERROR_IO_PENDING)
            {
                _EventWrite.WaitOne(wait, false);
                Serials.GetOverlappedResult(_Port, ref _OverlappedWrite[0], ref write, false);
                return (write == _Write);
            }
            return false;
        }

        /// <summary>
        /// Builds a complete frame in _Writer for command id with content as payload, then sends
        /// it. Content longer than 203 characters returns false without sending. Each character is
        /// cast to one byte, so callers map text through Maps or Maps2 first.
        /// </summary>
        private bool Writer(byte id, String content)
        {
            char[] chars = content.ToCharArray();
            // A frame is the payload plus 10 bytes: start, length, tag and command before it, then
            // marker 5, four checksum bytes and end byte 3 after it.
            _Write = (uint)(10 + chars.Length);
            if (_Write < 214)
            {
                // The tag advances on every frame and wraps from 127 back to 32. Because it starts
                // at 127, the first frame carries 32, and Parser expects the reply to echo it.
                _Tag++;
                if (_Tag > 127)
                    _Tag = 32;

                // The length byte counts the bytes from itself through marker 5, plus 32. A
                // 3-character payload gives _Write 13 and a value of 7 + 32 = 39.
                var value = (byte)(_Write - 6 + 32);
                // The checksum sums the length byte, the tag, the command, every payload byte and
                // marker 5.
                var checksum = value + _Tag + id + 5;
                _Writer[0] = 1;
                _Writer[1] = value;
                _Writer[2] = _Tag;
                _Writer[3] = id;
                _Writer[_Write - 6] = 5;
                _Writer[_Write - 1] = 3;
                int index;

                for (index = 0; index < chars.Length; index++)
                {
                    value = (byte)chars[index];
                    _Writer[index + 4] = value;
                    checksum += value;
                }
                // Each of the four hex digits is sent as 48 plus its value; letters drop by 7, so
                // 'A' (65) becomes 58. A sum of 0x1A3F goes out as 49, 58, 51, 63.
                char[] checksumDigits = checksum.ToString("X4").ToCharArray();
                int position;
                for (position = 0; position < 4; position++)
                {
                    char digit = checksumDigits[position];
                    value = (byte)digit;
                    if (char.IsLetter(digit))
                        value = (byte)(value - 7);

                    _Writer[_Write - 5 + position] = value;
                }

                // The frame is sent at once; the reply is left for Reader.
                return Write(11000);
            }
            return false;
        }

        /// <summary>
        /// Links the read and write overlapped structures to their events, then hands the buffers
        /// and structures to Serials.Pin. The field initializers have already created them, because
        /// they run before the constructor body.
        /// </summary>
        public Fp200cg()
        {
            _OverlappedRead[0].hEvent = _EventRead.Handle;
            _OverlappedWrite[0].hEvent = _EventWrite.Handle;
            Serials.Pin(_Buffer, _Writer, _OverlappedRead, _OverlappedWrite);
        }

        /// <summary>
        /// Returns an empty label.
        /// </summary>
        public string ReceiptNoLabeler()
        {
            return string.Empty;
        }

        /// <summary>
        /// Sends command 57 with no payload and follows the shared exchange: write failure 25, read
        /// failure 27, bad frame 25, status errors 30 or 31, null on success.
        /// </summary>
        public Errors Cancel()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(57, string.Empty))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Sends command 70 with the amount, or an empty payload when the amount is zero, then
        /// fills deposit from the reply. A null deposit or a closed port gives error 0.
        /// </summary>
        public Errors Deposit(Deposit deposit, decimal amount)
        {
            if (_Port == IntPtr.Zero || deposit == null)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer((byte)70, (amount == 0M) ? string.Empty : amount.ToString(Digits.Neutral)))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            // Only a 43-character reply starting with 'P' is read. Fields 1 to 3 hold hundredths,
            // so 12345 becomes 123.45; a parse failure gives 25. Any other reply gives 30 or 31
            // from the third status byte, without the bit 32 test.
            if (_Parse == 43 && _Parser[0] == 'P')
            {
                try
                {
                    string[] fields = new string(_Parser, 0, (int)_Parse).Split(new char[]
                    {
                        ','
                    });
                    deposit.Status = decimal.Parse(fields[1], Digits.Neutral) / 100M;
                    deposit.In = decimal.Parse(fields[2], Digits.Neutral) / 100M;
                    deposit.Out = decimal.Parse(fields[3], Digits.Neutral) / 100M;
                    return null;
                }
                catch
                {
                }
                return new Errors(25);
            }
            return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
        }

        /// <summary>
        /// Reads the printer's identity in two exchanges: command 99 for the owner, then command 90
        /// for version and serial. Fiscals.Version then checks the version.
        /// </summary>
        public Errors Detects(Detects detects)
        {
            if (_Port == IntPtr.Zero || detects == null)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(99, string.Empty))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if (_Parse > 0u)
            {
                // The owner is the first eight characters of the data buffer, turned into Unicode
                // by the one-argument Maps.
                detects.Owner = Maps(new string(_Parser, 0, 8));
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }
                if (!Writer(90, string.Empty))
                {
                    return new Errors(25);
                }
                if (!Reader())
                {
                    return new Errors(27);
                }
                if (!Parser())
                {
                    return new Errors(25);
                }
                if (_Parse > 0u)
                {
                    try
                    {
                        string[] fields = new string(_Parser, 0, (int)_Parse).Split(new char[]
                        {
                            ','
                        });
                        // The version is the first six characters of field 0 and the serial is
                        // field 4. A reply with fewer fields throws and ends as error 25.
                        detects.Version = fields[0].Substring(0, 6);
                        detects.Serial = Maps(fields[4]);
                        // new decimal(20, 0, 0, false, 1) is 2.0. When Fiscals.Version rejects the
                        // version with that value and "CG", the result is error 28.
                        return (Fiscals.Version(detects.Version, new decimal(20, 0, 0, false, 1), "CG")) ? null : new Errors(28);
                    }
                    catch
                    {
                    }
                    return new Errors(25);
                }
            }
            // Reached when either reply had no data.
            return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
        }

        /// <summary>
        /// Sends command 33, then command 100 with the text mapped by Maps2 and cut to 40
        /// characters. Only the second reply's status bytes are tested.
        /// </summary>
        public Errors Display(string buffer)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(33, string.Empty))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            // The status bytes are not cleared again before this second exchange. A null buffer
            // becomes an empty payload through Maps2.
            if (!Writer(100, Maps2(buffer, 40)))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Command 45. A well-formed reply is enough for success, because the status bits are not
        /// tested.
        /// </summary>
        public Errors CutPaper()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(45, string.Empty))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            return null;
        }

        /// <summary>
        /// Command 39 ends the receipt that OpenNonFiscalReceipt started.
        /// </summary>
        public Errors CloseNonFiscalReceipt()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(39, string.Empty))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Command 42 prints one line. The text is mapped and cut to 30 characters, and a null text
        /// sends an empty line.
        /// </summary>
        public Errors PrintNonFiscalText(string buffer)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(42, buffer == null ? string.Empty : Maps(buffer, 30, false)))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Command 38 opens a non-fiscal receipt. A reply of exactly four characters is read as the
        /// receipt counter and written to opens when opens is given.
        /// </summary>
        public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(38, string.Empty))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if (_Parse == 4)
            {
                if (opens != null)
                {
                    // Each character minus 48 is one decimal digit, so "0123" gives 123.
                    opens.All = ((int)_Parser[0] - 48) * 1000 + ((int)_Parser[1] - 48) * 100 + ((int)_Parser[2] - 48) * 10 + ((int)_Parser[3] - 48);
                }
                return null;
            }
            // Any other reply gives 8 when bit 1 of the third status byte is set, otherwise 10.
            return new Errors(((_Flags[2] & 1) != 0) ? 8 : 10);
        }

        /// <summary>
        /// Prints a whole non-fiscal receipt: open it, call PrintNonFiscalText once per entry, then
        /// close it. A null or empty list gives error 0 before any command is sent.
        /// </summary>
        public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
        {
            if (buffer == null || buffer.Count == 0)
            {
                return new Errors(0);
            }
            Errors opened = OpenNonFiscalReceipt(opens);
            if (opened != null)
            {
                return opened;
            }
            foreach(string item in buffer)
            {
                // The first failing line ends the call with that line's error, and the close
                // command is then not sent.
                Errors errors = PrintNonFiscalText(item);
                if (errors != null)
                {
                    return errors;
                }
            }

            return CloseNonFiscalReceipt();
        }

        /// <summary>
        /// Command 106 with no payload, then the usual status test.
        /// </summary>
        public Errors Drawer()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(106, string.Empty))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Command 109 with payload "1".
        /// </summary>
        public Errors Duplicate()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(109, "1"))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Returns success without sending anything.
        /// </summary>
        public Errors Finish(ArrayList finish)
        {
            return null;
        }

        public Errors Header(uint header, string buffer)
        {
            if (_Port == IntPtr.Zero || header > 7u)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(43, header.ToString() + ((buffer == null) ? string.Empty : Maps(buffer, 36, false))))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Returns error 222 without any I/O.
        /// </summary>
        public Errors RegisterCashPaymentTotal()
        {
            return new Errors(222);
        }

        /// <summary>
        /// Returns error 222 whatever last is, without sending.
        /// </summary>
        public Errors DeleteReceiptItem(bool last)
        {
            return new Errors(222);
        }

        /// <summary>
        /// Command 56 closes the fiscal receipt and reads two four-digit counters back into opens.
        /// A null opens gives error 0.
        /// </summary>
        public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
        {
            if (_Port == IntPtr.Zero || opens == null)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(56, string.Empty))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            // Characters 0-3 give All and characters 5-8 give Receipt, with position 4 skipped, so
            // "0012,0345" gives 12 and 345.
            opens.All = ((int)_Parser[0] - 48) * 1000 + ((int)_Parser[1] - 48) * 100 + ((int)_Parser[2] - 48) * 10 + ((int)_Parser[3] - 48);
            opens.Receipt = ((int)_Parser[5] - 48) * 1000 + ((int)_Parser[6] - 48) * 100 + ((int)_Parser[7] - 48) * 10 + ((int)_Parser[8] - 48);
            return null;
        }

        /// <summary>
        /// Command 48 opens a fiscal receipt with the user's number, the password and 1, separated
        /// by commas. It then reads the same two counters as CloseFiscalReceipt.
        /// </summary>
        public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            if (_Port == IntPtr.Zero || statistics == null || user == null || user.Password == null)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(48, user.Ptr.ToString() + "," + user.Password + ",1"))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            statistics.All = ((int)_Parser[0] - 48) * 1000 + ((int)_Parser[1] - 48) * 100 + ((int)_Parser[2] - 48) * 10 + ((int)_Parser[3] - 48);
            statistics.Receipt = ((int)_Parser[5] - 48) * 1000 + ((int)_Parser[6] - 48) * 100 + ((int)_Parser[7] - 48) * 10 + ((int)_Parser[8] - 48);
            return null;
        }

        /// <summary>
        /// Command 53 with a tab, the payment's Fiscal value as one character, and then the amount
        /// with no separator. Amounts of zero or less give error 0.
        /// </summary>
        public Errors RegisterPayment(Payment payment, decimal amount)
        {
            if (_Port == IntPtr.Zero || amount <= 0M)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(53, "\t" + (char)payment.Fiscal + amount.ToString(Digits.Neutral)))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Registers a single unit through the four-argument overload.
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
        {
            return RegisterReceiptItem(tradeItem, 1, price, off);
        }

        /// <summary>
        /// Command 58 registers a sale line, and a zero quantity gives error 0. The payload comes
        /// from a builder chosen by whether a percent discount applies: UseDiscount is on, the item
        /// is not forced to its price, and its discount percent is positive.
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
        {
            if (_Port == IntPtr.Zero || tradeItem == null || quantity == 0M)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            IRegisterReceiptItemParametersBuilder builder = RegisterReceiptItemParametersBuilderFactory.Create(this.useDiscount && !tradeItem.UsePriceAlways && tradeItem.DiscountPercent > 0, FiscalItemDiscountDisplay.Default);

            // A negative quantity is sent as '-' before the line built for the positive quantity,
            // so -2 builds the line for 2.
            if (quantity < 0M)
            {
                if (!Writer(58, "-" + builder.Build(tradeItem, -1*quantity)))
                {
                    return new Errors(25);
                }
            }
            else if (!Writer(58, builder.Build(tradeItem, quantity)))
            {
                return new Errors(25);
            }

            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Command 76 with "T" asks for the state of the current fiscal receipt.
        /// </summary>
        public Errors GetFiscalTransactionState(FiscalTransactionState state)
        {
            if (_Port == IntPtr.Zero || state == null)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(76, "T"))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if (_Parse > 0u)
            {
                try
                {
                    string[] fields = new string(_Parser, 0, (int)_Parse).Split(new char[]
                    {
                        ','
                    });
                    // Field 0 starting with '1' means the receipt is open. Amount and tender are
                    // hundredths, and tender is 0 when the reply has only three fields.
                    state.Open = (fields[0][0] == '1');
                    state.Records = int.Parse(fields[1]);
                    state.Amount = decimal.Parse(fields[2], Digits.Neutral) / 100M;
                    state.Tender = ((fields.Length > 3) ? (decimal.Parse(fields[3], Digits.Neutral) / 100M) : 0M);
                    return null;
                }
                catch
                {
                }
                return new Errors(25);
            }
            return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
        }

        /// <summary>
        /// Command 107 with 'D' and the item number.
        /// </summary>
        public Errors DeleteTradeItem(int ptr)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(107, "D" + ptr.ToString()))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Returns success without sending.
        /// </summary>
        public Errors DeleteTradeItemAll()
        {
            return null;
        }

        /// <summary>
        /// Command 107 with 'R' and the item number reads one programmed item.
        /// </summary>
        public Errors GetTradeItem(TradeItem tradeItem, int ptr)
        {
            if (_Port == IntPtr.Zero || tradeItem == null)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(107, "R" + ptr.ToString()))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if (_Parse > 0u)
            {
                // A reply starting with 'F' or 'N' gives error 23. CheckTradeItem answers that
                // error by programming the item.
                if (_Parser[0] == 'F' || _Parser[0] == 'N')
                {
                    return new Errors(23);
                }
                try
                {
                    string[] fields = new string(_Parser, 0, (int)_Parse).Split(new char[]
                    {
                        ','
                    });
                    // The name field begins with the six characters SetTradeItem writes before the
                    // name (a five-digit number and a space), which are cut off when present:
                    // "00015 Milk" gives "Milk".
                    tradeItem.Name = Maps((fields[5].Length > 6) ? fields[5].Substring(6, fields[5].Length - 6) : fields[5]);
                    // The price is parsed as sent, with no division by 100. The tariff letter
                    // becomes 1-8 through Tariffs.
                    tradeItem.Price = decimal.Parse(fields[3], Digits.Neutral);
                    tradeItem.Tariff = Tariffs(fields[2][0]);
                    return null;
                }
                catch
                {
                }
                return new Errors(25);
            }
            return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
        }

        /// <summary>
        /// Command 107 with 'P' programs an item: the tariff letter, the item number, the price
        /// with two decimals, 0, and the name prefixed with the number as five digits and a space.
        /// Tariff 2 and number 15 start the payload with "PB15,".
        /// </summary>
        public Errors SetTradeItem(TradeItem tradeItem, bool names)
        {
            if (_Port == IntPtr.Zero || tradeItem == null || tradeItem.Name == null)
            {
                return new Errors(0);
            }
            int index;
            for (index = 0; index < 6; index++)
            {
                _Flags[index] = 0;
            }
            IRegisterReceiptItemParametersBuilder builder = RegisterReceiptItemParametersBuilderFactory.Create(this.useDiscount && !tradeItem.UsePriceAlways 
                && tradeItem.DiscountPercent > 0, FiscalItemDiscountDisplay.Default);

            // Name mapping turns commas into dots and keeps at most 32 characters, including the
            // six-character number prefix.
            if (!Writer(107, string.Concat(new object[]
    {
        "P",
        Tariffs(tradeItem.Tariff),
        tradeItem.Ptr.ToString(),
        ",",
        builder.GetPriceForProgramming(tradeItem).ToString("N2", Digits.Neutral),
        ",0,",
        Maps(tradeItem.Ptr.ToString("00000 ") + tradeItem.Name, 32, true)
    })))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Returns success without sending.
        /// </summary>
        public Errors SetTradeItem(TradeItem tradeItem)
        {
            return null;
        }

        /// <summary>
        /// Returns success without sending; records is left as passed.
        /// </summary>
        public Errors SetTradeItem(ref List<object> records, byte id, string content)
        {
            return null;
        }

        /// <summary>
        /// Command 107 with 'C' changes only the price of item tradeItem.Ptr. Prices of zero or
        /// less give error 0.
        /// </summary>
        public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
        {
            if (_Port == IntPtr.Zero || tradeItem == null || price <= 0M)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(107, "C" + tradeItem.Ptr.ToString() + "," + price.ToString("N2", Digits.Neutral)))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Makes sure the printer knows the item by reading it by number into a scratch object. On
        /// success it only reports a different printer tariff through tariff; on error 23 it
        /// programs the item with SetTradeItem. Any other error is returned as it is.
        /// </summary>
        public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
        {
            if (_Port == IntPtr.Zero || tradeItem == null)
            {
                return new Errors(0);
            }
            TradeItem tradeItem2 = new TradeItem();
            Errors errors = GetTradeItem(tradeItem2, tradeItem.Ptr);
            if (errors == null)
            {
                if (tradeItem.Tariff != tradeItem2.Tariff)
                {
                    // tariff is left untouched when both tariffs match.
                    tariff = tradeItem2.Tariff;
                }
                return null;
            }

            return errors.Ptr == 23 ? SetTradeItem(tradeItem, names) : errors;

        }

        /// <summary>
        /// Command 107 with 'I'. The first three reply fields are read as whole numbers into Name,
        /// Capacity and Count.
        /// </summary>
        public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
        {
            if (_Port == IntPtr.Zero || tradeItems == null)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(107, "I"))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if (_Parse > 0u)
            {
                try
                {
                    string[] fields = new string(_Parser, 0, (int)_Parse).Split(new char[]
                    {
                        ','
                    });
                    tradeItems.Name = int.Parse(fields[0], Digits.Neutral);
                    tradeItems.Capacity = int.Parse(fields[1], Digits.Neutral);
                    tradeItems.Count = int.Parse(fields[2], Digits.Neutral);
                    return null;
                }
                catch
                {
                }
                return new Errors(25);
            }
            return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
        }

        /// <summary>
        /// Command 71 with no payload.
        /// </summary>
        public Errors PrintDiagnosticReport()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(71, string.Empty))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Command 111 with "1" when all is true, otherwise "2".
        /// </summary>
        public Errors PrintTradeItemsReport(bool all)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(111, all ? "1" : "2"))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Command 79 with both dates as ddMMyy joined by a comma. A start after stop gives error
        /// 40 before anything is sent.
        /// </summary>
        public Errors PrintPeriodicReport(DateTime start, DateTime stop)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            if (start > stop)
            {
                return new Errors(40);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(79, start.ToString("ddMMyy") + "," + stop.ToString("ddMMyy")))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Command 69 with "2" for a partial report, otherwise "3". PrintZReport uses the same
        /// command with "0a".
        /// </summary>
        public Errors PrintXReport(bool partial)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(69, (partial) ? "2" : "3"))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Command 69 with payload "0a".
        /// </summary>
        public Errors PrintZReport()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(69, "0a"))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Opens and configures the COM port. On any failure after opening, the handle is closed,
        /// _Port is reset and the result is error 20. Calling Start while already started also
        /// returns 20 and keeps the open port.
        /// </summary>
        public Errors Start(Serials.Port port)
        {
            if (!Started)
            {
                // Port numbers from 1 to SerialPortCommunicatorUtil.ComPortMaxValue are accepted;
                // any other gives error 0.
                if (port == null || port.PortNumber < 1u || (long)port.PortNumber > SerialPortCommunicatorUtil.ComPortMaxValue)
                {
                    return new Errors(0);
                }
                // The \\.\COM prefix is the Win32 device path form, which also reaches ports
                // numbered above 9.
                _Port = Serials.CreateFile("\\\\.\\COM" + port.PortNumber, 3221225472u, 0u, IntPtr.Zero, 3u, 1073741824u, IntPtr.Zero);
                // CreateFile returns -1, the invalid handle value, on failure.
                if (((IntPtr)this._Port).ToInt32() != -1)
                {
                    Serials.SetupComm(_Port, 1024u, 1024u);
                    Serials.DCB @struct = default(Serials.DCB);
                    @struct.DCBlength = (uint)Marshal.SizeOf(@struct);
                    if (Serials.GetCommState(_Port, ref @struct))
                    {
                        // The baud rate comes from the port settings. In a DCB, parity 0 and stop
                        // bits 0 mean no parity and one stop bit, here with 8 data bits.
                        @struct.BaudRate = port.BaudRate;
                        @struct.Parity = 0;
                        @struct.ByteSize = 8;
                        @struct.StopBits = 0;
                        @struct.fBitFields &= 4294954883u;
                        if (Serials.SetCommState(_Port, ref @struct))
                        {
                            Serials.COMMTIMEOUTS structure = default(Serials.COMMTIMEOUTS);
                            // Reads time out after 100 ms between bytes or 10 s in total. Writes
                            // allow 100 ms per byte plus 10 s.
                            structure.ReadIntervalTimeout = 100u;
                            structure.ReadTotalTimeoutConstant = 10000u;
                            structure.WriteTotalTimeoutMultiplier = 100u;
                            structure.WriteTotalTimeoutConstant = 10000u;
                            if (Serials.SetCommTimeouts(_Port, ref structure))
                            {
                                return null;
                            }
                        }
                    }
                    Serials.CloseHandle(_Port);
                }
                // Also reached when CreateFile failed, so _Port never keeps the invalid value and
                // Started stays false.
                _Port = IntPtr.Zero;
            }
            return new Errors(20);
        }

        /// <summary>
        /// Command 74. It leaves the six status bytes for Fiscalized, HasDocument and HasReceipt to
        /// read.
        /// </summary>
        public Errors Status()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(74, string.Empty))
            {
                return new Errors(25);
            }

            if (!Reader())
            {
                return new Errors(27);
            }

            if (!Parser())
            {
                return new Errors(25);
            }

            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            return null;
        }

        /// <summary>
        /// Closes the port if one is open. Afterwards Started is false and commands that check the
        /// port give error 0 until Start succeeds.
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
        /// Returns record unchanged.
        /// </summary>
        public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
        {
            return record;
        }

        /// <summary>
        /// Reads tariff settings in two exchanges: command 83 for which of the eight tariffs are in
        /// use, then command 97 for their values. Slot 8 is cleared to unused and zero, matching
        /// TariffLimit 9.
        /// </summary>
        public Errors Tariffs(Tariffs tariffs)
        {
            if (_Port == IntPtr.Zero || tariffs == null)
            {
                return new Errors(0);
            }
            try
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }
                if (!Writer(83, string.Empty))
                {
                    return new Errors(25);
                }
                if (!Reader())
                {
                    return new Errors(27);
                }
                if (!Parser())
                {
                    return new Errors(25);
                }
                if ((_Flags[0] & 32) != 0)
                {
                    // Here a set bit 32 gives 31 directly, without the third-byte test.
                    return new Errors(31);
                }
                string[] fields = new string(_Parser, 0, (int)_Parse).Split(new char[]
                {
                    ','
                });
                for (int i = 0; i < 8; i++)
                {
                    // Field 2 holds eight characters, one per tariff, and '1' marks a tariff as
                    // used.
                    tariffs.Used[i] = (fields[2][i] == '1');
                }
                tariffs.Used[8] = false;
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }
                if (!Writer(97, string.Empty))
                {
                    return new Errors(25);
                }
                if (!Reader())
                {
                    return new Errors(27);
                }
                if (!Parser())
                {
                    return new Errors(25);
                }
                if ((_Flags[0] & 32) != 0)
                {
                    return new Errors(31);
                }
                fields = new string(_Parser, 0, (int)_Parse).Split(new char[]
                {
                    ','
                });
                for (int i = 0; i < 8; i++)
                {
                    // Fields 0 to 7 of the second reply are the eight values, in order.
                    tariffs.Tariff[i] = decimal.Parse(fields[i], Digits.Neutral);
                }
                tariffs.Tariff[8] = 0M;
                return null;
            }
            catch
            {
            }
            // Any exception, such as a short field list or a bad number, gives 25.
            return new Errors(25);
        }

        /// <summary>
        /// Moves the printer clock one hour back or forward. It reads the clock with Time(ref
        /// DateTime), shifts it, and writes it back with the private Time(DateTime).
        /// </summary>
        public Errors Time(bool back)
        {
            DateTime dateTime = default(DateTime);
            TimeSpan timeSpan = new TimeSpan(1, 0, 0);
            Errors errors = Time(ref dateTime);
            if (errors != null)
            {
                return errors;
            }
            if (back)
            {
                dateTime -= timeSpan;
            }
            else
            {
                dateTime += timeSpan;
            }
            return Time(dateTime);
        }

        /// <summary>
        /// Command 62 reads the clock and returns the reply text unchanged.
        /// </summary>
        public Errors Time(ref string date)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(62, string.Empty))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if (_Parse > 0u)
            {
                date = new string(_Parser, 0, (int)_Parse);
                return null;
            }
            return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
        }

        /// <summary>
        /// Command 62 again, parsed in the dd-MM-yy HH:mm:ss layout that Time(DateTime) sends, with
        /// the year taken as 2000 plus two digits. A reply of 16 characters or fewer gets 0
        /// seconds.
        /// </summary>
        public Errors Time(ref DateTime date)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(62, string.Empty))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if (_Parse > 0u)
            {
                try
                {
                    string text = new string(_Parser, 0, (int)_Parse);
                    date = new DateTime(2000 + int.Parse(text.Substring(6, 2)), int.Parse(text.Substring(3, 2)), int.Parse(text.Substring(0, 2)), int.Parse(text.Substring(9, 2)), int.Parse(text.Substring(12, 2)), (text.Length > 16) ? int.Parse(text.Substring(15, 2)) : 0);
                    return null;
                }
                catch
                {
                }
                return new Errors(25);
            }
            return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
        }

        public Errors CheckServer(string parameter)
        {
            return null;
        }

        /// <summary>
        /// Command 102 with the current user's number and password and the name, which is mapped
        /// with commas turned into dots and cut to 24 characters. The unmapped name is stored on
        /// User only after success.
        /// </summary>
        public Errors SetOperatorName(string name)
        {
            if (_Port == IntPtr.Zero || name == null)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer(102, string.Format("{0},{1},{2}", User.Ptr, User.Password, Maps(name, 24, true))))
            {
                return new Errors(25);
            }
            if (!Reader())
            {
                return new Errors(27);
            }
            if (!Parser())
            {
                return new Errors(25);
            }
            if ((_Flags[0] & 32) != 0)
            {
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }
            User.Name = name;
            return null;
        }

        /// <summary>
        /// Chooses the calculator with the same discount test the item builders use, so an item
        /// gets the same discount treatment here as when it is registered.
        /// </summary>
        public decimal CalculateItemAmount(SaleItem item)
        {
            return RegisterReceiptItemParametersBuilderFactory.CreateCalculator(useDiscount && !item.UsePriceAlways && item.DiscountPercent > 0).CalculateAmount(item);
        }

        /// <summary>
        /// Uses the same choice of calculator as CalculateItemAmount but returns its price.
        /// </summary>
        public decimal CalculateItemPrice(SaleItem item)
        {
            return RegisterReceiptItemParametersBuilderFactory.CreateCalculator(useDiscount && !item.UsePriceAlways && item.DiscountPercent > 0).CalculatePrice(item);
        }

        /// <summary>
        /// Swaps amountCalculator between the discount and the applied-price calculators.
        /// UseDiscount calls this before storing the flag.
        /// </summary>
        private void EnablePercentualDiscount(bool enable)
        {
            if (enable)
            {                
                this.amountCalculator = new DiscountItemAmountCalculator();
            }
            else
            {                
                this.amountCalculator = new AppliedPriceItemAmountCalculator();
            }
        }

        /// <summary>
        /// LoopEvent and WaitChanged are raised only through their On methods, which call the
        /// handlers with this instance as sender when any are attached.
        /// </summary>
        public event CancelEventHandler LoopEvent;

        private void OnLoopEvent(CancelEventArgs e)
        {
            if (LoopEvent != null)
            {
                LoopEvent(this, e);
            }
        }

        public event CancelEventHandler WaitChanged;

        private void OnWaitChanged(CancelEventArgs e)
        {
            if (WaitChanged != null)
            {
                WaitChanged(this, e);
            }
        }

        /// <summary>
        /// One overlapped structure each for reads and writes, tied to their events in the
        /// constructor.
        /// </summary>
        private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
        private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];

        /// <summary>
        /// One-byte buffer for Read. Reader copies each byte from here into _Reader.
        /// </summary>
        private byte[] _Buffer = new byte[1];
        private System.Threading.AutoResetEvent _EventRead = new AutoResetEvent(false);
        private System.Threading.AutoResetEvent _EventWrite = new AutoResetEvent(false);
        /// <summary>
        /// Six status bytes from the last valid reply. Parser copies them in, and most commands
        /// clear them before sending.
        /// </summary>
        private byte[] _Flags = new byte[6];
        /// <summary>
        /// Data part of the last reply, at most 198 characters, valid only for its first _Parse
        /// entries.
        /// </summary>
        private char[] _Parser = new char[198];
        private IntPtr _Port = IntPtr.Zero;
        /// <summary>
        /// Raw reply bytes; 215 leaves room for 214 bytes plus the end byte.
        /// </summary>
        private byte[] _Reader = new byte[215];
        /// <summary>
        /// Sequence tag of the last frame; the starting value 127 makes the first frame use 32.
        /// </summary>
        private byte _Tag = 127;
        /// <summary>
        /// Default operator shared through the User property. SetOperatorName sends its number and
        /// password and updates its name.
        /// </summary>
        private User _User = new User(4u, string.Empty, "0000");
        /// <summary>
        /// Outgoing frame; 213 bytes fit the largest frame Writer allows, 203 payload characters
        /// plus 10.
        /// </summary>
        public byte[] _Writer = new byte[213];
        public int Capacity
        {
            get
            {
                return 65023;
            }
        }

        public decimal FaultLimit
        {
            get
            {
                return 1;
            }
        }

        public bool FinishAll
        {
            get
            {
                return false;
            }
        }

        public bool FlagBacks
        {
            get
            {
                return true;
            }
        }

        public bool FlagCancel
        {
            get
            {
                return true;
            }
        }

        public bool FlagDetect
        {
            get
            {
                return true;
            }
        }

        public bool FlagDuplicate
        {
            get
            {
                return true;
            }
        }

        public bool FlagPaidFault
        {
            get
            {
                return true;
            }
        }

        public int FlagPaidReprintDisplay
        {
            get
            {
                return 377;
            }
        }

        public bool FlagSkipOff
        {
            get
            {
                return false;
            }
        }

        public bool FlagTimeAdjust
        {
            get
            {
                return true;
            }
        }

        public bool FlagTimeAdjustOne
        {
            get
            {
                return false;
            }
        }

        public bool FlagZeroPrint
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Bit 8 of the sixth status byte of the last reply. It reads false after a failed exchange
        /// because the bytes are cleared before each command.
        /// </summary>
        public bool Fiscalized
        {
            get
            {
                return (_Flags[5] & 8) != 0;
            }
        }

        /// <summary>
        /// Bit 32 of the third status byte of the last reply.
        /// </summary>
        public bool HasDocument
        {
            get
            {
                return (_Flags[2] & 32) != 0;
            }
        }

        /// <summary>
        /// Bit 8 of the third status byte of the last reply.
        /// </summary>
        public bool HasReceipt
        {
            get
            {
                return (_Flags[2] & 8) != 0;
            }
        }

        public uint Line1
        {
            get
            {
                return 6u;
            }
        }

        public uint Line2
        {
            get
            {
                return 7u;
            }
        }

        public uint LinePtr
        {
            get
            {
                return 4u;
            }
        }

        public uint LineUser
        {
            get
            {
                return 5u;
            }
        }

        public bool PaidBorder
        {
            get
            {
                return false;
            }
        }

        public int PaidHeader
        {
            get
            {
                return 6;
            }
        }

        public bool PaidPartner
        {
            get
            {
                return false;
            }
        }

        public bool RaiseLoop
        {
            get
            {
                return false;
            }
        }

        public bool RaiseWait
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True while a port handle is held; Start sets it and Stop clears it.
        /// </summary>
        public bool Started
        {
            get
            {
                return _Port != IntPtr.Zero;
            }
        }

        public bool StatusOnRecord
        {
            get
            {
                return false;
            }
        }

        public int TariffLimit
        {
            get
            {
                return 9;
            }
        }

        /// <summary>
        /// Always returns the same instance, so the name stored by SetOperatorName is visible to
        /// callers.
        /// </summary>
        public User User
        {
            get
            {
                return _User;
            }
        }

        public bool ChangeablePrice
        {
            get
            {
                return false;
            }
        }

        #region IDevice Members

        /// <summary>
        /// Setting this also replaces amountCalculator. Builders and calculators chosen afterwards
        /// read the new value.
        /// </summary>
        public bool UseDiscount
        {
            get
            {
                return useDiscount;
            }
            set
            {
                EnablePercentualDiscount(value);
                useDiscount = value;
            }
        }

        public FiscalItemDiscountDisplay FiscalItemDiscountDisplay
        {
            get
            {
                return fiscalItemDiscountDisplay;
            }
            set
            {
                fiscalItemDiscountDisplay = value;
            }
        }

        /// <summary>
        /// Reports cashback as enabled for every payment type.
        /// </summary>
        public bool IsCashbackEnabled(PaymentType type)
        {
            return true;
        }

        public bool RoundTotalOnPayment
        {
            get { return false; }
        }

        public bool NotCloseBillInstitutionOnFiscal
        {
            get { return false; }
        }

        #endregion
        public bool NoVoidItemOnFiscal
        {
            get { return false; }
        }


        public bool SetTimeSynchronizeWithPOS
        {
            get { return false; }
        }
        /// <inheritdoc />
        public bool FlagNonFiscalReceiptAllowed
        {
            get
            {
                return true;
            }
        }

        /// <inheritdoc />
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

        /// <inheritdoc />
        public bool OnLineFiscalization
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Starts as an empty list; the setter replaces it with whatever is passed.
        /// </summary>
        private IList<string> additionalInfoNonFiscalTextList = new List<string>();

        /// <inheritdoc />
        public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            // Returns success without sending anything.
            return null;
        }

        /// <inheritdoc />
        public Errors RegisterVoidReceiptItem(Back tradeItem)
        {
            // No command is sent; success is returned.
            return null;
        }

        /// <inheritdoc />
        public Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters)
        {
            // Returns success without printing anything.
            return null;
        }

        /// <inheritdoc />
        public event OnMessageReceivedHandler OnMessageReceived;
    }
}

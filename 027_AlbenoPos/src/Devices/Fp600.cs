/*
 * Drives a fiscal printer over a Windows serial port with overlapped I/O and implements IFiscal on
 * top of it. Every device command takes the same path. The public method clears _Flags, then
 * Writer frames the command id and text into _Writer and sends it. Reader collects reply bytes
 * into _Reader until the end byte, and Parser checks the frame and copies the status bytes into
 * _Flags and the data into _Parser, which the method splits on commas. These buffers and counters
 * belong to the instance, so only one command can run at a time, and Start must succeed before any
 * command does I/O.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.ComponentModel;

using Albeno.Pos;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.SCO;
using Albeno.Pos.Formats;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Holds one port handle and one set of frame buffers. Most public commands return null on
    /// success, or an Errors code: 0x00 when the port is not started or an argument is refused,
    /// 0x19 (0x10 + 0x09) when sending fails or a reply frame or its data cannot be read, 0x1b
    /// (0x10 + 0x0b) when no complete reply arrives, and 0x1e or 0x1f when the device's status bits
    /// mark the command as failed.
    /// </summary>
    internal class Fp600 : FiscalBase, IFiscal
    {
        #region Variables

        /// <summary>
        /// Only CalculateItemAmount and CalculateItemPrice use this calculator, and they pass the
        /// sale item straight to it, so item pricing does not depend on any exchange with the
        /// device.
        /// </summary>
        private readonly IItemAmountCalculator amountCalculator = new AppliedPriceItemAmountCalculator();

        /// <summary>
        /// Count of data chars that Parser copied into _Parser from the last accepted reply. Parser
        /// sets it to 0 first, so after a rejected frame it reads 0. Callers use it as the length
        /// in new string(_Parser, 0, _Parse).
        /// </summary>
        private uint _Parse;

        /// <summary>
        /// Bytes of the current reply stored in _Reader. Reader resets it at the start and after
        /// each resend, and Parser counts the trailer markers back from it.
        /// </summary>
        private uint _Read;

        /// <summary>
        /// Total length of the frame Writer built in _Writer, which is the payload length plus 10.
        /// Write sends exactly this many bytes, and a resend from Reader reuses it, so it stays
        /// fixed between Writer and the end of the reply.
        /// </summary>
        private uint _Write;

        /// <summary>
        /// One-byte target of each overlapped ReadFile. Reader looks at _Buffer[0] after every
        /// successful Read.
        /// </summary>
        private byte[] _Buffer = new byte[1];

        /// <summary>
        /// Its handle is placed in _OverlappedRead by the constructor, so the system signals it
        /// when a pending read completes and Read can wait on it with a timeout.
        /// </summary>
        private AutoResetEvent _EventRead = new AutoResetEvent(false);

        /// <summary>
        /// Same role for writes: it is signalled through _OverlappedWrite when a pending WriteFile
        /// completes.
        /// </summary>
        private AutoResetEvent _EventWrite = new AutoResetEvent(false);

        /// <summary>
        /// The six status bytes of the last accepted reply. Every command zeroes them before
        /// sending, so after a failed exchange the flag properties and bit checks see all bits
        /// clear instead of an older reply's state.
        /// </summary>
        private byte[] _Flags = new byte[6];

        /// <summary>
        /// Single-element arrays, so each OVERLAPPED can go to Serials.Pin together with the
        /// buffers and can be passed by reference as element 0 to ReadFile, WriteFile and
        /// GetOverlappedResult.
        /// </summary>
        private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];

        private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];

        /// <summary>
        /// Data part of the last reply, one char per byte. 198 is the largest data length a stored
        /// reply can carry: at most 215 bytes in _Reader minus the 17 bytes of header and trailer.
        /// </summary>
        private char[] _Parser = new char[198];

        /// <summary>
        /// Serial handle. IntPtr.Zero means not started; every command checks this first, and
        /// Started reports it.
        /// </summary>
        private IntPtr _Port = IntPtr.Zero;

        /// <summary>
        /// Raw reply bytes. Reader fails once more than 214 non-end bytes have arrived, so with the
        /// end byte at most 215 bytes are stored, which is the array size.
        /// </summary>
        private byte[] _Reader = new byte[215];

        /// <summary>
        /// Sequence byte placed in each frame and expected back in the reply. Writer increments it
        /// before use and wraps anything above 127 to 32. Starting from 0x7f, the first frame
        /// therefore carries 32, and tags then cycle from 32 through 127.
        /// </summary>
        private byte _Tag = 0x7f;

        /// <summary>
        /// Operator returned by the User property. SetOperatorName puts its Ptr and Password into
        /// the payload and overwrites its Name on success.
        /// </summary>
        private User _User = new User(1u, string.Empty, "0000");

        /// <summary>
        /// Outgoing frame. 213 bytes is exactly the longest frame Writer allows: a 203-char payload
        /// plus 10 bytes of framing.
        /// </summary>
        public byte[] _Writer = new byte[213];

        #region Odstupanja

        /// <summary>
        /// Receives the status bytes after OpenFiscalReceipt and Status. The constructor replaces
        /// this initial value with its argument.
        /// </summary>
        private readonly IPrinterErrorFlagCheck _flagCheck = new PrinterErrorFlagNull();

        #endregion

        #endregion

        #region Construction

        /// <summary>
        /// Connects each OVERLAPPED to its event handle. It then passes to Serials.Pin the buffers
        /// and OVERLAPPED arrays that the overlapped calls use. These must keep their address while
        /// a ReadFile or WriteFile is pending, because the system uses them after the call has
        /// returned.
        /// </summary>
        public Fp600(IPrinterErrorFlagCheck flagCheck)
        {
            _OverlappedRead[0].hEvent = _EventRead.Handle;
            _OverlappedWrite[0].hEvent = _EventWrite.Handle;
            Serials.Pin(_Buffer, _Writer, _OverlappedRead, _OverlappedWrite);
            _flagCheck = flagCheck;
        }

        #endregion

        #region Methods

        #region Private

        #region Maps

        /// <summary>
        /// Converts text read from the printer to .NET strings. Chars 32-126 pass through. 192-216
        /// and 224-248 shift up by 848, so 192 becomes 1040. A fixed set of other codes map to
        /// single letters. Anything else, control chars included, becomes '?'. Null or empty input
        /// gives an empty string.
        /// </summary>
        private string Maps(string buffer)
        {
            string value = string.Empty;
            if (buffer != null && buffer.Length > 0)
            {
                int ascii = 0;
                foreach (char item in buffer)
                {
                    ascii = item;
                    if ((ascii >= 32) && (ascii < 127))
                    {
                        value = value + item;
                        continue;
                    }
                    // Only byte-range codes reach this method, because _Parser holds one char per
                    // reply byte. These two ranges undo the Cyrillic shift in the three-argument
                    // Maps; for example, 224 comes back as 1072.
                    if (((ascii >= 192) && (ascii < 217)) || ((ascii >= 224) && (ascii < 249)))
                    {
                        value = value + (char)(ascii + 848);
                        continue;
                    }
                    // For each listed code, this switch is the inverse of the one in the
                    // three-argument Maps. Here 220 gives 'Ć' (262), and that method turns 262
                    // back into 'Ü' (220), so a mapped name sent with SetTradeItem reads back
                    // unchanged through GetTradeItem.
                    switch (ascii)
                    {
                        case 220:
                            {
                                value = value + 'Ć';
                                break;
                            }
                        case 252:
                            {
                                value = value + 'ć';
                                break;
                            }
                        case 218:
                            {
                                value = value + 'Đ';
                                break;
                            }
                        case 250:
                            {
                                value = value + 'đ';
                                break;
                            }
                        case 221:
                            {
                                value = value + 'Č';
                                break;
                            }
                        case 253:
                            {
                                value = value + 'č';
                                break;
                            }
                        case 222:
                            {
                                value = value + 'Š';
                                break;
                            }
                        case 254:
                            {
                                value = value + 'š';
                                break;
                            }
                        case 219:
                            {
                                value = value + 'Ž';
                                break;
                            }
                        case 251:
                            {
                                value = value + 'ž';
                                break;
                            }
                        case 128:
                            {
                                value = value + 'Ђ';
                                break;
                            }
                        case 163:
                            {
                                value = value + 'Ј';
                                break;
                            }
                        case 138:
                            {
                                value = value + 'Љ';
                                break;
                            }
                        case 140:
                            {
                                value = value + 'Њ';
                                break;
                            }
                        case 142:
                            {
                                value = value + 'Ћ';
                                break;
                            }
                        case 143:
                            {
                                value = value + 'Џ';
                                break;
                            }
                        case 144:
                            {
                                value = value + 'ђ';
                                break;
                            }
                        case 188:
                            {
                                value = value + 'ј';
                                break;
                            }
                        case 154:
                            {
                                value = value + 'љ';
                                break;
                            }
                        case 156:
                            {
                                value = value + 'њ';
                                break;
                            }
                        case 158:
                            {
                                value = value + 'ћ';
                                break;
                            }
                        case 159:
                            {
                                value = value + 'џ';
                                break;
                            }
                        default:
                            {
                                value = value + '?';
                                break;
                            }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Converts a .NET string into chars whose codes fit in one byte, ready for Writer's (byte)
        /// cast. ASCII 32–126 stays as is, and Cyrillic 1040–1064 and 1072–1096 shift down by 848,
        /// so 1040 becomes 192. The listed Latin and Cyrillic letters take fixed codes, and
        /// anything else, control chars included, becomes '?'. Null input gives an empty string.
        /// </summary>
        private string Maps(string buffer, int length, bool point)
        {
            string value = string.Empty;
            if (buffer != null)
            {
                if (point)
                {
                    // With point set, commas become dots before mapping. SetTradeItem and
                    // SetOperatorName use this for the name, which they place last in a
                    // comma-separated payload, so the name cannot add an extra field.
                    buffer = buffer.Replace(",", ".");
                }
                if (buffer.Length > 0)
                {
                    int ascii = 0;
                    foreach (char item in buffer)
                    {
                        ascii = item;
                        if ((ascii >= 32) && (ascii < 127))
                        {
                            value = value + item;
                            continue;
                        }
                        if (((ascii >= 1040) && (ascii < 1065)) || ((ascii >= 1072) && (ascii < 1097)))
                        {
                            value = value + (char)(ascii - 848);
                            continue;
                        }
                        switch (ascii)
                        {
                            case 262:
                                {
                                    value = value + 'Ü';
                                    break;
                                }
                            case 263:
                                {
                                    value = value + 'ü';
                                    break;
                                }
                            case 268:
                                {
                                    value = value + 'Ý';
                                    break;
                                }
                            case 269:
                                {
                                    value = value + 'ý';
                                    break;
                                }
                            case 272:
                                {
                                    value = value + 'Ú';
                                    break;
                                }
                            case 273:
                                {
                                    value = value + 'ú';
                                    break;
                                }
                            case 352:
                                {
                                    value = value + 'Þ';
                                    break;
                                }
                            case 353:
                                {
                                    value = value + 'þ';
                                    break;
                                }
                            case 381:
                                {
                                    value = value + 'Û';
                                    break;
                                }
                            case 382:
                                {
                                    value = value + 'û';
                                    break;
                                }
                            case 1026:
                                {
                                    value = value + '\u0080';
                                    break;
                                }
                            case 1032:
                                {
                                    value = value + '£';
                                    break;
                                }
                            case 1033:
                                {
                                    value = value + '\u008A';
                                    break;
                                }
                            case 1034:
                                {
                                    value = value + '\u008C';
                                    break;
                                }
                            case 1035:
                                {
                                    value = value + '\u008E';
                                    break;
                                }
                            case 1039:
                                {
                                    value = value + '\u008F';
                                    break;
                                }
                            case 1106:
                                {
                                    value = value + '\u0090';
                                    break;
                                }
                            case 1112:
                                {
                                    value = value + '¼';
                                    break;
                                }
                            case 1113:
                                {
                                    value = value + '\u009A';
                                    break;
                                }
                            case 1114:
                                {
                                    value = value + '\u009C';
                                    break;
                                }
                            case 1115:
                                {
                                    value = value + '\u009E';
                                    break;
                                }
                            case 1119:
                                {
                                    value = value + '\u009F';
                                    break;
                                }
                            default:
                                {
                                    value = value + '?';
                                    break;
                                }
                        }
                    }
                    // Truncation counts mapped chars, and each of them becomes one byte. A length
                    // of 0 or less keeps the whole string; with length 30, a 45-char line keeps
                    // its first 30 chars.
                    if ((length > 0) && (value.Length > length))
                    {
                        value = value.Substring(0, length);
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Works like the three-argument Maps without the comma option, except that Latin letters
        /// with marks fold to plain ASCII: 262 and 268 both give 'C', and 273 gives 'd'. They
        /// therefore cannot be read back as they were. Only Display uses it. Null or empty input
        /// gives an empty string, which also skips truncation.
        /// </summary>
        private string Maps2(string buffer, int length)
        {
            string value = string.Empty;
            if (buffer != null && buffer.Length > 0)
            {
                int ascii = 0;
                foreach (char item in buffer)
                {
                    ascii = item;
                    if ((ascii >= 32) && (ascii < 127))
                    {
                        value = value + item;
                        continue;
                    }
                    if (((ascii >= 1040) && (ascii < 1065)) || ((ascii >= 1072) && (ascii < 1097)))
                    {
                        value = value + (char)(ascii - 848);
                        continue;
                    }
                    switch (ascii)
                    {
                        case 262:
                        case 268:
                            {
                                value = value + 'C';
                                break;
                            }
                        case 263:
                        case 269:
                            {
                                value = value + 'c';
                                break;
                            }
                        case 272:
                            {
                                value = value + 'D';
                                break;
                            }
                        case 273:
                            {
                                value = value + 'd';
                                break;
                            }
                        case 352:
                            {
                                value = value + 'S';
                                break;
                            }
                        case 353:
                            {
                                value = value + 's';
                                break;
                            }
                        case 381:
                            {
                                value = value + 'Z';
                                break;
                            }
                        case 382:
                            {
                                value = value + 'z';
                                break;
                            }
                        case 1026:
                            {
                                value = value + '\u0080';
                                break;
                            }
                        case 1032:
                            {
                                value = value + '£';
                                break;
                            }
                        case 1033:
                            {
                                value = value + '\u008A';
                                break;
                            }
                        case 1034:
                            {
                                value = value + '\u008C';
                                break;
                            }
                        case 1035:
                            {
                                value = value + '\u008E';
                                break;
                            }
                        case 1039:
                            {
                                value = value + '\u008F';
                                break;
                            }
                        case 1106:
                            {
                                value = value + '\u0090';
                                break;
                            }
                        case 1112:
                            {
                                value = value + '¼';
                                break;
                            }
                        case 1113:
                            {
                                value = value + '\u009A';
                                break;
                            }
                        case 1114:
                            {
                                value = value + '\u009C';
                                break;
                            }
                        case 1115:
                            {
                                value = value + '\u009E';
                                break;
                            }
                        case 1119:
                            {
                                value = value + '\u009F';
                                break;
                            }
                        default:
                            {
                                value = value + '?';
                                break;
                            }
                    }
                }
                if ((length > 0) && (value.Length > length))
                {
                    value = value.Substring(0, length);
                }
            }
            return value;
        }

        #endregion

        /// <summary>
        /// Accepts the reply only if it is longer than 16 bytes, starts with 1, echoes the tag and
        /// command id of the frame in _Writer, and has 4, 5 and 3 at their trailer positions.
        /// Layout: 4 header bytes, the data, 4, six status bytes, 5, four more bytes, 3. Example:
        /// _Read 25 gives 8 data chars at 4–11, the 4 at 12, flags at 13–18, the 5 at 19 and the
        /// end at 24.
        /// </summary>
        private bool Parser()
        {
            _Parse = 0u;
            if (_Read > 16u && _Reader[0] == 1 && _Reader[2] == _Writer[2] && _Reader[3] == _Writer[3] && _Reader[_Read - 13u] == 0x04 && _Reader[_Read - 6u] == 5 && _Reader[_Read - 1u] == 3)
            {
                Array.Copy(_Reader, _Read - 12u, _Flags, 0, 6);
                // Since _Read is above 16, this is never negative. A 17-byte reply carries no data
                // and leaves _Parser untouched, and callers see it as an empty answer through
                // _Parse being 0.
                _Parse = _Read - 17u;
                if (_Parse > 0u)
                {
                    Array.Copy(_Reader, 4, _Parser, 0, _Parse);
                }
                if (Logger.Log.IsDebugEnabled)
                    Logger.Log.DebugFormat("Printer flags: {0}", Albeno.Commons.Binary.ByteArrayHexFormatter.Format(_Flags));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads one byte into _Buffer. A synchronous completion counts only if one byte arrived.
        /// If the read is pending, it waits up to wait ms on _EventRead, cancels the I/O on
        /// timeout, and then asks GetOverlappedResult without waiting, so done is 1 only if a byte
        /// really came. Any other ReadFile error fails.
        /// </summary>
        private bool Read(int wait)
        {
            uint done = 0u;
            if (Serials.ReadFile(_Port, _Buffer, 1, ref done, ref _OverlappedRead[0]))
            {
                return done == 1u;
            }
            else
            {
                int error = Marshal.GetLastWin32Error();
                if (error == Serials.ERROR_IO_PENDING)
                {
                    // Cancelling on timeout ends the pending read, so the next Read does not issue
                    // a new one while this one still owns _Buffer and _OverlappedRead.
                    if (!_EventRead.WaitOne(wait, false)) Serials.CancelIo(_Port);
                    Serials.GetOverlappedResult(_Port, ref _OverlappedRead[0], ref done, false);
                    return done == 1u;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects one reply into _Reader byte by byte, waiting up to 11 seconds for each byte.
        /// Byte 3 ends the frame and is stored. Byte 22 is skipped without being stored. Byte 21
        /// resends the unchanged frame in _Writer and starts over, at most twice, so a third 21 or
        /// a failed resend fails. Any other byte is stored. A timed-out read fails.
        /// </summary>
        private bool Reader()
        {
            byte missed = 0;
            _Read = 0u;
            // A 22 resets nothing and starts another full wait, so a device that keeps sending it
            // keeps this loop running.
            while (Read(11000))
            {
                switch (_Buffer[0])
                {
                    case 3:
                        {
                            // The end byte is counted in _Read, which Parser relies on when it
                            // checks _Reader[_Read - 1].
                            _Reader[_Read++] = 3;
                            return true;
                        }
                    case 22:
                        {
                            continue;
                        }
                    case 21:
                        {
                            missed = (byte)(missed + 1);
                            if (missed < 3 && Write(11000))
                            {
                                // _Read is reset so bytes from the rejected attempt do not mix
                                // into the next reply. The tag stays the same because Writer is
                                // not called again, so Parser still matches the echo.
                                _Read = 0u;
                                continue;
                            }
                            return false;
                        }
                    default:
                        {
                            _Reader[_Read++] = _Buffer[0];
                            // Checked after storing, so the 215th non-end byte lands in the last
                            // slot and then fails, and nothing is ever written past the end of
                            // _Reader.
                            if (_Read > 214u)
                            {
                                return false;
                            }
                            continue;
                        }
                }
            }
            return false;
        }

        /// <summary>
        /// Turns a tariff char from a reply into its number from 1 to 9; 192 gives 1 and 195 gives
        /// 2. This is the inverse of the byte overload, and any unlisted char gives 0.
        /// </summary>
        private byte Tariffs(char tariff)
        {
            switch ((int)tariff)
            {
                case 192:
                    { return 1; }
                case 195:
                    { return 2; }
                case 196:
                    { return 3; }
                case 128:
                    { return 4; }
                case 197:
                    { return 5; }
                case 198:
                    { return 6; }
                case 200:
                    { return 7; }
                case 163:
                    { return 8; }
                case 202:
                    { return 9; }
            }
            return 0;
        }

        /// <summary>
        /// Gives the char that SetTradeItem writes in front of the item number. Writer's (byte)
        /// cast sends it as the same code, so 1 goes out as 192 and GetTradeItem reads it back as
        /// 1. Numbers outside 1–9 give '\0'.
        /// </summary>
        private char Tariffs(byte tariff)
        {
            switch (tariff)
            {
                case 1:
                    { return 'À'; }
                case 2:
                    { return 'Ã'; }
                case 3:
                    { return 'Ä'; }
                case 4:
                    { return '\u0080'; }
                case 5:
                    { return 'Å'; }
                case 6:
                    { return 'Æ'; }
                case 7:
                    { return 'È'; }
                case 8:
                    { return '£'; }
                case 9:
                    { return 'Ê'; }
            }
            return '\0';
        }

        /// <summary>
        /// Sends all _Write bytes of _Writer. Unlike Read, it does not cancel on timeout. After
        /// waiting up to wait ms it takes whatever count GetOverlappedResult reports without
        /// waiting, and only a full count is success.
        /// </summary>
        private bool Write(int wait)
        {
            uint done = 0u;
            if (Serials.WriteFile(_Port, _Writer, _Write, ref done, ref _OverlappedWrite[0]))
            {
                return done == _Write;
            }
            else
            {
                int error = Marshal.GetLastWin32Error();
                if (error == Serials.ERROR_IO_PENDING)
                {
                    _EventWrite.WaitOne(wait, false);
                    Serials.GetOverlappedResult(_Port, ref _OverlappedWrite[0], ref done, false);
                    return done == _Write;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a frame in _Writer and sends it: 1, length byte, tag, command id, payload from
        /// index 4, then 5, four sum bytes and 3, so the frame is the payload length plus 10 bytes.
        /// Payloads of 204 chars or more are refused; nothing is sent and the tag is unchanged.
        /// Each char is cast to byte, so text must be mapped to one-byte codes first.
        /// </summary>
        private bool Writer(byte id, string content)
        {
            char[] cs = content.ToCharArray();
            _Write = (uint)(10 + cs.Length);
            if (_Write < 214u)
            {
                _Tag++;
                if (_Tag > 127)
                {
                    _Tag = 32;
                }
                // The length byte is the frame length minus 6, plus 32. An 'I' payload gives
                // _Write 11, so count is 37 (0x25).
                byte count = (byte)(_Write - 6 + 32);
                // The sum starts with the length byte, tag, id and the 5 marker, and the loop adds
                // each payload byte. The leading 1 and the final 3 are not part of it.
                uint sum = (uint)(count + _Tag + id + 5);
                _Writer[0] = 1;
                _Writer[1] = count;
                _Writer[2] = _Tag;
                _Writer[3] = id;
                _Writer[_Write - 6] = 5;
                _Writer[_Write - 1] = 3;
                for (int c = 0; c < cs.Length; c++)
                {
                    count = (byte)cs[c];
                    _Writer[c + 4] = count;
                    sum += count;
                }
                // Each hex digit of the sum goes out as 0x30 plus its value: '0'–'9' keep
                // 0x30–0x39, and letters drop by 7, so 'A' (0x41) becomes 0x3A. Example: payload
                // 'T' with id 0x4c and tag 0x21 gives count 0x25 and sum 0x25+0x21+0x4c+5+0x54 =
                // 0xEB, sent as 0x30 0x30 0x3E 0x3B.
                char[] ds = sum.ToString("X4").ToCharArray();
                for (int d = 0; d < 4; d++)
                {
                    count = (byte)ds[d];
                    if (char.IsLetter(ds[d]))
                    {
                        count = (byte)(count - 7);
                    }
                    _Writer[_Write - 5 + d] = count;
                }
                // The tag has already been advanced, so Reader and Parser must run before the next
                // Writer call, or the echoed tag will no longer match.
                return Write(11000);
            }
            return false;
        }

        #endregion

        #region IFiscal

        /// <summary>
        /// Receipt no Labeler
        /// </summary>
        /// <returns></returns>
        public string ReceiptNoLabeler()
        { return string.Empty; }

        /// <summary>
        /// Cancel
        /// </summary>
        /// <returns></returns>
        public Errors Cancel()
        { return new Errors(222); }

        /// <summary>
        /// Detects
        /// </summary>
        /// <param name="detects"></param>
        /// <returns></returns>
        public Errors Detects(Detects detects)
        {
            // Runs two exchanges. Command 0x63 must return more than 9 data chars; the first 10 of
            // them, mapped, become Owner. Then command 0x5a must return comma fields: field 0 cut
            // to 6 chars becomes Version, and field 4, mapped, becomes Serial. Fiscals.Version
            // then decides between null and error 0x1c.
            if (_Port == IntPtr.Zero || detects == null)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x63, string.Empty))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if (_Parse > 9u)
            {
                detects.Owner = Maps(new string(_Parser, 0, 10));
                for (int f = 0; f < 6; f++)
                {
                    _Flags[f] = 0x00;
                }
                if (!Writer(0x5a, string.Empty))
                {
                    return new Errors(0x10 + 0x09);
                }
                if (!Reader())
                {
                    return new Errors(0x10 + 0x0b);
                }
                if (!Parser())
                {
                    return new Errors(0x10 + 0x09);
                }
                if (_Parse > 0u)
                {
                    try
                    {
                        string buffer = new string(_Parser, 0, (int)_Parse);
                        string[] strings = buffer.Split(',');
                        // Substring throws if field 0 has fewer than 6 chars, and strings[4]
                        // throws if there are fewer than five fields. The catch turns either case
                        // into 0x19.
                        detects.Version = strings[0].Substring(0, 6);
                        detects.Serial = Maps(strings[4]);
                        return Fiscals.Version(detects.Version, 1.0m, "SR") ? null : new Errors(0x10 + 0x0c);
                    }
                    catch { }
                    return new Errors(0x10 + 0x09);
                }
            }
            // Reached when the first reply has 9 data chars or fewer, or the second reply has
            // none. It returns the flag-based error whatever bit 0x20 of _Flags[0] says.
            return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
        }

        /// <summary>
        /// Deposit
        /// </summary>
        /// <param name="deposit"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public Errors Deposit(Deposit deposit, decimal amount)
        {
            // Command 0x46 carries the amount in Digits.Neutral format, or nothing when the amount
            // is 0. The reply counts only if it is exactly 43 chars long and starts with 'P'. Any
            // other length or first char falls through to the flag-based error.
            if (_Port == IntPtr.Zero || deposit == null)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x46, amount == 0 ? string.Empty : amount.ToString(Digits.Neutral)))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if (_Parse == 0x2b && _Parser[0] == 'P')
            {
                try
                {
                    string buffer = new string(_Parser, 0, (int)_Parse);
                    string[] strings = buffer.Split(',');
                    // Fields 1 to 3 are whole numbers scaled by 100, so '12345' gives 123.45. A
                    // missing field or a bad number ends in the catch and 0x19.
                    deposit.Status = decimal.Parse(strings[1], Digits.Neutral) / 100;
                    deposit.In = decimal.Parse(strings[2], Digits.Neutral) / 100;
                    deposit.Out = decimal.Parse(strings[3], Digits.Neutral) / 100;
                    return null;
                }
                catch { }
                return new Errors(0x10 + 0x09);
            }
            return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
        }

        /// <summary>
        /// Display
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public Errors Display(string buffer)
        {
            // Sends command 0x21 with no payload, then 0x64 with the text folded by Maps2 and cut
            // to 40 chars; a null buffer sends empty text. The first reply is checked only for a
            // valid frame; only the second reply's bit 0x20 can become an error.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x21, string.Empty))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x64, Maps2(buffer, 40)))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            // Bit 0x20 of the first status byte marks a failed command, and bit 0x01 of the third
            // then picks 0x1e over 0x1f. Most commands below end with this same check.
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Cut paper
        /// </summary>
        /// <returns></returns>
        public Errors CutPaper()
        {
            // Command 0x2d. Unlike the other commands, it returns null after any valid reply frame
            // without looking at the status bits.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x2d, string.Empty))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            return null;
        }

        /// <summary>
        /// Close non fiscal receipt
        /// </summary>
        /// <returns></returns>
        public Errors CloseNonFiscalReceipt()
        {
            // Command 0x27 with no payload. PrintNonFiscalReceipt and PrintFiscalWriter both end
            // with it after their OpenNonFiscalReceipt call.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x27, string.Empty))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Print non fiscal text
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public Errors PrintNonFiscalText(string buffer)
        {
            // Command 0x2a with one line mapped to at most 30 chars; null sends an empty line.
            // PrintNonFiscalReceipt calls it between the open and close commands.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x2a, buffer == null ? string.Empty : Maps(buffer, 30, false)))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Open non fiscal receipt
        /// </summary>
        /// <param name="opens"></param>
        /// <returns></returns>
        public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
        {
            // Command 0x26. Success needs a reply of exactly 4 data chars, read as a decimal
            // number: '0123' gives 123 in opens.All. opens may be null, as PrintFiscalWriter
            // passes it, and then the number is dropped. Any other length returns 0x08 or 0x0a
            // instead of the 0x1e/0x1f pair used elsewhere.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x26, string.Empty))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if (_Parse == 0x04u)
            {
                if (opens != null)
                {
                    opens.All = (_Parser[0] - '0') * 1000 +
                        (_Parser[1] - '0') * 100 +
                        (_Parser[2] - '0') * 10 +
                        (_Parser[3] - '0');
                }
                return null;
            }
            return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x08 : 0x0a);
        }

        /// <summary>
        /// Print non fiscal receipt
        /// </summary>
        /// <param name="opens"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
        {
            // A null or empty list returns 0x00 before any I/O. Otherwise it opens a receipt,
            // prints each line in order and closes it. The first error is returned at once, and
            // the close command is then not sent.
            if (buffer == null || buffer.Count == 0)
            {
                return new Errors(0x00);
            }
            Errors e = OpenNonFiscalReceipt(opens);
            if (e != null)
            {
                return e;
            }
            for (int f = 0; f < buffer.Count; f++)
            {
                if ((e = PrintNonFiscalText(buffer[f])) != null)
                {
                    return e;
                }
            }
            return CloseNonFiscalReceipt();
        }

        /// <summary>
        /// Drawer
        /// </summary>
        /// <returns></returns>
        public Errors Drawer()
        {
            // Command 0x6a with no payload, followed by the usual status check.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x6a, string.Empty))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Duplicate
        /// </summary>
        /// <returns></returns>
        public Errors Duplicate()
        { return null; }

        /// <summary>
        /// Finish
        /// </summary>
        /// <param name="finish"></param>
        /// <returns></returns>
        public Errors Finish(ArrayList finish)
        { return null; }

        /// <summary>
        /// Header
        /// </summary>
        /// <param name="header"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public Errors Header(uint header, string buffer)
        {
            // Header numbers above 9 are refused before I/O, so the number is always one digit
            // placed in front of the text: header 3 with 'Shop' sends '3Shop'. The text is mapped
            // and cut to 36 chars; null sends only the digit.
            if (_Port == IntPtr.Zero || header > 9u)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x2b, header.ToString() + (buffer == null ? string.Empty : Maps(buffer, 36, false))))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Register cash payment total
        /// </summary>
        /// <returns></returns>
        public Errors RegisterCashPaymentTotal()
        {
            // Command 0x35 with no payload. RegisterPayment uses the same id with a payment char
            // and an amount.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x35, string.Empty))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Delete receipt item
        /// </summary>
        /// <param name="last"></param>
        /// <returns></returns>
        public Errors DeleteReceiptItem(bool last)
        {
            // Command 0x34, which RegisterReceiptItem also uses, with 'VL' when last is set and
            // 'VF' otherwise.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x34, last ? "VL" : "VF"))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Close fiscal receipt
        /// </summary>
        /// <param name="opens"></param>
        /// <returns></returns>
        public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
        {
            // Command 0x38, and opens must not be null. After the status check, reply chars 0–3
            // and 5–8 are read as two four-digit decimals, skipping char 4, so '0012,0345' gives
            // All 12 and Receipt 345. These positions are read directly, so the reply must carry
            // at least nine chars.
            if (_Port == IntPtr.Zero || opens == null)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x38, string.Empty))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            opens.All = (_Parser[0] - '0') * 1000 +
                (_Parser[1] - '0') * 100 +
                (_Parser[2] - '0') * 10 +
                (_Parser[3] - '0');
            opens.Receipt = (_Parser[5] - '0') * 1000 +
                (_Parser[6] - '0') * 100 +
                (_Parser[7] - '0') * 10 +
                (_Parser[8] - '0');
            return null;
        }

        /// <summary>
        /// Open fiscal receipt
        /// </summary>
        /// <param name="statistics"></param>
        /// <param name="user"></param>
        /// <param name="ptr"></param>
        /// <returns></returns>
        public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            // Refuses a null statistics, user or password before any I/O. Command 0x30 carries the
            // user's Ptr, ';', the password and ',1', so Ptr 1 with password '0000' sends
            // '1;0000,1'.
            if (_Port == IntPtr.Zero || statistics == null || user == null ||
                user.Password == null)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x30, user.Ptr.ToString() + ";" + user.Password + ",1"))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }

            // Odstupanja
            var messageReceivedDisplay = _flagCheck.MessageReceived(_Flags, MessageReceivedDisplayType.Info);
            // The flag check runs before the bit 0x20 test, so a message can be raised even when
            // the command then returns an error. Status does the same with the Error display type.
            if (messageReceivedDisplay != null)
                OnFiscalizationMessageReceived(messageReceivedDisplay);

            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            // Same four-digit layout as CloseFiscalReceipt: chars 0–3 give All and chars 5–8 give
            // Receipt.
            statistics.All = (_Parser[0] - '0') * 1000 +
                (_Parser[1] - '0') * 100 +
                (_Parser[2] - '0') * 10 +
                (_Parser[3] - '0');
            statistics.Receipt = (_Parser[5] - '0') * 1000 +
                (_Parser[6] - '0') * 100 +
                (_Parser[7] - '0') * 10 +
                (_Parser[8] - '0');
            return null;
        }

        /// <summary>
        /// Register payment
        /// </summary>
        /// <param name="payment"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public Errors RegisterPayment(Payment payment, decimal amount)
        {
            // Amounts of zero or less are refused before I/O. The payload is payment.Fiscal cast
            // to char, followed by the amount with exactly two decimals, so 12.5 is sent as
            // '12.50' after that char.
            if (_Port == IntPtr.Zero || amount <= 0)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x35, (char)payment.Fiscal + amount.ToString("0.00", Digits.Neutral)))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Register receipt item
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <param name="price"></param>
        /// <param name="off"></param>
        /// <returns></returns>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
        {
            // Before sending, it looks up the item with GetTradeItem, which is a full exchange of
            // its own. It appends '#' and tradeItem.Price only when the stored price differs. The
            // lookup runs before the port check below; with no port, GetTradeItem returns 0x00
            // without I/O. Its error is not checked, so a failed lookup compares against the fresh
            // TradeItem's price.
            string pricestr = string.Empty;
            TradeItem ti = new TradeItem();
            GetTradeItem(ti, tradeItem.Ptr);
            if (ti.Price != tradeItem.Price)
                pricestr = "#" + tradeItem.Price.ToString(Digits.Neutral);
            if (_Port == IntPtr.Zero || tradeItem == null)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }

            // The payload is 'S' plus the item number, for example 'S15', or 'S15#2.5' when the
            // price changed to 2.5.
            if (!Writer(0x34, "S" + tradeItem.Ptr.ToString() + pricestr))
                return new Errors(0x10 + 0x09);
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Register receipt item
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <param name="quantity"></param>
        /// <param name="price"></param>
        /// <param name="off"></param>
        /// <returns></returns>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
        {
            // Uses the same price lookup as the overload above, and a zero quantity is refused.
            // The quantity follows '*', and a negative one is sent as its absolute value after
            // 'S-': item 15 with quantity -2 gives 'S-15*2', and with 1.5 gives 'S15*1.5'.
            string pricestr = string.Empty;
            TradeItem ti = new TradeItem();
            GetTradeItem(ti, tradeItem.Ptr);
            if (ti.Price != tradeItem.Price)
                pricestr = "#" + tradeItem.Price.ToString(Digits.Neutral);
            if (_Port == IntPtr.Zero || tradeItem == null || quantity == 0)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (quantity < 0)
            {
                if (!Writer(0x34, "S-" + tradeItem.Ptr.ToString() + "*" + (-quantity).ToString(Digits.Neutral) + pricestr))
                {
                    return new Errors(0x10 + 0x09);
                }
            }
            else if (!Writer(0x34, "S" + tradeItem.Ptr.ToString() + "*" + quantity.ToString(Digits.Neutral) + pricestr))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Get fiscal transaction state
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public Errors GetFiscalTransactionState(FiscalTransactionState state)
        {
            // Command 0x4c with 'T'. Reply fields: Open is set when the first char of field 0 is
            // '1', field 1 is the record count, field 2 is the amount in hundredths ('2550' gives
            // 25.50), and an optional field 3 is the tender, else 0. Fewer than three fields or a
            // bad number ends in 0x19.
            if (_Port == IntPtr.Zero || state == null)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x4c, "T"))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if (_Parse > 0u)
            {
                try
                {
                    string buffer = new string(_Parser, 0, (int)_Parse);
                    string[] strings = buffer.Split(',');
                    state.Open = strings[0][0] == '1';
                    state.Records = int.Parse(strings[1]);
                    state.Amount = decimal.Parse(strings[2], Digits.Neutral) / 100;
                    state.Tender = strings.Length > 3
                        ? decimal.Parse(strings[3], Digits.Neutral) / 100
                        : (decimal)0;
                    return null;
                }
                catch { }
                return new Errors(0x10 + 0x09);
            }
            return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
        }

        /// <summary>
        /// Delete trade item
        /// </summary>
        /// <param name="ptr"></param>
        /// <returns></returns>
        public Errors DeleteTradeItem(int ptr)
        {
            // Command 0x6b is shared by the item methods below, which choose the action by a
            // leading letter. 'D' with one number deletes that item.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x6b, "D" + ptr.ToString()))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Delete trade item all
        /// </summary>
        /// <returns></returns>
        public Errors DeleteTradeItemAll()
        {
            // 'D' with a range, so the payload is 'D1,80999' and covers item numbers 1 through
            // 80999.
            int min = 1;
            int max = 80999;
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x6b, "D" + min.ToString() + "," + max.ToString()))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Get trade item
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <param name="ptr"></param>
        /// <returns></returns>
        public Errors GetTradeItem(TradeItem tradeItem, int ptr)
        {
            // Sends 'R' plus the number under command 0x6b. A reply starting with 'F' or 'N'
            // returns 0x17 (0x10 + 0x07), which CheckTradeItem treats as a sign to create the
            // item. Otherwise the first char of field 2 gives the tariff through Tariffs(char),
            // field 3 the price as sent (not divided by 100), and field 5 the mapped name. Fewer
            // than six fields ends in 0x19.
            if (_Port == IntPtr.Zero || tradeItem == null)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x6b, "R" + ptr.ToString()))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if (_Parse > 0u)
            {
                if (_Parser[0] == 'F' || _Parser[0] == 'N')
                {
                    return new Errors(0x10 + 0x07);
                }
                try
                {
                    string buffer = new string(_Parser, 0, (int)_Parse);
                    string[] strings = buffer.Split(',');
                    tradeItem.Name = Maps(strings[5]);
                    tradeItem.Price = decimal.Parse(strings[3], Digits.Neutral);
                    tradeItem.Tariff = Tariffs(strings[2][0]);
                    return null;
                }
                catch { }
                return new Errors(0x10 + 0x09);
            }
            return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
        }

        /// <summary>
        /// Set trade item
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <param name="names"></param>
        /// <returns></returns>
        public Errors SetTradeItem(TradeItem tradeItem, bool names)
        {
            // Refuses a null item or name. Payload: 'P' when names is set, else 'p', then the
            // tariff char, item number, price, and the name cut to 32 chars with commas turned
            // into dots. Example: tariff 1, item 15, price 2.5 and name 'Milk,1l' give 'P', 'À',
            // then '15,2.5,Milk.1l', with 'À' going out as byte 192.
            if (_Port == IntPtr.Zero || tradeItem == null || tradeItem.Name == null)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x6b, (names ? "P" : "p") + Tariffs(tradeItem.Tariff) + tradeItem.Ptr.ToString() + "," +
                tradeItem.Price.ToString(Digits.Neutral) + "," + Maps(tradeItem.Name, 32, true)))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Set trade item
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <returns></returns>
        public Errors SetTradeItem(TradeItem tradeItem)
        {
            // Sends 'F' under command 0x6b and fills tradeItem from the reply, taking the number
            // from field 1 and the rest the way GetTradeItem does. A reply starting with 'F' or
            // 'N' gives 0x17 in the same way.
            if (_Port == IntPtr.Zero || tradeItem == null)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x6b, "F"))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if (_Parse > 0u)
            {
                if (_Parser[0] == 'F' || _Parser[0] == 'N')
                {
                    return new Errors(0x10 + 0x07);
                }
                try
                {
                    string buffer = new string(_Parser, 0, (int)_Parse);
                    string[] strings = buffer.Split(',');
                    tradeItem.Ptr = int.Parse(strings[1], Digits.Neutral);
                    tradeItem.Name = Maps(strings[5]);
                    tradeItem.Price = decimal.Parse(strings[3], Digits.Neutral);
                    tradeItem.Tariff = Tariffs(strings[2][0]);
                    return null;
                }
                catch { }
                return new Errors(0x10 + 0x09);
            }
            return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
        }

        /// <summary>
        /// Set trade item
        /// </summary>
        /// <param name="records"></param>
        /// <param name="id"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public Errors SetTradeItem(ref System.Collections.Generic.List<object> records, byte id, string content)
        {
            // Sends any command id and content as given, with no char mapping, so content must use
            // one-byte codes and stay under 204 chars. A non-empty reply replaces records with a
            // new list holding each comma field as a string. An empty reply leaves records as
            // passed and returns the flag-based error.
            if (_Port == IntPtr.Zero || records == null)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(id, content))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if (_Parse > 0u)
            {
                try
                {
                    string buffer = new string(_Parser, 0, (int)_Parse);
                    string[] strings = buffer.Split(',');
                    records = new System.Collections.Generic.List<object>();
                    for (int f = 0; f < strings.Length; f++)
                    {
                        records.Add(strings[f]);
                    }
                    return null;
                }
                catch { }
                return new Errors(0x10 + 0x09);
            }
            return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
        }

        /// <summary>
        /// Check trade item
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <param name="names"></param>
        /// <param name="tariff"></param>
        /// <returns></returns>
        public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
        {
            // Brings the device's entry in line with tradeItem. If GetTradeItem finds it, a
            // differing stored tariff is written to tariff (otherwise tariff keeps its value), an
            // equal price ends with null, and a different price is sent through UpdateTradeItem;
            // the tariff on the device is left alone. A 0x17 result creates the item with
            // SetTradeItem, and any other error is returned.
            if (_Port == IntPtr.Zero || tradeItem == null)
            {
                return new Errors(0x00);
            }
            TradeItem record = new TradeItem();
            Errors e = GetTradeItem(record, tradeItem.Ptr);
            if (e == null)
            {
                if (tradeItem.Tariff != record.Tariff)
                {
                    tariff = record.Tariff;
                }
                if (tradeItem.Price == record.Price)
                {
                    return null;
                }
                return UpdateTradeItem(tradeItem, tradeItem.Price);
            }
            if (e.Ptr == 0x10 + 0x07)
            {
                return SetTradeItem(tradeItem, names);
            }
            return e;
        }

        /// <summary>
        /// Update trade item
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
        {
            // Prices of zero or less are refused before I/O. The payload is 'C', the item number,
            // a comma and the price in Digits.Neutral format, for example 'C15,2.5'.
            if (_Port == IntPtr.Zero || tradeItem == null || price <= 0)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x6b, "C" + tradeItem.Ptr.ToString() + "," + price.ToString(Digits.Neutral)))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Get trade items statistics
        /// </summary>
        /// <param name="tradeItems"></param>
        /// <returns></returns>
        public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
        {
            // Command 0x6b with 'I'. The first three reply fields are whole numbers for Name,
            // Capacity and Count, in that order.
            if (_Port == IntPtr.Zero || tradeItems == null)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x6b, "I"))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if (_Parse > 0u)
            {
                try
                {
                    string buffer = new string(_Parser, 0, (int)_Parse);
                    string[] strings = buffer.Split(',');
                    tradeItems.Name = int.Parse(strings[0], Digits.Neutral);
                    tradeItems.Capacity = int.Parse(strings[1], Digits.Neutral);
                    tradeItems.Count = int.Parse(strings[2], Digits.Neutral);
                    return null;
                }
                catch { }
                return new Errors(0x10 + 0x09);
            }
            return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
        }

        /// <summary>
        /// Print diagnostic report
        /// </summary>
        /// <returns></returns>
        public Errors PrintDiagnosticReport()
        {
            // Command 0x47 with no payload, followed by the usual status check.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x47, string.Empty))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Print trade item report
        /// </summary>
        /// <param name="all"></param>
        /// <returns></returns>
        public Errors PrintTradeItemsReport(bool all)
        {
            // Command 0x6f with '1' when all is set, else '0'.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x6f, all ? "1" : "0"))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Print periodic report
        /// </summary>
        /// <param name="start"></param>
        /// <param name="stop"></param>
        /// <returns></returns>
        public Errors PrintPeriodicReport(DateTime start, DateTime stop)
        {
            // A start later than stop returns 0x28 before any I/O. Both dates go out as day, month
            // and year, two digits each, joined by a comma under command 0x4f.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            if (start > stop)
            {
                return new Errors(0x28);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x4f, start.ToString("ddMMyy") + "," + stop.ToString("ddMMyy")))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Print X report
        /// </summary>
        /// <param name="partial"></param>
        /// <returns></returns>
        public Errors PrintXReport(bool partial)
        {
            // Command 0x45 with '1' for partial, else '2'. PrintZReport uses the same id with
            // '0A'.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x45, partial ? "1" : "2"))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Runs three exchanges in order. Time reads the device clock into result.FiscalDateTime,
        /// command 0x61 reads the nine tax rates into ftc, and command 0x45 with '0A' runs the
        /// report whose totals fill result. The Time result is not checked, so on failure the local
        /// DateTime.Now is kept. A set bit 0x20 after 0x61 only leaves ftc empty; it does not stop
        /// the report.
        /// </summary>
        public Errors PrintZReportLogged(ReportZResultFiscal result)
        {
            if (_Port == IntPtr.Zero)
                return new Errors(0x0);

            //za svaki slucaj
            for (int f = 0; f < 6; f++)
                _Flags[f] = 0x00;

            DateTime date = DateTime.Now;
            Time(ref date);

            ReportFiscalTaxRatesCollection ftc = new ReportFiscalTaxRatesCollection();
            string value = string.Empty;
            result.FiscalDateTime = date;
            for (int f = 0; f < 6; f++)
                _Flags[f] = 0x00;
            if (!Writer(0x61, value))
                return new Errors(0x10 + 0x09);
            if (!Reader())
                return new Errors(0x10 + 0x0b);
            if (!Parser())
                return new Errors(0x10 + 0x09);
            if ((_Flags[0x00] & 0x20) == 0x00)
            {
                // The first _Parse chars are taken from _Parser. The first nine comma fields
                // become rates 1-9; with fewer fields ftc stays empty.
                var data = new string(_Parser, 0, (int)_Parse).Split(',');

                if (data.Length > 8)
                {
                    ftc.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(data[0]), 1));
                    ftc.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(data[1]), 2));
                    ftc.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(data[2]), 3));
                    ftc.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(data[3]), 4));
                    ftc.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(data[4]), 5));
                    ftc.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(data[5]), 6));
                    ftc.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(data[6]), 7));
                    ftc.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(data[7]), 8));
                    ftc.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(data[8]), 9));
                }
            }

            for (int f = 0; f < 6; f++)
                _Flags[f] = 0x00;
            // Same command and payload as PrintZReport.
            if (!Writer(0x45, "0A"))
                return new Errors(0x10 + 0x09);
            if (!Reader())
                return new Errors(0x10 + 0x0b);
            if (!Parser())
                return new Errors(0x10 + 0x09);

            if ((_Flags[0x00] & 0x20) != 0x00)
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            if ((_Flags[0x00] & 0x20) == 0x00)
            {
                // Reply fields: 0 is the report number, 1 the total in hundredths, and 2–10 the
                // per-rate totals in hundredths for rates 1–9. So field 2 goes to rate 1, and
                // '1500' becomes 15.00.
                var data = new string(_Parser, 0, (int)_Parse).Split(',');

                result.ReportNumber = Converter.Convert2Int(data[0]);
                result.Total = (decimal)Converter.Convert2Long(data[1]) / (decimal)100;

                // Any exception while updating or reading the rates is swallowed and null is still
                // returned. The rate totals in result then keep whatever values they had before
                // the failing step.
                try
                {
                    ftc.UpdateValue(1, (decimal)Converter.Convert2Long(data[2]) / (decimal)100);
                    ftc.UpdateValue(2, (decimal)Converter.Convert2Long(data[3]) / (decimal)100);
                    ftc.UpdateValue(3, (decimal)Converter.Convert2Long(data[4]) / (decimal)100);
                    ftc.UpdateValue(4, (decimal)Converter.Convert2Long(data[5]) / (decimal)100);
                    ftc.UpdateValue(5, (decimal)Converter.Convert2Long(data[6]) / (decimal)100);
                    ftc.UpdateValue(6, (decimal)Converter.Convert2Long(data[7]) / (decimal)100);
                    ftc.UpdateValue(7, (decimal)Converter.Convert2Long(data[8]) / (decimal)100);
                    ftc.UpdateValue(8, (decimal)Converter.Convert2Long(data[9]) / (decimal)100);
                    ftc.UpdateValue(9, (decimal)Converter.Convert2Long(data[10]) / (decimal)100);

                    result.TotalTaxRate1 = ftc.GetReportFiscalTaxRatesByPtr(1);
                    result.TotalTaxRate2 = ftc.GetReportFiscalTaxRatesByPtr(2);
                    result.TotalTaxRate3 = ftc.GetReportFiscalTaxRatesByPtr(3);
                    result.TotalTaxRate4 = ftc.GetReportFiscalTaxRatesByPtr(4);
                    result.TotalTaxRate5 = ftc.GetReportFiscalTaxRatesByPtr(5);
                    result.TotalTaxRate6 = ftc.GetReportFiscalTaxRatesByPtr(6);
                    result.TotalTaxRate7 = ftc.GetReportFiscalTaxRatesByPtr(7);
                    result.TotalTaxRate8 = ftc.GetReportFiscalTaxRatesByPtr(8);
                    result.TotalTaxRate9 = ftc.GetReportFiscalTaxRatesByPtr(9);
                }
                catch
                {
                }

                return null;
            }
            return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
        }

        /// <summary>
        /// Remaining Z report
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public Errors RemainingZReport(ReportZResultFiscal result)
        {
            // Command 0x44. The first reply field becomes ReportsFreeSpace. With bit 0x20 clear
            // this counts as success even when the reply has no data, in which case field 0 is an
            // empty string.
            if (_Port == IntPtr.Zero)
                return new Errors(0x0);

            for (int f = 0; f < 6; f++)
                _Flags[f] = 0x00;
            if (!Writer(0x44, string.Empty))
                return new Errors(0x10 + 0x09);
            if (!Reader())
                return new Errors(0x10 + 0x0b);
            if (!Parser())
                return new Errors(0x10 + 0x09);
            if ((_Flags[0x00] & 0x20) == 0x00)
            {
                var data = new string(_Parser, 0, (int)_Parse).Split(',');
                result.ReportsFreeSpace = Converter.Convert2Int(data[0]);
                return null;
            }
            return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
        }

        /// <summary>
        /// Command 0x45 with '0A', as in PrintZReportLogged, but without reading the time, rates or
        /// totals.
        /// </summary>
        public Errors PrintZReport()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
                _Flags[f] = 0x00;
            if (!Writer(0x45, "0A"))
                return new Errors(0x10 + 0x09);
            if (!Reader())
                return new Errors(0x10 + 0x0b);
            if (!Parser())
                return new Errors(0x10 + 0x09);
            if ((_Flags[0x00] & 0x20) != 0x00)
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            return null;

        }

        /// <summary>
        /// Start
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public Errors Start(Serials.Port port)
        {
            // Calling Start on an open port does nothing and returns 0x14, the same code as any
            // failure below. Only full success returns null.
            if (!Started)
            {
                // Port numbers must be from 1 to SerialPortCommunicatorUtil.ComPortMaxValue. Any
                // other number returns 0x00 without touching _Port.
                if (port == null || port.PortNumber < 1u || port.PortNumber > SerialPortCommunicatorUtil.ComPortMaxValue)
                    return new Errors(0x00);
                // Opens the existing device for reading and writing, not shared, with the
                // overlapped flag that Read and Write depend on. The '\\.\COM' prefix lets port
                // numbers above 9 open as well.
                _Port = Serials.CreateFile("\\\\.\\COM" + port.PortNumber.ToString(), 0x80000000u | (uint)0x40000000L, 0x00, IntPtr.Zero,
                    0x03, 0x00000000 | 0x40000000, IntPtr.Zero);
                // CreateFile reports failure as -1 (INVALID_HANDLE_VALUE), not zero. On failure
                // _Port is reset to zero below.
                if (_Port.ToInt32() != -1)
                {
                    // Requests 1024-byte input and output queues. Its result is not checked.
                    Serials.SetupComm(_Port, 0x00000400, 0x00000400);
                    Serials.DCB dcb = new Serials.DCB();
                    dcb.DCBlength = (uint)Marshal.SizeOf(dcb);
                    if (Serials.GetCommState(_Port, ref dcb))
                    {
                        // The baud rate comes from the port settings. Parity 0 means none, data
                        // bits are 8, and StopBits 0 means one stop bit. The cleared fBitFields
                        // bits turn off the flags at those positions and keep the rest as
                        // GetCommState reported them.
                        dcb.BaudRate = port.BaudRate;
                        dcb.Parity = 0x00;
                        dcb.ByteSize = 0x08;
                        dcb.StopBits = 0x00;
                        dcb.fBitFields &= ~(0x0004u | 0x0008u | 0x0030u | 0x0040u | 0x3000u);
                        if (Serials.SetCommState(_Port, ref dcb))
                        {
                            Serials.COMMTIMEOUTS comTimeouts = new Serials.COMMTIMEOUTS();
                            // Timeouts in ms: a read ends when bytes stop for 100 ms or after 10 s
                            // in total, and a write may take 100 ms per byte plus 10 s. Read waits
                            // up to 11 s on its event, which is longer than the 10 s total.
                            comTimeouts.ReadIntervalTimeout = 100;
                            comTimeouts.ReadTotalTimeoutConstant = 10000;
                            comTimeouts.WriteTotalTimeoutMultiplier = 100;
                            comTimeouts.WriteTotalTimeoutConstant = 10000;
                            if (Serials.SetCommTimeouts(_Port, ref comTimeouts))
                            {
                                return null;
                            }
                        }
                    }
                    // Any failed setup step closes the handle, so the port is not left open while
                    // _Port reads as not started.
                    Serials.CloseHandle(_Port);
                }
                _Port = IntPtr.Zero;
            }
            return new Errors(0x14);
        }

        // Declare the delegate (if using non-generic pattern).
        public event OnMessageReceivedHandler OnMessageReceived;

        /// <summary>
        /// The method which fires the Event
        /// <param name="messageReceivedDisplay">Message to display onto MessageReceivedDisplay</param>
        /// </summary>
        protected virtual void OnFiscalizationMessageReceived(MessageReceivedDisplay messageReceivedDisplay)
        {
            // Check if there are any Subscribers
            if (OnMessageReceived != null)
            {
                // Call the Event
                OnMessageReceived(this, messageReceivedDisplay);
            }
        }

        /// <summary>
        /// Status
        /// </summary>
        /// <returns></returns>
        public Errors Status()
        {
            // Command 0x4a with no payload. The status bytes go to _flagCheck with the Error
            // display type before the bit 0x20 test, so a message may be raised and an error
            // returned as well.
            if (_Port == IntPtr.Zero)
                return new Errors(0x0);

            // za svaki slucaj
            for (int f = 0; f < 6; f++)
                _Flags[f] = 0x00;
            if (!Writer(0x4a, string.Empty))
                return new Errors(0x10 + 0x09);
            if (!Reader())
                return new Errors(0x10 + 0x0b);
            if (!Parser())
                return new Errors(0x10 + 0x09);

            // Odstupanja
            var messageReceivedDisplay = _flagCheck.MessageReceived(_Flags, MessageReceivedDisplayType.Error);
            if (messageReceivedDisplay != null)
                OnFiscalizationMessageReceived(messageReceivedDisplay);

            if ((_Flags[0x00] & 0x20) != 0x00)
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            return null;
        }

        /// <summary>
        /// Stop
        /// </summary>
        public void Stop()
        {
            // Closes the handle only when started, then resets _Port. After that Started is false,
            // and every command returns 0x00 until Start succeeds again.
            if (Started)
            {
                Serials.CloseHandle(_Port);
                _Port = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Set trade item non programmable items
        /// </summary>
        /// <param name="record"></param>
        /// <param name="tradeItemFiscal"></param>
        /// <returns></returns>
        public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
        {
            return record;
        }

        /// <summary>
        /// Tariffs
        /// </summary>
        /// <param name="tariffs"></param>
        /// <returns></returns>
        public Errors Tariffs(Tariffs tariffs)
        {
            // Command 0x53. Field 1 holds one char per tariff, with '1' marking it used, and rate
            // t comes from field t + 2. The loop runs tariffs.Tariff.Length times, so the reply
            // must carry that many chars in field 1 and that many rate fields, or the catch
            // returns 0x19.
            if (_Port == IntPtr.Zero || tariffs == null)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x53, string.Empty))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            try
            {
                string buffer = new string(_Parser, 0, (int)_Parse);
                string[] strings = buffer.Split(',');
                for (int t = 0; t < tariffs.Tariff.Length; t++)
                {
                    tariffs.Used[t] = strings[1][t] == '1';
                    tariffs.Tariff[t] = decimal.Parse(strings[t + 2], Digits.Neutral);
                }
                return null;
            }
            catch { }
            return new Errors(0x10 + 0x09);
        }

        /// <summary>
        /// Set time
        /// </summary>
        /// <returns></returns>
        public Errors SetTime()
        { return null; }

        /// <summary>
        /// Time
        /// </summary>
        /// <param name="back"></param>
        /// <returns></returns>
        public Errors Time(bool back)
        {
            // Command 0x3c with '0' when back is set, else '1'.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x3c, back ? "0" : "1"))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            return null;
        }

        /// <summary>
        /// Time
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public Errors Time(ref string date)
        {
            // Command 0x3e. The raw reply text becomes date unchanged. An empty reply returns the
            // flag-based error and leaves date as passed.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x3e, string.Empty))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if (_Parse > 0u)
            {
                date = new string(_Parser, 0, (int)_Parse);
                return null;
            }
            return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
        }

        #region Properties

        /// <summary>
        /// This property and the fixed ones after it describe the device to callers. Their values
        /// depend on neither the port nor any reply.
        /// </summary>
        public int Capacity
        {
            get { return 65023; }
        }

        public decimal FaultLimit
        {
            get { return 5; }
        }

        public bool FinishAll
        {
            get { return false; }
        }

        public bool FlagBacks
        {
            get { return true; }
        }

        public bool FlagCancel
        {
            get { return false; }
        }

        public bool FlagDetect
        {
            get { return true; }
        }

        public bool FlagDuplicate
        {
            get { return false; }
        }

        public bool FlagPaidFault
        {
            get { return true; }
        }

        public int FlagPaidReprintDisplay
        {
            get { return 375; }
        }

        public bool FlagSkipOff
        {
            get { return false; }
        }

        public bool FlagTimeAdjust
        {
            get { return true; }
        }

        public bool FlagTimeAdjustOne
        {
            get { return true; }
        }

        public bool FlagZeroPrint
        {
            get { return true; }
        }

        /// <summary>
        /// Fiscalized, HasDocument and HasReceipt read bits of _Flags. Those bits come from the
        /// last reply Parser accepted and are zero after any command that failed before Parser, so
        /// a value holds only until the next command clears _Flags.
        /// </summary>
        public bool Fiscalized
        {
            get
            {
                return (_Flags[0x05] & 0x08) != 0x00;
            }
        }

        public bool HasDocument
        {
            get
            {
                return (_Flags[0x02] & 0x20) != 0x00;
            }
        }

        public bool HasReceipt
        {
            get
            {
                return (_Flags[0x02] & 0x08) != 0x00;
            }
        }

        public uint Line1
        {
            get { return 8; }
        }

        public uint Line2
        {
            get { return 9; }
        }

        public uint LinePtr
        {
            get { return 6; }
        }

        public uint LineUser
        {
            get { return 7; }
        }

        public bool PaidBorder
        {
            get { return false; }
        }

        public int PaidHeader
        {
            get { return 8; }
        }

        public bool PaidPartner
        {
            get { return false; }
        }

        public bool RaiseLoop
        {
            get { return false; }
        }

        public bool RaiseWait
        {
            get { return false; }
        }

        public bool Started
        {
            get
            {
                return _Port != IntPtr.Zero;
            }
        }

        public bool StatusOnRecord
        {
            get { return false; }
        }

        public int TariffLimit
        {
            get { return 9; }
        }

        public User User
        {
            get { return _User; }
        }

        #endregion

        #region Not Implemented

        public bool ChangeablePrice { get { return true; } }

        private bool useDiscount;

        public bool UseDiscount
        {
            get { return this.useDiscount; }
            set { this.useDiscount = value; }
        }

        private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;

        public FiscalItemDiscountDisplay FiscalItemDiscountDisplay
        {
            get { return fiscalItemDiscountDisplay; }
            set { fiscalItemDiscountDisplay = value; }
        }

        public bool IsCashbackEnabled(PaymentType type)
        {
            return type != PaymentType.Card && type != PaymentType.Cheque;
        }
        #endregion

        #endregion

        // Declare the wait event delegate.
        public event System.ComponentModel.CancelEventHandler LoopEvent;

        private void OnLoopEvent(System.ComponentModel.CancelEventArgs e)
        {
            // Check if there are any Subscribers
            if (LoopEvent != null)
            {
                // Call the Event
                LoopEvent(this, e);
            }
        }

        // Declare the wait event delegate.
        public event System.ComponentModel.CancelEventHandler WaitChanged;

        private void OnWaitChanged(System.ComponentModel.CancelEventArgs e)
        {
            // Check if there are any Subscribers
            if (WaitChanged != null)
            {
                // Call the Event
                WaitChanged(this, e);
            }
        }

        public bool RoundTotalOnPayment
        {
            get { return false; }
        }

        public bool NotCloseBillInstitutionOnFiscal
        {
            get
            {
                return false;
            }
        }

        public bool NoVoidItemOnFiscal
        {
            get
            {
                return false;
            }
        }

        public bool SetTimeSynchronizeWithPOS
        {
            get { return false; }
        }

        /// <summary>
        /// Times the specified date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        public Errors Time(ref DateTime date)
        {
            // Uses the same command 0x3e as the string overload, but parses fixed positions: day
            // at 0–1, month at 3–4, two-digit year at 6–7 plus 2000, hour at 9–10, minute at
            // 12–13, and seconds at 15–16 only when the text is longer than 16 chars, else 0.
            // Short or non-numeric text, or an invalid date, gives 0x19 and leaves date as passed.
            if (_Port == IntPtr.Zero)
            {
                return new Errors(0x00);
            }
            for (int f = 0; f < 6; f++)
            {
                _Flags[f] = 0x00;
            }
            if (!Writer(0x3e, string.Empty))
            {
                return new Errors(0x10 + 0x09);
            }
            if (!Reader())
            {
                return new Errors(0x10 + 0x0b);
            }
            if (!Parser())
            {
                return new Errors(0x10 + 0x09);
            }
            if (_Parse > 0u)
            {
                try
                {
                    string buffer = new string(_Parser, 0, (int)_Parse);
                    date = new DateTime(
                        2000 + int.Parse(buffer.Substring(6, 2)),
                        int.Parse(buffer.Substring(3, 2)),
                        int.Parse(buffer.Substring(0, 2)),
                        int.Parse(buffer.Substring(9, 2)),
                        int.Parse(buffer.Substring(12, 2)),
                        buffer.Length > 16 ? int.Parse(buffer.Substring(15, 2)) : 0);
                    return null;
                }
                catch { }
                return new Errors(0x10 + 0x09);
            }
            return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
        }

        public Errors CheckServer(string parameter)
        {
            return null;
        }

        /// <summary>
        /// Command 0x66 with User.Ptr, User.Password and the name, joined by commas; the name is
        /// cut to 24 chars with commas turned into dots. The full, unmapped name is stored in
        /// User.Name only after a reply with bit 0x20 clear.
        /// </summary>
        public Errors SetOperatorName(string name)
        {
            if (_Port == IntPtr.Zero || name == null)
                return new Errors(0x00);
            for (int f = 0; f < 6; f++)
                _Flags[f] = 0x00;
            if (!Writer(0x66, string.Format("{0},{1},{2}", User.Ptr, User.Password, Maps(name, 24, true))))
                return new Errors(0x10 + 0x09);
            if (!Reader())
                return new Errors(0x10 + 0x0b);
            if (!Parser())
                return new Errors(0x10 + 0x09);
            if ((_Flags[0x00] & 0x20) != 0x00)
            {
                return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
            }
            User.Name = name;
            return null;
        }

        public decimal CalculateItemAmount(SaleItem item)
        {
            return this.amountCalculator.CalculateAmount(item);
        }

        public decimal CalculateItemPrice(SaleItem item)
        {
            return this.amountCalculator.CalculatePrice(item);
        }

        public void EnablePercentualDiscount(bool enable)
        {
        }

        private System.Collections.Generic.IList<string> additionalInfoNonFiscalTextList = new System.Collections.Generic.List<string>();

        #region IFiscal Members

        public bool FlagNonFiscalReceiptAllowed
        {
            get { return true; }
        }

        public System.Collections.Generic.IList<string> AdditionalInfoNonFiscalTextList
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

        #endregion

        #region IFiscal Members


        public bool OnLineFiscalization
        {
            get { return false; }
        }

        #endregion

        #region IFiscal Members

        public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            return null;
        }


        /// <summary>
        /// A null or empty list returns null with no I/O. Otherwise it opens a non-fiscal receipt
        /// without statistics and sends each entry's IdFirst and Content as a raw, unmapped frame
        /// with the usual checks. It then closes the receipt. The first error is returned at once,
        /// and the close command is then not sent.
        /// </summary>
        public Errors PrintFiscalWriter(System.Collections.Generic.IList<FiscalWriterHelper> fiscalWriters)
        {
            if (fiscalWriters == null)
            {
                return null;
            }
            if (fiscalWriters.Count == 0)
            {
                return null;
            }
            Errors e = OpenNonFiscalReceipt(null);
            if (e != null)
            {
                return e;
            }


            foreach (FiscalWriterHelper fiscalWriter in fiscalWriters)
            {
                // If the port was closed at the start, OpenNonFiscalReceipt has already returned
                // 0x00. This check inside the loop applies when the port is stopped between
                // entries.
                if (_Port == IntPtr.Zero)
                {
                    return new Errors(0x00);
                }
                for (int f = 0; f < 6; f++)
                {
                    _Flags[f] = 0x00;
                }
                if (!Writer(fiscalWriter.IdFirst, fiscalWriter.Content))
                {
                    return new Errors(0x10 + 0x09);
                }
                if (!Reader())
                {
                    return new Errors(0x10 + 0x0b);
                }
                if (!Parser())
                {
                    return new Errors(0x10 + 0x09);
                }
                if ((_Flags[0x00] & 0x20) != 0x00)
                {
                    return new Errors((_Flags[0x02] & 0x01) != 0x00 ? 0x10 + 0x0e : 0x10 + 0x0f);
                }
            }

            return CloseNonFiscalReceipt();
        }

        #endregion

        #region IFiscal Members


        public Errors RegisterVoidReceiptItem(Back tradeItem)
        {
            return null;
        }

        #endregion

        #endregion
    }
}

/*
 * Drives a fiscal printer over a Win32 serial port: it opens and configures the COM port, and each
 * public operation sends one framed command. Each public operation follows the same sequence:
 * check that the port is open, clear the status flags, build and send the frame with Writer,
 * collect the reply with Reader, then validate and unpack it with Parser. The private fields hold
 * the state that these steps share. Text goes through the Maps helpers, which turn Unicode into
 * one-byte device codes on the way out and back again on the way in. Calls must not overlap,
 * because every exchange reuses the same buffers, the same overlapped structures and the same
 * sequence tag.
 */
using Albeno.Pos.Configurator.UI.Forms;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Albeno.Pos.Configurator.Formats;

namespace Albeno.Pos.Configurator.Devices
{
    /// <summary>
    /// Implements IFiscal. Start must succeed before any other operation does more than return
    /// Errors(0).
    /// </summary>
    internal class Fp550mk : IFiscal
    {
        #region Members

        /// <summary>
        /// Number of data characters in the last accepted reply, copied into _Parser. It is zero
        /// when the reply carried no data or Parser rejected it.
        /// </summary>
        private UInt32 _Parse;
        /// <summary>
        /// Number of bytes Reader has stored in _Reader for the current reply, including the
        /// closing 3.
        /// </summary>
        private UInt32 _Read;
        /// <summary>
        /// Total length of the frame built in _Writer. Write sends exactly this many bytes, and
        /// Reader resends it unchanged.
        /// </summary>
        private UInt32 _Write;
        /// <summary>
        /// One-byte receive buffer that each overlapped ReadFile fills.
        /// </summary>
        private Byte[] _Buffer = new Byte[1];
        private AutoResetEvent _EventRead = new AutoResetEvent(false);
        private AutoResetEvent _EventWrite = new AutoResetEvent(false);
        /// <summary>
        /// Six status bytes that Parser copies from a valid reply. The public properties test
        /// single bits of them, so they describe the last successful exchange.
        /// </summary>
        private byte[] _Flags = new byte[6];
        /// <summary>
        /// One-element arrays, so the OVERLAPPED structure can be passed by ref to the serial calls
        /// and handed to Serials.Pin together with the buffers.
        /// </summary>
        private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
        private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
        /// <summary>
        /// Holds up to 198 data characters, which is the largest data part that a reply fitting the
        /// 215-byte _Reader can carry (215 - 17).
        /// </summary>
        private Char[] _Parser = new Char[198];
        /// <summary>
        /// Handle of the open COM port. IntPtr.Zero means not started.
        /// </summary>
        private IntPtr _Port = IntPtr.Zero;
        private Byte[] _Reader = new Byte[215];
        /// <summary>
        /// Sequence byte written into every frame. Writer advances it before use, so the first
        /// frame goes out with 0x20 and later frames cycle through 0x20..0x7f.
        /// </summary>
        private Byte _Tag = 127;
        private User _User = new User(4, String.Empty, "0000");
        /// <summary>
        /// Outgoing frame buffer. Writer reuses it for every command, and Reader's resend relies on
        /// it still holding the last frame.
        /// </summary>
        public Byte[] _Writer = new Byte[213];

        #endregion

        #region Interface - Properties

        /// <summary>
        /// Bit 3 (value 8) of the first status byte, as last copied by Parser.
        /// </summary>
        public bool Bit3 { get { return (this._Flags[0] & 8) != 0; } }

        public bool Detect { get { return true; } }

        /// <summary>
        /// Bit 5 (value 32) of the first status byte. Most commands turn this same bit into
        /// Errors(30) or Errors(31).
        /// </summary>
        public Boolean Error { get { return (this._Flags[0] & 32) != 0; } }

        public bool ErrorModule { get { return (this._Flags[4] & 32) != 0; } }

        /// <summary>
        /// These flag properties only change after a successful Parser call, and each command
        /// clears all six bytes first, so a failed exchange leaves them false.
        /// </summary>
        public bool Fiscalized { get { return (this._Flags[5] & 8) != 0; } }

        public bool HasDocument { get { return (this._Flags[2] & 32) != 0; } }

        public bool HasReceipt { get { return (this._Flags[2] & 8) != 0; } }

        /// <summary>
        /// Gets a value indicating whether the printer is started.
        /// </summary>
        /// <value>
        /// <c>true</c> if started; otherwise, <c>false</c>.
        /// </value>
        public Boolean Started { get { return this._Port != IntPtr.Zero; } }

        /// <summary>
        /// Fixed User created with the arguments shown. Nothing in this class changes it.
        /// </summary>
        public User User { get { return this._User; } }

        public bool NoSetup { get { return true; } }

        #endregion

        #region Helpers

        /// <summary>
        /// Ties each overlapped structure to its own auto-reset event, so Read and Write can wait
        /// on the event for a pending transfer.
        /// </summary>
        public Fp550mk()
        {
            this._OverlappedRead[0].hEvent = this._EventRead.Handle;
            this._OverlappedWrite[0].hEvent = this._EventWrite.Handle;
            // The byte arrays and overlapped arrays passed here are never replaced later in this
            // class. A pending overlapped transfer keeps using the same memory until it completes.
            Serials.Pin(this._Buffer, this._Writer, this._OverlappedRead, this._OverlappedWrite);
        }

        /// <summary>
        /// Turns reply text, where each char holds a device byte 0..255, back into Unicode.
        /// Printable ASCII 32..126 is kept as it is, and 0xC0..0xD8 and 0xE0..0xF8 are shifted up
        /// by 0x350 (0xC0 becomes U+0410). The codes listed in the switch get fixed letters, and
        /// anything else becomes '?'. It is the inverse of the three-argument Maps.
        /// </summary>
        private String Maps(String buffer)
        {
            string output = "";
            // Null or empty input yields an empty string.
            if (buffer != null && buffer.Length > 0)
            {
                int code = 0;
                foreach (char ch in buffer)
                {
                    code = ch;
                    if ((code >= 32) && (code < 0x7f))
                    {
                        output = output + ch;
                    }
                    else if (((code >= 0xc0) && (code <= 0xd8)) || ((code >= 0xe0) && (code <= 0xf8)))
                    {
                        // Example: 0xE0 + 0x350 = 0x430. The reverse in Maps(buffer, length,
                        // point) subtracts the same 0x350.
                        output = output + ((char)(code + 0x350));
                    }
                    else
                    {
                        // Fixed pairs that the three-argument Maps produces in the other
                        // direction. For example, 'Č' (0x10C) is sent as 0xDD, and 0xDD maps back
                        // to 'Č' here.
                        switch (code)
                        {
                            case 0xdc:
                                output = output + 'Ć';
                                break;

                            case 0xfc:
                                output = output + 'ć';
                                break;

                            case 0xda:
                                output = output + 'Đ';
                                break;

                            case 250:
                                output = output + 'đ';
                                break;

                            case 0xdd:
                                output = output + 'Č';
                                break;

                            case 0xfd:
                                output = output + 'č';
                                break;

                            case 0xde:
                                output = output + 'Š';
                                break;

                            case 0xfe:
                                output = output + 'š';
                                break;

                            case 0xdb:
                                output = output + 'Ž';
                                break;

                            case 0xfb:
                                output = output + 'ž';
                                break;

                            case 0x80:
                                output = output + 'Ђ';
                                break;

                            case 0xa3:
                                output = output + 'Ј';
                                break;

                            case 0x8a:
                                output = output + 'Љ';
                                break;

                            case 140:
                                output = output + 'Њ';
                                break;

                            case 0x8e:
                                output = output + 'Ћ';
                                break;

                            case 0x8f:
                                output = output + 'Џ';
                                break;

                            case 0x90:
                                output = output + 'ђ';
                                break;

                            case 0xbc:
                                output = output + 'ј';
                                break;

                            case 0x9a:
                                output = output + 'љ';
                                break;

                            case 0x9c:
                                output = output + 'њ';
                                break;

                            case 0x9e:
                                output = output + 'ћ';
                                break;

                            case 0x9f:
                                output = output + 'џ';
                                break;

                            default:
                                output = output + '?';
                                break;
                        }
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Turns Unicode text into one-char-per-byte device codes before it goes into a command.
        /// Printable ASCII is kept, 0x410..0x428 and 0x430..0x448 drop by 0x350, the listed letters
        /// get fixed codes, and everything else becomes '?'. The result is then cut to length
        /// characters. A length of 0 or less means no limit.
        /// </summary>
        private String Maps(String buffer, int length, Boolean point)
        {
            String output = String.Empty;
            if (buffer != null)
            {
                // With point set, every comma becomes '.' before mapping. Record uses this for the
                // name, which goes into a comma-separated command, so the name cannot add a field
                // there.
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
                        if ((code >= 32) && (code < 0x7f))
                        {
                            output = output + ch;
                        }
                        else if (((code >= 0x410) && (code <= 0x428)) || ((code >= 0x430) && (code <= 0x448)))
                        {
                            // Example: 'А' (0x410) - 0x350 = 0xC0, which Maps(string) turns back
                            // into 0x410.
                            output = output + ((char)(code - 0x350));
                        }
                        else
                        {
                            switch (code)
                            {
                                case 0x106:
                                    output = output + 'Ü';
                                    break;

                                case 0x107:
                                    output = output + 'ü';
                                    break;

                                case 0x110:
                                    output = output + 'Ú';
                                    break;

                                case 0x111:
                                    output = output + 'ú';
                                    break;

                                case 0x10c:
                                    output = output + 'Ý';
                                    break;

                                case 0x10d:
                                    output = output + 'ý';
                                    break;

                                case 0x160:
                                    output = output + 'Þ';
                                    break;

                                case 0x161:
                                    output = output + 'þ';
                                    break;

                                case 0x17d:
                                    output = output + 'Û';
                                    break;

                                case 0x17e:
                                    output = output + 'û';
                                    break;

                                case 0x402:
                                    output = output + '\x0080';
                                    break;

                                case 0x408:
                                    output = output + '£';
                                    break;

                                case 0x409:
                                    output = output + '\x008a';
                                    break;

                                case 0x40a:
                                    output = output + '\x008c';
                                    break;

                                case 0x40b:
                                    output = output + '\x008e';
                                    break;

                                case 0x40f:
                                    output = output + '\x008f';
                                    break;

                                case 0x452:
                                    output = output + '\x0090';
                                    break;

                                case 0x458:
                                    output = output + '¼';
                                    break;

                                case 0x459:
                                    output = output + '\x009a';
                                    break;

                                case 0x45a:
                                    output = output + '\x009c';
                                    break;

                                case 0x45b:
                                    output = output + '\x009e';
                                    break;

                                case 0x45f:
                                    output = output + '\x009f';
                                    break;

                                default:
                                    output = output + '?';
                                    break;
                            }
                        }
                    }

                    // Each input char yields exactly one output char, so cutting after mapping
                    // keeps the first length characters of the input. For example, a 40-character
                    // text sent with length 30 loses its last 10 characters.
                    if ((length > 0) && (output.Length > length))
                        output = output.Substring(0, length);
                }
            }
            return output;
        }

        /// <summary>
        /// Same mapping as the three-argument Maps, without the comma option. The letters
        /// 0x106..0x17e in the switch become plain ASCII letters instead of fixed byte codes, so
        /// 'Č' goes out as 'C'. The result is cut to length when length is above zero.
        /// </summary>
        private String Maps2(String buffer, int length)
        {
            String output = String.Empty;
            if ((buffer != null) && (buffer.Length > 0))
            {
                int code = 0;
                foreach (char ch in buffer)
                {
                    code = ch;
                    if (((code >= 0x20) && (code < 0x7f)))
                    { output = output + ch; }
                    else if ((((code >= 0x410) && (code <= 0x428))) || ((((code >= 0x430) && (code <= 0x448)))))
                    { output = output + ((char)(code - 0x350)); }
                    else
                    {
                        switch (code)
                        {
                            case 0x106: { output = output + 'C'; } break;
                            case 0x107: { output = output + 'c'; } break;
                            case 0x110: { output = output + 'D'; } break;
                            case 0x111: { output = output + 'd'; } break;
                            case 0x10c: { output = output + 'C'; } break;
                            case 0x10d: { output = output + 'c'; } break;
                            case 0x160: { output = output + 'S'; } break;
                            case 0x161: { output = output + 's'; } break;
                            case 0x17d: { output = output + 'Z'; } break;
                            case 0x17e: { output = output + 'z'; } break;
                            case 0x402: { output = output + '\x0080'; } break;
                            case 0x408: { output = output + '£'; } break;
                            case 0x409: { output = output + '\x008a'; } break;
                            case 0x40a: { output = output + '\x008c'; } break;
                            case 0x40b: { output = output + '\x008e'; } break;
                            case 0x40f: { output = output + '\x008f'; } break;
                            case 0x452: { output = output + '\x0090'; } break;
                            case 0x458: { output = output + '¼'; } break;
                            case 0x459: { output = output + '\x009a'; } break;
                            case 0x45a: { output = output + '\x009c'; } break;
                            case 0x45b: { output = output + '\x009e'; } break;
                            case 0x45f: { output = output + '\x009f'; } break;
                            default: { output = output + '?'; } break;
                        }
                    }
                }

                if ((length > 0) && (output.Length > length))
                    output = output.Substring(0, length);
            }
            return output;
        }

        /// <summary>
        /// Checks the raw reply in _Reader and unpacks it. The expected layout is 1, a length byte,
        /// the echoed tag and command id, n data bytes, 4, six status bytes, 5, four checksum
        /// bytes, and 3, which totals n + 17 bytes. On success the status bytes go to _Flags and
        /// the data to _Parser.
        /// </summary>
        private Boolean Parser()
        {
            // Reset first, so a rejected reply never leaves an old data length behind.
            this._Parse = 0;
            // The tag and id must equal bytes 2 and 3 of the frame just sent, so a stray or late
            // reply to an earlier command is rejected. Requiring more than 16 bytes also keeps the
            // _Read - 13 index inside the buffer.
            if ((((this._Read > 16) && (this._Reader[0] == 1)) &&
                ((this._Reader[2] == this._Writer[2]) && (this._Reader[3] == this._Writer[3]))) &&
                ((((this._Reader[this._Read - 13] == 4) && (this._Reader[this._Read - 6] == 5)) &&
                (this._Reader[this._Read - 1] == 3))))
            {
                Array.Copy(this._Reader, this._Read - 12, this._Flags, 0, 6);
                // Example: a 27-byte reply gives _Parse = 10, and the data sits at indices 4..13.
                // A 17-byte reply has no data, so _Parse is 0 and nothing is copied.
                this._Parse = this._Read - 17;
                if (this._Parse > 0)
                {
                    // Each byte becomes one char with the same code, which is the form
                    // Maps(string) expects.
                    Array.Copy(this._Reader, 4, this._Parser, 0, this._Parse);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads a single byte into _Buffer with overlapped I/O and returns true only when exactly
        /// one byte arrived. A transfer that is still pending after wait milliseconds is cancelled,
        /// and the count is collected without blocking.
        /// </summary>
        private Boolean Read(Int32 wait)
        {
            UInt32 count = 0;
            if (Serials.ReadFile(this._Port, this._Buffer, 1, ref count, ref this._OverlappedRead[0]))
            {
                return (count == 1);
            }
            // Any failure other than a pending transfer counts as no byte.
            if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
            {
                if (!this._EventRead.WaitOne(wait, false)) Serials.CancelIo(this._Port);
                Serials.GetOverlappedResult(this._Port, ref this._OverlappedRead[0], ref count, false);
                return (count == 1);
            }
            return false;
        }

        /// <summary>
        /// Collects one reply byte by byte into _Reader until the closing 3 arrives, allowing up to
        /// 11 s for each byte. It returns false on a timeout, on an overlong reply, or after too
        /// many 0x15 bytes.
        /// </summary>
        private Boolean Reader()
        {
            byte naks = 0;
            this._Read = 0;
            while (true)
            {
                if (!this.Read(11000))
                {
                    return false;
                }
                switch (this._Buffer[0])
                {
                    case 3:
                        this._Reader[this._Read++] = 3;
                        return true;

                    case 0x15:
                        // Each 0x15 resends the unchanged _Writer frame and discards whatever was
                        // stored so far. The first two trigger a resend, and the third ends the
                        // read with false.
                        naks = (byte)(naks + 1);
                        if ((naks < 3) && this.Write(11000))
                        {
                            this._Read = 0;
                        }
                        else
                        {
                            return false;
                        }
                        break;

                    // 0x16 bytes are skipped and not stored, and the loop keeps waiting for
                    // further bytes.
                    case 0x16:
                        break;

                    default:
                        this._Reader[this._Read++] = this._Buffer[0];
                        // Stops once more than 214 bytes are stored. A reply whose closing 3 lands
                        // at index 214 still fits, because _Reader holds 215 bytes.
                        if (this._Read > 0xd6)
                        {
                            return false;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Maps a tariff character read from the device to its number 1..9. Any other character
        /// gives 0. It is the inverse of Tariffs(byte).
        /// </summary>
        private byte Tariffs(char tariff)
        {
            switch (((int)tariff))
            {
                case 0xc0:
                    return 1;

                case 0xc3:
                    return 2;

                case 0xc4:
                    return 3;

                case 0x80:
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
        /// Maps a tariff number 1..9 to the character sent in the "P" record command. Any other
        /// number gives '\0'.
        /// </summary>
        private char Tariffs(byte tariff)
        {
            switch (tariff)
            {
                case 1:
                    return 'À';

                case 2:
                    return 'Ã';

                case 3:
                    return 'Ä';

                case 4:
                    return '\x0080';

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
        /// Sends the first _Write bytes of _Writer with overlapped I/O and returns true only if all
        /// of them were written. Unlike Read, a timed-out wait is not cancelled: the count is read
        /// without blocking and compared anyway.
        /// </summary>
        private Boolean Write(Int32 wait)
        {
            UInt32 count = 0;
            if (Serials.WriteFile(this._Port, this._Writer, this._Write, ref count, ref this._OverlappedWrite[0]))
            {
                return (count == this._Write);
            }
            if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
            {
                this._EventWrite.WaitOne(wait, false);
                Serials.GetOverlappedResult(this._Port, ref this._OverlappedWrite[0], ref count, false);
                return (count == this._Write);
            }
            return false;
        }

        /// <summary>
        /// Builds a frame in _Writer and sends it. The layout is 1, length byte, tag, id, the
        /// content bytes, 5, four checksum digits, and 3, which makes the frame 10 + content length
        /// bytes long.
        /// </summary>
        private Boolean Writer(Byte id, String content)
        {
            Char[] chars = content.ToCharArray();
            // Frames of 214 bytes or more are refused before anything is written, so content is
            // limited to 203 characters and the frame fits the 213-byte _Writer.
            if ((this._Write = (UInt32)(10 + chars.Length)) >= 0xd6)
            {
                return false;
            }
            if (++this._Tag > 0x7f)
            {
                this._Tag = 0x20;
            }
            // The length byte is the frame length minus 6, plus 0x20. For example, empty content
            // gives _Write = 10 and a length byte of 0x24.
            byte value = (byte)((this._Write - 6) + 0x20);
            // The checksum is the sum of every byte from the length byte through the 5 marker, and
            // the content bytes are added in the loop below. For example, the first frame with id
            // 99 and no content gives 0x24 + 0x20 + 99 + 5 = 172 = 0xAC.
            uint checksum = (uint)((((value + this._Tag) + id) + 5) & 0xffff);
            this._Writer[0] = 1;
            this._Writer[1] = value;
            this._Writer[2] = this._Tag;
            this._Writer[3] = id;
            this._Writer[this._Write - 6] = 5;
            this._Writer[this._Write - 1] = 3;
            for (int i = 0; i < chars.Length; i++)
            {
                // Only the low 8 bits of each char are kept, so content should already be passed
                // through Maps, which keeps each char in one byte.
                value = (byte)chars[i];
                this._Writer[i + 4] = value;
                checksum += value;
            }
            // The checksum is written as four hex digits. The letters A..F are moved down by 7, so
            // every digit byte falls in 0x30..0x3F. For example, 0xAC gives "00AC", which is sent
            // as '0', '0', ':', '<'.
            char[] checksumDigits = checksum.ToString("X4").ToCharArray();
            for (int j = 0; j < 4; j++)
            {
                char ch = checksumDigits[j];
                value = (byte)ch;
                if (char.IsLetter(ch))
                {
                    value = (byte)(value - 7);
                }
                this._Writer[this._Write - 5 + j] = value;
            }

            return this.Write(11000);
        }


        #endregion

        #region Interface - Methods

        public Errors SetBytes(byte[] bytes)
        {
            return null;
        }

        /// <summary>
        /// Sends command 99 and takes the first 10 reply characters as the owner text. It then
        /// sends command 90 and reads the version and serial from the comma-separated reply. The
        /// version check decides between null and Errors(28).
        /// </summary>
        public Errors Detects(Fiscals.Detects detects)
        {
            // Without an open port or a target object, nothing is sent and Errors(0) is returned.
            if ((this._Port == IntPtr.Zero) || (detects == null)) return new Errors(0);
            // Flags are cleared before each exchange, because Parser only overwrites them on
            // success. A failed exchange therefore leaves them at zero instead of showing an
            // earlier command's status.
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            if (!this.Writer(99, string.Empty)) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);

            // A first reply with 9 data characters or fewer, or an empty second reply, falls
            // through to the final status-based error.
            if (this._Parse > 9)
            {
                detects.Owner = Maps(new String(_Parser, 0, 10));

                for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

                if (!this.Writer(90, string.Empty)) return new Errors(25);
                if (!this.Reader()) return new Errors(27);
                if (!this.Parser()) return new Errors(25);

                if (this._Parse > 0)
                {
                    try
                    {
                        string[] buffer = new String(this._Parser, 0, (int)this._Parse).Split(',');
                        // Field 1 supplies the first six characters of the version, and field 5
                        // supplies the serial. A reply with fewer fields or a shorter field 1
                        // throws, and the exception ends in Errors(25).
                        detects.Version = buffer[1].Substring(0, 6);
                        detects.Serial = this.Maps(buffer[5]);
                        return Fiscals.Version(detects.Version, 1.01m, "MK") ? null : new Errors(28);
                    }
                    catch { }
                    return new Errors(25);
                }
            }
            // Bit 0 of the third status byte chooses between Errors(30) and Errors(31).
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
        }

        /// <summary>
        /// Sends command 39 with no data. It returns null unless the error bit of the first status
        /// byte is set.
        /// </summary>
        public Errors Document()
        {
            if (this._Port == IntPtr.Zero) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            if (!this.Writer(39, string.Empty)) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);
            return ((this._Flags[0] & 32) != 0) ? new Errors((this._Flags[2] & 1) != 0 ? 30 : 31) : null;
        }

        /// <summary>
        /// Sends command 0x2a with one text line, mapped and cut to 30 characters. A null line is
        /// sent as empty content.
        /// </summary>
        public Errors Document(String buffer)
        {
            if (this._Port == IntPtr.Zero) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            if (!this.Writer(0x2a, (buffer != null) ? this.Maps(buffer, 30, false) : string.Empty)) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);
            return ((this._Flags[0] & 32) != 0) ? new Errors((this._Flags[2] & 1) != 0 ? 30 : 31) : null;
        }

        /// <summary>
        /// Sends command 38. The reply must be exactly four digit characters, which are read as a
        /// decimal number into opens.All. For example, "0123" gives 0*1000 + 1*100 + 2*10 + 3 =
        /// 123.
        /// </summary>
        public Errors Document(Fiscals.Opens opens)
        {
            if (this._Port == IntPtr.Zero) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            if (!this.Writer(38, string.Empty)) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);
            if (this._Parse == 4)
            {
                // The digits are not checked to be in '0'..'9'. A null opens still returns success
                // when the reply has four characters.
                if (opens != null) opens.All = ((this._Parser[0] - '0') * 0x3e8) + ((this._Parser[1] - '0') * 0x64) + ((this._Parser[2] - '0') * 10) + (this._Parser[3] - '0');
                return null;
            }
            // Here bit 0 of the third status byte chooses between Errors(8) and Errors(10),
            // instead of 30 and 31.
            return new Errors((this._Flags[2] & 1) != 0 ? 8 : 10);
        }

        /// <summary>
        /// Runs the three Document commands in order: command 38 through Document(opens), then
        /// command 0x2a for each line, then command 39. It stops at the first error, so after a
        /// failed line the closing command 39 is not sent.
        /// </summary>
        public Errors Document(Fiscals.Opens opens, StringCollection buffer)
        {
            // A null or empty line collection returns Errors(0) before anything is sent.
            if ((buffer == null) || (buffer.Count == 0)) return new Errors(0);
            Errors errors = this.Document(opens);
            if (errors != null) return errors;
            for (int i = 0; i < buffer.Count; i++)
            {
                if ((errors = this.Document(buffer[i])) != null) return errors;
            }
            return this.Document();
        }

        /// <summary>
        /// Sends command 0x6b with "D" followed by the decimal number. For example, ptr 15 sends
        /// "D15".
        /// </summary>
        public Errors Record(Int32 ptr)
        {
            if (this._Port == IntPtr.Zero) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            if (!this.Writer(0x6b, "D" + ptr.ToString())) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);
            return ((this._Flags[0] & 32) != 0) ? new Errors((this._Flags[2] & 1) != 0 ? 30 : 31) : null;
        }

        /// <summary>
        /// Always returns Errors(222) and sends nothing.
        /// </summary>
        public Errors Record(Int32 start, Int32 end)
        {
            return new Errors(222);
        }

        /// <summary>
        /// Sends command 0x6b with "P", the tariff character, the record number, the price and the
        /// name. The name is mapped, stripped of commas and cut to 32 characters. The names flag
        /// does not affect the content.
        /// </summary>
        public Errors Record(Fiscals.Record record, Boolean names)
        {
            if ((this._Port == IntPtr.Zero) || (record == null) || (record.Name == null)) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;
            // For example, tariff 1, Ptr 5, price 12.50 and name "Milk" would produce "P" + 'À' +
            // "5," + the price as formatted by Digits.Neutral + ",Milk".
            String tariff = "P" + this.Tariffs(record.Tariff).ToString() + record.Ptr.ToString() + "," + record.Price.ToString(Digits.Neutral) + "," + this.Maps(record.Name, 0x20, true);

            if (!this.Writer(0x6b, tariff))
                return new Errors(25);
            if (!this.Reader())
                return new Errors(27);
            if (!this.Parser())
                return new Errors(25);

            return ((this._Flags[0] & 32) != 0) ? new Errors((this._Flags[2] & 1) != 0 ? 30 : 31) : null;
        }

        /// <summary>
        /// Sends command 107 with "F" and fills the record from the comma-separated reply. The
        /// fields are 1 = number, 2 = tariff character, 3 = price and 5 = name.
        /// </summary>
        public Errors Record(Fiscals.Record record)
        {
            if ((this._Port == IntPtr.Zero) || (record == null)) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            if (!this.Writer(107, "F")) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);
            if (this._Parse > 0)
            {
                // A reply whose data starts with 'F' or 'N' returns Errors(23) before any field is
                // parsed.
                if ((this._Parser[0] == 'F') || (this._Parser[0] == 'N')) return new Errors(23);
                try
                {
                    string[] textArray = new String(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    record.Ptr = Int32.Parse(textArray[1], Digits.Neutral);
                    record.Name = this.Maps(textArray[5]);
                    record.Price = decimal.Parse(textArray[3], Digits.Neutral);
                    // Only the first character of field 2 is used. An unknown character gives
                    // tariff 0.
                    record.Tariff = this.Tariffs(textArray[2][0]);
                    return null;
                }
                catch { }
                return new Errors(25);
            }
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
        }

        /// <summary>
        /// Sends command 107 with "I" and reads the first three comma-separated fields as integers
        /// into Name, Capacity and Count. A missing or non-numeric field ends in Errors(25).
        /// </summary>
        public Errors Record(Fiscals.Records records)
        {
            if ((this._Port == IntPtr.Zero) || (records == null)) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            if (!this.Writer(107, "I")) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);
            if (this._Parse > 0)
            {
                try
                {
                    string[] textArray = new String(this._Parser, 0, (int)this._Parse).Split(',');
                    records.Name = int.Parse(textArray[0], Digits.Neutral);
                    records.Capacity = int.Parse(textArray[1], Digits.Neutral);
                    records.Count = int.Parse(textArray[2], Digits.Neutral);
                    return null;
                }
                catch { }
                return new Errors(25);
            }
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
        }

        public Errors Record(ref List<object> records, Byte id, String content)
        {
            return null;
        }

        /// <summary>
        /// Sends command 111 with "1" when all is set, otherwise "0".
        /// </summary>
        public Errors Report(Boolean all)
        {
            if (this._Port == IntPtr.Zero) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            if (!this.Writer(111, all ? "1" : "0")) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);
            return ((this._Flags[0] & 32) != 0) ? new Errors((this._Flags[2] & 1) != 0 ? 30 : 31) : null;
        }

        public Errors ReportX(Boolean partial)
        {
            if (this._Port == IntPtr.Zero) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            // Partial sends "2" and full sends "3". ReportZ sends the same command id with "1".
            if (!this.Writer(0x45, partial ? "2" : "3")) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);
            return ((this._Flags[0] & 32) != 0) ? new Errors((this._Flags[2] & 1) != 0 ? 30 : 31) : null;
        }

        /// <summary>
        /// The same id 0x45 as ReportX. Only the one-character argument differs.
        /// </summary>
        public Errors ReportZ()
        {
            if (this._Port == IntPtr.Zero) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            if (!this.Writer(0x45, "1")) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);
            return ((this._Flags[0] & 32) != 0) ? new Errors((this._Flags[2] & 1) != 0 ? 30 : 31) : null;
        }

        /// <summary>
        /// Opens and configures the COM port named by port.Ptr. Any failure, including a call while
        /// already started, returns Errors(20), and a call while started leaves the open port
        /// untouched.
        /// </summary>
        public Errors Start(Serials.Port port)
        {
            if (!this.Started)
            {
                // Only COM numbers from 1 to PortBindableItem.comPortMaxValue are accepted.
                // Anything else returns Errors(0).
                if ((port == null) || (port.Ptr < 1) || (port.Ptr > PortBindableItem.comPortMaxValue)) return new Errors(0);
                // The port is opened for read and write, with no sharing, and only if it already
                // exists. The 0x40000000 flag asks for overlapped I/O, which Read and Write depend
                // on because they pass OVERLAPPED structures.
                this._Port = Serials.CreateFile(@"\\.\COM" + port.Ptr, 0xc0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);
                // -1 is the invalid-handle value that CreateFile returns on failure.
                if (((IntPtr)this._Port).ToInt32() != -1L)
                {
                    // Requests 1024-byte input and output queues.
                    Serials.SetupComm(this._Port, 0x400, 0x400);
                    Serials.DCB lpDCB = new Serials.DCB();
                    lpDCB.DCBlength = (uint)Marshal.SizeOf(lpDCB);
                    if (Serials.GetCommState(this._Port, ref lpDCB))
                    {
                        lpDCB.BaudRate = port.Baud;
                        // 8 data bits, no parity, one stop bit, at the baud rate given in
                        // port.Baud.
                        lpDCB.Parity = 0;
                        lpDCB.ByteSize = 8;
                        lpDCB.StopBits = 0;
                        lpDCB.fBitFields &= 0xffffcf83;
                        if (Serials.SetCommState(this._Port, ref lpDCB))
                        {
                            Serials.COMMTIMEOUTS lpCommTimeouts = new Serials.COMMTIMEOUTS();
                            // These driver timeouts work alongside the 11 s waits in Read and
                            // Write. Reads allow 100 ms between bytes and 10 s in total, and
                            // writes allow 100 ms per byte plus 10 s.
                            lpCommTimeouts.ReadIntervalTimeout = 100;
                            lpCommTimeouts.ReadTotalTimeoutConstant = 10000;
                            lpCommTimeouts.WriteTotalTimeoutMultiplier = 100;
                            lpCommTimeouts.WriteTotalTimeoutConstant = 10000;
                            if (Serials.SetCommTimeouts(this._Port, ref lpCommTimeouts))
                            {
                                return null;
                            }
                        }
                    }
                    // If any configuration step fails, the handle is closed and _Port is reset to
                    // zero, so Started is false again.
                    Serials.CloseHandle(this._Port);
                }
                this._Port = IntPtr.Zero;
            }
            return new Errors(20);
        }

        public Errors Status()
        {
            if (this._Port == IntPtr.Zero) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            // Sends command 0x4a only to refresh the status flags behind the public properties.
            if (!this.Writer(0x4a, string.Empty)) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);
            return ((this._Flags[0] & 32) != 0) ? new Errors((this._Flags[2] & 1) != 0 ? 30 : 31) : null;
        }

        /// <summary>
        /// Closes the port if it is open. A second call does nothing.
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
        /// Sends command 0x53 and fills the tariff table from the reply. Field 3 is a string with
        /// one '1' or other character per tariff position, and fields 4 onward are the rates.
        /// </summary>
        public Errors Tariffs(Fiscals.Tariffs tariffs)
        {
            if ((this._Port == IntPtr.Zero) || (tariffs == null)) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            if (!this.Writer(0x53, string.Empty)) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);
            // The error bit is checked before parsing, so a reply reporting an error never touches
            // the table.
            if ((this._Flags[0] & 32) != 0) return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
            try
            {
                string[] textArray = new String(this._Parser, 0, (int)this._Parse).Split(',');
                // Each position is parsed on its own and a failure is ignored. Missing fields
                // leave their entries unchanged, and the method still returns null. For example, a
                // field 3 of "110" marks positions 0 and 1 as used and position 2 as unused.
                for (int j = 0; j < tariffs.Tariff.Length; j++)
                {
                    try
                    {
                        tariffs.Used[j] = textArray[3][j] == '1';
                        tariffs.Tariff[j] = decimal.Parse(textArray[j + 4], Digits.Neutral);
                    }
                    catch
                    {
                    }
                }
                return null;
            }
            catch { }
            return new Errors(25);
        }

        /// <summary>
        /// Sends the local time as "dd-MM-yy HH:mm:ss" with command 0x3d, then reads the printer
        /// clock back with command 0x3e and shows it in a message box. Any exception, such as a
        /// short or non-numeric reply, ends in Errors(25).
        /// </summary>
        public Errors SetTime()
        {
            try
            {
                if (this._Port == IntPtr.Zero) return new Errors(0);
                for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

                DateTime now = DateTime.Now;
                string content = now.ToString("dd-MM-yy HH:mm:ss");
                if (!this.Writer(0x3d, content))
                {
                    return new Errors(25);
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
                    string fp = new string(this._Parser, 0, (int)this._Parse);
                    // The positions match the sent format: day 0-1, month 3-4, year 6-7 (plus
                    // 2000), hour 9-10, minute 12-13, and seconds 15-16 only when the reply is
                    // longer than 16 characters. Without seconds they are taken as 0.
                    DateTime time = new DateTime(0x7d0 + int.Parse(fp.Substring(6, 2)), int.Parse(fp.Substring(3, 2)), int.Parse(fp.Substring(0, 2)), int.Parse(fp.Substring(9, 2)), int.Parse(fp.Substring(12, 2)), (fp.Length > 0x10) ? int.Parse(fp.Substring(15, 2)) : 0);
                    MessageBox.Show("DateTime on printer set: " + time.ToString());
                }
                // An empty reply to 0x3e still returns success, and no message is shown.
                return null;
            }
            catch
            {
            }
            return new Errors(25);
        }
        /// <summary>
        /// Reads the printer clock with command 0x3e into date, to the minute, using the same
        /// character positions as SetTime. It then compares the result with the local clock cut to
        /// the minute. A mismatch returns an Errors carrying a text that shows both values.
        /// </summary>
        public Errors Time(ref DateTime date)
        {
            if (this._Port == IntPtr.Zero) return new Errors(0);
            for (Int32 i = 0; i < 6; i++) this._Flags[i] = 0x00;

            if (!this.Writer(0x3e, string.Empty)) return new Errors(25);
            if (!this.Reader()) return new Errors(27);
            if (!this.Parser()) return new Errors(25);
            if (this._Parse > 0)
            {
                try
                {
                    string reply = new String(_Parser, 0, (Int32)_Parse);
                    // date is assigned before the comparison, so the caller gets the printer time
                    // whether or not it matches.
                    date = new DateTime((2000 + int.Parse(reply.Substring(6, 2))),
                                        int.Parse(reply.Substring(3, 2)),
                                        int.Parse(reply.Substring(0, 2)),
                                        int.Parse(reply.Substring(9, 2)),
                                        int.Parse(reply.Substring(12, 2)), 0);

                    var dt = DateTime.Now;
                    // Formatting and reparsing the local time drops the seconds, so both values
                    // compare at minute precision. For example, a printer time of 14:07 against a
                    // local 14:07:45 counts as equal.
                    string tillTime = dt.ToString("dd-MM-yy HH:mm");

                    dt = new DateTime((2000 + int.Parse(tillTime.Substring(6, 2))),
                                        int.Parse(tillTime.Substring(3, 2)),
                                        int.Parse(tillTime.Substring(0, 2)),
                                        int.Parse(tillTime.Substring(9, 2)),
                                        int.Parse(tillTime.Substring(12, 2)), 0);

                    if (date != dt)
                        return new Errors("DateTime difference between printer and POS. Do you want to synchronize printer datetime with POS?"
                                                + "\nPrinter: " + date.ToString()
                                                + "\nPOS: " + dt.ToString());

                    return null;
                }
                catch { }
                return new Errors(25);
            }
            // An empty reply gives Errors(30) or Errors(31), chosen by bit 0 of the third status
            // byte.
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
        }


        #endregion
    }
}

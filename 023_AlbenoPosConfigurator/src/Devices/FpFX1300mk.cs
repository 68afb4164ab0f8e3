/*
 * Drives a fiscal printer over a Windows serial port with overlapped I/O, carrying out each
 * IFiscal request as one or more framed command exchanges. Each public command follows the same
 * path. It checks that Start has opened the port, zeroes the six status bytes, and builds and
 * sends a frame with Writer. It then collects the reply with Reader, validates it and copies out
 * its data and status bytes with Parser, and turns the reply text or the status bits into an
 * Errors value, where null means success. The send, receive and parse buffers, the frame tag and
 * the status bytes are instance state shared by all commands, so one instance runs one exchange at
 * a time.
 */
using Albeno.Pos.Configurator.Formats;
using Albeno.Pos.Configurator.UI.Forms;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Albeno.Pos.Configurator.Devices
{
    /// <summary>
    /// Holds at most one open port handle. Start must succeed before any command sends, and Stop
    /// releases the handle so that Start can run again.
    /// </summary>
    internal class FpFX1300mk : IFiscal
    {
        #region declarations
        /// <summary>
        /// Number of data characters the last accepted reply left in _Parser. Parser sets it to 0
        /// first, so it reads 0 after any rejected reply.
        /// </summary>
        private uint _Parse = 0;
        /// <summary>
        /// Count of bytes Reader has stored in _Reader for the current reply, including the closing
        /// 3 byte.
        /// </summary>
        private uint _Read = 0;
        /// <summary>
        /// Length of the frame Writer last built in _Writer. Write sends exactly this many bytes,
        /// and a NACK resend reuses the same value.
        /// </summary>
        private uint _Write = 0;
        /// <summary>
        /// One-byte target of each overlapped ReadFile; Reader takes each received byte from here.
        /// </summary>
        private byte[] _Buffer = new byte[1];
        /// <summary>
        /// Signalled when an overlapped read completes. Its handle is placed in _OverlappedRead so
        /// Read can wait on it with a timeout.
        /// </summary>
        private AutoResetEvent _EventRead = new AutoResetEvent(false);
        /// <summary>
        /// Signalled when an overlapped write completes. Its handle is placed in _OverlappedWrite
        /// so Write can wait on it with a timeout.
        /// </summary>
        private AutoResetEvent _EventWrite = new AutoResetEvent(false);
        /// <summary>
        /// Six status bytes copied from the last valid reply. Commands zero them before sending, so
        /// a failed exchange leaves them all 0. Bit 0x20 of byte 0 marks an error, and the 0x01 bit
        /// of byte 2 then picks Activity over System.
        /// </summary>
        private byte[] _Flags = new byte[6];
        /// <summary>
        /// One-element arrays holding the OVERLAPPED structures passed by ref to ReadFile,
        /// WriteFile and GetOverlappedResult. The same arrays go to Serials.Pin in the constructor.
        /// </summary>
        private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
        private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
        /// <summary>
        /// Reply data as characters, filled by Parser. Its 198 slots fit the largest reply Reader
        /// accepts: 215 bytes minus the 17 framing bytes.
        /// </summary>
        private char[] _Parser = new char[198];
        /// <summary>
        /// Handle from CreateFile. IntPtr.Zero means not started, and every command checks for it
        /// first.
        /// </summary>
        private IntPtr _Port = IntPtr.Zero;
        /// <summary>
        /// Receive buffer. Reader gives up once a reply fills all 215 bytes without its end byte.
        /// </summary>
        private byte[] _Reader = new byte[215];
        /// <summary>
        /// Frame sequence byte. Writer increments it before each frame and wraps past 0x7F back to
        /// 0x20, so starting at 0x7F gives the first frame 0x20. Parser accepts only replies that
        /// echo it.
        /// </summary>
        private byte _Tag = (byte)0x7F;
        private User _User = new User(4, String.Empty, "0000");
        /// <summary>
        /// Send buffer. Frames are 10 bytes plus content, and Writer builds only frames shorter
        /// than 214 bytes, so 213 bytes suffice.
        /// </summary>
        public byte[] _Writer = new byte[213];
        #endregion

        #region contructor
        /// <summary>
        /// Binds each OVERLAPPED structure to its event so the waits in Read and Write see
        /// completion. It then passes the buffers and OVERLAPPED arrays used by the overlapped
        /// calls to Serials.Pin, before any I/O can start.
        /// </summary>
        public FpFX1300mk()
        {
            this._OverlappedRead[0].hEvent = this._EventRead.Handle;
            this._OverlappedWrite[0].hEvent = this._EventWrite.Handle;
            Serials.Pin(this._Buffer, this._Writer, this._OverlappedRead, this._OverlappedWrite);
            return;
        }
        #endregion
#region custom methods

/// <summary>
/// Sends the PC's local time with command 0x3D as dd-MM-yy HH:mm:ss, then reads the clock back with
/// 0x3E and shows it in a message box. The catch also turns a malformed read-back into PortWrite.
/// </summary>
public Errors 
SetTime()
{
    try
    {
        if (this._Port == IntPtr.Zero)
        {
            return 
            new Errors((int)eMessage.Port);
        }

        // Clearing the flags before each exchange keeps status from an earlier reply from
        // outliving a failed one.
        for (int i = 0; i < 6; i++)
        {
            this._Flags[i] = 0;
        }

        DateTime date = DateTime.Now;
        string datestr = date.ToString("dd-MM-yy HH:mm:ss");

        // The three steps short-circuit: a failed send skips the read, and a reply that Parser
        // rejects is reported as PortWrite, not PortRead.
        if (!this.Writer(0x3D, datestr))
        {
            return 
            new Errors((int)eMessage.PortWrite);
        }
        else if (!this.Reader())
        {
            return 
            new Errors((int)eMessage.PortRead);
        }
        else if (!this.Parser())
        {
            return 
            new Errors((int)eMessage.PortWrite);
        }

        if (this._Port == IntPtr.Zero)
        {
            return 
            new Errors((int)eMessage.Port);
        }

        for (int i = 0; i < 6; i++)
        {
            this._Flags[i] = 0;
        }

        if (!this.Writer(0x3E, String.Empty))
        {
            return 
            new Errors((int)eMessage.PortWrite);
        }
        else if (!this.Reader())
        {
            return 
            new Errors((int)eMessage.PortRead);
        }
        else if (!this.Parser())
        {
            return 
            new Errors((int)eMessage.PortWrite);
        }

        // The reply is read by fixed offsets in dd-MM-yy HH:mm with an optional :ss. Day is at
        // 0-1, month at 3-4, year at 6-7 (added to 2000), hour at 9-10 and minute at 12-13.
        // Seconds at 15-16 are read only when the text has more than 16 characters; otherwise they
        // are 0.
        if (this._Parse > 0)
        {
            string text =
            new String(this._Parser, 0, (int)this._Parse);

            date = new DateTime(
                2000 + int.Parse(text.Substring(6, 2)),
                       int.Parse(text.Substring(3, 2)),
                       int.Parse(text.Substring(0, 2)),
                       int.Parse(text.Substring(9, 2)),
                       int.Parse(text.Substring(12, 2)),
                       text.Length > 16 ? int.Parse(text.Substring(15, 2)) : 0
                       );

            MessageBox.Show("DateTime on printer set: " + date.ToString());
        }

        // An empty read-back still returns null; only the message box is skipped.
        return null;
    }
    catch
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
}

/// <summary>
/// Reads the printer clock with 0x3E into date and compares it with the PC clock to the minute. It
/// returns null when they match and an Errors asking whether to synchronize when they differ. When
/// the reply has no data, it returns a status-based Errors.
/// </summary>
public Errors 
Time(ref DateTime date)
{    
    if (this._Port == IntPtr.Zero)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x3E, String.Empty))
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int)eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }

    // A reply with no data maps the 0x01 bit of status byte 2 to Activity and otherwise to System,
    // the same rule the other commands use.
    if (this._Parse > 0)
    {
        try
        {
            string text =
            new String(this._Parser, 0, (int)this._Parse);

            // Seconds are forced to 0. Because date is assigned before the comparison, the caller
            // gets the printer time even when an Errors comes back.
            date = new DateTime(
                2000 + int.Parse(text.Substring(6, 2)),
                       int.Parse(text.Substring(3, 2)),
                       int.Parse(text.Substring(0, 2)),
                       int.Parse(text.Substring(9, 2)),
                       int.Parse(text.Substring(12, 2)),
                       0
                       );

            DateTime date_system = DateTime.Now;
            string datestr = date_system.ToString("dd-MM-yy HH:mm");
            // The PC time goes through the same format-and-parse round trip, which drops seconds
            // and sub-second ticks. Without it, the equality test would almost never hold.
            date_system = new DateTime(
                2000 + int.Parse(datestr.Substring(6, 2)),
                       int.Parse(datestr.Substring(3, 2)),
                       int.Parse(datestr.Substring(0, 2)),
                       int.Parse(datestr.Substring(9, 2)),
                       int.Parse(datestr.Substring(12, 2)),
                       0
                       );

            if (date != date_system)
            {
                return new Errors(
                    "DateTime difference between printer and POS. Do you want to synchronize printer datetime with POS?"
                        + "\nPrinter: " + date.ToString()
                        + "\nPOS: " + date_system.ToString()
                    );
            }

            return null;
        }
        catch
        {
            return 
            new Errors((int)eMessage.PortWrite);
        }
    }
    else
    {
        return 
        new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System);
    }
}

/// <summary>
/// Converts reply text to a .NET string. Printable ASCII 0x20-0x7E passes through, and codes
/// 0xC0-0xD8 and 0xE0-0xF8 shift up by 0x350, so 0xC0 becomes 0x410. The listed codes map one by
/// one, and anything else, control characters included, becomes '?'. It reverses the mapping of
/// Maps(string, int, bool), and null or empty input gives an empty string.
/// </summary>
private String 
Maps(string buffer)
{
    string result = String.Empty;

    if (buffer != null && buffer.Length > 0)
    {
        int map = 0;

        foreach (char ch in buffer)
        {
            map = (int)ch;

            if (map >= 0x20 && map < 0x7F)
            {
                result += ch;
            }
            else if (map >= 0xC0 && map < 0xD9 || map >= 0xE0 && map < 0xF9)
            {
                result += (char)(map + 0x350);
            }
            else
            {
                switch (map)
                {
                    case 0xDC: result += (char)0x106; break;
                    case 0xFC: result += (char)0x107; break;
                    case 0xDA: result += (char)0x110; break;
                    case 0xFA: result += (char)0x111; break;
                    case 0xDD: result += (char)0x10C; break;
                    case 0xFD: result += (char)0x10D; break;
                    case 0xDE: result += (char)0x160; break;
                    case 0xFE: result += (char)0x161; break;
                    case 0xDB: result += (char)0x17D; break;
                    case 0xFB: result += (char)0x17E; break;

                    case 0x80: result += (char)0x402; break;
                    case 0xA3: result += (char)0x408; break;
                    case 0x8A: result += (char)0x409; break;
                    case 0x8C: result += (char)0x40A; break;
                    case 0x8E: result += (char)0x40B; break;
                    case 0x8F: result += (char)0x40F; break;
                    case 0x90: result += (char)0x452; break;
                    case 0xBC: result += (char)0x458; break;
                    case 0x9A: result += (char)0x459; break;
                    case 0x9C: result += (char)0x45A; break;
                    case 0x9E: result += (char)0x45B; break;
                    case 0x9F: result += (char)0x45F; break;

                    default:
                        result += '?';
                        break;
                }
            }
        }
    }

    return result;
}

/// <summary>
/// Converts text for sending, the reverse of Maps(string). ASCII passes through, 0x410-0x428 and
/// 0x430-0x448 shift down by 0x350, listed code points map to their single-byte codes, and anything
/// else becomes '?'. Every output char is at most 0xFF, which Writer needs because it casts each
/// char to a byte.
/// </summary>
private String 
Maps(string buffer, int length, bool point)
{
    string result = String.Empty;

    if (buffer != null)
    {
        if (point)
        {
            // With point set, commas become dots before mapping, so the output holds no commas.
            // The record command uses commas as field separators.
            buffer = buffer.Replace(",", ".");
        }

        if (buffer.Length > 0)
        {
            int map = 0;

            foreach (char ch in buffer)
            {
                map = (int)ch;

                if (map >= 0x20 && map < 0x7F)
                {
                    result += ch;
                }
                else if (map >= 0x410 && map < 0x429 || map >= 0x430 && map < 0x449)
                {
                    result += (char)(map - 0x350);
                }
                else
                {
                    switch (map)
                    {
                        case 0x402: result += (char)0x80; break;
                        case 0x408: result += (char)0xA3; break;
                        case 0x409: result += (char)0x8A; break;
                        case 0x40A: result += (char)0x8C; break;
                        case 0x40B: result += (char)0x8E; break;
                        case 0x40F: result += (char)0x8F; break;
                        case 0x452: result += (char)0x90; break;
                        case 0x458: result += (char)0xBC; break;
                        case 0x459: result += (char)0x9A; break;
                        case 0x45A: result += (char)0x9C; break;
                        case 0x45B: result += (char)0x9E; break;
                        case 0x45F: result += (char)0x9F; break;

                        case 0x106: result += 'Ü'; break;
                        case 0x107: result += 'ü'; break;
                        case 0x110: result += 'Ú'; break;
                        case 0x111: result += 'ú'; break;
                        case 0x10C: result += 'Ý'; break;
                        case 0x10D: result += 'ý'; break;
                        case 0x160: result += 'Þ'; break;
                        case 0x161: result += 'þ'; break;
                        case 0x17D: result += 'Û'; break;
                        case 0x17E: result += 'û'; break;

                        default:
                            result += '?';
                            break;
                    }
                }
            }

            // The cut happens after mapping, so length counts output characters, and 0 or less
            // means no limit. For 35 characters with length 30, the last 5 are dropped.
            if (length > 0 && result.Length > length)
            {
                result = result.Substring(0, length);
            }
        }
    }

    return result;
}

/// <summary>
/// Works like Maps(string, int, bool) without the comma option, except that the ten listed code
/// points become plain ASCII letters instead of single-byte codes. The ASCII, shifted-range, '?'
/// and length rules are the same.
/// </summary>
private String 
Maps2(string buffer, int length)
{
    string result = String.Empty;

    if (buffer != null && buffer.Length > 0)
    {
        int map = 0;

        foreach (char ch in buffer)
        {
            map = (int)ch;

            if (map >= 0x20 && map < 0x7F)
            {
                result += ch;
            }
            else if (map >= 0x410 && map < 0x429 || map >= 0x430 && map < 0x449)
            {
                result += (char)(map - 0x350);
            }
            else
            {
                switch (map)
                {
                    case 0x402: result += (char)0x80; break;
                    case 0x408: result += (char)0xA3; break;
                    case 0x409: result += (char)0x8A; break;
                    case 0x40A: result += (char)0x8C; break;
                    case 0x40B: result += (char)0x8E; break;
                    case 0x40F: result += (char)0x8F; break;
                    case 0x452: result += (char)0x90; break;
                    case 0x458: result += (char)0xBC; break;
                    case 0x459: result += (char)0x9A; break;
                    case 0x45A: result += (char)0x9C; break;
                    case 0x45B: result += (char)0x9E; break;
                    case 0x45F: result += (char)0x9F; break;

                    case 0x106: result += 'C'; break;
                    case 0x107: result += 'c'; break;
                    case 0x110: result += 'D'; break;
                    case 0x111: result += 'd'; break;
                    case 0x10C: result += 'C'; break;
                    case 0x10D: result += 'c'; break;
                    case 0x160: result += 'S'; break;
                    case 0x161: result += 's'; break;
                    case 0x17D: result += 'Z'; break;
                    case 0x17E: result += 'z'; break;

                    default:
                        result += '?';
                        break;
                }
            }
        }

        if (length > 0 && result.Length > length)
        {
            result = result.Substring(0, length);
        }
    }

    return result;
}

/// <summary>
/// Checks the reply in _Reader against the last frame sent and, if it fits, copies out the status
/// bytes and the data. A reply runs 1, length, tag, command, data, 4, six status bytes, 5, four
/// check characters, 3. That makes 17 framing bytes, so the data length is _Read - 17.
/// </summary>
private Boolean 
Parser()
{
    this._Parse = 0;

    // The matching tag and command tie the reply to this request, so a late reply to an older
    // frame is rejected. Markers are located from the end. With _Read 20, the data is indexes 4-6,
    // the 4 sits at 7, status at 8-13, the 5 at 14 and the 3 at 19.
    if (this._Read > 16 && this._Reader[0] == 1 && this._Reader[2] == this._Writer[2] && this._Reader[3] == this._Writer[3]
        && this._Reader[this._Read - 13] == 4 && this._Reader[this._Read - 6] == 5 && this._Reader[this._Read - 1] == 3)
    {
        Array.Copy(this._Reader, this._Read - 12, this._Flags, 0, 6);

        this._Parse = this._Read - 17;

        if (this._Parse > 0)
        {
            Array.Copy(this._Reader, 4, this._Parser, 0, this._Parse);
        }

        return true;
    }

    return false;
}

/// <summary>
/// Reads one byte into _Buffer with an overlapped ReadFile, waiting at most wait milliseconds while
/// it is pending. It returns true only when exactly one byte arrived, and any other ReadFile error
/// gives false. A silent line normally ends first through the 10-second read timeout set in Start,
/// which completes the read with 0 bytes.
/// </summary>
private Boolean 
Read(int wait)
{
    uint read = 0;

    if (Serials.ReadFile(this._Port, this._Buffer, 1, ref read, ref this._OverlappedRead[0]))
    {
        return read == 1;
    }
    else if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
    {
        // A read still pending when the wait times out is cancelled, so it takes no byte of a later
        // reply; its result, read without blocking, leaves read at 0 and counts as failure.
        if (!this._EventRead.WaitOne(wait, false)) Serials.CancelIo(this._Port);

        Serials.GetOverlappedResult(this._Port, ref this._OverlappedRead[0], ref read, false);

        return read == 1;
    }

    return false;
}

/// <summary>
/// Collects one reply byte by byte until the end byte 3, which is stored and returns true. A NACK
/// (21) resends the unchanged frame in _Writer and restarts the reply, at most twice. A third NACK,
/// a failed resend, a missed byte or 215 bytes without an end byte return false. Byte 22 is skipped
/// and never stored.
/// </summary>
private Boolean 
Reader()
{
    byte nack = 0;

    this._Read = 0;

    while (true)
    {
        // Each byte gets its own 11-second wait, so a reply that keeps trickling in has no overall
        // limit short of the buffer size.
        if (!this.Read(11000))
        {
            return false;
        }

        switch(this._Buffer[0])
        {
            case 3:
                this._Reader[this._Read++] = 3;
                return true;

            case 21: // NACK
                nack++;

                if (nack < 3 && this.Write(11000))
                {
                    // Resetting the count discards whatever arrived before the NACK, so the resent
                    // frame's reply starts at index 0.
                    this._Read = 0;
                    continue;
                }
                
                return false;

            case 22:
                continue;
        }

        this._Reader[this._Read++] = this._Buffer[0];

        if (this._Read > 214)
        {
            break;
        }
    }

    return false;
}

/// <summary>
/// Maps a tariff character from a record reply to its index 1-9; any other character gives 0.
/// </summary>
private byte
Tariffs(char tariff)
{
    switch ((int)tariff)
    {
        case 192: return 1;
        case 195: return 2;
        case 196: return 3;
        case 128: return 4;
        case 197: return 5;
        case 198: return 6;
        case 200: return 7;
        case 163: return 8;
        case 202: return 9;
    }

    return 0;
}

/// <summary>
/// Reverse of Tariffs(char): index 1-9 to its character. Other values give char 0, which Record
/// then sends as a zero byte.
/// </summary>
private char
Tariffs(byte tariff)
{
    switch (tariff)
    {
        case 1: return (char)192;
        case 2: return (char)195;
        case 3: return (char)196;
        case 4: return (char)128;
        case 5: return (char)197;
        case 6: return (char)198;
        case 7: return (char)200;
        case 8: return (char)163;
        case 9: return (char)202;
    }

    return (char) 0;
}

/// <summary>
/// Sends the first _Write bytes of _Writer with an overlapped WriteFile, waiting up to wait
/// milliseconds if it is pending. It returns true only if the byte count from WriteFile or
/// GetOverlappedResult equals _Write.
/// </summary>
private Boolean
Write(int wait)
{
    uint write = 0;

    if (Serials.WriteFile(this._Port, this._Writer, this._Write, ref write, ref this._OverlappedWrite[0]))
    {
        return write == this._Write;
    }
    else if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
    {
        this._EventWrite.WaitOne(wait, false);

        Serials.GetOverlappedResult(this._Port, ref this._OverlappedWrite[0], ref write, false);

        return write == this._Write;
    }

    return false;
}

/// <summary>
/// Builds a frame in _Writer and sends it: 1, length byte, tag, command id, content bytes, 5, four
/// check characters, 3. Content of 204 characters or more makes the frame 214 bytes or longer, and
/// it is refused with false before anything is sent.
/// </summary>
private Boolean 
Writer(byte id, string content)
{
    char[] chars = content.ToCharArray();

    this._Write = (uint)(10 + chars.Length);

    if (this._Write < 214)
    {
        // Tag advances for every frame built, including one whose send then fails.
        this._Tag = (byte)(
            ++this._Tag > 0x7F ? 0x20 : this._Tag
            );

        // The length byte is the frame length minus 6 plus 0x20, so empty content gives 10 - 6 +
        // 0x20 = 0x24.
        byte buffer = (byte)(this._Write - 6 + 0x20);
        
        // The sum covers the length byte, tag, id, every content byte and the 5 marker. For the
        // largest allowed frame it stays near 52000, below 0x10000, so four hex digits always hold
        // it.
        uint total = (uint)buffer + this._Tag + id + 5;

        this._Writer[0] = 1;
        this._Writer[1] = buffer;
        this._Writer[2] = this._Tag;
        this._Writer[3] = id;

        this._Writer[this._Write - 6] = 5;
        this._Writer[this._Write - 1] = 3;

        for (int i = 0; i < chars.Length; i++)
        {
            // The cast keeps only the low byte, so callers pass ASCII or Maps output.
            buffer = (byte)chars[i];
            this._Writer[i + 4] = buffer;
            total += (uint)buffer;
        }

        // The sum is written as four hex digits with A-F moved down by 7, so every check character
        // lies in 0x30-0x3F. For id 0x4A, empty content and tag 0x20: 0x24 + 0x20 + 0x4A + 5 =
        // 0x93, sent as 0x30 0x30 0x39 0x33. A digit A would go out as 0x3A.
        chars = total.ToString("X4").ToCharArray();

        for (int i = 0; i < 4; i++)
        {
            char ch = chars[i];
            buffer = (byte)ch;
            
            if (char.IsLetter(ch))
            {
                buffer -= 0x07;
            }

            this._Writer[this._Write - 5 + i] = buffer;
        }

        return this.Write(11000);
    }

    return false;
}
#endregion

#region custom methods

public Errors 
SetBytes(byte[] bytes)
{
    return null;
}
#endregion

#region implements IFiscal

/// <summary>
/// Fills detects in two exchanges. The first 10 characters of the 0x63 reply become Owner. Then the
/// comma-separated 0x5A reply gives Version from characters 4-9 of field 0 and Serial from field 5,
/// and Fiscals.Version on that version decides between null and a Firmware error.
/// </summary>
public Errors
Detects(Fiscals.Detects detects)
{
    if (this._Port == IntPtr.Zero || detects == null)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    int i = 0;

    while (i < 6)
    {
        this._Flags[i++] = 0;
    }

    if (!this.Writer(0x63, String.Empty))
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int)eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }

    // A 0x63 reply under 10 characters, or an empty 0x5A reply, ends in the status-based error at
    // the bottom. Too few fields or a short field 0 end in PortWrite through the catch.
    if (this._Parse > 9)
    {
        detects.Owner = Maps(new String(this._Parser, 0, 10));

        for (i = 0; i < 6; i++)
        {
            this._Flags[i] = 0;
        }

        if (!this.Writer(0x5A, String.Empty))
        {
            return 
            new Errors((int)eMessage.PortWrite);
        }
        else if (!this.Reader())
        {
            return 
            new Errors((int)eMessage.PortRead);
        }
        else if (!this.Parser())
        {
            return 
            new Errors((int)eMessage.PortWrite);
        }

        if (this._Parse > 0)
        {
            try
            {
                string[] values = new String(this._Parser, 0, (int)this._Parse).Split(',');

                detects.Version = values[0].Substring(4, 6);
                detects.Serial = Maps(values[5]);

                return Fiscals.Version(detects.Version, 1.01m, "MK") ? null :
                    new Errors((int)eMessage.Firmware);
            }
            catch
            {
                return 
                new Errors((int)eMessage.PortWrite);
            }
        }
    }

    return new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System);
}

/// <summary>
/// Sends 0x27 with no content; the result depends only on the error bit of status byte 0.
/// </summary>
public Errors 
Document()
{           
    if (this._Port == IntPtr.Zero)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x27, String.Empty))
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int)eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }

    return (this._Flags[0] & 0x20) != 0 ? new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System) : null;
}

/// <summary>
/// Sends one line with 0x2A. Null sends empty content; otherwise the text is mapped and cut to 30
/// characters, so longer lines lose their tail.
/// </summary>
public Errors 
Document(string buffer)
{
    if (this._Port == IntPtr.Zero)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x2A, buffer == null ? String.Empty : this.Maps(buffer, 30, false)))
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int)eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }

    return (this._Flags[0] & 0x20) != 0 ? new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System) : null;
}

/// <summary>
/// Sends 0x26 and, on a reply of exactly four characters, reads them as decimal digits into
/// opens.All, so 0042 gives 42. Other reply lengths return Printer or Preparation by the 0x01 bit
/// of status byte 2.
/// </summary>
public Errors 
Document(Fiscals.Opens opens)
{
    if (this._Port == IntPtr.Zero)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x26, String.Empty))
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int)eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }

    if (this._Parse == 4)
    {
        if (opens != null)
        {
            opens.All = (int)((this._Parser[0] - 0x30) * 1000 + (this._Parser[1] - 0x30) * 100
                        + (this._Parser[2] - 0x30) * 10 + this._Parser[3] - 0x30);
        }

        return null;
    }

    return new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Printer : (int)eMessage.Preparation);
}

/// <summary>
/// Runs the full sequence: 0x26, then one 0x2A per line in order, then 0x27. It returns the first
/// Errors it gets, so a failed line leaves the later lines and the 0x27 unsent. A null or empty
/// collection returns Port before any traffic.
/// </summary>
public Errors 
Document(Fiscals.Opens opens, StringCollection buffer)
{
    if (buffer == null || buffer.Count == 0)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    Errors re = null;

    if ((re = this.Document(opens)) != null)
    {
        return re;
    }

    for (int i = 0; i < buffer.Count; i++)
    {
        if ((re = this.Document(buffer[i])) != null)
        {
            return re;
        }
    }

    return this.Document();
}

/// <summary>
/// Sends 0x6B with D followed by ptr in decimal; the result depends only on the error bit.
/// </summary>
public Errors 
Record(int ptr)
{
    if (this._Port == IntPtr.Zero)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x6B, "D" + ptr.ToString()))
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int)eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }

    return (this._Flags[0] & 0x20) != 0 ? new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System) : null;
}

public Errors
Record(int start, int end)
{
    return 
    new Errors((int)eMessage.Unknown);
}

/// <summary>
/// Sends a record as 0x6B with P, the tariff character and the number, then the price in
/// Digits.Neutral format and the name, joined by commas. The name is mapped with commas turned to
/// dots and cut to 32 characters.
/// </summary>
public Errors 
Record(Fiscals.Record record, bool names)
{
    if (this._Port == IntPtr.Zero || record == null || record.Name == null)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x6B, "P" + Tariffs(record.Tariff) + record.Ptr.ToString() + 
        "," + record.Price.ToString(Digits.Neutral) + "," + Maps(record.Name, 32, true)))
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int)eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }

    return (this._Flags[0] & 0x20) != 0 ? new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System) : null;
}

/// <summary>
/// Asks for a record with 0x6B F and fills record from the comma-separated reply: field 1 is the
/// number, field 2 the tariff character, field 3 the price and field 5 the name. A reply starting
/// with F or N returns NotFound.
/// </summary>
public Errors 
Record(Fiscals.Record record)
{
    if (this._Port == IntPtr.Zero || record == null)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x6B, "F"))
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int)eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }

    if (this._Parse > 0)
    {
        if (this._Parser[0] == 'F' || this._Parser[0] == 'N')
        {
            return 
            new Errors((int)eMessage.NotFound);
        }

        try
        {
            // Fields are assigned one at a time, so a malformed later field reaches the catch
            // after earlier fields of record were already overwritten.
            string[] values = new String(this._Parser, 0, (int)this._Parse).Split(',');

            record.Ptr = int.Parse(values[1], Digits.Neutral);
            record.Name = Maps(values[5]);
            record.Price = decimal.Parse(values[3], Digits.Neutral);
            record.Tariff = Tariffs(values[2][0]);

            return null;
        }
        catch
        {
            return 
            new Errors((int)eMessage.PortWrite);
        }
    }

    return new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System);
}

public Errors 
Record(Fiscals.Records records)
{
    if (this._Port == IntPtr.Zero || records == null)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x6B, "I"))
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int)eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }

    if (this._Parse > 0)
    {
        try
        {
            string[] values = new String(this._Parser, 0, (int)this._Parse).Split(',');

            records.Name = int.Parse(values[0], Digits.Neutral);
            records.Capacity = int.Parse(values[1], Digits.Neutral);
            records.Count = int.Parse(values[2], Digits.Neutral);

            return null;
        }
        catch
        {
            return 
            new Errors((int)eMessage.PortWrite);
        }
    }

    return new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System);
}

public Errors 
Record(ref List<object> records, byte id, string content)
{
    return null;
}

/// <summary>
/// Sends 0x6F with 1 when all is set, otherwise 0; the result depends only on the error bit.
/// </summary>
public Errors 
Report(bool all)
{
    if (this._Port == IntPtr.Zero)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x6F, all ? "1" : "0"))
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int)eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }

    return (this._Flags[0] & 0x20) != 0 ? new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System) : null;
}

/// <summary>
/// Shares command 0x45 with ReportZ and differs only in content: 2 or 3 here, empty there.
/// </summary>
public Errors
ReportX(bool partial)
{
    if (this._Port == IntPtr.Zero)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x45, partial ? "2" : "3"))
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int)eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }

    return (this._Flags[0] & 0x20) != 0 ? new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System) : null;
}

public Errors 
ReportZ()
{
    if (this._Port == IntPtr.Zero)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x45, String.Empty))
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int)eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int)eMessage.PortWrite);
    }

    return (this._Flags[0] & 0x20) != 0 ? new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System) : null;
}

/// <summary>
/// Opens COM port number port.Ptr for exclusive overlapped use, then sets queue sizes, line
/// settings and timeouts. Any failure after opening closes the handle through Stop, so a failed
/// Start leaves the instance stopped. Calling Start while already started returns Running and
/// leaves the open port as it is.
/// </summary>
public Errors 
Start(Serials.Port port)
{
    if (!this.Started)
    {
        if (port == null || port.Ptr < 1 || port.Ptr > UI.Forms.PortBindableItem.comPortMaxValue)
        {
            return new Errors((int)eMessage.Port);
        }

        // The \\.\ prefix lets port numbers above 9 open. Access 0xC0000000 is read plus write,
        // share mode 0 is exclusive, 3 opens an existing device, and 0x40000000 requests
        // overlapped I/O, which Read and Write depend on.
        this._Port = Serials.CreateFile("\\\\.\\COM" + port.Ptr.ToString(),    // lpFileName
                                0xC0000000,                             // dwDesiredAccess
                                0,                                      // dwShareMode
                                IntPtr.Zero,                            // lpSecurityAttributes
                                3,                                      // dwCreationDisposition
                                0x40000000,                             // dwFlagsAndAttributes
                                IntPtr.Zero);                           // hTemplateFile

        // CreateFile returns INVALID_HANDLE_VALUE (-1) on failure. The handle is reset to zero so
        // Started stays false.
        if (this._Port.ToInt32() == -1)
        {
            this._Port = IntPtr.Zero;
            return new Errors((int)eMessage.Running);
        }

        Serials.SetupComm(this._Port, 0x400, 0x400);

        Serials.DCB dcb = new Serials.DCB();
        dcb.DCBlength = (uint)Marshal.SizeOf(dcb);

        // Reading the current state first means fields not set below keep the driver's values.
        if (!Serials.GetCommState(this._Port, ref dcb))
        {
            this.Stop();
            return new Errors((int)eMessage.Running);
        }

        // Sets port.Baud, no parity (0), 8 data bits and one stop bit (0). The mask clears some
        // flag bits of fBitFields and keeps the rest.
        dcb.BaudRate = (uint)port.Baud;
        dcb.Parity = 0;
        dcb.ByteSize = 8;
        dcb.StopBits = 0;
        dcb.fBitFields &= 0xFFFFCF83;

        if (!Serials.SetCommState(this._Port, ref dcb))
        {
            this.Stop();
            return new Errors((int)eMessage.Running);
        }

        Serials.COMMTIMEOUTS timeouts = new Serials.COMMTIMEOUTS();

        // Times are in milliseconds. A read ends after 100 ms between bytes or 10 s in total, and
        // a write may take 100 ms per byte plus 10 s. The 10 s read total is what usually ends a
        // one-byte read inside Read's 11 s wait.
        timeouts.ReadIntervalTimeout = 100;
        timeouts.ReadTotalTimeoutConstant = 10000;
        timeouts.WriteTotalTimeoutMultiplier = 100;
        timeouts.WriteTotalTimeoutConstant = 10000;

        if (!Serials.SetCommTimeouts(this._Port, ref timeouts))
        {
            this.Stop();
            return new Errors((int)eMessage.Running);
        }

        return null;
    }

    return 
    new Errors((int)eMessage.Running);
}

/// <summary>
/// Sends 0x4A, which refreshes the status bytes the flag properties read; the error bit decides the
/// result.
/// </summary>
public Errors 
Status()
{        
    if (this._Port == IntPtr.Zero)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x4A, String.Empty))
    {
        return 
        new Errors((int) eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int) eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int) eMessage.PortWrite);
    }

    return (this._Flags[0] & 0x20) != 0 ? new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System) : null;
}

/// <summary>
/// Closes the handle only when started, so a second call does nothing.
/// </summary>
public void 
Stop()
{       
    if (this.Started)
    {
        Serials.CloseHandle(this._Port);
        this._Port = IntPtr.Zero;
    }
}

/// <summary>
/// Sends 0x61 and parses the comma-separated reply into tariffs.Tariff slot by slot. A slot whose
/// field is missing or not a number gets Used false and the others Used true, so a short reply
/// still returns null. An error bit returns before any parsing.
/// </summary>
public Errors 
Tariffs(Fiscals.Tariffs tariffs)
{
    if (this._Port == IntPtr.Zero || tariffs == null)
    {
        return 
        new Errors((int)eMessage.Port);
    }

    for (int i = 0; i < 6; i++)
    {
        this._Flags[i] = 0;
    }

    if (!this.Writer(0x61, String.Empty))
    {
        return 
        new Errors((int) eMessage.PortWrite);
    }
    else if (!this.Reader())
    {
        return 
        new Errors((int) eMessage.PortRead);
    }
    else if (!this.Parser())
    {
        return 
        new Errors((int) eMessage.PortWrite);
    }

    if ((this._Flags[0] & 0x20) != 0)
    {
        return new Errors(((this._Flags[2] & 1) != 0) ? (int)eMessage.Activity : (int)eMessage.System);
    }

    try
    {
        string[] parts = new String(this._Parser, 0, (int)this._Parse).Split(',');

        for (int i = 0; i < tariffs.Tariff.Length; i++)
        {
            try
            {
                tariffs.Used[i] = true;
                tariffs.Tariff[i] = Decimal.Parse(parts[i], Albeno.Pos.Configurator.Formats.Digits.Neutral);
            }
            catch
            {
                tariffs.Used[i] = false;
            }
        }
        
        return null;
    }
    catch
    {
        return 
        new Errors((int) eMessage.PortWrite);
    }
}

/// <summary>
/// The flag properties read bits of the status bytes from the most recent exchange. They all read
/// false after a failed one, because each command clears the bytes before sending.
/// </summary>
public Boolean Bit3
{
    get
    {
        return (this._Flags[0] & 0x08) != 0;
    }
}

public Boolean Detect
{
    get
    {
        return true;
    }
}

/// <summary>
/// The same bit every command checks: 0x20 of status byte 0.
/// </summary>
public Boolean Error
{
    get
    {
        return (this._Flags[0] & 0x20) != 0;
    }
}

public Boolean ErrorModule
{
    get
    {
        return (this._Flags[4] & 0x20) != 0;
    }
}

public Boolean Fiscalized
{
    get
    {
        return (this._Flags[5] & 0x08) != 0;
    }
}

public Boolean HasDocument
{
    get
    {
        return (this._Flags[2] & 0x20) != 0;
    }
}

public Boolean HasReceipt
{
    get
    {
        return (this._Flags[2] & 0x08) != 0;
    }
}

/// <summary>
/// Depends only on the handle: true from a successful Start until Stop.
/// </summary>
public Boolean Started
{
    get
    {
        return this._Port != IntPtr.Zero;
    }
}

/// <summary>
/// Returns the same User instance each time, built once in the field initializer.
/// </summary>
public User User
{
    get
    {
        return this._User;
    }
}

public Boolean NoSetup
{
    get
    {
        return true;
    }
}
#endregion
    }
}

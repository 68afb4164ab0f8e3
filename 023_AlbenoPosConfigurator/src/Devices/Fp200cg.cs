/*
 * Drives a fiscal printer over a Windows serial port: each public command builds a framed request,
 * sends it, reads back one reply frame and checks it before returning an Errors value. Writer
 * fills _Writer and sends it through Write. Reader collects the reply byte by byte through Read,
 * sending the request again when the device refuses it. Parser then checks the reply against the
 * request, copies its six status bytes into _Flags and copies its data part into _Parser. The port
 * handle, the buffers and the counters are shared by all commands, so one exchange must finish
 * before the next one starts.
 */
using System;
using System.Threading;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Albeno.Pos.Configurator.Devices
{
    #region Fp200cg

    /// <summary>
    /// Most commands follow the same steps: clear _Flags, then Writer, Reader and Parser. They
    /// return Errors(0) when the port is closed or an argument is null, Errors(25) when sending
    /// fails or the reply is malformed, Errors(27) when no full reply arrives, and null on success.
    /// </summary>
    internal class Fp200cg : IFiscal
    {
        #region Privates



        /// <summary>
        /// Length of the data part of the last reply, as copied into _Parser by Parser.
        /// </summary>
        private uint _Parse;
        /// <summary>
        /// Number of bytes Reader has stored in _Reader for the current reply.
        /// </summary>
        private uint _Read;
        /// <summary>
        /// Total length of the request frame in _Writer, including header, checksum and terminator.
        /// </summary>
        private uint _Write;



        /// <summary>
        /// Turns single-byte device text back into Unicode. Printable ASCII (32..126) passes
        /// through unchanged, and the two 0xC0-based ranges are shifted up to Cyrillic. A null or
        /// empty buffer returns an empty string.
        /// </summary>
        private string
        Maps(string buffer)
        {
            string nl = string.Empty;

            if (buffer != null)
            {
                if (buffer.Length > 0)
                {
                    int k = 0;

                    foreach (char ch in buffer)
                    {
                        k = ch;

                        if (k >= 32 && k < 127)
                        {
                            nl += ch;
                            continue;
                        }

                        if ((k >= 0x00C0 && k < 0x00D9) ||
                            (k >= 0x00E0 && k < 0x00F9))
                        {
                            // Adding 848 (0x350) moves 0xC0..0xD8 to 0x410..0x428 and 0xE0..0xF8
                            // to 0x430..0x448. This is the reverse of the shift in Maps(string,
                            // int, bool).
                            nl += (char)(k + 848);
                            continue;
                        }

                        // Bytes not caught by the checks above are looked up one by one here, for
                        // example 0x8B becomes 'Š' and 0x9E becomes 'ž'.
                        switch (k)
                        {
                            case 0x008B:
                                nl += 'Š';
                                continue;

                            case 0x009B:
                                nl += 'š';
                                continue;

                            case 0x008E:
                                nl += 'Ž';
                                continue;

                            case 0x009E:
                                nl += 'ž';
                                continue;

                            case 0x00C6:
                                nl += 'Ć';
                                continue;

                            case 0x00E6:
                                nl += 'ć';
                                continue;

                            case 0x00D0:
                                nl += 'Đ';
                                continue;

                            case 0x00F0:
                                nl += 'đ';
                                continue;

                            case 0x00C8:
                                nl += 'Č';
                                continue;

                            case 0x00E8:
                                nl += 'č';
                                continue;
                        }

                        // Any other control or high byte becomes '?', so the result never contains
                        // raw device codes.
                        nl += '?';
                    }
                }
            }

            return nl;
        }

        /// <summary>
        /// Turns Unicode text into the single-byte form Writer sends. Printable ASCII is kept,
        /// Cyrillic is shifted down, the listed Latin letters get fixed byte values and everything
        /// else becomes '?'. The result is cut to length when length is positive.
        /// </summary>
        private string
        Maps(string buffer, int length, bool point)
        {
            string nl = string.Empty;

            if (buffer != null)
            {
                if (point)
                {
                    // Request fields are separated by commas, so with point set a comma inside the
                    // text is sent as a dot instead of starting a new field.
                    buffer = buffer.Replace(",", ".");
                }

                if (buffer.Length > 0)
                {
                    int k = 0;

                    foreach (char ch in buffer)
                    {
                        k = ch;

                        if (k >= 32 && k < 127)
                        {
                            nl += ch;
                            continue;
                        }

                        // Cyrillic U+0410..U+0428 and U+0430..U+0448 lose 848. For example 'А'
                        // (1040) becomes 192 (0xC0), which is the inverse of the decode in
                        // Maps(string).
                        if ((k >= 0x0410 && k < 0x0429) ||
                            (k >= 0x0430 && k < 0x0449))
                        {
                            nl += (char)(k - 848);
                            continue;
                        }

                        switch (k)
                        {
                            // Each Latin letter below gets one fixed code below 0x100. For example
                            // U+0160 becomes 0x8B and U+0106 becomes U+00C6, so Writer's byte cast
                            // keeps its value.
                            case 0x0160:
                                nl += '\u008B';
                                continue;

                            case 0x0161:
                                nl += '\u009B';
                                continue;

                            case 0x017D:
                                nl += '\u008E';
                                continue;

                            case 0x017E:
                                nl += '\u009E';
                                continue;

                            case 0x0106:
                                nl += 'Æ';
                                continue;

                            case 0x0107:
                                nl += 'æ';
                                continue;

                            case 0x0110:
                                nl += 'Ð';
                                continue;

                            case 0x0111:
                                nl += 'ð';
                                continue;

                            case 0x010C:
                                nl += 'È';
                                continue;

                            case 0x010D:
                                nl += 'è';
                                continue;
                        }

                        nl += '?';
                    }

                    // Truncation is applied after mapping, so length counts device bytes. With
                    // length 30, a 40-character line keeps its first 30 mapped characters.
                    if ((length > 0) && (nl.Length > length))
                    {
                        nl = nl.Substring(0, length);
                    }
                }
            }

            return nl;
        }

        /// <summary>
        /// Same mapping and truncation as Maps(string, int, bool) with point false: commas are left
        /// as they are.
        /// </summary>
        private string
        Maps2(string buffer, int length)
        {
            string nl = string.Empty;

            if (buffer != null)
            {
                if (buffer.Length > 0)
                {
                    int k = 0;

                    foreach (char ch in buffer)
                    {
                        k = ch;

                        if (k >= 32 && k < 127)
                        {
                            nl += ch;
                            continue;
                        }

                        if ((k >= 0x0410 && k < 0x0429) ||
                            (k >= 0x0430 && k < 0x0449))
                        {
                            nl += (char)(k - 848);
                            continue;
                        }

                        switch (k)
                        {
                            case 0x0160:
                                nl += '\u008B';
                                continue;

                            case 0x0161:
                                nl += '\u009B';
                                continue;

                            case 0x017D:
                                nl += '\u008E';
                                continue;

                            case 0x017E:
                                nl += '\u009E';
                                continue;

                            case 0x0106:
                                nl += 'Æ';
                                continue;

                            case 0x0107:
                                nl += 'æ';
                                continue;

                            case 0x0110:
                                nl += 'Ð';
                                continue;

                            case 0x0111:
                                nl += 'ð';
                                continue;

                            case 0x010C:
                                nl += 'È';
                                continue;

                            case 0x010D:
                                nl += 'è';
                                continue;
                        }

                        nl += '?';
                    }

                    if ((length > 0) && (nl.Length > length))
                    {
                        nl = nl.Substring(0, length);
                    }
                }
            }

            return nl;
        }

        /// <summary>
        /// Checks the reply in _Reader against the last request and splits it into its parts. It
        /// returns false and leaves _Flags untouched when any check fails. The reply's checksum
        /// bytes are not inspected.
        /// </summary>
        private bool
        Parser()
        {
            _Parse = 0;

            // Reply layout: 0x01, length, tag, command, data, 0x04, six status bytes, 0x05, four
            // checksum bytes, 0x03, which is 17 bytes plus data. Tag and command must match the
            // bytes sent in _Writer[2] and _Writer[3].
            if (_Read > 16 && _Reader[0x00] == 0x01 &&
                (char)_Reader[0x02] == (char)_Writer[0x02] && _Reader[0x03] == _Writer[0x03] &&
                _Reader[_Read - 0x000D] == 0x04 && _Reader[_Read - 0x0006] == 0x05 && _Reader[_Read - 0x0001] == 0x03)
            {
                // The six status bytes start right after the 0x04, at _Read - 12.
                Array.Copy(_Reader, _Read - 0x000C, _Flags, 0, 6);

                // Data length is the frame length less the 17 fixed bytes. A 21-byte reply carries
                // 4 data bytes at offsets 4..7. Each byte becomes a char of the same value in
                // _Parser.
                _Parse = _Read - 0x0011;

                if (_Parse > 0)
                {
                    Array.Copy(_Reader, 0x0004, _Parser, 0, _Parse);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads one byte into _Buffer with overlapped I/O and returns true only when exactly one
        /// byte arrived, waiting at most wait milliseconds.
        /// </summary>
        private bool
        Read(int wait)
        {
            uint rd = 0;

            if (Serials.ReadFile(_Port, _Buffer, 1, ref rd, ref _OverlappedRead[0]))
            {
                return rd == 1;
            }

            int error = Marshal.GetLastWin32Error();
            
            if (error == Serials.ERROR_IO_PENDING)
            {
                // On timeout the pending read is cancelled so the one-byte buffer is no longer
                // written by the port.
                if (!_EventRead.WaitOne(wait, false)) Serials.CancelIo(_Port);
                
                // GetOverlappedResult is called without waiting, so rd holds only what arrived
                // before the wait ended or the cancel took effect.
                Serials.GetOverlappedResult(_Port, ref _OverlappedRead[0], ref rd, false);
                
                return rd == 1;
            }

            return false;
        }

        /// <summary>
        /// Collects one reply frame into _Reader. It stops at the 0x03 terminator, fails if any
        /// byte takes longer than 11 seconds, and fails if no terminator arrives within 215 bytes.
        /// </summary>
        private bool
        Reader()
        {
            byte c = 0;
            
            _Read = 0;

            do
            {
                if (Read(11000) == false)
                {
                    return false;
                }

                switch (_Buffer[0])
                {
                    // 0x15 means the device refused the request: the unchanged _Writer frame is
                    // sent again and collection restarts from zero. The third refusal in a row
                    // ends the exchange with false.
                    case 0x15:
                        c++;
                        
                        if (c < 3 && Write(11000))
                        {
                            _Read = 0;
                            continue;
                        }

                        return false;

                    // 0x16 bytes are dropped and never stored, so a device still working can keep
                    // the exchange alive while each byte restarts the 11 second wait.
                    case 0x16:
                        continue;

                    // The terminator is stored too, because Parser expects 0x03 as the last byte
                    // of the frame.
                    case 0x03:
                        _Reader[_Read++] = 0x03;
                        return true;

                    // Any other byte is stored. The loop allows indexes 0..214, which is exactly
                    // the size of _Reader.
                    default:
                        _Reader[_Read++] = _Buffer[0];
                        break;
                }
            }
            while (_Read <= 214);

            return false;
        }

        /// <summary>
        /// Maps tariff letters 'A'..'H' to codes 1..8. Any other character gives 0.
        /// </summary>
        private byte
        Tariffs(char tariff)
        {
            switch (tariff)
            {
                case 'A': return 0x01;
                case 'B': return 0x02;
                case 'C': return 0x03;
                case 'D': return 0x04;

                case 'E': return 0x05;
                case 'F': return 0x06;
                case 'G': return 0x07;
                case 'H': return 0x08;
            }

            return 0;
        }

        /// <summary>
        /// Reverse of Tariffs(char): codes 1..8 give 'A'..'H'. Any other code gives '\0'.
        /// </summary>
        private char
        Tariffs(byte tariff)
        {
            switch (tariff)
            {
                case 0x01:
                    return 'A';
                case 0x02:
                    return 'B';
                case 0x03:
                    return 'C';
                case 0x04:
                    return 'D';

                case 0x05:
                    return 'E';
                case 0x06:
                    return 'F';
                case 0x07:
                    return 'G';
                case 0x08:
                    return 'H';
            }

            return '\0';
        }

        /// <summary>
        /// Sends the first _Write bytes of _Writer with overlapped I/O and returns true only when
        /// all of them were written.
        /// </summary>
        private bool
        Write(int wait)
        {
            uint wr = 0;

            if (Serials.WriteFile(_Port, _Writer, _Write, ref wr, ref _OverlappedWrite[0]))
            {
                return wr == _Write;
            }

            int error = Marshal.GetLastWin32Error();

            if (error == Serials.ERROR_IO_PENDING)
            {
                // The wait result is not checked, and GetOverlappedResult without waiting reports
                // how much was written by then. A write that is still pending therefore ends as
                // false.
                _EventWrite.WaitOne(wait, false);
                
                Serials.GetOverlappedResult(_Port, ref _OverlappedWrite[0], ref wr, false);
                
                return wr == _Write;
            }

            return false;
        }

        /// <summary>
        /// Builds a request frame for command id with content as data, then sends it. Content
        /// longer than 203 characters is refused without sending.
        /// </summary>
        private bool
        Writer(byte id, string content)
        {
            char[] charray = content.ToCharArray();

            // Frame is 4 header bytes, the data, 0x05, four checksum bytes and 0x03, so empty
            // content gives 10 bytes.
            _Write = 10 + (uint)charray.Length;

            // _Writer holds 213 bytes, so the largest frame is 213 and the longest content is 203
            // characters.
            if (_Write < 214)
            {
                // Sequence tag runs 0x20..0x7F and wraps. Because it starts at 127, the first
                // frame uses 0x20. Parser matches the reply against this tag.
                _Tag++; if (_Tag > 127)
                {
                    _Tag = 0x20;
                }

                uint sume = 0;

                // Length byte counts from the length byte through the 0x05, plus 0x20. Empty
                // content gives 4 + 0x20 = 0x24.
                byte Len = (byte)(_Write - 6 + 0x20);
                byte Chr;

                _Writer[0x00] = 0x01;
                _Writer[0x01] = Len;
                _Writer[0x02] = _Tag;
                _Writer[0x03] = id;
                _Writer[_Write - 6] = 0x05;
                _Writer[_Write - 1] = 0x03;

                for (int i = 0; i < charray.Length; i++)
                {
                    // Each character is cut to its low byte, which is why callers pass text
                    // through Maps first.
                    Chr = (byte)charray[i];
                    _Writer[i + 4] = Chr;
                    sume += Chr;
                }

                // Checksum is the sum of the length, tag, id, 0x05 and every data byte, written as
                // four hex digits. For example Len 0x24, tag 0x20, id 0x63 with no data gives
                // 0xAC, so "00AC".
                char[] hex = (Len + _Tag + id + 5 + sume).ToString("X4").ToCharArray();

                int t = 0;

                foreach (char ch in hex)
                {
                    Chr = (byte)ch;

                    if (Char.IsLetter(ch))
                    {
                        // Letters drop by 7 so each hex digit becomes 0x30 plus its value. 'A'
                        // (0x41) becomes 0x3A, and "00AC" is sent as 0x30 0x30 0x3A 0x3C.
                        Chr -= 7;
                    }

                    _Writer[_Write - 5 + t] = Chr;
                    t++;
                }

                return Write(11000);
            }

            return false;
        }

        #endregion


        #region Publics

        /// <summary>
        /// One-byte target of every overlapped read.
        /// </summary>
        private byte[] _Buffer = new byte[1];
        private AutoResetEvent _EventRead = new AutoResetEvent(false);
        private AutoResetEvent _EventWrite = new AutoResetEvent(false);
        /// <summary>
        /// Six status bytes of the last parsed reply. Commands zero them first, so after a failed
        /// exchange every flag reads false.
        /// </summary>
        private byte[] _Flags = new byte[6];
        private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
        private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
        /// <summary>
        /// 198 chars is the 215-byte reply buffer less the 17 fixed frame bytes.
        /// </summary>
        private char[] _Parser = new char[198];
        private IntPtr _Port = IntPtr.Zero;
        /// <summary>
        /// 215 bytes, matching the index limit in Reader.
        /// </summary>
        private byte[] _Reader = new byte[215];
        /// <summary>
        /// Starts at 127 so that the first increment in Writer wraps it to 0x20.
        /// </summary>
        private byte _Tag = 127;
        private User _User = new User(4, string.Empty, "0000");

        public byte[] _Writer = new byte[213];
        


        /// <summary>
        /// Links each OVERLAPPED structure to its own event so that Read and Write can wait on the
        /// event.
        /// </summary>
        public
        Fp200cg()
            : base()
        {
            _OverlappedRead[0].hEvent = _EventRead.Handle;
            _OverlappedWrite[0].hEvent = _EventWrite.Handle;
            // Hands the I/O buffers and OVERLAPPED arrays to Serials.Pin before any I/O, because
            // overlapped calls keep using them after ReadFile or WriteFile returns.
            Serials.Pin(_Buffer, _Writer, _OverlappedRead, _OverlappedWrite);
        }

        #region IFiscal

        /// <summary>
        /// Returns null, the same result other methods give on success, without any exchange with
        /// the device.
        /// </summary>
        public Errors
        SetBytes(byte[] bytes)
        {
            return null;
        }

        /// <summary>
        /// Returns null without sending anything to the device.
        /// </summary>
        public Errors
        SetTime()
        {
            return null;
        }

        /// <summary>
        /// Returns null and leaves date unchanged.
        /// </summary>
        public Errors
        Time(ref DateTime date)
        {
            return null;
        }


        #region Fiscals

        /// <summary>
        /// Identifies the device in two exchanges. Command 0x63 supplies the owner text and command
        /// 0x5A supplies the version and serial. Success also requires Fiscals.Version to accept
        /// the version against 2.0 and "CG".
        /// </summary>
        public Errors
        Detects(Fiscals.Detects detects)
        {
            if (!(_Port == IntPtr.Zero || detects == null))
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (Writer(0x63, string.Empty) == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                if (_Parse > 0)
                {
                    // Owner is taken from the first 8 data characters of the 0x63 reply.
                    detects.Owner = Maps(new string(_Parser, 0, 8));

                    for (int i = 0; i < 6; i++)
                    {
                        _Flags[i] = 0;
                    }

                    if (Writer(0x5A, string.Empty) == false)
                    {
                        return new Errors(25);
                    }

                    if (Reader() == false)
                    {
                        return new Errors(27);
                    }

                    if (Parser() == false)
                    {
                        return new Errors(25);
                    }

                    if (_Parse > 0)
                    {
                        try
                        {
                            // The 0x5A reply is comma-separated. Field 0 starts with the
                            // 6-character version and field 4 is the serial. A shorter reply
                            // throws and ends in Errors(25).
                            string[] data = new string(_Parser, 0, (int)_Parse).Split(',');

                            detects.Version = data[0].Substring(0, 6);
                            detects.Serial = Maps(data[4]);

                            return (Fiscals.Version(detects.Version, 2.0M, "CG")) ? null : new Errors(28);
                        }

                        catch { }

                        return new Errors(25);
                    }
                }

                // A reply without data returns 30 or 31, chosen by bit 0 of status byte 2.
                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 0x27 with no data and fails when the reply sets the error bit.
        /// </summary>
        public Errors
        Document()
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (Writer(0x27, string.Empty) == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                // Bit 0x20 of status byte 0 is the error flag also exposed by Error. Bit 0 of
                // status byte 2 then chooses between 30 and 31.
                if ((_Flags[0] & 0x0020) != 0)
                {
                    return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
                }

                return null;
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends one text line as command 0x2A, mapped and cut to 30 characters. A null line is
        /// sent as empty data.
        /// </summary>
        public Errors
        Document(string buffer)
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (Writer(0x2A, (buffer == null) ? string.Empty : Maps(buffer, 30, false)) == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                if ((_Flags[0] & 0x0020) != 0)
                {
                    return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
                }

                return null;
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 0x26 with no data. Success requires exactly 4 data characters, which are
        /// read as a decimal count into opens.All when opens is given.
        /// </summary>
        public Errors
        Document(Fiscals.Opens opens)
        {
            if (_Port != IntPtr.Zero)
            {
                int i;

                for (i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (Writer(0x26, string.Empty) == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                if (_Parse == 4)
                {
                    if (opens != null)
                    {
                        i = 0;

                        // Digits are weighted 1000, 100, 10 and 1: the reply "0042" gives 42.
                        // Non-digit characters are not rejected.
                        opens.All = (((_Parser[i++] - 0x30)) * 1000);
                        opens.All += (((_Parser[i++] - 0x30)) * 100);
                        opens.All += (((_Parser[i++] - 0x30)) * 10);
                        opens.All += ((_Parser[i++] - 0x30));
                    }

                    return null;
                }

                // Any other data length fails with 8 or 10, chosen by bit 0 of status byte 2.
                return new Errors(((_Flags[2] & 1) != 0) ? 8 : 10);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Prints a whole document in order: open with 0x26, one 0x2A per line, then close with
        /// 0x27. It stops at the first failing step and returns its error. A null or empty
        /// collection returns Errors(0) with no exchange.
        /// </summary>
        public Errors
        Document(Fiscals.Opens opens, StringCollection buffer)
        {
            Errors error;

            if (!(buffer == null || buffer.Count == 0))
            {
                if ((error = Document(opens)) != null)
                {
                    return error;
                }

                for (int i = 0; i < buffer.Count; i++)
                {
                    if ((error = Document(buffer[i])) != null)
                    {
                        return error;
                    }
                }

                return Document();
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 0x6B with "D" and the number, so ptr 15 sends "D15".
        /// </summary>
        public Errors
        Record(int ptr)
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (Writer(0x6B, "D" + ptr.ToString()) == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                if ((_Flags[0] & 0x0020) != 0)
                {
                    return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
                }

                return null;
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 0x6B with "D" and a range, so 1 and 20 send "D1,20".
        /// </summary>
        public Errors
        Record(int start, int end)
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (Writer(0x6B, "D" + start.ToString() + "," + end.ToString()) == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                if ((_Flags[0] & 0x0020) != 0)
                {
                    return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
                }

                return null;
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends one item as command 0x6B with data "P", tariff letter, number, price, 0 and name.
        /// The name is mapped with commas turned into dots and cut to 32 characters.
        /// </summary>
        public Errors
        Record(Fiscals.Record record, bool names)
        {
            if (!(_Port == IntPtr.Zero || record == null || record.Name == null))
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                // Tariff code 2, number 7 and name "Milk" send "PB7,", the price as
                // Formats.Digits.Neutral formats it, then ",0,Milk". A tariff outside 1..8 puts
                // '\0' where the letter goes.
                if (Writer(0x6B, "P" + Tariffs(record.Tariff) + record.Ptr.ToString() + "," + record.Price.ToString(Formats.Digits.Neutral) + ",0," + Maps(record.Name, 32, true)) == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                if ((_Flags[0] & 0x0020) != 0)
                {
                    return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
                }

                return null;
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 0x6B with only "F" and copies the returned item's fields into record. The
        /// reply's fields are number 1, tariff letter 2, price 3 and name 5.
        /// </summary>
        public Errors
        Record(Fiscals.Record record)
        {
            if (!(_Port == IntPtr.Zero || record == null))
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (Writer(0x6B, "F") == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                if (_Parse > 0)
                {
                    // A reply starting with 'F' or 'N' is treated as no item and returns
                    // Errors(23).
                    if (_Parser[0] == 'F' || _Parser[0] == 'N')
                    {
                        return new Errors(23);
                    }

                    try
                    {
                        // A missing field or text that will not parse throws, and the catch turns
                        // it into Errors(25).
                        string[] data = new string(_Parser, 0, (int)_Parse).Split(',');

                        record.Ptr = int.Parse(data[1], Formats.Digits.Neutral);
                        record.Name = Maps(data[5]);
                        record.Price = Decimal.Parse(data[3], Formats.Digits.Neutral);
                        record.Tariff = Tariffs(data[2][0]);

                        return null;
                    }

                    catch { }

                    return new Errors(25);
                }

                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 0x6B with "I" and reads three integer fields into records.Name, Capacity
        /// and Count.
        /// </summary>
        public Errors
        Record(Fiscals.Records records)
        {
            if (!(_Port == IntPtr.Zero || records == null))
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (Writer(0x6B, "I") == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                if (_Parse > 0)
                {
                    try
                    {
                        string[] data = new string(_Parser, 0, (int)_Parse).Split(',');

                        records.Name = int.Parse(data[0], Formats.Digits.Neutral);
                        records.Capacity = int.Parse(data[1], Formats.Digits.Neutral);
                        records.Count = int.Parse(data[2], Formats.Digits.Neutral);

                        return null;
                    }

                    catch { }

                    return new Errors(25);
                }

                return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
            }

            return new Errors(0);
        }

        /// <summary>
        /// Returns null without sending anything, and records is left as passed.
        /// </summary>
        public Errors
        Record(ref List<object> records, byte id, string content)
        {
            return null;
        }

        /// <summary>
        /// Sends command 0x6F with "1" when all is true and "2" otherwise.
        /// </summary>
        public Errors
        Report(bool all)
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (Writer(0x6F, (all) ? "1" : "2") == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                if ((_Flags[0] & 0x0020) != 0)
                {
                    return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
                }

                return null;
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 0x45 with "2" when partial is true and "3" otherwise.
        /// </summary>
        public Errors ReportX(bool partial)
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (Writer(0x45, (partial) ? "2" : "3") == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                if ((_Flags[0] & 0x0020) != 0)
                {
                    return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
                }

                return null;
            }

            return new Errors(0);
        }

        /// <summary>
        /// Sends command 0x45 with "0a". It shares the command byte with ReportX and differs only
        /// in its data.
        /// </summary>
        public Errors
        ReportZ()
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (Writer(0x45, "0a") == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                if ((_Flags[0] & 0x0020) != 0)
                {
                    return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
                }

                return null;
            }

            return new Errors(0);
        }



        #endregion


        #region Setups


        /// <summary>
        /// Opens and configures COM port port.Ptr. Every failure, including an already open port,
        /// returns Errors(20) and leaves _Port zero or unchanged.
        /// </summary>
        public Errors
        Start(Serials.Port port)
        {
            if (Started == false)
            {
                if (port == null || port.Ptr < 1 || port.Ptr > UI.Forms.PortBindableItem.comPortMaxValue)
                {
                    return new Errors(0);
                }

                // Opens with read and write access, no sharing, an existing device only, and the
                // overlapped flag that Read and Write need.
                _Port = Serials.CreateFile("\\\\.\\COM" + port.Ptr.ToString(), 0xC0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);

                // -1 is INVALID_HANDLE_VALUE, meaning the open failed.
                if (_Port.ToInt32() != -1)
                {
                    Serials.SetupComm(_Port, 0x400, 0x400);

                    Serials.DCB d;

                    d = new Serials.DCB();

                    d.DCBlength = (uint)Marshal.SizeOf(d);

                    if (Serials.GetCommState(_Port, ref d))
                    {
                        d.BaudRate = port.Baud;

                        d.Parity = 0;
                        d.ByteSize = 8;
                        // Sets 8 data bits, no parity and one stop bit. The baud rate comes from
                        // port.Baud.
                        d.StopBits = 0;

                        // In the Win32 DCB bit layout this mask clears CTS and DSR output flow
                        // control, DTR control, DSR sensitivity and RTS control.
                        d.fBitFields &= 0xFFFFCF83;

                        if (Serials.SetCommState(_Port, ref d))
                        {
                            Serials.COMMTIMEOUTS t;

                            t = new Serials.COMMTIMEOUTS();

                            // Timeouts: 100 ms between bytes, and 10 s total for a read. A write
                            // gets 100 ms per byte plus 10 s. Read and Write wait up to 11 s on
                            // their events.
                            t.ReadIntervalTimeout = 0x64;
                            t.ReadTotalTimeoutConstant = 0x2710;
                            t.WriteTotalTimeoutMultiplier = 0x64;
                            t.WriteTotalTimeoutConstant = 0x2710;

                            if (Serials.SetCommTimeouts(_Port, ref t))
                            {
                                return null;
                            }
                        }
                    }

                    // Setup failed after the open, so the handle is closed before _Port is reset.
                    Serials.CloseHandle(_Port);
                }

                _Port = IntPtr.Zero;
            }

            return new Errors(20);
        }

        /// <summary>
        /// Sends command 0x4A with no data, which refreshes _Flags for the status properties.
        /// </summary>
        public Errors
        Status()
        {
            if (_Port != IntPtr.Zero)
            {
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (Writer(0x4A, string.Empty) == false)
                {
                    return new Errors(25);
                }

                if (Reader() == false)
                {
                    return new Errors(27);
                }

                if (Parser() == false)
                {
                    return new Errors(25);
                }

                if ((_Flags[0] & 0x0020) != 0)
                {
                    return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
                }

                return null;
            }

            return new Errors(0);
        }

        /// <summary>
        /// Closes the port only if it is open. A second call does nothing.
        /// </summary>
        public void
        Stop()
        {
            if (Started)
            {
                Serials.CloseHandle(_Port);

                _Port = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads tariff state in two exchanges: 0x53 tells which of tariffs A..H are in use, and
        /// 0x61 gives their eight rates. Slot 8 of both arrays is always cleared. Here the error
        /// bit always gives 31.
        /// </summary>
        public Errors
        Tariffs(Fiscals.Tariffs tariffs)
        {
            if (!(_Port == IntPtr.Zero || tariffs == null))
            {
                int i;

                try
                {
                    for (i = 0; i < 6; i++)
                    {
                        _Flags[i] = 0;
                    }

                    if (Writer(0x53, string.Empty) == false)
                    {
                        return new Errors(25);
                    }

                    if (Reader() == false)
                    {
                        return new Errors(27);
                    }

                    if (Parser() == false)
                    {
                        return new Errors(25);
                    }

                    if ((_Flags[0] & 0x0020) != 0)
                    {
                        return new Errors(31);
                    }

                    // Field 2 of the 0x53 reply holds eight '0' or '1' characters, one per tariff
                    // A..H. A shorter field throws and becomes Errors(25).
                    string[] data = new string(_Parser, 0, (int)_Parse).Split(',');

                    for (i = 0; i < 8; i++)
                    {
                        tariffs.Used[i] = (data[2][i] == '1');
                    }

                    tariffs.Used[8] = false;

                    for (i = 0; i < 6; i++)
                    {
                        _Flags[i] = 0;
                    }

                    if (Writer(0x61, string.Empty) == false)
                    {
                        return new Errors(25);
                    }

                    if (Reader() == false)
                    {
                        return new Errors(27);
                    }

                    if (Parser() == false)
                    {
                        return new Errors(25);
                    }

                    if ((_Flags[0] & 0x0020) != 0)
                    {
                        return new Errors(31);
                    }

                    // The 0x61 reply must have eight comma-separated numbers, one per tariff in
                    // order.
                    data = new string(_Parser, 0, (int)_Parse).Split(',');

                    for (i = 0; i < 8; i++)
                    {
                        tariffs.Tariff[i] = Decimal.Parse(data[i], Formats.Digits.Neutral);
                    }

                    tariffs.Tariff[8] = 0;

                    return null;
                }

                catch { }

                return new Errors(25);
            }

            return new Errors(0);
        }


        #endregion


        #region Propertys

        /// <summary>
        /// These flags read status bits from the last parsed reply. They are all false after a
        /// failed exchange, because commands clear _Flags first.
        /// </summary>
        public bool Bit3 { get { return ((_Flags[0] & 0x08) != 0); } }
        /// <summary>
        /// Always true, whatever the device state.
        /// </summary>
        public bool Detect { get { return (true); } }
        public bool Error { get { return ((_Flags[0] & 0x20) != 0); } }
        public bool ErrorModule { get { return ((_Flags[4] & 0x20) != 0); } }
        public bool Fiscalized { get { return ((_Flags[5] & 0x08) != 0); } }
        public bool HasDocument { get { return ((_Flags[2] & 0x20) != 0); } }
        public bool HasReceipt { get { return ((_Flags[2] & 0x08) != 0); } }
        public bool Started { get { return (_Port != IntPtr.Zero); } }
        public User User { get { return _User; } }

        /// <summary>
        /// Always false for this device.
        /// </summary>
        public bool NoSetup
        {
            get { return false; }
        }

        #endregion


        #endregion


        #endregion
    }

    #endregion
}

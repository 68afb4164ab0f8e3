/*
 * Drives a fiscal printer over a Windows serial port using overlapped I/O: Start opens and
 * configures the port, each public command builds a framed request in _Writer, sends it, collects
 * the reply byte by byte into _Reader, and checks and splits it into data (_Parser) and six status
 * bytes (_Flags). All commands share these buffers, the sequence tag and the flags, so calls must
 * not overlap. Most commands follow the same order: clear _Flags, Writer, Reader, Parser, then
 * turn status bits into an Errors value. A null result means success; the Maps helpers translate
 * text between .NET characters and the device's single-byte codes.
 */
namespace Albeno.Pos.Configurator.Devices {
  using Albeno.Pos.Configurator.Formats;
  using Albeno.Pos.Configurator.UI.Forms;
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Runtime.InteropServices;
  using System.Threading;

internal class Fp150 : IFiscal {
    /// <summary>
    /// Number of data characters Parser copied into _Parser from the last valid reply; reset to
    /// zero at the start of every parse.
    /// </summary>
    private uint _Parse;
    /// <summary>
    /// Bytes collected by Reader for the current reply, including the closing 0x03.
    /// </summary>
    private uint _Read;
    /// <summary>
    /// Length of the frame currently built in _Writer; Reader resends exactly this many bytes on a
    /// NAK.
    /// </summary>
    private uint _Write;
    private Byte[] _Buffer = new Byte[1];
    private AutoResetEvent _EventRead = new AutoResetEvent(false);
    private AutoResetEvent _EventWrite = new AutoResetEvent(false);
    /// <summary>
    /// Six status bytes from the last valid reply; the public properties and error codes are read
    /// from these bits.
    /// </summary>
    private Byte[] _Flags = new Byte[6];
    private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
    private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
    /// <summary>
    /// Sized 198 so the largest reply Reader accepts (215 bytes) minus the 17 framing bytes fits
    /// exactly.
    /// </summary>
    private Char[] _Parser = new Char[198];
    private IntPtr _Port = IntPtr.Zero;
    private Byte[] _Reader = new Byte[215];
    /// <summary>
    /// Starts at 127 so the first Writer call wraps it to 32; tags then cycle through 32..127.
    /// </summary>
    private Byte _Tag = 127;
    private User _User = new User(4, String.Empty, "0000");
    /// <summary>
    /// 213 bytes covers the largest frame Writer allows (_Write up to 213).
    /// </summary>
    public Byte[] _Writer = new Byte[213];

    public Fp150() {
      // Each overlapped structure signals its own event, so Read and Write wait on separate
      // handles.
      _OverlappedRead[0].hEvent = _EventRead.Handle;
      _OverlappedWrite[0].hEvent = _EventWrite.Handle;
      // The single-byte read buffer, the frame buffer and both overlapped structures are handed to
      // Serials.Pin before any I/O uses them.
      Serials.Pin(_Buffer, _Writer, _OverlappedRead, _OverlappedWrite);
    } // ctor

    #region Methods

    // Private Methods

    private String Maps(String buffer) {
      // Converts device text into .NET characters: printable ASCII passes through, codes 192..216
      // and 224..248 shift up by 848 (192 becomes 1040), listed codes map one to one, and anything
      // else becomes '?'. A null or empty input yields an empty string.
      String result = String.Empty;
      if (buffer != null && buffer.Length > 0) {
        Int32 ascii = 0;
        foreach (Char chr in buffer) {
          ascii = chr;
          if (ascii >= 32 && ascii < 127) result += chr;
          else if (ascii >= 192 && ascii < 217 || ascii >= 224 && ascii < 249) result += (Char)(ascii + 848);
          else switch (ascii) {
            case 220: result += 'Ć'; break;
            case 252: result += 'ć'; break;
            case 218: result += 'Đ'; break;
            case 250: result += 'đ'; break;
            case 221: result += 'Č'; break;
            case 253: result += 'č'; break;
            case 222: result += 'Š'; break;
            case 254: result += 'š'; break;
            case 219: result += 'Ž'; break;
            case 251: result += 'ž'; break;
            case 128: result += 'Ђ'; break;
            case 163: result += 'Ј'; break;
            case 138: result += 'Љ'; break;
            case 140: result += 'Њ'; break;
            case 142: result += 'Ћ'; break;
            case 143: result += 'Џ'; break;
            case 144: result += 'ђ'; break;
            case 188: result += 'ј'; break;
            case 154: result += 'љ'; break;
            case 156: result += 'њ'; break;
            case 158: result += 'ћ'; break;
            case 159: result += 'џ'; break;
            default: result += '?'; break;
          } // switch
        } // foreach
      } // if
      return result;
    } // Maps

    /// <summary>
    /// Reverse of the one-argument Maps: codes 1040..1064 and 1072..1096 shift down by 848 (1040
    /// becomes 192), listed characters map to single-byte codes, others become '?'. When point is
    /// set, commas turn into periods first, so the text cannot add a field to the comma-separated
    /// command it is placed in.
    /// </summary>
    private String Maps(String buffer, Int32 length, Boolean point) {
      String result = String.Empty;
      if (buffer != null) {
        if (point) buffer = buffer.Replace(",", ".");
        if (buffer.Length > 0) {
          Int32 ascii = 0;
          foreach (Char chr in buffer) {
            ascii = chr;
            if (ascii >= 32 && ascii < 127) result += chr;
            else if (ascii >= 1040 && ascii < 1065 || ascii >= 1072 && ascii < 1097) result += (Char)(ascii - 848);
            else switch (ascii) {
              case 262: result += 'Ü'; break;
              case 263: result += 'ü'; break;
              case 268: result += 'Ý'; break;
              case 269: result += 'ý'; break;
              case 270: result += '?'; break;
              case 271: result += '?'; break;
              case 272: result += 'Ú'; break;
              case 273: result += 'ú'; break;
              case 352: result += 'Þ'; break;
              case 353: result += 'þ'; break;
              case 381: result += 'Û'; break;
              case 382: result += 'û'; break;
              case 1026: result += '\u0080'; break;
              case 1032: result += '\u00a3'; break;
              case 1033: result += '\u008a'; break;
              case 1034: result += '\u008c'; break;
              case 1035: result += '\u008e'; break;
              case 1039: result += '\u008f'; break;
              case 1106: result += '\u0090'; break;
              case 1112: result += '\u00bc'; break;
              case 1113: result += '\u009a'; break;
              case 1114: result += '\u009c'; break;
              case 1115: result += '\u009e'; break;
              case 1119: result += '\u009f'; break;
              default: result += '?'; break;
            } // switch
          } // foreach
          // The cut happens after mapping; a length of zero or less means no limit.
          if (length > 0 && result.Length > length) result = result.Substring(0, length);
        } // if
      } // if
      return result;
    } // Maps

    /// <summary>
    /// Same shift as the three-argument Maps, but several listed characters map to plain ASCII
    /// letters instead, and there is no comma replacement.
    /// </summary>
    private String Maps2(String buffer, Int32 length) {
      String result = String.Empty;
      if (buffer != null && buffer.Length > 0) {
        Int32 ascii = 0;
        foreach (Char chr in buffer) {
          ascii = chr;
          if (ascii >= 32 && ascii < 127) result += chr;
          else if (ascii >= 1040 && ascii < 1065 || ascii >= 1072 && ascii < 1097) result += (Char)(ascii - 848);
          else switch (ascii) {
            case 262: result += 'C'; break;
            case 263: result += 'c'; break;
            case 268: result += 'C'; break;
            case 269: result += 'c'; break;
            case 270: result += '?'; break;
            case 271: result += '?'; break;
            case 272: result += 'D'; break;
            case 273: result += 'd'; break;
            case 352: result += 'S'; break;
            case 353: result += 's'; break;
            case 381: result += 'Z'; break;
            case 382: result += 'z'; break;
            case 1026: result += '\u0080'; break;
            case 1032: result += '\u00a3'; break;
            case 1033: result += '\u008a'; break;
            case 1034: result += '\u008c'; break;
            case 1035: result += '\u008e'; break;
            case 1039: result += '\u008f'; break;
            case 1106: result += '\u0090'; break;
            case 1112: result += '\u00bc'; break;
            case 1113: result += '\u009a'; break;
            case 1114: result += '\u009c'; break;
            case 1115: result += '\u009e'; break;
            case 1119: result += '\u009f'; break;
            default: result += '?'; break;
          } // switch
        } // foreach
        if (length > 0 && result.Length > length) result = result.Substring(0, length);
      } // if
      return result;
    } // Maps2

    /// <summary>
    /// Accepts a reply only if it is longer than 16 bytes, starts with 0x01, echoes the request's
    /// tag and command bytes, and has 0x04, 0x05 and 0x03 at fixed distances from the end. The
    /// layout is 4 header bytes, data, 0x04, 6 status bytes, 0x05, 4 check bytes and 0x03. A
    /// 17-byte reply therefore carries no data, and a 30-byte one carries 13 characters.
    /// </summary>
    private Boolean Parser() {
      _Parse = 0;
      if (_Read > 16 && _Reader[0] == 1 && _Reader[2] == _Writer[2] && _Reader[3] == _Writer[3] && _Reader[_Read - 13] == 4 && _Reader[_Read - 6] == 5 && _Reader[_Read - 1] == 3) {
        // The status bytes sit between the 0x04 and 0x05 markers, starting 12 bytes before the
        // end.
        Array.Copy(_Reader, _Read - 12, _Flags, 0, 6);
        _Parse = _Read - 17;
        if (_Parse > 0) Array.Copy(_Reader, 4, _Parser, 0, _Parse);
        return true;
      } // if
      return false;
    } // Parser

    /// <summary>
    /// Reads one byte into _Buffer. If the read is pending, it waits up to wait milliseconds,
    /// cancels the I/O on timeout, and then takes the result without blocking. It returns true only
    /// when exactly one byte arrived.
    /// </summary>
    private Boolean Read(Int32 wait) {
      UInt32 read = 0;
      if (Serials.ReadFile(_Port, _Buffer, 1, ref read, ref _OverlappedRead[0])) return (read == 1);
      Int32 error = Marshal.GetLastWin32Error();
      if (error == Serials.ERROR_IO_PENDING) {
        if (!_EventRead.WaitOne(wait, false)) Serials.CancelIo(_Port);
        Serials.GetOverlappedResult(_Port, ref _OverlappedRead[0], ref read, false);
        return (read == 1);
      } // if
      return false;
    } // Read

    /// <summary>
    /// Collects one reply frame, allowing up to 11 seconds per byte. A 0x03 ends the frame and is
    /// stored. Byte 21 makes it resend the whole _Writer frame and restart collection, failing on
    /// the third one. Byte 22 is dropped. More than 214 stored bytes without a 0x03 gives false,
    /// which keeps _Reader (215 bytes) from overflowing.
    /// </summary>
    private Boolean Reader() {
      Byte nack = 0;
      _Read = 0;
      while (true) {
        if (!Read(11000)) return false;
        switch (_Buffer[0]) {
          case 3: _Reader[_Read ++] = 3; return true;
          case 21: nack ++; if (nack < 3 && Write(11000)) {
              _Read = 0;
              continue;
            } // if
            else return false;
          case 22: continue;
          default: _Reader[_Read ++] = _Buffer[0];
            break;
        } // switch
        if (_Read > 214) break;
      }// while
      return false;
    } // Reader

    /// <summary>
    /// Maps the listed character codes to tariff numbers 1..9; any other character gives 0.
    /// </summary>
    private Byte Tariffs(Char tariff) {
      switch ((Int32)tariff) { // Ansi
        case 192: return 0x01;
        case 195: return 0x02;
        case 196: return 0x03;
        case 128: return 0x04;
        case 197: return 0x05;
        case 198: return 0x06;
        case 200: return 0x07;
        case 163: return 0x08;
        case 202: return 0x09;
        default: return 0x00;
      } // switch
    } // Tariffs

    /// <summary>
    /// Inverse of Tariffs(Char): tariff numbers 1..9 map back to the same character codes, and
    /// anything else gives '\0'.
    /// </summary>
    private Char Tariffs(Byte tariff) {
      switch (tariff) {
        case 0x01: return 'À';
        case 0x02: return 'Ã';
        case 0x03: return 'Ä';
        case 0x04: return '\u0080';
        case 0x05: return 'Å';
        case 0x06: return 'Æ';
        case 0x07: return 'È';
        case 0x08: return '\u00a3';
        case 0x09: return 'Ê';
        default: return '\0';
      } // switch
    } // Tariffs

    /// <summary>
    /// Sends the first _Write bytes of _Writer. If the write is pending, it waits up to wait
    /// milliseconds and then reads the result without blocking. It succeeds only if every byte was
    /// written.
    /// </summary>
    private Boolean Write(Int32 wait) {
      UInt32 write = 0;
      if (Serials.WriteFile(_Port, _Writer, _Write, ref write, ref _OverlappedWrite[0])) return (write == _Write);
      Int32 error = Marshal.GetLastWin32Error();
      if (error == Serials.ERROR_IO_PENDING) {
        _EventWrite.WaitOne(wait, false);
        Serials.GetOverlappedResult(_Port, ref _OverlappedWrite[0], ref write, false);
        return (write == _Write);
      } // if
      return false;
    } // Write

    /// <summary>
    /// Builds the request frame: 0x01, a length byte, the tag, the command id, the content bytes,
    /// 0x05, four check characters and 0x03. Content characters are truncated to one byte each, so
    /// they must already be mapped by Maps. With empty content, _Write is 10 and the length byte is
    /// 10 - 6 + 0x20 = 0x24.
    /// </summary>
    private Boolean Writer(Byte id, String content) {
      Char[] cont = content.ToCharArray();
      _Write = (UInt32)(10 + cont.Length);
      // Frames of 214 bytes or more would overrun _Writer, so content is limited to 203
      // characters.
      if (_Write < 214) {
        _Tag ++;
        if (_Tag > 127) _Tag = 32;
        Byte len = (Byte)(_Write - 6 + 0x20);
        // The check value is the plain sum of the length byte, tag, id, the 0x05 marker and every
        // content byte.
        UInt32 crc = (UInt32)len + _Tag + id + 5;
        _Writer[0] = 0x01;
        _Writer[1] = len;
        _Writer[2] = _Tag;
        _Writer[3] = id;
        _Writer[_Write - 6] = 0x05;
        _Writer[_Write - 1] = 0x03;
        for (var i = 0; i < cont.Length; i ++) {
          len = (Byte)(cont[i]);
          _Writer[i+4] = len;
          crc += len;
        } // for
        // Each hex digit is sent as 0x30 plus its value: digits '0'..'9' stay as they are, and
        // letters drop by 7, so 'A' (65) becomes 58, which is 0x30 + 10.
        Char[] tags = crc.ToString("X4").ToCharArray();
        Int32 pos = 0;
        foreach (Char chr in tags) {
          len = (Byte)chr;
          if (Char.IsLetter(chr)) len -= 7;
          _Writer[_Write - 5 + pos ++] = len;
        } // foreach
        return Write(11000);
      } // if
      return false;
    } // Writer

    // Public Methods

    public Errors SetBytes(Byte[] bytes) {
      return null;
    } // SetBytes

    public Errors SetTime() {
      return null;
    } // SetTime

    public Errors Time(ref DateTime date) {
      return null;
    } // Time

    public Errors Detects(Fiscals.Detects detects) {
      // Asks the device for two answers in turn. The first 10 data characters of command 0x63
      // become Owner. In the comma-separated reply to 0x5a, the first 6 characters of field 0
      // become Version and field 4 becomes Serial. The version is then checked by Fiscals.Version.
      if (_Port == IntPtr.Zero || detects == null) return new Errors(0);
      Int32 index = 0;
      for (index = 0; index < 6; index ++) _Flags[index] = 0;
      if (!Writer(0x63, String.Empty)) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      String answer;
      String[] buffer;
      if (_Parse > 9) {
        detects.Owner = Maps(new String(_Parser, 0, 10));
        for (index = 0; index < 6; index ++) _Flags[index] = 0;
        if (!Writer(0x5a, String.Empty)) return new Errors(25);
        if (!Reader()) return new Errors(27);
        if (!Parser()) return new Errors(25);
        if (_Parse > 0) {
          try {
            answer = new String(_Parser, 0, (Int32)_Parse);
            buffer = answer.Split(',');
            detects.Version = buffer[0].Substring(0, 6);
            detects.Serial = Maps(buffer[4]);
            return Fiscals.Version(detects.Version, 1.5m, "SR") ? null : new Errors(28);
          }
          catch { return new Errors(25); }
        } // if
      } // if
      // Reached when a reply has too little data; the error code is chosen from status bit 0x01 of
      // the third flag byte.
      return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
    } // Detects

    public Errors Document() {
      if (_Port == IntPtr.Zero) return new Errors(0);
      for (Int32 index = 0; index < 6; index ++) _Flags[index] = 0;
      if (!Writer(0x27, String.Empty)) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      // Bit 0x20 of the first status byte marks a failed command; the third byte's bit 0x01 then
      // chooses between codes 30 and 31.
      if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
      return null;
    } // Document

    public Errors Document(String buffer) {
      if (_Port == IntPtr.Zero) return new Errors(0);
      for (Int32 index = 0; index < 6; index ++) _Flags[index] = 0;
      // Each text line is mapped and cut to 30 characters; a null line is sent as empty content.
      if (!Writer(0x2a, buffer == null ? String.Empty : Maps(buffer, 30, false))) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
      return null;
    } // Document

    public Errors Document(Fiscals.Opens opens) {
      if (_Port == IntPtr.Zero) return new Errors(0);
      for (Int32 index = 0; index < 6; index ++) _Flags[index] = 0;
      if (!Writer(0x26, String.Empty)) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      // The reply must be exactly four ASCII digits: "0042" gives 0*1000 + 0*100 + 4*10 + 2 = 42.
      if (_Parse == 4) {
        if (opens != null) opens.All = (_Parser[0] - 48) * 1000 + (_Parser[1] - 48) * 100 + (_Parser[2] - 48) * 10 + (_Parser[3] - 48);
        return null;
      } // if
      return new Errors((_Flags[2] & 0x01) != 0 ? 8 : 10);
    } // Document

    /// <summary>
    /// Runs a whole document: command 0x26, then one 0x2a per line, then 0x27, stopping at the
    /// first error. An empty or null collection fails with error 0 before anything is sent.
    /// </summary>
    public Errors Document(Fiscals.Opens opens, StringCollection buffer) {
      if (buffer == null || buffer.Count == 0) return new Errors(0);
      Errors errors;
      if ((errors = Document(opens)) != null) return errors;
      for (var i = 0; i < buffer.Count; i ++) if ((errors = Document(buffer[i])) != null) return errors;
      return Document();
    } // Document

    public Errors Record(Int32 ptr) {
      if (_Port == IntPtr.Zero) return new Errors(0);
      for (Int32 index = 0; index < 6; index ++) _Flags[index] = 0;
      // The position is sent in decimal after the letter "D".
      if (!Writer(0x6b, "D" + ptr.ToString())) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
      return null;
    } // Record

    public Errors Record(Int32 start, Int32 end) {
      return new Errors(222);
    } // Record

    public Errors Record(Fiscals.Record record, Boolean names) {
      if (_Port == IntPtr.Zero || record == null || record.Name == null) return new Errors(0);
      Int32 index;
      for (index = 0; index < 6; index ++) _Flags[index] = 0;
      // The command is a letter, the tariff character, the position, the price in Digits.Neutral
      // format, and the name with commas replaced and cut to 32 characters; names selects
      // upper-case "P" over "p".
      if (!Writer(0x6b, (names ? "P" : "p") + Tariffs(record.Tariff) + record.Ptr.ToString() + "," + record.Price.ToString(Digits.Neutral) + "," + Maps(record.Name, 32, true))) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
      return null;
    } // Record

    public Errors Record(Fiscals.Record record) {
      if (_Port == IntPtr.Zero || record == null) return new Errors(0);
      Int32 index;
      for (index = 0; index < 6; index ++) _Flags[index] = 0;
      if (!Writer(0x6b, "F")) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      if (_Parse > 0) {
        // Replies that start with 'F' or 'N' are reported as error 23 before any field parsing.
        if (_Parser[0] == 'F' || _Parser[0] == 'N') return new Errors(23);
        try {
          String answer = new String(_Parser, 0, (Int32)_Parse);
          String[] buffer = answer.Split(',');
          // In the reply, field 1 is the position, field 2 starts with the tariff character, field
          // 3 is the price and field 5 is the name. A missing field or a number that will not
          // parse gives error 25.
          record.Ptr = Int32.Parse(buffer[1], Digits.Neutral);
          record.Name = Maps(buffer[5]);
          record.Price = Decimal.Parse(buffer[3], Digits.Neutral);
          record.Tariff = Tariffs(buffer[2][0]);
          return null;
        }
        catch { return new Errors(25); }
      }
      return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
    } // Record

    public Errors Record(Fiscals.Records records) {
      if (_Port == IntPtr.Zero || records == null) return new Errors(0);
      Int32 index;
      for (index = 0; index < 6; index ++) _Flags[index] = 0;
      if (!Writer(0x6b, "I")) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      if (_Parse > 0) {
        try {
          String answer = new String(_Parser, 0, (Int32)_Parse);
          String[] buffer = answer.Split(',');
          // Fields 0, 1 and 2 of the reply fill Name, Capacity and Count, in that order.
          records.Name = Int32.Parse(buffer[0], Digits.Neutral);
          records.Capacity = Int32.Parse(buffer[1], Digits.Neutral);
          records.Count = Int32.Parse(buffer[2], Digits.Neutral);
          return null;
        }
        catch { return new Errors(25); }
      } // if
      return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
    } // Record

    public Errors Record(ref List<Object> records, Byte id, String content) {
      return null;
    } // Record

    public Errors Report(Boolean all) {
      if (_Port == IntPtr.Zero) return new Errors(0);
      for (Int32 index = 0; index < 6; index ++) _Flags[index] = 0;
      // The single content character is "1" when all is set and "0" otherwise.
      if (!Writer(0x6f, all ? "1" : "0")) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
      return null;
    } // Report

    public Errors ReportX(Boolean partial) {
      if (_Port == IntPtr.Zero) return new Errors(0);
      for (Int32 index = 0; index < 6; index ++) _Flags[index] = 0;
      // ReportX and ReportZ share command 0x45 and differ only in content: "1" or "2" here, "0A"
      // for ReportZ.
      if (!Writer(0x45, partial ? "1" : "2")) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
      return null;
    } // ReportX

    public Errors ReportZ() {
      if (_Port == IntPtr.Zero) return new Errors(0);
      for (Int32 index = 0; index < 6; index ++) _Flags[index] = 0;
      if (!Writer(0x45, "0A")) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
      return null;
    } // ReportZ

    public Errors Start(Serials.Port port) {
      // If the port is already open, it is left as it is and error 20 is returned.
      if (!Started) {
        if (port == null || port.Ptr < 1 || port.Ptr > PortBindableItem.comPortMaxValue) return new Errors(0);
        // Opens the port exclusively (share mode 0) for overlapped I/O; a handle of -1 means the
        // open failed.
        _Port = Serials.CreateFile("\\\\.\\COM" + port.Ptr.ToString(), Serials.GENERIC_READ | Serials.GENERIC_WRITE, 0, IntPtr.Zero, Serials.OPEN_EXISTING, Serials.FILE_FLAG_OVERLAPPED, IntPtr.Zero);
        if (_Port.ToInt32() != -1) {
          Serials.SetupComm(_Port, 1024, 1024);
          Serials.DCB dcb = new Serials.DCB();
          dcb.DCBlength = (UInt32)Marshal.SizeOf(dcb);
          if (Serials.GetCommState(_Port, ref dcb)) {
            dcb.BaudRate = port.Baud;
            dcb.Parity = Serials.NOPARITY;
            dcb.ByteSize = 8;
            dcb.StopBits = Serials.ONESTOPBIT;
            // In the Win32 DCB bit field, this mask clears CTS and DSR output flow control, DTR
            // control, DSR sensitivity and RTS control, leaving the other flags unchanged.
            dcb.fBitFields &= 0xffffcf83;
            if (Serials.SetCommState(_Port, ref dcb)) {
              Serials.COMMTIMEOUTS comTime = new Serials.COMMTIMEOUTS();
              // Reads end after a 100 ms gap between bytes or after 10 s in total. Writes may take
              // 100 ms per byte plus 10 s.
              comTime.ReadIntervalTimeout = 100;
              comTime.ReadTotalTimeoutConstant = 10000;
              comTime.WriteTotalTimeoutMultiplier = 100;
              comTime.WriteTotalTimeoutConstant = 10000;
              if (Serials.SetCommTimeouts(_Port, ref comTime)) return null;
            }
          }
          // Any failed setup step closes the handle and resets _Port, so Started stays false.
          Serials.CloseHandle(_Port);
        }
        _Port = IntPtr.Zero;
      }
      return new Errors(20);
    } // Start

    public Errors Status() {
      if (_Port == IntPtr.Zero) return new Errors(0);
      for (Int32 index = 0; index < 6; index ++) _Flags[index] = 0;
      if (!Writer(0x4a, String.Empty)) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      if ((_Flags[0] & 0x20) != 0) return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
      return null;
    } // Status

    /// <summary>
    /// Closes the port only when it is open; calling it again does nothing.
    /// </summary>
    public void Stop() {
      if (Started) {
        Serials.CloseHandle(_Port);
        _Port = IntPtr.Zero;
      }
    } // Stop

    /// <summary>
    /// Reads the tariffs with command 0x53. Field 1 holds one '1' or '0' per tariff marking it
    /// used, and fields 2 onward hold the values. The loop runs over tariffs.Tariff.Length, so a
    /// reply with fewer fields or flags is reported as error 25.
    /// </summary>
    public Errors Tariffs(Fiscals.Tariffs tariffs) {
      if (_Port == IntPtr.Zero || tariffs == null) return new Errors(0);
      Int32 index;
      for (index = 0; index < 6; index ++) _Flags[index] = 0;
      if (!Writer(0x53, String.Empty)) return new Errors(25);
      if (!Reader()) return new Errors(27);
      if (!Parser()) return new Errors(25);
      if ((_Flags[0] & 0x20) == 0) {
        try {
          String answer = new String(_Parser, 0, (Int32)_Parse);
          String[] buffer = answer.Split(',');
          for (index = 0; index < tariffs.Tariff.Length; index ++) {
            tariffs.Used[index] = (buffer[1][index] == '1');
            tariffs.Tariff[index] = Decimal.Parse(buffer[index + 2], Digits.Neutral);
          }
          return null;
        } catch { return new Errors(25); }
      } else return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
    } // Tariffs

    #endregion Methods 

    #region Properties

    /// <summary>
    /// Each flag property reads a bit from the last valid reply. Commands clear _Flags first, so
    /// after a failed parse these all read false.
    /// </summary>
    public Boolean Bit3 {
      get { return (_Flags[0] & 0x08) != 0; }
    } // Bit3

    public Boolean Detect {
      get { return true; }
    } // Detect

    public Boolean Error {
      get { return (_Flags[0] & 0x20) != 0; }
    } // Error

    public Boolean ErrorModule {
      get { return (_Flags[4] & 0x20) != 0; }
    } // ErrorModule

    public Boolean Fiscalized {
      get { return (_Flags[5] & 0x08) != 0; }
    } // Fiscalized

    public Boolean HasDocument {
      get { return (_Flags[2] & 0x20) != 0; }
    } // HasDocument

    public Boolean HasReceipt {
      get { return (_Flags[2] & 0x08) != 0; }
    } // HasReceipt

    /// <summary>
    /// The port counts as started whenever a handle is held; Start and Stop are the only places
    /// that set it.
    /// </summary>
    public Boolean Started {
      get { return (_Port != IntPtr.Zero); }
    } // Started

    public User User {
      get { return _User; }
    } // User

    public Boolean NoSetup {
      get { return false; }
    } // NoSetup

    #endregion Properties 
} // Fp150

} // Albeno.Pos.Configurator.Devices

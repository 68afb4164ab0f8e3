/*
 * Drives a serial fiscal printer. Each public operation builds one or two command frames, sends
 * them, checks the reply, and copies reply fields onto the caller's objects. It returns null on
 * success or an Errors value on failure. Every command follows the same sequence: check Started,
 * zero the six status bytes in _Flags, let Writer build and send the frame in _Writer, let Reader
 * confirm a reply exists, then let Parser validate _Reader and fill _Parser and _Flags. Bit 0x20
 * of _Flags[0] marks a failed command, and ErrorOnCommand turns the status bytes into a specific
 * Errors. All steps share mutable buffers on the instance, so calls must not overlap, and Start
 * must have created the communicator before any command is accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Albeno.Pos.Formats;
using Albeno.Pos.UI;
using Serials = Albeno.Pos.Devices.Serials;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.UI.Forms;
using System.IO.Ports;
using Albeno.Commons.Binary;
using Albeno.Commons.Communication;
using System.Collections.Specialized;
using System.ComponentModel;
using Albeno.Commons.Threading;
using Albeno.Ixnenor.Cs300.Core;

namespace Albeno.Pos.Devices
{
  class FpFX1300mk : FiscalBase, IFiscal
  {
    /// <summary>
    /// Count of data characters in the last parsed reply, which is how much of _Parser is valid;
    /// Parser resets it to 0 before each check.
    /// </summary>
    uint _Parse;
    /// <summary>
    /// Length of the last reply frame as counted by Parser after 0x16 bytes are dropped.
    /// </summary>
    uint _Read;
    /// <summary>
    /// Length of the frame being sent: 10 framing bytes plus the content length.
    /// </summary>
    uint _Write;
    private bool useDiscount = false;
    private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;
    private readonly IItemAmountCalculator amountCalculator = new AppliedPriceItemAmountCalculator();
    /// <summary>
    /// These events' handles are given to the overlapped structures in the constructor.
    /// </summary>
    AutoResetEvent _EventRead = new AutoResetEvent(false);
    AutoResetEvent _EventWrite = new AutoResetEvent(false);
    /// <summary>
    /// Six status bytes copied from the last valid reply. They are cleared before every command, so
    /// HasDocument, HasReceipt and ErrorOnCommand only ever see the latest reply.
    /// </summary>
    byte[] _Flags = new byte[6] { 0, 0, 0, 0, 0, 0 };
    /// <summary>
    /// Serial communicator created by Start and dropped by Stop; Started depends on it being
    /// non-null.
    /// </summary>
    ICommunicator communicator;
    Serials.OVERLAPPED _OverlappedRead = new Serials.OVERLAPPED() { };
    Serials.OVERLAPPED _OverlappedWrite = new Serials.OVERLAPPED() { };
    /// <summary>
    /// Data characters of the last reply; only the first _Parse entries belong to it.
    /// </summary>
    char[] _Parser = new char[198];
    /// <summary>
    /// Raw reply bytes. Write replaces them with whatever Send returns, and Parser replaces them
    /// with a 215-byte copy that has 0x16 removed.
    /// </summary>
    byte[] _Reader = new byte[215];
    readonly int _ReadTimeout = 6000;
    /// <summary>
    /// Passed as the serial timeout in Start.
    /// </summary>
    readonly int _Timeout = 6000;
    /// <summary>
    /// Sequence byte placed in each frame. It starts at 0x7f, so the first increment in Writer
    /// wraps it to 32, and it then cycles through 32..127.
    /// </summary>
    byte _Tag = 0x7f;
    /// <summary>
    /// Default operator returned by the User property; SetOperatorName sends its Ptr and Password
    /// and then updates its Name.
    /// </summary>
    User _User = new User(0x00000004, string.Empty, "0004");
    /// <summary>
    /// Outgoing frame, rebuilt on every Writer call; Parser checks that the reply's command byte at
    /// index 3 matches this frame's.
    /// </summary>
    public byte[] _Writer = new byte[213];
    readonly int _WriteTimeout = 6000;
    #region Delimiter Specific Values
    /// <summary>
    /// Frame terminator. Start registers it as the message delimiter, which matches the final byte
    /// of every frame Writer builds and every reply Parser accepts.
    /// </summary>
    byte _Delimiter = 0x03;
    byte _DelimiterNAK = 0x15;
    byte _DelimiterSYN = 0x16;
    #endregion
    /// <summary>
    /// Width reported by PaperWidth; PrintNonFiscalText cuts each line to the same 30 characters.
    /// </summary>
    private int paperwidth = 30;
    #region additional info fields
    /// <summary>
    /// Extra payment text lines; RegisterPayment reads entries 0 and 2.
    /// </summary>
    IList<string> additionalInfoNonFiscalTextList = new List<string>();
    #endregion

    public FpFX1300mk()
        : base()
    {
      // Binds each overlapped structure to the wait handle of its auto-reset event.
      _OverlappedRead.hEvent = _EventRead.Handle;
      _OverlappedWrite.hEvent = _EventWrite.Handle;
    }

    /// <summary>
    /// Turns the status bytes of the last reply into an Errors, checking in fixed order: bit 0x01
    /// of _Flags[2] first, then _Flags[3] equal to 0xD2 (0x80 + 82), then a clear bit 0x20 in
    /// _Flags[3]. Only after those does FiscalErrorMK.ErrorOnFiscal look up _Flags[3]. Example:
    /// _Flags[2] = 0x00 and _Flags[3] = 0x15 gives Errors(31), because 0x15 &amp; 0x20 is 0.
    /// </summary>
    Errors ErrorOnCommand()
    {
      if ((_Flags[0x2] & 0x01) != 0x00)		// Buffer overflow
      {
        return new Errors(30);
      }
      if (_Flags[0x3] - 0x80 == 82)		// 24Hours buffer overflow
      {
        return new Errors(FiscalErrorMK.ERR_24HOURS_OFL_82);
      }
      if ((_Flags[0x3] & 0x20) == 0x00)
      {
        return new Errors(31);
      }
      return new Errors(FiscalErrorMK.ErrorOnFiscal(_Flags[0x3]));
    }

		/// <summary>
		/// Runs the closing report and fills result with the printer time and per-rate totals. It
		/// reads the three rates with command 0x61, then sends 0x45 with "1" and takes reply fields
		/// 1 to 3 as totals, matched to rates 1 to 3 by pointer. Parse failures in either reply are
		/// swallowed, so the method can return null with some rates missing from result.
		/// </summary>
		public Errors PrintZReportLogged(ReportZResultFiscal result)
		{
		    if (!this.Started)
		    {
		        return new Errors(0);
		    }
		    int index;
		    for (index = 0; index < 6; index++)
		    {
		        this._Flags[index] = 0;
		    }
		    // The Errors returned by Time is not used. date becomes the printer clock when the
		    // reply parses, and otherwise keeps the local time.
		    DateTime date = DateTime.Now;
		    this.Time(ref date);
		    ReportFiscalTaxRatesCollection reportTaxRatesCollection = new ReportFiscalTaxRatesCollection();
		    string buffer = string.Empty;
		    result.FiscalDateTime = date;
		    for (int i = 0; i < 6; i++)
		    {
		        this._Flags[i] = 0;
		    }
		    if (!this.Writer(0x61, buffer))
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
		    if ((this._Flags[0] & 0x20) == 0)
		    {
		        // Fields 0 to 2 of the 0x61 reply are the three rates. A shorter reply throws
		        // inside the try and leaves the collection only partly filled.
		        string[] split = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
		        try
		        {
		            reportTaxRatesCollection.Add(new ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(split[0]), 1));
		            reportTaxRatesCollection.Add(new ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(split[1]), 2));
		            reportTaxRatesCollection.Add(new ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(split[2]), 3));
		        }
		        catch
		        {
		        }
		    }
		    else
		    {
		        return this.ErrorOnCommand();
		    }
		    for (int i = 0; i < 6; i++)
		    {
		        this._Flags[i] = 0;
		    }
		    if (!this.Writer(0x45, "1"))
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
		        return new Errors(FiscalErrorMK.ErrorOnFiscal(this._Flags[3]));
		    }
		    if ((this._Flags[0] & 0x20) == 0)
		    {
		        // Totals start at field 1, and each is an integer count of hundredths, so "12345"
		        // becomes 123.45.
		        string[] totals = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
		        result.Total = 1;
		        try
		        {
		            reportTaxRatesCollection.UpdateValue(1, (decimal)Albeno.Pos.SCO.Converter.Convert2Long(totals[1]) / 100M);
		            reportTaxRatesCollection.UpdateValue(2, (decimal)Albeno.Pos.SCO.Converter.Convert2Long(totals[2]) / 100M);
		            reportTaxRatesCollection.UpdateValue(3, (decimal)Albeno.Pos.SCO.Converter.Convert2Long(totals[3]) / 100M);
		            result.TotalTaxRate1 = reportTaxRatesCollection.GetReportFiscalTaxRatesByPtr((byte)1);
		            result.TotalTaxRate2 = reportTaxRatesCollection.GetReportFiscalTaxRatesByPtr((byte)2);
		            result.TotalTaxRate3 = reportTaxRatesCollection.GetReportFiscalTaxRatesByPtr((byte)3);
		        }
		        catch
		        {
		        }
		        return null;
		    }
		    return this.ErrorOnCommand();
		}

    /// <summary>
    /// Queries with command 0x44 and stores the first comma-separated reply field as the free
    /// report space.
    /// </summary>
    public Errors RemainingZReport(ReportZResultFiscal result)
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int a = 0; a < 6; a++)
      {
        _Flags[a] = 0;
      }
      if (!Writer(0x44, string.Empty))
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
      if ((_Flags[0] & 0x20) == 0x00)
      {
        string[] buffer = new string(_Parser, 0, (int)_Parse).Split(new char[] { ',' });
        result.ReportsFreeSpace = Albeno.Pos.SCO.Converter.Convert2Int(buffer[0]);
        return null;
      }
      return ErrorOnCommand();
    }

    /// <summary>
    /// Decodes printer text into Unicode. Printable ASCII 32..126 passes through unchanged. Codes
    /// 192..216 and 224..248 get 848 added, so 193 becomes 1041 ('Б') and 216 becomes 1064 ('Ш'). A
    /// fixed set of other codes, including 218..222 and 250..254, become accented Latin or further
    /// Cyrillic letters. Anything else becomes '?', and null or empty input gives "".
    /// </summary>
    string Maps(string buffer)
    {
      string data = string.Empty;
      if (buffer != null && buffer.Length > 0)
      {
        int i = 0;
        foreach (char c in buffer)
        {
          i = (int)c;
          if (i >= 32 && i < 127)
          {
            data += c;
            continue;
          }
          if (i >= 192 && i < 217 || i >= 224 && i < 249)
          {
            data += (char)(i + 848);
            continue;
          }
          // Each case here is the inverse of a case in Maps(buffer, length, point); for example
          // 0xdd here gives 'Č', which the encoder turns back into 0xDD.
          switch (i)
          {
            case 0x80:
              data += 'Ђ';
              break;
            case 0xa3:
              data += 'Ј';
              break;
            case 0x8a:
              data += 'Љ';
              break;
            case 0x8c:
              data += 'Њ';
              break;
            case 0x8e:
              data += 'Ћ';
              break;
            case 0x8f:
              data += 'Џ';
              break;
            case 0x90:
              data += 'ђ';
              break;
            case 0xbc:
              data += 'ј';
              break;
            case 0x9a:
              data += 'љ';
              break;
            case 0x9c:
              data += 'њ';
              break;
            case 0x9e:
              data += 'ћ';
              break;
            case 0x9f:
              data += 'џ';
              break;
            case 0x81:
              data += 'Ѓ';
              break;
            case 0x8d:
              data += 'Ќ';
              break;
            case 0xbd:
              data += 'Ѕ';
              break;
            case 0xdc:
              data += 'Ć';
              break;
            case 0xfc:
              data += 'ć';
              break;
            case 0xda:
              data += 'Đ';
              break;
            case 0xfa:
              data += 'đ';
              break;
            case 0xdd:
              data += 'Č';
              break;
            case 0xfd:
              data += 'č';
              break;
            case 0xde:
              data += 'Š';
              break;
            case 0xfe:
              data += 'š';
              break;
            case 0xdb:
              data += 'Ž';
              break;
            case 0xfb:
              data += 'ž';
              break;
            default:
              data += '?';
              break;
          }
        }
      }
      return (data);
    }

    /// <summary>
    /// Encodes Unicode text into the printer's single-byte form, the inverse of Maps(string). Codes
    /// 1040..1064 and 1072..1096 lose 848, so 'Б' (1041) becomes 193. Accented Latin letters go to
    /// fixed codes, such as 'Č' to 0xDD, and other characters become '?'. When point is true,
    /// commas are replaced with dots before mapping, so the text adds no extra fields to
    /// comma-separated command content.
    /// </summary>
    string Maps(string buffer, int length, bool point)
    {
      string data = string.Empty;
      if (buffer != null)
      {
        if (point)
        {
          buffer = buffer.Replace(",", ".");
        }
        if (buffer.Length > 0)
        {
          int i = 0;
          foreach (char c in buffer)
          {
            i = (int)c;
            if (i >= 32 && i < 127)
            {
              data += c;
              continue;
            }
            if (i >= 1040 && i < 1065 || i >= 1072 && i < 1097) // cyrilic
            {
              data += (char)(i - 848);
              continue;
            }
            // Code points 1065..1071 and 1097..1103 fall outside the range above, so for example
            // 'Щ' (1065) ends here and becomes '?'.
            switch (i)
            {
              case 0x0106:
                data += 'Ü';
                break; // Ć
              case 0x0107:
                data += 'ü';
                break; // ć
              case 0x0110:
                data += 'Ú';
                break; // Đ
              case 0x0111:
                data += 'ú';
                break; // đ
              case 0x010c:
                data += 'Ý';
                break; // Č
              case 0x010d:
                data += 'ý';
                break; // č
              case 0x0160:
                data += 'Þ';
                break; // Š
              case 0x0161:
                data += 'þ';
                break; // š
              case 0x017d:
                data += 'Û';
                break; // Ž
              case 0x017e:
                data += 'û';
                break; // ž
              case 0x0402:
                data += '\x80';
                break;
              case 0x0408:
                data += '£';
                break;
              case 0x0409:
                data += '\x8A';
                break;
              case 0x040a:
                data += '\x8C';
                break;
              case 0x040b:
                data += '\x8E';
                break;
              case 0x040f:
                data += '\x8F';
                break;
              case 0x0452:
                data += '\x90';
                break;
              case 0x0458:
                data += '¼';
                break;
              case 0x0459:
                data += '\x9A';
                break;
              case 0x045a:
                data += '\x9C';
                break;
              case 0x045b:
                data += '\x9E';
                break;
              case 0x045f:
                data += '\x9F';
                break;
              case 0x0403:
                data += '\x81';
                break;
              case 0x040c:
                data += '\x8D';
                break;
              case 0x0405:
                data += '½';
                break;
              default:
                data += '?';
                break;
            }
          }
          // Every input character yields exactly one output character, so cutting after mapping
          // keeps the same count. A 25-character name with length 20 keeps its first 20
          // characters, and length 0 means no limit.
          if (length > 0 && data.Length > length)
          {
            data = data.Substring(0, length);
          }
        }
      }
      return (data);
    }

    /// <summary>
    /// Same encoding as Maps(buffer, length, false), except that accented Latin letters lose their
    /// accents ('Č' becomes 'C', 'đ' becomes 'd') instead of taking codes 0xDA..0xDE or 0xFA..0xFE.
    /// Display uses it. Commas are kept.
    /// </summary>
    string Maps2(string buffer, int length)
    {
      string data = string.Empty;
      if (buffer != null && buffer.Length > 0)
      {
        int i = 0;
        foreach (char c in buffer)
        {
          i = (int)c;
          if (i >= 32 && i < 127)
          {
            data += c;
            continue;
          }
          if (i >= 1040 && i < 1065 || i >= 1072 && i < 1097) // cyrilic
          {
            data += (char)(i - 848);
            continue;
          }
          switch (i)
          {
            case 0x0106:
              data += 'C';
              break; // Ć
            case 0x0107:
              data += 'c';
              break; // ć
            case 0x0110:
              data += 'D';
              break; // Đ
            case 0x0111:
              data += 'd';
              break; // đ
            case 0x010c:
              data += 'C';
              break; // Č
            case 0x010d:
              data += 'c';
              break; // č
            case 0x0160:
              data += 'S';
              break; // Š
            case 0x0161:
              data += 's';
              break; // š
            case 0x017d:
              data += 'Z';
              break; // Ž
            case 0x017e:
              data += 'z';
              break; // ž
            case 0x0402:
              data += '\x80';
              break;
            case 0x0408:
              data += '£';
              break;
            case 0x0409:
              data += '\x8A';
              break;
            case 0x040a:
              data += '\x8C';
              break;
            case 0x040b:
              data += '\x8E';
              break;
            case 0x040f:
              data += '\x8F';
              break;
            case 0x0452:
              data += '\x90';
              break;
            case 0x0458:
              data += '¼';
              break;
            case 0x0459:
              data += '\x9A';
              break;
            case 0x045a:
              data += '\x9C';
              break;
            case 0x045b:
              data += '\x9E';
              break;
            case 0x045f:
              data += '\x9F';
              break;
            case 0x0403:
              data += '\x81';
              break;
            case 0x040c:
              data += '\x8D';
              break;
            case 0x0405:
              data += '½';
              break;
            default:
              data += '?';
              break;
          }
        }
        if (length > 0 && data.Length > length)
        {
          data = data.Substring(0, length);
        }
      }
      return (data);
    }

    /// <summary>
    /// Validates the reply in _Reader and splits it. A reply is 0x01, length, sequence, command, n
    /// data bytes, 0x04, six status bytes, 0x05, four checksum bytes and 0x03, so its length is n +
    /// 17. On success the status bytes go to _Flags and the data to _Parser, with _Parse = n.
    /// Otherwise it returns false and _Flags keeps the zeros the caller set.
    /// </summary>
    bool Parser()
    {
      _Read = 0u;
      if (_Read < 215u)
      {
        // Every byte adds one except 0x15, which restarts the count at zero, and 0x16, which is
        // skipped, matching its removal in the next loop.
        foreach (byte b in _Reader)
        {
          if (b == 0x03)
          {
            _Read += 1;
          }
          else if (b == 0x15)
          {
            _Read = 0u;
          }
          else if (b != 0x16)
          {
            _Read += 1;
          }
        }
        // Copies every byte except 0x16 into a fresh 215-byte buffer, so the indexes checked below
        // line up with the count in _Read.
        byte[] list = new byte[215];
        int j = 0;
        foreach (byte b1 in _Reader)
        {
          if (b1 != 0x16)
          {
            list[j++] = b1;
          }
        }
        _Reader = list;
        _Parse = 0u;
        // Example: a reply with no data has _Read = 17. That puts 0x04 at index 4 (17 - 13),
        // status at 5..10, 0x05 at 11 (17 - 6), checksum at 12..15 and 0x03 at 16 (17 - 1), giving
        // _Parse = 0. With 5 data bytes every marker shifts by 5 and _Parse = 5.
        if (_Read > 16u && _Reader[0] == 0x01 && _Reader[3] == _Writer[3] && _Reader[_Read - 13] == 0x04 && _Reader[_Read - 6] == 0x05 && _Reader[_Read - 1] == 0x03)
        {
          System.Array.Copy(_Reader, _Read - 12, _Flags, 0, 6);
          _Parse = _Read - 17u;
          if (_Parse > 0)
          {
            System.Array.Copy(_Reader, 4, _Parser, 0, _Parse);
          }
          if (Albeno.Pos.Logger.Log.IsDebugEnabled)
            Albeno.Pos.Logger.Log.DebugFormat("Printer flags: {0}", ByteArrayHexFormatter.Format(_Flags));
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Sends _Writer through the communicator and stores the reply in _Reader. A timeout counts as
    /// a null reply, and the send is repeated. Whenever it returns, it returns true, so the false
    /// path in Writer comes only from content that is too long.
    /// </summary>
    bool Write()
    {
      _Reader = new byte[215];
      bool repeat;
      // Send is retried without limit for as long as it times out, so a printer that never
      // replies blocks here.
      do
      {
        try
        {
          _Reader = communicator.Send(this._Writer);
        }
        catch (CommunicationTimeout)
        {
          _Reader = null;
        }
        if (_Reader == null)
        {
          repeat = true;
        }
        else
        {
          repeat = false;
        }
      } while (repeat);

      return true;
    }

    /// <summary>
    /// Builds and sends the frame for command id. Layout: [0] = 0x01, [1] = length byte, [2] =
    /// sequence, [3] = id, content from [4], 0x05 at _Write-6, four checksum bytes at
    /// _Write-5.._Write-2, and 0x03 at _Write-1, with _Write = 10 + content length. Empty content
    /// gives _Write = 10: 0x05 at 4, checksum at 5..8, 0x03 at 9, and length byte 10 - 6 + 32 = 36.
    /// Content over 203 characters returns false before anything is sent.
    /// </summary>
    bool Writer(byte id, string content)
    {
      _Writer = new byte[213];
      char[] list = content.ToCharArray();
      _Write = (uint)(0x0000000a + list.Length);
      if (_Write < 214u)
      {
        // The sequence wraps from 127 back to 32, so the byte stays in 32..127.
        _Tag += 1;
        if (_Tag > 127)
        {
          _Tag = 32;
        }
        byte data = (byte)(_Write - 6 + 32);
        // The checksum is the sum of the length byte, the sequence, the id, the 0x05 marker and
        // every content byte added in the loop below.
        uint sum = (uint)data + _Tag + id + 5;
        _Writer[0] = 0x01;
        _Writer[1] = data;
        _Writer[2] = _Tag;
        _Writer[3] = id;
        _Writer[_Write - 6] = 0x05;
        _Writer[_Write - 1] = 0x03;
        int index;
        for (index = 0; index < list.Length; index += 1)
        {
          // Each char is cast to byte, so only its low 8 bits are sent; text should already be in
          // the single-byte form that Maps produces.
          data = (byte)list[index];
          _Writer[index + 4] = data;
          sum += data;
        }
        // The sum is written as four hex digits, each sent as 0x30 plus its value; letters A–F are
        // lowered by 7 to 0x3A–0x3F. Example: sum 0x01AB gives "01AB" and the bytes 0x30 0x31 0x3A
        // 0x3B.
        char[] chars = sum.ToString("X4").ToCharArray();
        for (int h = 0; h < 4; h++)
        {
          char c = chars[h];
          data = (byte)c;
          if (char.IsLetter(c))
          {
            data -= (byte)(0x41 - 58);
          }
          _Writer[_Write - 5 + h] = data;
        }
        return Write();
      }
      return false;
    }

    /// <summary>
    /// Reports whether a reply buffer exists. When _Reader is null, it allocates an empty one so
    /// later code has a buffer to scan, then returns false; callers turn that into Errors(27).
    /// </summary>
    bool Reader()
    {
      if (_Reader == null)
      {
        _Reader = new byte[215];
        return false;
      }
      return true;
    }

    /// <summary>
    /// Reverse of Tariffs(byte) for 1–8, plus 'Ê' for 9; any other character gives 0. The letters
    /// 'À'..'Ã' are chars 192..195, which Writer sends as those byte values and Maps(string) reads
    /// back as Cyrillic 'А'..'Г'.
    /// </summary>
    byte Tariffs(char tariff)
    {
      switch ((int)tariff)
      {
        case 'À':
          return 1;
        case 'Á':
          return 2;
        case 'Â':
          return 3;
        case 'Ã':
          return 4;
        case 'A':
          return 5;
        case 'B':
          return 6;
        case 'C':
          return 7;
        case 'D':
          return 8;
        case 'Ê':
          return 9;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Maps rate numbers 1–4 to Latin 'A'..'D'; any other number yields char 0, which is then
    /// placed into the item line as it is.
    /// </summary>
    char TariffsForeign(byte tariff)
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
      }
      return (char)0;
    }

    /// <summary>
    /// Maps rate numbers 1–4 to chars 192..195 and 5–8 to Latin 'A'..'D'; 9 and anything else give
    /// char 0. Item lines use this when the fiscal tag is "@" and TariffsForeign otherwise, so rate
    /// 1 sends byte 0xC0 in one case and 'A' in the other.
    /// </summary>
    char Tariffs(byte tariff)
    {
      switch (tariff)
      {
        case 1:
          return 'À';
        case 2:
          return 'Á';
        case 3:
          return 'Â';
        case 4:
          return 'Ã';
        case 5:
          return 'A';
        case 6:
          return 'B';
        case 7:
          return 'C';
        case 8:
          return 'D';
        case 9:
          return (char)0;
      }
      return (char)0;
    }

    public string ReceiptNoLabeler()
    {
      return string.Empty;
    }

    /// <summary>
    /// Returns Errors(222) on every call without sending a command.
    /// </summary>
    public Errors Cancel()
    {
      return new Errors(222);
    }

    /// <summary>
    /// Identifies the printer in two steps. Command 0x63 must return at least 10 data characters,
    /// and the first 10 are decoded as the owner. Command 0x5A then returns a comma list in which
    /// characters 4–9 of field 0 are the version and field 5 is the serial. The version is checked
    /// against 1.01 for "MK": null if accepted, Errors(28) if not. Errors(25) results if any of
    /// these steps throws.
    /// </summary>
    public Errors Detects(Albeno.Pos.Devices.Detects detects)
    {
      if (!Started || detects == null)
      {
        return new Errors(0);
      }
      for (int a = 0; a < 6; a++)
      {
        _Flags[a] = 0;
      }
      if (!Writer(0x63, string.Empty))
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
      // A first reply shorter than 10 characters, or an empty second reply, falls through to
      // ErrorOnCommand at the end.
      if (_Parse > 9)
      {
        detects.Owner = Maps(new string(_Parser, 0, 10));
        for (int a = 0; a < 6; a++)
        {
          _Flags[a] = 0;
        }
        if (!Writer(0x5A, string.Empty))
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
        if (_Parse > 0)
        {
          try
          {
            string buffer = new string(_Parser, 0, (int)_Parse);
            string[] list = buffer.Split(new char[] { ',' });
            detects.Version = list[0].Substring(4, 6);
            detects.Serial = Maps(list[5]);
            return Albeno.Pos.Devices.Fiscals.Version(detects.Version, new decimal(1.01), "MK") ? null : new Errors(28);
          }
          catch
          {
          }
          return new Errors(25);
        }
      }
      return ErrorOnCommand();
    }

    /// <summary>
    /// Sends command 70 with the amount text, or with empty content when amount is 0. It then reads
    /// fields 1–3 of the reply into Status, In and Out. A reply that fails to parse falls through
    /// to ErrorOnCommand; the status bit is not checked before parsing.
    /// </summary>
    public Errors Deposit(Albeno.Pos.Devices.Deposit deposit, decimal amount)
    {
      if (!Started || deposit == null)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        this._Flags[i] = 0;
      }
      string format = amount.ToString(Digits.Neutral);
      // The amount text is itself used as a format string with no arguments, so it must not
      // contain braces.
      string amountText = (amount == 0M) ? string.Empty : string.Format(format, new object[0]);
      if (!this.Writer(70, amountText))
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
      try
      {
        string buffer = new string(this._Parser, 0, (int)this._Parse);
        string[] fields = buffer.Split(new char[] { ',' });
        deposit.Status = decimal.Parse(fields[1], Digits.Neutral);
        deposit.In = decimal.Parse(fields[2], Digits.Neutral);
        deposit.Out = decimal.Parse(fields[3], Digits.Neutral);
        return null;
      }
      catch
      {
      }
      return this.ErrorOnCommand();
    }

    /// <summary>
    /// Clears the display with command 0x21, then sends the text with 0x64 after Maps2 turns it
    /// into single-byte form of at most 40 characters. A null buffer sends empty text. Only the
    /// second reply's status bit is checked.
    /// </summary>
    public Errors Display(string buffer)
    {
      if (Logger.Log.IsInfoEnabled)
        Logger.Log.InfoFormat("Displaying text {0}", buffer);

      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      Logger.Log.Debug("Clearing display.");
      if (!Writer(0x21, string.Empty))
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
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      Logger.Log.Debug("Showing text.");
      if (!Writer(0x64, Maps2(buffer, 40)))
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
      if ((_Flags[0] & 0x20) != 0x00)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Sends 0x2d and returns null once a valid reply arrives, without inspecting the status bit.
    /// </summary>
    public Errors CutPaper()
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        this._Flags[i] = 0;
      }
      if (!this.Writer(0x2d, string.Empty))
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
      return null;
    }

    /// <summary>
    /// Closes the non-fiscal receipt with 0x27 and checks the reply's status bit.
    /// </summary>
    public Errors CloseNonFiscalReceipt()
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      if (!Writer(0x27, string.Empty))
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
      if ((_Flags[0] & 0x20) != 0x00)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Prints one line with 0x2a, mapped and cut to 30 characters, the same width PaperWidth
    /// reports. A null line prints as empty.
    /// </summary>
    public Errors PrintNonFiscalText(string buffer)
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        this._Flags[i] = 0;
      }
      string data = (buffer == null) ? string.Empty : this.Maps(buffer, 30, false);
      if (!this.Writer(0x2a, data))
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
        return this.ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Opens with 0x26 and accepts only a reply of exactly 6 data characters. The first four are
    /// decimal digits read into opens.All, so "0042" followed by two more characters gives 42. Any
    /// other data length goes to ErrorOnCommand. opens may be null, in which case the count is
    /// dropped.
    /// </summary>
    public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      if (!Writer(0x26, string.Empty))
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
      if (_Parse == 6)
      {
        if (opens != null)
        {
          opens.All = ((_Parser[0] - 48) * 1000) + ((_Parser[1] - 48) * 100) + ((_Parser[2] - 48) * 10) + ((_Parser[3] - 48) * 1);
        }
        return null;
      }
      return ErrorOnCommand();
    }

    /// <summary>
    /// Opens a receipt, prints each line, then closes it. The first failing step's error is
    /// returned at once, so a failed line leaves the receipt open. A null or empty collection is
    /// rejected before anything is sent.
    /// </summary>
    public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
    {
      if (!Started || buffer == null || buffer.Count == 0)
      {
        return new Errors(0);
      }
      Errors result;
      if ((result = OpenNonFiscalReceipt(opens)) != null)
      {
        return result;
      }
      for (int i = 0; i < buffer.Count; i++)
      {
        if ((result = PrintNonFiscalText(buffer[i])) != null)
        {
          return result;
        }
      }
      return CloseNonFiscalReceipt();
    }

    /// <summary>
    /// Opens the drawer with 0x6A and checks the reply's status bit.
    /// </summary>
    public Errors Drawer()
    {
      Logger.Log.Info("Opening drawer.");
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      if (!Writer(0x6A, string.Empty))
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
      if ((_Flags[0] & 0x20) != 0x00)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Returns null without contacting the printer, as does Finish below.
    /// </summary>
    public Errors Duplicate()
    {
      return null;
    }

    public Errors Finish(ArrayList finish)
    {
      return null;
    }

    /// <summary>
    /// Sends 0x2B with content that starts with the line number. Numbers above 9 are rejected, so
    /// the number is always a single digit before the mapped text of at most 36 characters.
    /// </summary>
    public Errors Header(uint header, string buffer)
    {
      buffer = string.Format("");
      if (Logger.Log.IsInfoEnabled)
        Logger.Log.InfoFormat("Setting header/footer line {0} to {1}", header, buffer);

      if (!Started || header > 9)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      string data = header.ToString() + ((buffer == null) ? string.Empty : Maps(buffer, 36, false));
      if (!Writer(0x2B, data))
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
      if ((_Flags[0] & 0x20) !=  0x00)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Sends 0x35 with no content, the same command RegisterPayment uses with a payment line.
    /// </summary>
    public Errors RegisterCashPaymentTotal()
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        this._Flags[i] = 0;
      }
      if (!this.Writer(0x35, string.Empty))
      {
        return new Errors(0x19);
      }
      if (!this.Reader())
      {
        return new Errors(0x1b);
      }
      if (!this.Parser())
      {
        Logger.Log.DebugFormat(string.Format("RegisterCashPaymentTotal, flagsError: {0}", this._Flags), new object[0]);
        return new Errors(0x19);
      }
      if ((this._Flags[0] & 0x20) != 0)
      {
        return this.ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Returns Errors(31) on every call without a command; NoVoidItemOnFiscal is also true for this
    /// class.
    /// </summary>
    public Errors DeleteReceiptItem(bool last)
    {
      return new Errors(31);
    }

    /// <summary>
    /// Closes the receipt with 0x38 and reads two counters from the reply: characters 0–3 into All
    /// and 5–8 into Receipt, skipping the separator at 4.
    /// </summary>
    public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
    {
      Logger.Log.Info(opens.VoidReceipt ? "Closing fiscal receipt [void]." : "Closing fiscal receipt.");
      if (!Started || opens == null)
      {
        return new Errors(0);
      }
      for (int a = 0; a < 6; a++)
      {
        _Flags[a] = 0;
      }
      if (!Writer(0x38, string.Empty))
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
      if ((_Flags[0] & 0x20) != 0)
      {
        return ErrorOnCommand();
      }
      // Each char minus 48 is its digit value, so data "0012,0345" gives All 12 and Receipt 345.
      opens.All = ((_Parser[0] - 48) * 1000) + ((_Parser[1] - 48) * 100) + ((_Parser[2] - 48) * 10) + ((_Parser[3] - 48) * 1);
      opens.Receipt = ((_Parser[5] - 48) * 1000) + ((_Parser[6] - 48) * 100) + ((_Parser[7] - 48) * 10) + ((_Parser[8] - 48) * 1);
      return null;
    }

    /// <summary>
    /// Opens a sale receipt with 0x30 and the content "ptr,password,1"; counters are read as in
    /// CloseFiscalReceipt. A void receipt returns null at once without any command;
    /// OpenVoidFiscalReceipt opens those.
    /// </summary>
    public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
    {
      if (statistics.VoidReceipt)
        return null;
      Logger.Log.Info((statistics.VoidReceipt ? "Opening fiscal receipt [void]." : "Opening fiscal receipt."));

      if (!Started || statistics == null || user == null || user.Password == null)
      {
        return new Errors(0);
      }
      for (int a = 0; a < 6; a++)
      {
        _Flags[a] = 0;
      }
      if (!Writer(0x30, user.Ptr + "," + user.Password + ",1" + (statistics.VoidReceipt ? ",R" : string.Empty)))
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
      if ((_Flags[0] & 0x20) != 0)
      {
        return ErrorOnCommand();
      }
      statistics.All = ((_Parser[0] - 48) * 1000) + ((_Parser[1] - 48) * 100) + ((_Parser[2] - 48) * 10) + ((_Parser[3] - 48) * 1);
      statistics.Receipt = ((_Parser[5] - 48) * 1000) + ((_Parser[6] - 48) * 100) + ((_Parser[7] - 48) * 10) + ((_Parser[8] - 48) * 1);
      return null;
    }

    /// <summary>
    /// Sends 0x35 with content made of the voucher text, a line feed, the terminal text, a tab, the
    /// payment character and the amount. The payment character is the char whose code equals the
    /// numeric value of LocalModelConverter's result. Zero or negative amounts are rejected. With
    /// no extra text entries, the content is a line feed and a tab followed by the character and
    /// the amount.
    /// </summary>
    public Errors RegisterPayment(Payment payment, decimal amount)
    {
      if (Logger.Log.IsInfoEnabled)
        Logger.Log.InfoFormat("Registering payment {0}, amount = {1}", payment.Fiscal, amount);

      if (!Started || amount <= 0)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        this._Flags[i] = 0;
      }
      string voucherText = "";
      string terminalText = "";
      char ch = (char)LocalModelConverter(payment.Fiscal);
      string str3 = "";
      string tenderStr = amount.ToString(Digits.Neutral);
      char c = (char)10;
      char c2 = (char)9;

      // Index 2 is read only when the list has it; otherwise the terminal text is empty.
      if (additionalInfoNonFiscalTextList != null && additionalInfoNonFiscalTextList.Count > 0)
      {
        string voucherRecord = additionalInfoNonFiscalTextList[0];
        // Both texts are mapped with commas turned into dots and cut to 30 characters.
        voucherText = Maps(voucherRecord, 30, true);

        string terminalRecord = additionalInfoNonFiscalTextList.Count > 2 ? additionalInfoNonFiscalTextList[2] : string.Empty;
        terminalText = Maps(terminalRecord, 30, true);
      }
      // The assembled text is used as a format string with no arguments, so the texts must contain
      // no '{' or '}', or string.Format throws a FormatException.
      var content = string.Format(voucherText + c + terminalText + c2 + ch + str3 + tenderStr, new object[0]);
      if (!Writer(0x35, content))
      {
        return new Errors(0x19);
      }
      if (!Reader())
      {
        return new Errors(0x1b);
      }
      if (!Parser())
      {
        Albeno.Pos.Logger.Log.DebugFormat(string.Format("RegisterPayment, flagsError: {0}", this._Flags), new object[0]);
        return new Errors(0x19);
      }
      if ((_Flags[0] & 0x20) != 0)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Converts the POS payment type to the one the printer line expects: Card becomes Credit,
    /// Cheque becomes Card, and any other type becomes Cash.
    /// </summary>
    private PaymentType LocalModelConverter(PaymentType input)
    {
      if (input == PaymentType.Card)
      {
        return PaymentType.Credit;
      }
      else if (input == PaymentType.Cheque)
      {
        return PaymentType.Card;
      }
      else
        return PaymentType.Cash;
    }

    /// <summary>
    /// Sells one item with 0x34. The content is the item ID cut to 8 characters, a space, the name
    /// (trailing spaces trimmed, commas as dots, cut to 20), a tab, the rate character, '+' and the
    /// item's Price text. Example: ID "123", name "Hleb" and rate 2 with tag "@" give "123 Hleb", a
    /// tab, 'Á', '+' and the price.
    /// </summary>
    public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
    {
      if (Logger.Log.IsInfoEnabled)
       Logger.Log.InfoFormat("Registering receipt item PLU = {0}, price = {1}", tradeItem.Ptr , tradeItem.Price );

      string sign = "+";
      if (!Started || tradeItem == null)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      var content = string.Format(
        (tradeItem.IdItem.Length > 8 ? tradeItem.IdItem.Substring(0, 8) : tradeItem.IdItem)
        + " "
        + Maps(tradeItem.Name.TrimEnd(), 20, true)
        + (char) 9
          + (tradeItem.ItemTagFiscal == "@" ? this.Tariffs(tradeItem.Tariff) : TariffsForeign(tradeItem.Tariff))
          + sign
          + tradeItem.Price.ToString(Digits.Neutral)
          + (string.Empty), new object[0]
      );
      if (!Writer(0x34, content))
      {
        return new Errors(0x19);
      }
      if (!Reader())
      {
        return new Errors(0x1b);
      }
      if (!Parser())
      {
        Albeno.Pos.Logger.Log.DebugFormat(string.Format("RegisterReceiptItem, flagsError: {0}", this._Flags), new object[0]);
        return new Errors(0x19);
      }
      if ((_Flags[0] & 0x20) != 0)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// A negative quantity returns null with nothing sent. Otherwise this sends the same line as
    /// the single-item overload with '*' and the quantity text appended after the price.
    /// GetTradeItem in this class returns null without a command, so the call before sending does
    /// not change the line.
    /// </summary>
    public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
    {
      if (quantity < 0)
      {
        return null;
      }
      if (Logger.Log.IsInfoEnabled)
       Logger.Log.InfoFormat("Registering receipt item PLU = {0}, price = {1}", tradeItem.Ptr , tradeItem.Price );

      TradeItem item = new TradeItem();
      GetTradeItem(item, tradeItem.Ptr);
      Logger.Log.DebugFormat("Trade item has been checked with the printer successfully. Proceeding with registering receipt item.");

      string sign = "+";
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      var content = string.Format(
        (tradeItem.IdItem.Length > 8 ? tradeItem.IdItem.Substring(0, 8) : tradeItem.IdItem)
        + " "
        + Maps(tradeItem.Name.TrimEnd(), 20, true)
        + (char) 9
          + (tradeItem.ItemTagFiscal == "@" ? this.Tariffs(tradeItem.Tariff) : TariffsForeign(tradeItem.Tariff))
          + sign
          + tradeItem.Price.ToString(Digits.Neutral)
          + "*" + quantity.ToString(Digits.Neutral), new object[0]
      );
      if (!Writer(0x34, content))
      {
        return new Errors(0x19);
      }
      if (!Reader())
      {
        return new Errors(0x1b);
      }
      if (!Parser())
      {
        Albeno.Pos.Logger.Log.DebugFormat(string.Format("RegisterReceiptItem, flagsError: {0}", this._Flags), new object[0]);
        return new Errors(0x19);
      }
      if ((_Flags[0] & 0x20) != 0)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Queries with 0x4C and "T". The reply fields are an open flag ('1' as the first char of field
    /// 0), a record count, an amount, and an optional tender that defaults to 0. Example: "1,3,120"
    /// gives Open true, Records 3, Amount 120 and Tender 0. A parse failure gives Errors(25); empty
    /// data goes to ErrorOnCommand.
    /// </summary>
    public Errors GetFiscalTransactionState(FiscalTransactionState state)
    {
      Logger.Log.Info("Getting fiscal transaction state.");

      if (!Started || state == null)
      {
        return new Errors(0);
      }
      for (int a = 0; a < 6; a++)
      {
        _Flags[a] = 0;
      }
      if (!Writer(0x4C, "T"))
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
      if (_Parse > 0)
      {
        try
        {
          string buffer = new string(_Parser, 0, (int)_Parse);
          string[] list = buffer.Split(new char[] { ',' });
          state.Open = list[0][0] == '1';
          state.Records = int.Parse(list[1]);
          state.Amount = decimal.Parse(list[2], Digits.Neutral);
          state.Tender = list.Length > 3 ? decimal.Parse(list[3], Digits.Neutral) : 0;
          return null;
        }
        catch
        {
        }
        return new Errors(25);
      }
      else
      {
        return ErrorOnCommand();
      }
    }

    /// <summary>
    /// These trade item calls, and UpdateTradeItem below, return null without sending a command.
    /// </summary>
    public Errors DeleteTradeItem(int ptr)
    {
      return null;
    }

    public Errors DeleteTradeItemAll()
    {
      return null;
    }

    public Errors GetTradeItem(TradeItem tradeItem, int ptr)
    {
      return null;
    }

    public Errors SetTradeItem(TradeItem tradeItem, bool names)
    {
      return null;
    }

    public Errors SetTradeItem(TradeItem tradeItem)
    {
      return null;
    }

    public Errors SetTradeItem(ref List<object> records, byte id, string content)
    {
      return null;
    }

    /// <summary>
    /// Compares the caller's item with what GetTradeItem returns. In this class GetTradeItem
    /// returns null and leaves newTradeItem as constructed, so the first branch runs. tariff
    /// receives newTradeItem.Tariff when the two differ, and a price difference leads to
    /// UpdateTradeItem. The branch on error code 23 stores the item through SetTradeItem instead.
    /// </summary>
    public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
    {
      if (Logger.Log.IsInfoEnabled)
        Logger.Log.InfoFormat("Checking trade item, ptr = {0}", tradeItem.Ptr);

      if (!Started || tradeItem == null)
      {
        return new Errors(0);
      }
      TradeItem newTradeItem = new TradeItem();
      Errors error = GetTradeItem(newTradeItem, tradeItem.Ptr);
      if (error == null)
      {
        if (tradeItem.Tariff != newTradeItem.Tariff)
        {
          tariff = newTradeItem.Tariff;
        }
        if (tradeItem.Price == newTradeItem.Price)
        {
          return null;
        }
        return UpdateTradeItem(tradeItem, tradeItem.Price);
      }
      if (error.Ptr == 23)
      {
        // non defined item: encoding
        return SetTradeItem(tradeItem, names);
      }
      return error;
    }

    public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
    {
      return null;
    }

    /// <summary>
    /// Queries with 0x6b and "I" and reads fields 0–2 as integers into Name, Capacity and Count. A
    /// short or non-numeric reply gives Errors(0x19); empty data goes to ErrorOnCommand.
    /// </summary>
    public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
    {
      if (!Started || tradeItems == null)
      {
        return new Errors(0);
      }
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
      if (this._Parse > 0)
      {
        try
        {
          string buffer = new string(this._Parser, 0, (int)this._Parse);
          string[] fields = buffer.Split(new char[] { ',' });
          tradeItems.Name = int.Parse(fields[0], Digits.Neutral);
          tradeItems.Capacity = int.Parse(fields[1], Digits.Neutral);
          tradeItems.Count = int.Parse(fields[2], Digits.Neutral);
          return null;
        }
        catch
        {
        }
        return new Errors(0x19);
      }
      return this.ErrorOnCommand();
    }

    /// <summary>
    /// Prints the diagnostic report with 0x47 and checks the reply's status bit.
    /// </summary>
    public Errors PrintDiagnosticReport()
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      if (!Writer(0x47, string.Empty))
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
      if ((_Flags[0] & 0x20) != 0)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Sends 0x6F with "1" for all items or "0" otherwise.
    /// </summary>
    public Errors PrintTradeItemsReport(bool all)
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int a = 0; a < 6; a++)
      {
        _Flags[a] = 0;
      }
      if (!Writer(0x6F, all ? "1" : "0"))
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
      if ((_Flags[0] & 0x20) != 0)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Rejects a start later than stop with Errors(40) before anything is sent. Otherwise it sends
    /// 0x4F with both dates as ddMMyy, six digits each, joined by a comma. The time of day is not
    /// sent.
    /// </summary>
    public Errors PrintPeriodicReport(DateTime start, DateTime stop)
    {
      if (!Started)
      {
        return new Errors(0);
      }
      if (start > stop)
      {
        return new Errors(40);
      }
      for (int a = 0; a < 6; a++)
      {
        _Flags[a] = 0;
      }
      if (!Writer(0x4F, start.ToString("ddMMyy") + "," + stop.ToString("ddMMyy")))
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
      if ((_Flags[0] & 0x20) != 0)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Uses the same command 0x45 as the Z reports, with "2" for partial and "3" otherwise.
    /// PrintZReport sends it empty, and PrintZReportLogged sends "1".
    /// </summary>
    public Errors PrintXReport(bool partial)
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int a = 0; a < 6; a++)
      {
        _Flags[a] = 0;
      }
      if (!Writer(0x45, partial ? "2" : "3"))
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
      if ((_Flags[0] & 0x20) != 0)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    public Errors PrintZReport()
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      if (!Writer(0x45, string.Empty))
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
      if ((_Flags[0] & 0x20) != 0x00)
      {
        return ErrorOnCommand();
      }
      return null;
    }

		/// <summary>
		/// Opens the serial link once. The port number must be 1..ComPortMaxValue, and the settings
		/// are 8 data bits, no parity, one stop bit, the port's baud rate and the 6000 ms timeout.
		/// A second call while started returns Errors(20) without touching the open link.
		/// </summary>
		public Errors Start(Serials.Port port)
		{
		    if (!Started)
		    {
		        if ((port == null) || ((port.PortNumber < 1) || (port.PortNumber > SerialPortCommunicatorUtil.ComPortMaxValue)))
		        {
		            return new Errors(0);
		        }
		        ISerialPortConfiguration serialPortConfiguration = new SerialPortConfiguration();
		        serialPortConfiguration.BaudRate = (int)port.BaudRate;
		        serialPortConfiguration.Name = string.Format("COM{0}", port.PortNumber);
		        serialPortConfiguration.Parity = Parity.None;
		        serialPortConfiguration.DataBits = 8;
		        serialPortConfiguration.StopBits = StopBits.One;
                serialPortConfiguration.Timeout = this._Timeout;

		        IBinaryMessageBuilder binaryMessageBuilder = new BinaryMessageBuilder();

		        byte[] delimiterBytes = new byte[] { _Delimiter };
		        // Replies end with 0x03, so the message builder splits incoming bytes at that
		        // delimiter.
		        binaryMessageBuilder.AddDelimiter(delimiterBytes);

		        communicator = new CommunicatorFactory().Create(serialPortConfiguration, binaryMessageBuilder);
		        // A failed Connect throws; the communicator is dropped so that Started stays false.
		        try
		        {
		            // If Connect throws, the communicator is disconnected and dropped, leaving
		            // Started false, and Errors(0) is returned.
		            communicator.Connect();
		        }
		        catch (CommunicationException)
		        {
		            communicator.Disconnect();
		            communicator = null;
		            return new Errors(0);
		        }
		        return null;
		    }
		    else
		    {
		        return new Errors(20);
		    }
		}

    /// <summary>
    /// Queries status with 0x4a; only the reply's status bit is checked, and its bytes stay in
    /// _Flags for HasDocument and HasReceipt.
    /// </summary>
    public Errors Status()
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      if (!Writer(0x4a, string.Empty))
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
      if ((_Flags[0] & 0x20) != 0x00)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Disconnects and drops the communicator so Started becomes false; it does nothing when not
    /// started.
    /// </summary>
    public void Stop()
    {
      if (Started)
      {
        communicator.Disconnect();
        communicator = null;
      }
    }

    #region Change this methods if you have programmable items
    /// <summary>
    /// Returns tradeItemFiscal unchanged; record is not read.
    /// </summary>
    public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
    {
      return tradeItemFiscal;
    }
    #endregion

    /// <summary>
    /// Reads rates with 0x61 and parses one reply field per slot of tariffs.Tariff. Each slot is
    /// marked used first and flipped back if its field is missing or not a number. Example: reply
    /// "20,10" with four slots fills slots 0–1 and marks 2–3 unused.
    /// </summary>
    public Errors Tariffs(Tariffs tariffs)
    {
      if (!Started || tariffs == null)
      {
        return new Errors(0);
      }
      for (int a = 0; a < 6; a++)
      {
        _Flags[a] = 0;
      }
      if (!Writer(0x61, string.Empty))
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
      if ((_Flags[0] & 0x20) != 0)
      {
        return ErrorOnCommand();
      }
      try
      {
        string buffer = new string(_Parser, 0, (int)_Parse);
        string[] list = buffer.Split(new char[] { ',' });
        for (int i = 0; i < tariffs.Tariff.Length; i++)
        {
          try
          {
            tariffs.Used[i] = true;
            tariffs.Tariff[i] = decimal.Parse(list[i], Digits.Neutral);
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
      }
      return new Errors(25);
    }

    /// <summary>
    /// Writes the PC clock with 0x3D as "dd-MM-yy HH:mm:ss", then reads it back with 0x3E. When the
    /// read-back has data, the method returns an Errors carrying a message with the printer's time,
    /// not null. Null comes only when the read-back is empty. Any exception, including malformed
    /// time text, gives Errors(25).
    /// </summary>
    public Errors SetTime()
    {
      try
      {
        if (!Started)
        {
          return new Errors(0);
        }
        for (int i = 0; i < 6; i++)
        {
          _Flags[i] = 0;
        }
        DateTime pc = DateTime.Now;
        string t = pc.ToString(@"dd-MM-yy HH:mm:ss");
        if (!Writer(0x3D, t))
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
        if (!Started)
        {
          return new Errors(0);
        }
        for (int i = 0; i < 6; i++)
        {
          _Flags[i] = 0;
        }
        if (!Writer(0x3E, string.Empty))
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
        if (_Parse > 0)
        {
          string buffer = new string(_Parser, 0, (int)_Parse);
          // Fixed positions: day at 0–1, month at 3–4, two-digit year at 6–7 taken as 2000 + yy,
          // hour at 9–10, minute at 12–13, and seconds at 15–16 when the text is longer than 16.
          DateTime fpc = new DateTime(2000 + int.Parse(buffer.Substring(6, 2)), int.Parse(buffer.Substring(3, 2)), int.Parse(buffer.Substring(0, 2)), int.Parse(buffer.Substring(9, 2)), int.Parse(buffer.Substring(12, 2)), buffer.Length > 16 ? int.Parse(buffer.Substring(15, 2)) : 0);
          return new Errors(Albeno.Pos.UI.Strings.List[761] + ": " + fpc.ToString());
        }
        return null;
      }
      catch
      {
        return new Errors(25);
      }
    }

    /// <summary>
    /// Sends 0x3C with "0" when back is true and "1" otherwise, then checks the status bit.
    /// </summary>
    public Errors Time(bool back)
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      if (!Writer(0x3C, back ? "0" : "1"))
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
      if ((_Flags[0] & 0x20) != 0x00)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Returns the raw time text from 0x3E without parsing; empty data goes to ErrorOnCommand.
    /// </summary>
    public Errors Time(ref string date)
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      if (!Writer(0x3E, string.Empty))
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
      if (_Parse > 0)
      {
        date = new string(_Parser, 0, (int)_Parse);
        return null;
      }
      return ErrorOnCommand();
    }

    /// <summary>
    /// Reads the printer time with 0x3E to the minute and compares it with the PC clock, also cut
    /// to the minute. If they differ, date already holds the printer time and an Errors carrying
    /// both times is returned. A malformed reply gives Errors(25) and leaves date unchanged.
    /// Example: printer 10:15 and PC 10:16:40 become 10:15 and 10:16, so they differ.
    /// </summary>
    public Errors Time(ref DateTime date)
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      if (!Writer(0x3E, string.Empty))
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
      if (_Parse > 0)
      {
        try
        {
          string buffer = new string(_Parser, 0, (int)_Parse);
          date = new DateTime(2000 + int.Parse(buffer.Substring(6, 2)), int.Parse(buffer.Substring(3, 2)), int.Parse(buffer.Substring(0, 2)), int.Parse(buffer.Substring(9, 2)), int.Parse(buffer.Substring(12, 2)), 0);
          DateTime pc = DateTime.Now;
          // Formatting and reparsing drops the seconds, and the two-digit year is rebuilt as 2000
          // + yy, the same way as the printer value.
          string t = pc.ToString(@"dd-MM-yy HH:mm");
          pc = new DateTime(2000 + int.Parse(t.Substring(6, 2)), int.Parse(t.Substring(3, 2)), int.Parse(t.Substring(0, 2)), int.Parse(t.Substring(9, 2)), int.Parse(t.Substring(12, 2)), 0);
          if (date != pc)
          {
            return new Errors(Albeno.Pos.UI.Strings.List[760] + "\n" + Albeno.Pos.UI.Strings.List[761] + ": " + date.ToString() + "\n" + Albeno.Pos.UI.Strings.List[762] + ": " + pc.ToString());
          }
          return null;
        }
        catch
        {
          return new Errors(25);
        }
      }
      return ErrorOnCommand();
    }

    /// <summary>
    /// Sends 0xAD with parameter as content. For "101" and "102", a valid reply is enough and the
    /// status bit is not checked.
    /// </summary>
    public Errors CheckServer(string parameter)
    {
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      if (!Writer(0xAD, parameter))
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
      if (parameter == "101" || parameter == "102")
      {
        return null;
      }
      if ((_Flags[0] & 0x20) != 0x00)
      {
        return ErrorOnCommand();
      }
      return null;
    }

    /// <summary>
    /// Sends 0x66 with "ptr,password,name", where the name is mapped with commas as dots and cut to
    /// 24 (0x18) characters. The status bit is not checked.
    /// </summary>
    public Errors SetOperatorName(string name)
    {
      if (!Started || name == null)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;

      if (!this.Writer(0x66, string.Format("{0},{1},{2}", this.User.Ptr, this.User.Password, this.Maps(name, 0x18, true))))
        return new Errors(0x19);

      if (!this.Reader())
        return new Errors(0x1b);

      if (!this.Parser())
        return new Errors(0x19);

      // The unmapped name is stored only after a valid reply.
      this.User.Name = name;
      return null;
    }

    /// <summary>
    /// Amount and price both come from the AppliedPriceItemAmountCalculator held in
    /// amountCalculator.
    /// </summary>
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

    public event CancelEventHandler LoopEvent;
    /// <summary>
    /// Raises LoopEvent only when a handler is attached; RaiseLoop returns false for this class.
    /// </summary>
    private void OnLoopEvent(CancelEventArgs e)
    {
      if (LoopEvent != null)
      {
        LoopEvent(this, e);
      }
    }

    public event CancelEventHandler WaitChanged;
    /// <summary>
    /// Raises WaitChanged only when a handler is attached; RaiseWait returns false for this class.
    /// </summary>
    private void OnWaitChanged(CancelEventArgs e)
    {
      if (WaitChanged != null)
      {
        WaitChanged(this, e);
      }
    }

    #region IFiscal Members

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
        return 5;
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
        return false;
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
        return false;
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
        return 375; 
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
        return false;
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
        return true;
      }
    }

    public bool Fiscalized
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Reads bit 0x20 of the third status byte of the last reply. Because commands clear _Flags
    /// first, a reply that failed to parse reads as false.
    /// </summary>
    public bool HasDocument
    {
      get
      {
        return !((_Flags[0x2] & 0x20) == 0x00);
      }
    }

    /// <summary>
    /// Reads bit 0x08 of the third status byte of the last reply; it is false after a failed parse
    /// for the same reason.
    /// </summary>
    public bool HasReceipt
    {
      get
      {
        return !((_Flags[0x2] & 0x08) == 0x00);
      }
    }

    public uint Line1
    {
      get
      {
        return 0x5;
      }
    }

    public uint Line2
    {
      get
      {
        return 0x9; 
      }
    }

    public uint LinePtr
    {
      get
      {
        return 0x3; 
      }
    }

    public uint LineUser
    {
      get
      {
        return 0x7; 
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
        return 8; 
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
    /// True only while a communicator exists and has a serial port; Start sets it and Stop clears
    /// it.
    /// </summary>
    public bool Started
    {
      get
      {
        return communicator != null && communicator.SerialPort != null;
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

    public User User
    {
      get
      {
        return _User;
      }
    }

    public bool ChangeablePrice
    {
      get { return true; }
    }

    public bool UseDiscount
    {
      get
      {
        return useDiscount;
      }
      set
      {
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
    /// Returns false for Card and true for every other payment type.
    /// </summary>
    public bool IsCashbackEnabled(PaymentType type)
    {
      bool ret;

      switch (type)
      {
        case PaymentType.Card:
        ret = false;
        break;

        default:
        ret = true;
        break;
      }

      return ret;
    }
		
    public bool RoundTotalOnPayment
    {
      get { return true; }
    }

    public bool NotCloseBillInstitutionOnFiscal
    {
      get { return true; }
    }

    public bool NoVoidItemOnFiscal
    {
      get { return true; }
    }

    /// <summary>
    /// Matches the 30-character cut used in PrintNonFiscalText.
    /// </summary>
    public override int PaperWidth
    {
      get { return this.paperwidth; }
    }

    public bool SetTimeSynchronizeWithPOS
    {
      get { return true; }
    }

    public bool FlagNonFiscalReceiptAllowed
    {
      get { return false; }
    }

    /// <summary>
    /// RegisterPayment reads entries 0 and 2 of this list and treats null or empty as no extra
    /// text.
    /// </summary>
    public IList<string> AdditionalInfoNonFiscalTextList
    {
      get { return additionalInfoNonFiscalTextList; }
      set { additionalInfoNonFiscalTextList = value; }
    }



    public bool OnLineFiscalization
    {
      get { return false; }
    }

    /// <summary>
    /// Opens a return receipt with 0x30, appending ",R" to "ptr,password,1"; counters are read as
    /// in CloseFiscalReceipt. If Writer rejects the content, it first calls CloseFiscalReceipt with
    /// a fresh statistics object and then returns Errors(25).
    /// </summary>
    public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
    {
      Logger.Log.Info("Opening fiscal receipt [void].");

      if (!Started || statistics == null || user == null || user.Password == null)
      {
        return new Errors(0);
      }
      for (int a = 0; a < 6; a++)
      {
        _Flags[a] = 0;
      }
      if (!Writer(0x30, user.Ptr + "," + user.Password + ",1" + ",R"))
      {
        ReceiptsStatistics receiptStatistics = new ReceiptsStatistics(false);
        CloseFiscalReceipt(receiptStatistics);
        return new Errors(25);
      }
      if (!Reader())
      {
        return new Errors(27);
      }
      if (!Parser())
      {
        Logger.Log.DebugFormat(string.Format("OpenVoidFiscalReceipt [open header], flagsError: {0}", this._Flags), new object[0]);
        return new Errors(25);
      }
      if ((_Flags[0] & 0x20) != 0)
      {
        return ErrorOnCommand();
      }
      statistics.All = ((_Parser[0] - 48) * 1000) + ((_Parser[1] - 48) * 100) + ((_Parser[2] - 48) * 10) + ((_Parser[3] - 48) * 1);
      statistics.Receipt = ((_Parser[5] - 48) * 1000) + ((_Parser[6] - 48) * 100) + ((_Parser[7] - 48) * 10) + ((_Parser[8] - 48) * 1);

      return null;
    }

    /// <summary>
    /// Registers a returned item with the same 0x34 command and line form as a sale. The line is
    /// the ID cut to 8, a space, the name mapped and cut to 20, a tab, the rate character from
    /// TariffFiscal, '+', PriceOff, '*' and Count.
    /// </summary>
    public Errors RegisterVoidReceiptItem(Back back)
    {
      char sign = '\t';
      string void_header1 = string.Empty, void_header2 = null;
      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      void_header1 = ((back.IdItem.Length > 8 ? back.IdItem.Substring(0, 8) : back.IdItem)
        + " "
        + Maps(back.Name.TrimEnd(), 20, true));
      // The rate character is chosen by ItemTagFiscal exactly as for sale items: Tariffs for "@",
      // TariffsForeign otherwise.
      void_header2 = ((back.ItemTagFiscal == "@" ? this.Tariffs((byte)back.TariffFiscal) : TariffsForeign((byte)back.TariffFiscal))
          + "+"
          + (back.PriceOff).ToString(Digits.Neutral)
          + "*" + (back.Count).ToString(Digits.Neutral));

      var content = string.Format(
        void_header1
        + sign
        + void_header2, new object[0]
      );

      if (Logger.Log.IsInfoEnabled)
        Logger.Log.InfoFormat("Registering receipt on backs (VOID) item id = {0}, price = {1}", back.Ptr, back.PriceOff);

      if (!Started)
      {
        return new Errors(0);
      }
      for (int i = 0; i < 6; i++)
      {
        _Flags[i] = 0;
      }
      if (!Writer(0x34, content))
      {
        return new Errors(25);
      }
      if (!Reader())
      {
        return new Errors(27);
      }
      if (!Parser())
      {
        Logger.Log.DebugFormat(string.Format("VoidFiscalReceiptOnBacks [Backs loop], flagsError: {0}", this._Flags), new object[0]);
        return new Errors(25);
      }
      if ((_Flags[0] & 0x20) != 0)
      {
        return ErrorOnCommand();
      }
      return null;
    }



    /// <summary>
    /// Returns null without sending a command.
    /// </summary>
    public Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters)
    {
      return null;
    }
    #endregion

    #region IFiscal Members


    public event OnMessageReceivedHandler OnMessageReceived;

    #endregion
  }
}

/*
 * Drives a fiscal printer over a Windows serial port with overlapped I/O and implements IFiscal on
 * top of FiscalBase. Start opens and configures the COM handle. Each command that talks to the
 * printer then checks that handle, zeroes the six status bytes in _Flags and runs the same
 * exchange: Writer frames the command id and content into _Writer and sends it, Reader collects
 * reply bytes into _Reader up to ETX and resends on NAK, and Parser checks the echo and copies
 * status into _Flags and data into _Parser. The command methods then read fields from _Parser or
 * judge bit 0x20 of _Flags[0]. Because these buffers and the sequence tag are shared instance
 * state, exchanges must run one at a time and each reply must be read before the next command
 * overwrites it. Text crosses the link through Maps, Maps2 and Tariffs, which translate between
 * Unicode and the printer's single-byte code.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;
using Albeno.Commons.Binary;
using Albeno.Pos.Formats;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
	/// <summary>
	/// An instance holds one port handle and one set of frame buffers. Start must succeed before
	/// any command sends anything, and Stop returns the instance to the state where every command
	/// answers CheckResult.None.
	/// </summary>
	internal class Fp700mk : FiscalBase, IFiscal
	{
		public Fp700mk()
			: base()
		{
			// Each overlapped structure is tied to its own event so Read and Write can wait on
			// _EventRead and _EventWrite with a timeout. This has to be in place before the first
			// I/O call.
			_OverlappedRead[0].hEvent = _EventRead.Handle;
			_OverlappedWrite[0].hEvent = _EventWrite.Handle;
			// The one-byte read buffer, the outgoing frame and both overlapped structures are
			// handed to Serials.Pin once, here, before any command uses them.
			Serials.Pin(_Buffer, _Writer, _OverlappedRead, _OverlappedWrite);
		}

		/// <summary>
		/// Fills a Z-report result from two exchanges. Command 97 supplies three tax rates, then
		/// command 69 with option "1" supplies the total and the three per-rate totals;
		/// PrintZReport sends that same command and option. Returns null whenever the second reply
		/// has no error bit, even if reading the per-rate totals failed.
		/// </summary>
		public Errors PrintZReportLogged(Albeno.Pos.UI.Forms.ReportZResultFiscal result)
		{
			// Without an open port the method returns CheckResult.None and sends nothing; every
			// printer command here begins with this guard.
			if (_Port == IntPtr.Zero)
			{
				return new Errors(CheckResult.None);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			DateTime dateTime = DateTime.Now;
			// Time(ref DateTime) overwrites dateTime with the printer clock when its reply parses,
			// so FiscalDateTime is the printer's time in that case and the PC time otherwise. Its
			// returned Errors, including a clock-mismatch message, does not stop the report.
			Time(ref dateTime);

			// Starts empty. The three rates are added only when the command 97 reply has no error
			// bit; otherwise the UpdateValue calls below run against an empty collection inside
			// the try.
			ReportFiscalTaxRatesCollection taxRatesCollection = new ReportFiscalTaxRatesCollection();

			string content = string.Empty;
			result.FiscalDateTime = dateTime;

			// Cleared again because Time has just left its own reply's status in _Flags.
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			// Command 97 goes out with empty content; the first three comma fields of its data are
			// read as the rates.
			if (!Writer((byte)97, content))
			{
				return new Errors(CheckResult.MessagingError);
			}
			if (!Reader())
			{
				return new Errors(CheckResult.MessagingErrorNoResponse);
			}
			if (!Parser())
			{
				return new Errors(CheckResult.MessagingError);
			}

			// Bit 0x20 of the first status byte marks a failed command; the rate fields are read
			// only when it is clear.
			if ((_Flags[0] & 32) == 0)
			{
				string[] taxRates = new String(_Parser, 0, 144).Split(new char[] { ',' });

				// The third argument, 1, 2 or 3, is the key later passed to UpdateValue and
				// GetReportFiscalTaxRatesByPtr for the same rate.
				taxRatesCollection.Add(new ReportFiscalTaxRates(0, SCO.Converter.Convert2Decimal(taxRates[0]), 1));
				taxRatesCollection.Add(new ReportFiscalTaxRates(0, SCO.Converter.Convert2Decimal(taxRates[1]), 2));
				taxRatesCollection.Add(new ReportFiscalTaxRates(0, SCO.Converter.Convert2Decimal(taxRates[2]), 3));
			}

			// Cleared so the check below reflects only command 69's reply.
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer((byte)69, "1"))
			{
				return new Errors(CheckResult.MessagingError);
			}
			if (!Reader())
			{
				return new Errors(CheckResult.MessagingErrorNoResponse);
			}
			if (!Parser())
			{
				return new Errors(CheckResult.MessagingError);
			}

			if ((_Flags[0] & 32) == 0)
			{
				string[] range = new string(_Parser, 0, 144).Split(',');

				// Field 1 holds the total in hundredths, so "12345" gives 123.45.
				result.Total = (decimal)SCO.Converter.Convert2Long(range[1]) / 100;

				// The per-rate updates sit in a try with an empty catch. A short reply or a
				// missing rate leaves those totals unset, and the method still returns null.
				try
				{
					// Fields 2–4 are the totals for rate keys 1–3, also in hundredths.
					taxRatesCollection.UpdateValue(1, (decimal)SCO.Converter.Convert2Long(range[2]) / 100);
					taxRatesCollection.UpdateValue(2, (decimal)SCO.Converter.Convert2Long(range[3]) / 100);
					taxRatesCollection.UpdateValue(3, (decimal)SCO.Converter.Convert2Long(range[4]) / 100);

					result.TotalTaxRate1 = taxRatesCollection.GetReportFiscalTaxRatesByPtr(1);
					result.TotalTaxRate2 = taxRatesCollection.GetReportFiscalTaxRatesByPtr(2);
					result.TotalTaxRate3 = taxRatesCollection.GetReportFiscalTaxRatesByPtr(3);

				}
				catch { }
				
				return null;
			}
			// With the error bit set, bit 0 of the third status byte chooses
			// WarningsFromFiscalPrinter over ErrorsFromFiscalPrinter. The commands here that judge
			// status all report printer-side failures this way.
			return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
		}

		/// <summary>
		/// Asks the printer for the remaining Z-report capacity with command 68 and empty content.
		/// The first comma field of the data is stored as ReportsFreeSpace.
		/// </summary>
		public Errors RemainingZReport(ReportZResultFiscal result)
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(CheckResult.None);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}

			if (!Writer((byte)68, string.Empty))
			{
				return new Errors(CheckResult.MessagingError);
			}
			if (!Reader())
			{
				return new Errors(CheckResult.MessagingErrorNoResponse);
			}
			if (!Parser())
			{
				return new Errors(CheckResult.MessagingError);
			}

			if ((_Flags[0] & 32) == 0)
			{
				string[] range = new String(_Parser, 0, 144).Split(new char[] { ',' });
				result.ReportsFreeSpace = SCO.Converter.Convert2Int(range[0]);
				return null;
			}

			return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
		}

		/// <summary>
		/// Turns the printer's single-byte text back into Unicode, reversing the table in
		/// Maps(string, int, bool). Printable ASCII 32–126 passes through. Codes 192–216 and
		/// 224–248 are raised by 0x350 (848), so 192 becomes 1040. Codes from 249 up become '?'
		/// unless the switch lists them. Control
		/// characters also become '?'. Null or empty input gives an empty string, and there is no
		/// length limit.
		/// </summary>
		private string Maps(string buffer)
		{
			string result = string.Empty;
			if ((buffer != null) && (buffer.Length > 0))
			{
				int Code = 0;
				foreach (char Char in buffer)
				{
					// Each char's code is taken as the printer byte it came from, because callers
					// pass strings cut from _Parser, which holds raw reply bytes.
					Code = (int)Char; 
                    if ((Code >= 32) && (Code < 127))
						result += Char; 
                    else
					{ 
                        if (((Code >= 192) && (Code < 217)) || ((Code >= 224) && (Code < 249)))
						result += (char)(Code + 0x350);
					else
					{ 
                        switch (Code)
						{ 
                            // Cyrillic letters outside the two shifted blocks are looked up one by
                            // one, for example 128 back to U+0402. Each case is the inverse of a
                            // case in Maps(string, int, bool).
                            case 128: 
                                result += '\x402'; 
                                break;
							case 163: 
                                result += '\x408'; 
                                break;
							case 138: 
                                result += '\x409'; 
                                break;
							case 140: 
                                result += '\x40A'; 
                                break;
							case 141: 
                                result += '\x40C'; 
                                break;
							case 142: 
                                result += '\x40B'; 
                                break;
							case 143: 
                                result += '\x40F'; 
                                break;
							case 144: 
                                result += '\x452'; 
                                break;
							case 188: 
                                result += '\x458'; 
                                break;
							case 154: 
                                result += '\x459'; 
                                break;
							case 156: 
                                result += '\x45A'; 
                                break;
							case 158: 
                                result += '\x45B'; 
                                break;
							case 159: 
                                result += '\x45F'; 
                                break;
							case 129: 
                                result += '\x403'; 
                                break;
							case 189: 
                                result += '\x405'; 
                                break;
							
							// Codes 218–222 and 250–254 lie in the gaps of the shifted ranges and
							// carry Latin letters with diacritics, for example 220 back to U+0106.
							// They mirror the 262–382 cases of Maps(string, int, bool).
							case 220: 
                                result += '\x106'; 
                                break;
							case 252: 
                                result += '\x107'; 
                                break;
							case 218: 
                                result += '\x110'; 
                                break;
							case 250: 
                                result += '\x111'; 
                                break;
							case 221: 
                                result += '\x10C'; 
                                break;
							case 253: 
                                result += '\x10D'; 
                                break;
							case 222: 
                                result += '\x160'; 
                                break;
							case 254: 
                                result += '\x161'; 
                                break;
							case 219: 
                                result += '\x17D'; 
                                break;
							case 251: 
                                result += '\x17E'; 
                                break;

							// Unlisted codes, such as 127 or 160, come out as '?'.
							default: 
                                result += '?'; 
                                break;
						} 
                    } 
                    } 
                } 
            } 
            return result; 
        }

        /// <summary>
        /// Converts Unicode text to the printer's single-byte code before it is framed, then cuts
        /// the result to length characters when length is positive; 0 or less means no limit. With
        /// point set, every comma first becomes a dot. Null input gives an empty string.
        /// </summary>
        private string Maps(string buffer, int length, bool point)
        {
            string result = string.Empty;
            if (buffer != null)
            {
                if (point)
                {
                    // The replacement keeps text from adding separators to comma-split content
                    // such as SetOperatorName's "ptr,password,name". It also turns a decimal
                    // comma, as in "1,5", into "1.5".
                    buffer = buffer.Replace(",", ".");
                }
                if (buffer.Length > 0)
                {
                    int Code = 0;
                    foreach (char Char in buffer)
                    {
                        Code = (int)Char;
                        // Printable ASCII passes unchanged. Writer later casts each char to a
                        // byte, so every output char has to stay below 256; each branch below
                        // produces such a char.
                        if ((Code >= 32) && (Code < 127))
                            result += Char;
                        else
                        {
                            // The main Cyrillic blocks shift down by 848: 1040 becomes 192 and
                            // 1072 becomes 224. Codes 1065–1071 and 1097–1103 fall outside both
                            // ranges and have no case below, so they come out as '?'.
                            if (((Code >= 1040) && (Code < 1065)) || ((Code >= 1072) && (Code < 1097)))
                                result += (char)(Code - 848);
                            else
                            {
                                switch (Code)
                                {
                                    // Latin letters with diacritics go to bytes in the gaps of the
                                    // Cyrillic block, for example 262 to 220; Maps(string) maps
                                    // them back.
                                    case 262:
                                        result += 'Ü';
                                        break;
                                    case 263:
                                        result += 'ü';
                                        break;
                                    case 272:
                                        result += 'Ú';
                                        break;
                                    case 273:
                                        result += 'ú';
                                        break;
                                    case 268:
                                        result += 'Ý';
                                        break;
                                    case 269:
                                        result += 'ý';
                                        break;
                                    case 352:
                                        result += 'Þ';
                                        break;
                                    case 353:
                                        result += 'þ';
                                        break;
                                    case 381:
                                        result += 'Û';
                                        break;
                                    case 382:
                                        result += 'û';
                                        break;
                                    // Other Cyrillic letters get their own bytes, for example 1026
                                    // to 128 and 1112 to 188.
                                    case 1026:
                                        result += '\x80';
                                        break;
                                    case 1027:
                                        result += '\x81';
                                        break;
                                    case 1029:
                                        result += '½';
                                        break;
                                    case 1032:
                                        result += '£';
                                        break;
                                    case 1033:
                                        result += '\x8A';
                                        break;
                                    case 1034:
                                        result += '\x8C';
                                        break;
                                    case 1035:
                                        result += '\x8E';
                                        break;
                                    case 1036:
                                        result += '\x8D';
                                        break;
                                    case 1039:
                                        result += '\x8F';
                                        break;
                                    case 1106:
                                        result += '\x90';
                                        break;
                                    case 1112:
                                        result += '¼';
                                        break;
                                    case 1113:
                                        result += '\x9A';
                                        break;
                                    case 1114:
                                        result += '\x9C';
                                        break;
                                    case 1115:
                                        result += '\x9E';
                                        break;
                                    case 1119:
                                        result += '\x9F';
                                        break;
                                    default:
                                        result += '?';
                                        break;
                                }
                            }
                        }
                    }
                    // Truncation counts converted characters, each of which is one byte on the
                    // wire. A 25-character name with length 20 keeps its first 20.
                    if ((length > 0) && (result.Length > length))
                    {
                        result = result.Substring(0, length);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the same conversion as Maps(string, int, bool), without the comma option, except
        /// that the ten Latin letters with diacritics fold to plain ASCII; 262 and 268 both become
        /// 'C'. Display uses it for the 40-character display line. Null or empty input returns an
        /// empty string before any truncation.
        /// </summary>
        private string Maps2(string buffer, int length)
        {
            string result = string.Empty;
            if ((buffer != null) && (buffer.Length > 0))
            {
                int Code = 0;
                foreach (char Char in buffer)
                {
                    Code = (int)Char;
                    if ((Code >= 32) && (Code < 127))
                        result += Char;
                    else
                    {
                        if (((Code >= 1040) && (Code < 1065)) || ((Code >= 1072) && (Code < 1097)))
                            result += (char)(Code - 848);
                        else
                        {
                            switch (Code)
                            {
                                case 262:
                                    result += 'C';
                                    break;
                                case 263:
                                    result += 'c';
                                    break;
                                case 272:
                                    result += 'D';
                                    break;
                                case 273:
                                    result += 'd';
                                    break;
                                case 268:
                                    result += 'C';
                                    break;
                                case 269:
                                    result += 'c';
                                    break;
                                case 352:
                                    result += 'S';
                                    break;
                                case 353:
                                    result += 's';
                                    break;
                                case 381:
                                    result += 'Z';
                                    break;
                                case 382:
                                    result += 'z';
                                    break;
                                case 1026:
                                    result += '\x80';
                                    break;
                                case 1027:
                                    result += '\x81';
                                    break;
                                case 1029:
                                    result += '½';
                                    break;
                                case 1032:
                                    result += '£';
                                    break;
                                case 1033:
                                    result += '\x8A';
                                    break;
                                case 1034:
                                    result += '\x8C';
                                    break;
                                case 1035:
                                    result += '\x8E';
                                    break;
                                case 1036:
                                    result += '\x8D';
                                    break;
                                case 1039:
                                    result += '\x8F';
                                    break;
                                case 1106:
                                    result += '\x90';
                                    break;
                                case 1112:
                                    result += '¼';
                                    break;
                                case 1113:
                                    result += '\x9A';
                                    break;
                                case 1114:
                                    result += '\x9C';
                                    break;
                                case 1115:
                                    result += '\x9E';
                                    break;
                                case 1119:
                                    result += '\x9F';
                                    break;
                                default:
                                    result += '?';
                                    break;
                            }
                        }
                    }
                }
                // As in Maps(string, int, bool), the cut happens after conversion. Display passes
                // 40, so longer text keeps its first 40 converted characters.
                if ((length > 0) && (result.Length > length))
                {
                    result = result.Substring(0, length);
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the reply in _Reader against the frame just sent. The reply needs more than 16
        /// bytes, a leading 1, the same tag and command bytes as _Writer[2] and _Writer[3], a 4 at
        /// _Read-13, a 5 at _Read-6 and ETX last. The six bytes after the 4 become _Flags, and
        /// everything between the four header bytes and the 4 becomes the data in _Parser.
        /// </summary>
        private bool Parser()
        {
            // _Parse is zeroed first. A rejected reply therefore sends callers that test _Parse >
            // 0 down their error path.
            _Parse = 0;
            if (((_Read > 16) && (_Reader[0] == 1)) && ((_Reader[2] == _Writer[2]) && (_Reader[3] == _Writer[3])) && ((_Reader[_Read - 13] == 4) && (_Reader[_Read - 6] == 5) && (_Reader[_Read - 1] == 3)))
            {
                Array.Copy(_Reader, _Read - 12, _Flags, 0L, 6L);
                // Seventeen bytes are framing: four header bytes, the separator, six status bytes,
                // the 5, four checksum bytes and ETX. Reader stops at 215 bytes, so _Parse is at
                // most 198, which is the size of _Parser.
                _Parse = _Read - 17;
                // A reply with no data is still valid; only _Flags is updated and _Parse stays 0.
                if (_Parse > 0)
                {
                    Array.Copy(_Reader, 4L, _Parser, 0L, _Parse);
                }
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Printer flags: {0}", ByteArrayHexFormatter.Format(_Flags));
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads exactly one byte into _Buffer[0] with overlapped I/O and returns whether it
        /// arrived within wait milliseconds.
        /// </summary>
        private bool Read(int wait)
        {
            uint Read = 0;
            // A read that completes at once returns directly, true only if one byte came back.
            if (Serials.ReadFile(_Port, _Buffer, 1, ref Read, ref _OverlappedRead[0]))
            {
                return (Read == 1);
            }
            
            int lastError = Marshal.GetLastWin32Error();
            // ERROR_IO_PENDING means the read was queued; any other error fails at once.
            if (lastError == Serials.ERROR_IO_PENDING)
            {
                // On timeout the pending read is cancelled. GetOverlappedResult, called without
                // waiting, then reports the final count, and Read == 1 decides the result.
                if (!_EventRead.WaitOne(wait, false)) Serials.CancelIo(_Port);
                Serials.GetOverlappedResult(_Port, ref _OverlappedRead[0], ref Read, false);
                return (Read == 1);
            }

            return false;
        }

        /// <summary>
        /// Collects one reply into _Reader byte by byte until ETX, giving each byte up to
        /// LONG_TIMEOUT (11 s). A NAK resends the unchanged frame in _Writer and restarts the
        /// reply, at most twice. SYN bytes are skipped without being stored, and because each byte
        /// restarts the wait, a printer that keeps sending SYN can hold the call open longer than
        /// 11 s.
        /// </summary>
        private bool Reader()
        {
            // Counts the NAKs received for this reply.
            byte EOT = 0;
            _Read = 0;
            while(true)
            { 
                if (!Read(LONG_TIMEOUT))
                    return false;

                switch (_Buffer[0])
                {
                    // ETX is stored so Parser can check it at _Read-1.
                    case ETX: 
                        _Reader[_Read++] = ETX;
                        return true;
                    
                    case NAK:
                        EOT++;
                        // EOT reaches 1 and then 2 on the first two NAKs, and each is followed by
                        // a resend; the third NAK makes it 3 and ends with false. A failed resend
                        // also ends with false.
                        if ((EOT < 3) && Write(LONG_TIMEOUT))
                        { 
                            // Bytes already collected are discarded so the retried reply starts at
                            // index 0.
                            _Read = 0; 
                            continue; 
                        }
                        return false;
                    
                    case SYN:
                        continue;
                    
                    default:
                        _Reader[_Read++] = _Buffer[0];
                        // After index 214 is stored, _Read is 215 and the read gives up. This
                        // keeps any ETX store at index 214 or lower, inside the 215-byte _Reader.
                        if (_Read > 214)
                            break;

                        continue;
                }
                
                // Reached only through the overflow break above.
                return false;
            }
        }

        /// <summary>
        /// Turns a tax group letter, as the printer sends it (a raw byte held in a char), into its
        /// number 1–9; unknown letters give 0. Each letter is the printer byte for a Cyrillic
        /// capital under Maps(string, int, bool), for example 'À' (192) for U+0410 and '£' (163)
        /// for U+0408.
        /// </summary>
        private byte Tariffs(char tariff)
        {
            switch (tariff)
            {
                case 'À':
                    return (byte)1;
                
                case 'Á':
                    return (byte)2;
                
                case 'Â':
                    return (byte)3;
                
                case 'Ã':
                    return (byte)4;
                
                case 'Å':
                    return (byte)5;
                
                case 'Æ':
                    return (byte)6;
                
                case 'È':
                    return (byte)7;
                
                case '£':
                    return (byte)8;
                
                case 'Ê':
                    return (byte)9;
            }
            return 0;
        }

        /// <summary>
        /// Inverse of Tariffs(char). Values 1–9 give the group byte and any other value gives '\0',
        /// which Writer then sends as byte 0.
        /// </summary>
        private char Tariffs(byte tariff)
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
        /// were written. When the write is pending it waits up to wait milliseconds on _EventWrite,
        /// then asks for the count without waiting, so a write not finished by then does not report
        /// the full count and the method returns false.
        /// </summary>
        private bool Write(int wait)
        {
            uint Written = 0;
            if (Serials.WriteFile(_Port, _Writer, _Write, ref Written, ref _OverlappedWrite[0]))
            {
                return (Written == _Write);
            }
            int lastError = Marshal.GetLastWin32Error();
            if (lastError == Serials.ERROR_IO_PENDING)
            {
                _EventWrite.WaitOne(wait, false);
                Serials.GetOverlappedResult(_Port, ref _OverlappedWrite[0], ref Written, false);
                return (Written == _Write);
            }
            return false;
        }

        /// <summary>
        /// Builds one frame in _Writer and sends it. For content of n chars, _Write is n + 10
        /// bytes: STX, length byte, tag, command id, the content, ENQ, four checksum digits and
        /// ETX. Content of 204 chars or more is refused with false before anything is sent.
        /// </summary>
        private bool Writer(byte id, string content)
        {
            // The content must already be in printer code, because each char is cast to a byte
            // below, keeping only its low 8 bits.
            char[] Buffer = content.ToCharArray();

            _Write = (uint)(10 + Buffer.Length);
            if (_Write < 214)
            {
                // The tag runs from 32 to 127 and wraps. _Tag starts at 127, so the first frame
                // carries 32, and Parser requires the reply to echo it.
                if (++_Tag > 127)
                    _Tag = 32;
                
                // The length byte is the frame length minus 6, offset by 32. Content "1" gives
                // _Write 11 and a length byte of 37.
                byte Value = (byte)(_Write - 6 + 32);

                // The checksum covers the length byte, the tag, the id, each content byte and the
                // ENQ (5) that is added here.
                uint Checksum = (uint)(Value + _Tag + id + 5u);
                
                _Writer[0] = STX;
                _Writer[1] = Value;
                _Writer[2] = _Tag;
				_Writer[3] = id;
				// ENQ and ETX positions follow from _Write. For _Write 11 they sit at indexes 5
				// and 10, with the checksum at 6–9.
				_Writer[_Write - 6] = ENQ;
				_Writer[_Write - 1] = ETX;
				int index;
				for (index = 0; index < Buffer.Length; index++)
				{
					Value = (byte)Buffer[index];
					_Writer[index + 4] = Value;
					Checksum += Value;
				}
				// The sum is written as four hex digits, and each letter is lowered by 7, so digit
				// values 0–15 map to '0' through '?'. Worked example: tag 32, id 69 and content
				// "1" give 37+32+69+5+49 = 192 = "00C0", which is sent as "00<0".
				char[] checksum = Checksum.ToString("X4").ToCharArray();
				index = 0;
				foreach (char Char in checksum)
				{
					Value = (byte)Char;
					if (char.IsLetter(Char))
					{
						Value -= 7;
					}
					_Writer[(long)(ulong)(_Write - 5) + index] = Value;
					index++;
				}
				// Sent with an 11-second write wait, the same length as LONG_TIMEOUT.
				return Write(11000);
			}
			return false;
        }

        public string ReceiptNoLabeler()
        {
            return String.Empty;
        }

        /// <summary>
        /// Returns a fixed Fp700mkCancelPayment result without talking to the printer.
        /// </summary>
        public Errors Cancel()
        {
            return new Errors(CheckResult.Fp700mkCancelPayment);
        }

        /// <summary>
        /// Identifies the printer in two exchanges. Command 99 supplies the first 10 data
        /// characters as Owner, then command 90 supplies a comma list whose field 1 starts with the
        /// version and whose field 5 is the serial. A reply to 99 with 9 or fewer data characters
        /// skips the second command and falls to the status-based result, which is an error or a
        /// warning even when the error bit is clear.
        /// </summary>
        public Errors Detects(Detects detects)
        {
            if (detects == null || _Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)99, String.Empty))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            // More than 9 data characters are needed so that 10 can be taken for Owner.
            if (_Parse > 9)
            {
                detects.Owner = Maps(new String(_Parser, 0, 10));
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (!Writer((byte)90, String.Empty))
                {
                    return new Errors(CheckResult.MessagingError);
                }
                if (!Reader())
                {
                    return new Errors(CheckResult.MessagingErrorNoResponse);
                }
                if (!Parser())
                {
                    return new Errors(CheckResult.MessagingError);
                }

                if (_Parse > 0)
                {
                    try
                    {
                        string Text = new String(_Parser, 0, (int)_Parse);
                        string[] Sub = Text.Split(new char[] { ',' });
                        // Only the first 6 characters of field 1 are kept. A shorter field, or
                        // fewer than 6 fields, throws and ends in MessagingError.
                        detects.Version = Sub[1].Substring(0, 6);
                        detects.Serial = Maps(Sub[5]);

                        // Null only when Fiscals.Version accepts that version against 1.00 and
                        // "MK"; otherwise the result is NotSupportedFunctionality.
                        return (Fiscals.Version(detects.Version, 1.00m, "MK") ? null : new Errors(CheckResult.NotSupportedFunctionality));
                    }
                    catch { }

                    return new Errors(CheckResult.MessagingError);
                }
            }
            return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
        }

        /// <summary>
        /// Sends command 70 with the amount, or with empty content when the amount is 0, and reads
        /// back three sums. The reply counts only if its data is exactly 43 characters and starts
        /// with 'P'; anything else yields the status-based result even when the error bit is clear.
        /// </summary>
        public Errors Deposit(Deposit deposit, decimal amount)
        {
            if ((deposit == null) || (_Port == IntPtr.Zero))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)70, amount == 0 ? string.Empty : amount.ToString(Digits.Neutral)))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if (((_Parse == 43) && (_Parser[0] == 'P')))
            {
                try
                {
                    string Text = new String(_Parser, 0, (int)_Parse);
                    string[] Sub = Text.Split(new char[] { ',' });
                    // Fields 1–3 are in hundredths, so "1500" becomes 15.00. A parse failure drops
                    // through to MessagingError below.
                    deposit.Status = decimal.Parse(Sub[1], Digits.Neutral) / 100;
                    deposit.In = decimal.Parse(Sub[2], Digits.Neutral) / 100;
                    deposit.Out = decimal.Parse(Sub[3], Digits.Neutral) / 100;
                    return null;
                }
                catch { }
                return new Errors(CheckResult.MessagingError);
            }
            return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
        }

        /// <summary>
        /// Clears the display with command 33, then shows up to 40 characters of Maps2-folded text
        /// with command 100. Only link or framing failures stop the clear step, because its status
        /// bits are discarded when _Flags is reset for the second command.
        /// </summary>
        public Errors Display(string buffer)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Displaying text {0}", buffer);
            }
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            Logger.Log.Debug("Clearing display.");

            if (!Writer((byte)33, string.Empty))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            Logger.Log.Debug("Showing text.");

            // A null buffer becomes empty content, since Maps2 returns an empty string for null.
            if (!Writer((byte)100, Maps2(buffer, 40)))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        /// <summary>
        /// Sends command 45 and reports only link or framing failures; the reply's status bits are
        /// not examined.
        /// </summary>
        public Errors CutPaper()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)45, string.Empty))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            return null;
        }

        /// <summary>
        /// Non-fiscal receipt calls return null without sending; FlagNonFiscalReceiptAllowed
        /// reports false for this device.
        /// </summary>
        public Errors CloseNonFiscalReceipt()
        {
            return null;
        }

        public Errors PrintNonFiscalText(string buffer)
        {
            return null;
        }

        public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
        {
            return null;
        }

        public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
        {
            return null;
        }

        /// <summary>
        /// Sends command 106 with empty content; the error bit in the reply decides the result.
        /// </summary>
        public Errors Drawer()
        {
            Logger.Log.Info("Opening drawer.");
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)106, string.Empty))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 32) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        public Errors Duplicate()
        {
            return null;
        }

        public Errors Finish(ArrayList finish)
        {
            return null;
        }

        /// <summary>
        /// Sets header or footer line number header to buffer with command 43. The content is the
        /// line number followed by the text, converted to at most 36 printer characters, so
        /// Header(5, "Shop") sends "5Shop". Numbers above 9 return CheckResult.None without
        /// sending, which also keeps the prefix to one digit.
        /// </summary>
        public Errors Header(uint header, string buffer)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Setting header/footer line {0} to {1}", header, buffer);
            }
            if ((_Port == IntPtr.Zero) || (header > 9))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            // Commas stay as they are here because point is false; a null buffer sends the digit
            // alone.
            if (!Writer((byte)43, header.ToString() + (buffer == null ? string.Empty : Maps(buffer, 36, false))))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 32) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        /// <summary>
        /// Sends command 53 with empty content. RegisterPayment uses the same command with an
        /// explicit payment line.
        /// </summary>
        public Errors RegisterCashPaymentTotal()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)53, string.Empty))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 32) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        /// <summary>
        /// Answers ErrorsFromFiscalPrinter without contacting the printer; NoVoidItemOnFiscal
        /// reports true for this device.
        /// </summary>
        public Errors DeleteReceiptItem(bool last)
        {
            return new Errors(CheckResult.ErrorsFromFiscalPrinter);
        }

        /// <summary>
        /// Closes the open receipt with command 86 when opens.VoidReceipt is set and with 56
        /// otherwise. It then reads two four-digit counters from the reply into opens.All and
        /// opens.Receipt.
        /// </summary>
        public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
        {
            Logger.Log.Info(opens.VoidReceipt ? "Closing fiscal receipt [void]." : "Closing fiscal receipt.");
            if ((_Port == IntPtr.Zero) || (opens == null))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer(opens.VoidReceipt ? (byte)86 : (byte)56, string.Empty))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 32) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            // Digits 0–3 and 5–8 are read as decimal, with character 4 skipped, so data
            // "0012,0345" gives All 12 and Receipt 345. 0x3e8 is 1000.
            opens.All = ((((_Parser[0] - '0') * 0x3e8) + ((_Parser[1] - '0') * 100)) + ((_Parser[2] - '0') * 10)) + (_Parser[3] - '0');
            opens.Receipt = ((((_Parser[5] - '0') * 0x3e8) + ((_Parser[6] - '0') * 100)) + ((_Parser[7] - '0') * 10)) + (_Parser[8] - '0');
            return null;
        }

        /// <summary>
        /// Opens a sales receipt with command 48 and content "operator,password,1", then stores the
        /// same two counters as CloseFiscalReceipt. A void request returns null at once; void
        /// receipts are opened by OpenVoidFiscalReceipt instead.
        /// </summary>
        public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            if (statistics.VoidReceipt)
            {
                return null;
            }
            Logger.Log.Info(statistics.VoidReceipt ? "Opening fiscal receipt [void]." : "Opening fiscal receipt.");
            if (((_Port == IntPtr.Zero) || (statistics == null)) || ((user == null) || (user.Password == null)))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            // A user with Ptr 1 and password "0000" sends "1,0000,1".
            if (!Writer(statistics.VoidReceipt ? (byte)85 : (byte)48, user.Ptr.ToString() + "," + user.Password + ",1"))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 32) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            // Same four-digit counter layout as CloseFiscalReceipt: characters 0–3 and 5–8.
            statistics.All = ((((_Parser[0] - '0') * 0x3e8) + ((_Parser[1] - '0') * 100)) + ((_Parser[2] - '0') * 10)) + (_Parser[3] - '0');
            statistics.Receipt = ((((_Parser[5] - '0') * 0x3e8) + ((_Parser[6] - '0') * 100)) + ((_Parser[7] - '0') * 10)) + (_Parser[8] - '0');
            return null;
        }

        /// <summary>
        /// Registers a payment of a positive amount with command 53; zero or negative amounts
        /// return CheckResult.None without sending. The content is optional text lines from
        /// AdditionalInfoNonFiscalTextList, a tab, one character for the payment type, a '+' and
        /// the amount text.
        /// </summary>
        public Errors RegisterPayment(Payment payment, decimal amount)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Registering payment {0}, amount = {1}", payment.Fiscal, amount);
            }
            if ((_Port == IntPtr.Zero) || (amount <= 0))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            string additionalInfo1 = "";
            char newLine = '\n';
            string additionalInfo2 = "";
            char tab = '\t';
            // The enum's numeric value becomes the character, after LocalModelConverter has run. A
            // PaymentType with value n goes out as byte n.
            char paymentType = (char)(int)LocalModelConverter(payment.Fiscal);
            // This is always "+" here, because non-positive amounts have already returned.
            string sign = amount >= 0 ? "+" : "-";
            string value = amount.ToString(Digits.Neutral);
            // Entry 0 is used and, when the list has at least three entries, entry 2 as well;
            // entry 1 is not sent. Each is converted to at most 32 printer characters with commas
            // turned into dots.
            if (additionalInfoNonFiscalTextList != null && additionalInfoNonFiscalTextList.Count > 0)
            {
                string line = additionalInfoNonFiscalTextList[0];
                additionalInfo1 = Maps(line, 32, true);
                line = additionalInfoNonFiscalTextList.Count > 2 ? additionalInfoNonFiscalTextList[2] : string.Empty;
                additionalInfo2 = Maps(line, 32, true);
            }
            // The second line is joined with '\n' only when it is non-empty. With the single entry
            // "Ref 12", the content is "Ref 12", a tab, the type character, "+" and the amount
            // text.
            string content = string.Format(additionalInfo1 + (additionalInfo2 == string.Empty ? "" : newLine + additionalInfo2) + tab + paymentType + sign + value, new object[0]);

            if (!Writer((byte)53, content))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 32) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        /// <summary>
        /// Sends Cheque payments as Credit; every other type passes unchanged.
        /// </summary>
        private PaymentType LocalModelConverter(PaymentType input)
        {
            switch (input)
            {
                case PaymentType.Cheque: return PaymentType.Credit;
                default: return input;
            }
        }

        /// <summary>
        /// Registers one unit of tradeItem in two exchanges. Command 51 with content "00" goes
        /// first, then, if that reply has no error bit, command 52 with the sale line. The line is
        /// the item id, a newline, the trimmed name converted to at most 20 characters, a tab,
        /// ItemTagFiscal, the tax group byte, '+', tradeItem.Price and "*1".
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
        {

            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            string SQ_Hardkod_1 = "0";
            
            string SQ_Hardkod_2 = "0";
            
            string SQ_Fp700mk_File_7 = SQ_Hardkod_1+SQ_Hardkod_2;
            
            if (!Writer((byte)0x33, SQ_Fp700mk_File_7))
            { 
                return new Errors(CheckResult.MessagingError);
            }
            
            if (!Reader())
            { 
                return new Errors(CheckResult.MessagingErrorNoResponse); 
            }
            
            if (!Parser())
            { 
                return new Errors(CheckResult.MessagingError); 
            }
            
            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Registering receipt item PLU = {0}, price = {1}", tradeItem.Ptr, tradeItem.Price);
            }
            string pSign =  "+";
            decimal pQuantity = 1; 
            
            if ((_Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(CheckResult.None);
            }
            // Cleared again so the second reply's status is judged on its own.
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            
            string SQ_Fp700mk_File_1 = tradeItem.IdItem + "\n" + this.Maps(tradeItem.Name.TrimEnd(), 20, true);
            
            char SQ_Fp700mk_File_2 = '\t';
            
            string SQ_Fp700mk_File_3 = tradeItem.ItemTagFiscal;
            
            // Tariffs(byte) gives '\0' for a Tariff outside 1–9, and Writer sends that as byte 0.
            char SQ_Fp700mk_File_4 = this.Tariffs((byte)tradeItem.Tariff);
            
            
            string SQ_Fp700mk_File_5 = tradeItem.Price.ToString(Digits.Neutral);
            
            // The quantity is fixed at 1 in this overload.
            string SQ_Fp700mk_File_6 = "*" + pQuantity.ToString(Digits.Neutral);

            // For IdItem "123", name "Bread  ", empty ItemTagFiscal and Tariff 2, the content is
            // "123\nBread\tÁ+" followed by the price text and "*1".
            SQ_Fp700mk_File_7 = string.Format(SQ_Fp700mk_File_1 + SQ_Fp700mk_File_2 + SQ_Fp700mk_File_3 + SQ_Fp700mk_File_4 + pSign + SQ_Fp700mk_File_5 + SQ_Fp700mk_File_6, new object[0]);
            if (!Writer((byte)0x34, SQ_Fp700mk_File_7))
            { 
                return new Errors(CheckResult.MessagingError);
            }
            
            if (!Reader())
            { 
                return new Errors(CheckResult.MessagingErrorNoResponse); 
            }
            
            if (!Parser())
            { 
                return new Errors(CheckResult.MessagingError); 
            }
            
            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        /// <summary>
        /// Runs the same two-exchange sale as the three-argument overload with the given quantity,
        /// plus a GetTradeItem lookup of tradeItem.Ptr between the two exchanges. A negative
        /// quantity returns null without sending anything.
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
        {

            if (quantity < 0)
            { 
                return null; 
            }

            #region FP700KM_SPECIALNOST

            #region TSATSA

            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            string SQ_Hardkod_1 = "0";

            string SQ_Hardkod_2 = "0";

            string SQ_Fp700mk_File_7 = SQ_Hardkod_1 + SQ_Hardkod_2;

            if (!Writer((byte)0x33, SQ_Fp700mk_File_7))
            {
                return new Errors(CheckResult.MessagingError);
            }

            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }

            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Registering receipt item PLU = {0}, price = {1}", tradeItem.Ptr, tradeItem.Price);
            }

            TradeItem tradeItemFiscal = new TradeItem();
            // The lookup fills a separate TradeItem, and the sale line is sent whatever it
            // returns. It does overwrite _Flags and _Parser, which is why _Flags is cleared again
            // below.
            this.GetTradeItem(tradeItemFiscal, tradeItem.Ptr);

            Logger.Log.DebugFormat("Trade item has been checked with the printer successfully. Proceeding with registering receipt item.");
            #endregion

            string pSign =  "+";
            
            if ((_Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            
            #endregion

			// Unlike the three-argument overload, the name is not trimmed here, so trailing spaces
			// count toward the 20 characters.
			string SQ_Fp700mk_File_1 = tradeItem.IdItem + "\n" + this.Maps(tradeItem.Name, 20, true);
			
			char SQ_Fp700mk_File_2 = '\t';
			
			string SQ_Fp700mk_File_3 = tradeItem.ItemTagFiscal;
			
			char SQ_Fp700mk_File_4 = this.Tariffs((byte)tradeItem.Tariff);
			
			string SQ_Fp700mk_File_5 = tradeItem.Price.ToString(Digits.Neutral);
			
			// The quantity text follows '*', formatted the same way as the price.
			string SQ_Fp700mk_File_6 = "*" + quantity.ToString(Digits.Neutral);
			
			SQ_Fp700mk_File_7 = string.Format(SQ_Fp700mk_File_1 + SQ_Fp700mk_File_2 + SQ_Fp700mk_File_3 + SQ_Fp700mk_File_4 + pSign + SQ_Fp700mk_File_5 + SQ_Fp700mk_File_6, new object[0]);

			if (!this.Writer((byte) 0x34, SQ_Fp700mk_File_7))
			{ 
                return new Errors(CheckResult.MessagingError); 
            }
			
            if (!this.Reader()) 
            { 
                return new Errors(CheckResult.MessagingErrorNoResponse); 
            }

            if (!this.Parser())
            { 
                return new Errors(CheckResult.MessagingError); 
            }
			
            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        /// <summary>
        /// Queries the receipt state with command 76 and content "T". Data "1,3,1250,500" sets Open
        /// to true, Records to 3, Amount to 12.50 and Tender to 5.00. Empty data gives the
        /// status-based result, and malformed data gives MessagingError.
        /// </summary>
        public Errors GetFiscalTransactionState(FiscalTransactionState state)
        {  
            Logger.Log.Info("Getting fiscal transaction state.");
            if ((_Port == IntPtr.Zero) || (state == null))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)76, "T"))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if (_Parse > 0)
            {
                try
                {
                    string Text = new String(_Parser, 0, (int)_Parse);
                    string[] Sub = Text.Split(new char[] { ',' });
                    // Only the first character of field 0 is tested for '1'.
                    state.Open = (Sub[0][0] == '1');
                    state.Records = int.Parse(Sub[1]);
                    state.Amount = decimal.Parse(Sub[2], Digits.Neutral) / 100;
                    // The fourth field is optional; without it Tender is 0.
                    state.Tender = (Sub.Length > 3) ? decimal.Parse(Sub[3], Digits.Neutral) / 100 : 0;
                    return null;
                }
                catch { }

                return new Errors(CheckResult.MessagingError);
            }
            return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            
        }

        public Errors DeleteTradeItem(int ptr)
        {
            return null;
        }

        public Errors DeleteTradeItemAll()
        {
            return null;
        }

        /// <summary>
        /// Reads item ptr from the printer with command 107 and content "R" plus the number, for
        /// example "R15". Data starting with 'F' or 'N' returns CheckResult.Checked and leaves
        /// tradeItem untouched.
        /// </summary>
        public Errors GetTradeItem(TradeItem tradeItem, int ptr)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Getting trade item, ptr = {0}", ptr);
            }
            if ((_Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)107, "R" + ptr.ToString()))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if (_Parse > 0)
            {
                if (((_Parser[0] == 'F') || (_Parser[0] == 'N')))
                {
                    return new Errors(CheckResult.Checked);
                }
                try
                {
                    string Text = new String(_Parser, 0, (int)_Parse);
                    string[] Sub = Text.Split(new char[] { ',' });
                    tradeItem.Name = Maps(Sub[7]);
                    // Field 7 is the name and field 4 the price. The price is taken as written,
                    // not divided by 100 as the totals elsewhere are.
                    tradeItem.Price = decimal.Parse(Sub[4], Digits.Neutral);
                    // The group byte goes straight to Tariffs(char) without Maps, since it is
                    // already in printer code.
                    tradeItem.Tariff = Tariffs(Sub[3][0]);
                    return null;
                }
                catch { }

                return new Errors(CheckResult.MessagingError);
            }
            return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
        }

        public Errors SetTradeItem(TradeItem tradeItem, bool names)
        {
            return null;
        }

        /// <summary>
        /// Sends command 107 with content "F". Unless the data starts with 'F' or 'N', it fills
        /// tradeItem from the reply: field 1 is the number, field 5 the name, field 3 the price and
        /// the first character of field 2 the tax group. This field layout differs from the one
        /// GetTradeItem reads for "R".
        /// </summary>
        public Errors SetTradeItem(TradeItem tradeItem)
        {
            if ((_Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)107, "F"))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if (_Parse > 0)
            {
                if (((_Parser[0] == 'F') || (_Parser[0] == 'N')))
                {
                    return new Errors(CheckResult.Checked);
                }
                try
                {
                    string Text = new String(_Parser, 0, (int)_Parse);
                    string[] Sub = Text.Split(new char[] { ',' });
                    tradeItem.Ptr = int.Parse(Sub[1], Digits.Neutral);
                    tradeItem.Name = Maps(Sub[5]);
                    tradeItem.Price = decimal.Parse(Sub[3], Digits.Neutral);
                    tradeItem.Tariff = Tariffs(Sub[2][0]);
                    return null;
                }
                catch { }

                return new Errors(CheckResult.MessagingError);
            }
            return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
        }

        public Errors SetTradeItem(ref List<object> records, byte id, string content)
        {
            return null;
        }

        /// <summary>
        /// Compares tradeItem with the printer's copy from GetTradeItem. On success, a different
        /// tax group is written to tariff (left unchanged when equal); a matching price returns
        /// null, and a different price goes to UpdateTradeItem, which returns null here. When the
        /// lookup's Errors has Ptr 23, the call falls to SetTradeItem(tradeItem, names); any other
        /// error is returned as is.
        /// </summary>
        public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Checking trade item, ptr = {0}", tradeItem.Ptr);
            }
            if ((_Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(CheckResult.None);
            }
            TradeItem printerItem = new TradeItem();

            Errors Result = GetTradeItem(printerItem, tradeItem.Ptr);

            if (Result == null)
            {
                if (tradeItem.Tariff != printerItem.Tariff)
                {
                    tariff = printerItem.Tariff;
                }
                if (tradeItem.Price == printerItem.Price)
                {
                    return null;
                }
                return UpdateTradeItem(tradeItem, tradeItem.Price);
            }
            if (Result.Ptr == 23)
            {
                return SetTradeItem(tradeItem, names);
            }
            return Result;
        }

        public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
        {
            return null;
        }

        /// <summary>
        /// Command 107 with content "I" returns three integers, which are stored in order as Name,
        /// Capacity and Count. Empty data gives the status-based result.
        /// </summary>
        public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
        {
            if ((_Port == IntPtr.Zero) || (tradeItems == null))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)107, "I"))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if (_Parse > 0)
            {
                try
                {
                    string Text = new String(_Parser, 0, (int)_Parse);
                    string[] Sub = Text.Split(new char[] { ',' });
                    tradeItems.Name = int.Parse(Sub[0], Digits.Neutral);
                    tradeItems.Capacity = int.Parse(Sub[1], Digits.Neutral);
                    tradeItems.Count = int.Parse(Sub[2], Digits.Neutral);
                    return null;
                }
                catch { }

                return new Errors(CheckResult.MessagingError);
            }
            return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
        }

        /// <summary>
        /// Command 71 with empty content; only the error bit is judged.
        /// </summary>
        public Errors PrintDiagnosticReport()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)71, string.Empty))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        /// <summary>
        /// Command 111 with "1" when all is set and "0" otherwise.
        /// </summary>
        public Errors PrintTradeItemsReport(bool all)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)111, all ? "1" : "0"))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 32) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        /// <summary>
        /// Checks the period before touching the link, so a start after stop returns PeriodInvalid.
        /// Command 79 then gets both dates as six digits each (day, month, two-digit year),
        /// separated by a comma.
        /// </summary>
        public Errors PrintPeriodicReport(DateTime start, DateTime stop)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            if (start > stop)
            {
                return new Errors(CheckResult.PeriodInvalid);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)79, start.ToString("ddMMyy") + "," + stop.ToString("ddMMyy")))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        /// <summary>
        /// Command 69, the same command as PrintZReport; only the option sent differs.
        /// </summary>
        public Errors PrintXReport(bool partial)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            // partial sends option "2", otherwise "3".
            if (!Writer((byte)69, partial ? "2" : "3"))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        /// <summary>
        /// Command 69 with option "1". PrintZReportLogged sends the same request and also reads its
        /// totals.
        /// </summary>
        public Errors PrintZReport()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)69, "1"))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        /// <summary>
        /// Opens and configures COM port.PortNumber and returns null when the port is ready. A null
        /// port or a number outside 1 to ComPortMaxValue gives CheckResult.None. DeviceBusy comes
        /// back both when the port is already started and when any setup step fails; in the failure
        /// case the handle is closed and _Port is reset to zero.
        /// </summary>
        public Errors Start(Albeno.Pos.Devices.Serials.Port port)
        {
            if (!Started)
            {
                if ((port == null) || (port.PortNumber < 1) || (port.PortNumber > SerialPortCommunicatorUtil.ComPortMaxValue))
                {
                    return new Errors(CheckResult.None);
                }
                // The arguments are GENERIC_READ | GENERIC_WRITE (0xC0000000), no sharing,
                // OPEN_EXISTING (3) and FILE_FLAG_OVERLAPPED (0x40000000). The overlapped flag is
                // needed because Read and Write pass OVERLAPPED structures and wait on events.
                _Port = Serials.CreateFile("\\\\.\\COM" + port.PortNumber.ToString(), 0xc0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);
                // -1 is INVALID_HANDLE_VALUE.
                if (_Port.ToInt32() != -1)
                {
                    // Sets driver input and output queues of 1024 bytes each.
                    Serials.SetupComm(_Port, 0x400, 0x400);
                    Serials.DCB Struct = new Serials.DCB();
                    // DCBlength must hold the structure size before GetCommState fills in the
                    // rest.
                    Struct.DCBlength = (uint)Marshal.SizeOf(Struct);
                    if (Serials.GetCommState(_Port, ref Struct))
                    {
                        Struct.BaudRate = port.BaudRate;
                        // No parity, 8 data bits and, with StopBits 0, one stop bit.
                        Struct.Parity = 0;
                        Struct.ByteSize = 8;
                        Struct.StopBits = 0;
                        // The mask clears bits 2–6 and 12–13 of the standard DCB bit fields: CTS
                        // and DSR output flow control, DTR control, DSR sensitivity and RTS
                        // control. This leaves DTR and RTS disabled and no hardware handshake,
                        // while the other bits keep the values GetCommState read.
                        Struct.fBitFields &= 0xffffcf83;
                        if (Serials.SetCommState(_Port, ref Struct))
                        {
                            Serials.COMMTIMEOUTS COMMTIMEOUTS = new Serials.COMMTIMEOUTS();
                            // Timeouts are in milliseconds: 100 ms between bytes and 10 s in total
                            // for a read, and 100 ms per byte plus 10 s for a write.
                            COMMTIMEOUTS.ReadIntervalTimeout = 100;
                            COMMTIMEOUTS.ReadTotalTimeoutConstant = 10000;
                            COMMTIMEOUTS.WriteTotalTimeoutMultiplier = 100;
                            COMMTIMEOUTS.WriteTotalTimeoutConstant = 10000;
                            if (Serials.SetCommTimeouts(_Port, ref COMMTIMEOUTS))
                            {
                                return null;
                            }
                        }
                    }
                    // Any step that fails after the open lands here, so the handle is closed
                    // before _Port is cleared.
                    Serials.CloseHandle(_Port);
                }
                _Port = IntPtr.Zero;
            }
            return new Errors(CheckResult.DeviceBusy);
        }

        /// <summary>
        /// Command 74 with empty content. Only the error bit is judged, and the status bytes stay
        /// in _Flags for HasDocument and HasReceipt.
        /// </summary>
        public Errors Status()
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)74, string.Empty))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }            
            return null;
        }

        /// <summary>
        /// Closes the handle only when the port is started. Afterwards Started is false, and every
        /// command returns CheckResult.None until Start runs again.
        /// </summary>
        public void Stop()
        {
            if (Started)
            {
                Serials.CloseHandle(_Port);
                _Port = IntPtr.Zero;
            }
        }

        #region FP700KM_SPECIALNOST

        public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
        {
            return tradeItemFiscal;
        }

        /// <summary>
        /// Reads the tax group settings with command 83. Field 3 is a string of '0' and '1'
        /// characters, one per group, and fields 4 onward hold the rates in the same order, so
        /// entry i uses Sub[3][i] and Sub[i + 4]. With Sub[3] equal to "110000000", Used[0] and
        /// Used[1] become true.
        /// </summary>
        public Errors Tariffs(Tariffs tariffs)
        {
            if ((_Port == IntPtr.Zero) || (tariffs == null))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)83, string.Empty))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            try
            {
                // Each entry is parsed in its own try, so a short reply fills what it can and the
                // method still returns null. Empty data splits into one field, every entry fails
                // inside the inner try, and the result is still null.
                string Text = new String(_Parser, 0, (int)_Parse);

                string[] Sub = Text.Split(new char[] { ',' });

                for (int Index = 0; Index < tariffs.Tariff.Length; Index++)
                {
                    try
                    {
                        tariffs.Used[Index] = Sub[3][Index] == '1';
                        tariffs.Tariff[Index] = decimal.Parse(Sub[Index + 4], Digits.Neutral);
                    }
                    catch { }
                }
                return null;
            }
            catch { }

            return new Errors(CheckResult.MessagingError);
        }

        /// <summary>
        /// Sets the printer clock to the PC clock with command 61 and content "dd-MM-yy HH:mm:ss",
        /// then reads it back with command 62. A readable reply is returned as an Errors message
        /// holding Strings.List[761] and the printer's time, so a successful set still returns a
        /// non-null result; null comes only from an empty read-back. Any exception, including one
        /// from a malformed reply, becomes MessagingError.
        /// </summary>
        public Errors SetTime()
        {
            try
            {
                if (_Port == IntPtr.Zero)
                {
                    return new Errors(CheckResult.None);
                }
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }
                DateTime date = DateTime.Now;
                string time = date.ToString("dd-MM-yy HH:mm:ss");

                if (!Writer((byte)61, time))
                {
                    return new Errors(CheckResult.MessagingError);
                }
                if (!Reader())
                {
                    return new Errors(CheckResult.MessagingErrorNoResponse);
                }
                if (!Parser())
                {
                    return new Errors(CheckResult.MessagingError);
                }

                if (_Port == IntPtr.Zero)
                {
                    return new Errors(CheckResult.None);
                }
                for (int i = 0; i < 6; i++)
                {
                    _Flags[i] = 0;
                }

                if (!Writer((byte)62, string.Empty))
                {
                    return new Errors(CheckResult.MessagingError);
                }
                if (!Reader())
                {
                    return new Errors(CheckResult.MessagingErrorNoResponse);
                }
                if (!Parser())
                {
                    return new Errors(CheckResult.MessagingError);
                }

                if (_Parse > 0)
                {
                    string buffer = new String(_Parser, 0, (int)_Parse);
                    // The reply positions are day 0–1, month 3–4, two-digit year 6–7 (plus 2000),
                    // hour 9–10 and minute 12–13, with seconds at 15–16 only when the text is
                    // longer than 16 characters.
                    DateTime printer = new DateTime(2000 + int.Parse(buffer.Substring(6, 2)), int.Parse(buffer.Substring(3, 2)), int.Parse(buffer.Substring(0, 2)), int.Parse(buffer.Substring(9, 2)), int.Parse(buffer.Substring(12, 2)), (buffer.Length > 16) ? int.Parse(buffer.Substring(15, 2)) : 0);
                    return new Errors(Strings.List[761] + ": " + printer.ToString());
                }
                return null;
            }
            catch
            {
                return new Errors(CheckResult.MessagingError);
            }
        }

        /// <summary>
        /// Command 60 with content "0" when back is set and "1" otherwise; only the error bit is
        /// judged.
        /// </summary>
        public Errors Time(bool back)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)60, back ? "0" : "1"))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 32) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            return null;
        }

        /// <summary>
        /// Command 62. The printer's date text is returned unparsed, and empty data gives the
        /// status-based result.
        /// </summary>
        public Errors Time(ref string date)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)62, string.Empty))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if (_Parse > 0)
            {
                date = new String(_Parser, 0, (int)_Parse);
                return null;
            }
            return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
        }

        /// <summary>
        /// Reads the printer clock with command 62 into date, to the minute, and compares it with
        /// the PC clock cut to the minute. A difference returns a message naming both times
        /// (Strings.List 760–762). In that case date still holds the printer time, which
        /// PrintZReportLogged relies on.
        /// </summary>
        public Errors Time(ref DateTime date)
        {
            if (_Port == IntPtr.Zero)
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)62, string.Empty))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if (_Parse > 0)
            {
                try
                {
                    string buffer = new String(_Parser, 0, (int)_Parse);
                    // Seconds are ignored even when present, because the comparison below is made
                    // at minute precision.
                    date = new DateTime(2000 + int.Parse(buffer.Substring(6, 2)), int.Parse(buffer.Substring(3, 2)), int.Parse(buffer.Substring(0, 2)), int.Parse(buffer.Substring(9, 2)), int.Parse(buffer.Substring(12, 2)), 0);
                    DateTime computer = DateTime.Now;
                    // Formatting the PC time and parsing it back with the same positions drops
                    // seconds, so both sides compare at minute precision.
                    string sync = computer.ToString("dd-MM-yy HH:mm");
                    computer = new DateTime(2000 + int.Parse(sync.Substring(6, 2)), int.Parse(sync.Substring(3, 2)), int.Parse(sync.Substring(0, 2)), int.Parse(sync.Substring(9, 2)), int.Parse(sync.Substring(12, 2)), 0);
                    if (date != computer)
                    {
                        return new Errors(Strings.List[760] + "\n" + Strings.List[761] + ": " + date.ToString() + "\n" + Strings.List[762] + ": " + computer.ToString());
                    }
                    return null;
                }
                catch
                {
                    return new Errors(CheckResult.MessagingError);
                }
            }
            return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
        }

        public Errors CheckServer(string parameter)
        {
            return null;
        }

        /// <summary>
        /// Sends command 102 with "ptr,password,name", built from the current User and the name
        /// converted to at most 24 characters with commas turned into dots. User.Name changes only
        /// after the printer accepts the command.
        /// </summary>
        public Errors SetOperatorName(string name)
        {
            if ((_Port == IntPtr.Zero) || (name == null))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (!Writer((byte)102, string.Format("{0},{1},{2}", User.Ptr, User.Password, Maps(name, 24, true))))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }

            if ((_Flags[0] & 32) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            User.Name = name;
            return null;
        }

        #endregion FP700KM_SPECIALNOST

        #region IFiscal Members

        /// <summary>
        /// Amount and price calculation is delegated to the AppliedPriceItemAmountCalculator held
        /// in amountCalculator.
        /// </summary>
        public decimal CalculateItemAmount(SaleItem item)
        {
            return amountCalculator.CalculateAmount(item);
        }

        public decimal CalculateItemPrice(SaleItem item)
        {
            return amountCalculator.CalculatePrice(item);
        }

        public void EnablePercentualDiscount(bool enable)
        {
        }

        /// <summary>
        /// Adds and removes handlers without a lock. Each pass combines with the handler it read,
        /// and CompareExchange stores the result only if LoopEventHandler still holds that value;
        /// otherwise the loop retries with the value another thread stored.
        /// </summary>
        public event CancelEventHandler LoopEvent
        {
            add
            {
                CancelEventHandler EventAdd;
                CancelEventHandler EventPost;
                EventAdd = LoopEventHandler;
                do
                {
                    EventPost = EventAdd;
                    CancelEventHandler EventNew;
                    EventNew = (CancelEventHandler)Delegate.Combine(EventPost, value);
                    EventAdd = Interlocked.CompareExchange(ref LoopEventHandler, EventNew, EventPost);
                } while ((EventAdd != EventPost));
            }
            remove
            {
                CancelEventHandler EventRemove;
                CancelEventHandler EventPost;
                EventRemove = LoopEventHandler;
                do
                {
                    EventPost = EventRemove;
                    CancelEventHandler EventNew;
                    EventNew = (CancelEventHandler)Delegate.Remove(EventPost, value);
                    EventRemove = Interlocked.CompareExchange(ref LoopEventHandler, EventNew, EventPost);
                } while ((EventRemove != EventPost));
            }
        }

        /// <summary>
        /// Raises LoopEvent only when a handler is attached.
        /// </summary>
        private void OnLoopEvent(CancelEventArgs e)
        {
            if (LoopEventHandler != null)
            {
                LoopEventHandler(this, e);
            }
        }

        /// <summary>
        /// Uses the same lock-free add and remove as LoopEvent, on WaitChangedHandler.
        /// </summary>
        public event CancelEventHandler WaitChanged
        {
            add
            {
                CancelEventHandler EventAdd;
                CancelEventHandler EventPost;
                EventAdd = WaitChangedHandler;
                do
                {
                    EventPost = EventAdd;
                    CancelEventHandler EventNew;
                    EventNew = (CancelEventHandler)Delegate.Combine(EventPost, value);
                    EventAdd = Interlocked.CompareExchange(ref WaitChangedHandler, EventNew, EventPost);
                } while ((EventAdd != EventPost));
            }
            remove
            {
                CancelEventHandler EventRemove;
                CancelEventHandler EventPost;
                EventRemove = WaitChangedHandler;
                do
                {
                    EventPost = EventRemove;
                    CancelEventHandler EventNew;
                    EventNew = (CancelEventHandler)Delegate.Remove(EventPost, value);
                    EventRemove = Interlocked.CompareExchange(ref WaitChangedHandler, EventNew, EventPost);
                } while ((EventRemove != EventPost));
            }
        }

        /// <summary>
        /// Raises WaitChanged only when a handler is attached.
        /// </summary>
        private void OnWaitChanged(CancelEventArgs e)
        {
            if (WaitChangedHandler != null)
            {
                WaitChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Fixed capability answers reported through IFiscal. Of the properties that follow, only
        /// HasDocument, HasReceipt and Started depend on runtime state.
        /// </summary>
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
                return 0x177;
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
        /// Bit 0x20 of the third status byte from the last parsed reply. Commands zero _Flags
        /// before sending, so this reads false after an exchange that failed before Parser
        /// succeeded.
        /// </summary>
        public bool HasDocument
        {
            get
            {
                return ((_Flags[2] & 0x20) != 0);
            }
        }

        /// <summary>
        /// Bit 0x08 of the same status byte, with the same reset behaviour as HasDocument.
        /// </summary>
        public bool HasReceipt
        {
            get
            {
                return ((_Flags[2] & 8) != 0);
            }
        }

        /// <summary>
        /// Line1, Line2, LinePtr and LineUser are 6, 9, 5 and 7, all within the 0–9 range that
        /// Header accepts.
        /// </summary>
        public uint Line1
        {
            get
            {
                return 6;
            }
        }

        public uint Line2
        {
            get
            {
                return 9;
            }
        }

        public uint LinePtr
        {
            get
            {
                return 5;
            }
        }

        public uint LineUser
        {
            get
            {
                return 7;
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
        /// True while a port handle is held; each command tests _Port directly for the same
        /// condition.
        /// </summary>
        public bool Started
        {
            get
            {
                return (_Port != IntPtr.Zero);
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
        /// The operator whose number and password OpenFiscalReceipt's callers and SetOperatorName
        /// send; it starts as the default _User.
        /// </summary>
        public User User
        {
            get
            {
                return this._User;
            }
        }

        #endregion

        /// <summary>
        /// _Parse is the data length Parser last copied into _Parser, and _Read is the number of
        /// bytes Reader has stored in _Reader. _Write is the length of the frame in _Writer, which
        /// a NAK resend reuses unchanged.
        /// </summary>
        uint _Parse;
        uint _Read;
        uint _Write;

        /// <summary>
        /// Target of each single-byte read.
        /// </summary>
        byte[] _Buffer = new byte[1];
        AutoResetEvent _EventRead = new AutoResetEvent(false);
        AutoResetEvent _EventWrite = new AutoResetEvent(false);

        /// <summary>
        /// Six status bytes from the last parsed reply, zeroed at the start of each command.
        /// </summary>
        byte[] _Flags = new byte[6];
        /// <summary>
        /// One-element arrays holding the overlapped structures; element 0 is passed by ref to
        /// ReadFile, WriteFile and GetOverlappedResult.
        /// </summary>
        Albeno.Pos.Devices.Serials.OVERLAPPED[] _OverlappedRead = new Albeno.Pos.Devices.Serials.OVERLAPPED[1];
        Albeno.Pos.Devices.Serials.OVERLAPPED[] _OverlappedWrite = new Albeno.Pos.Devices.Serials.OVERLAPPED[1];

        /// <summary>
        /// 198 characters is the largest data a 215-byte reply can carry after 17 framing bytes.
        /// </summary>
        char[] _Parser = new char[198];
        IntPtr _Port = IntPtr.Zero;

        /// <summary>
        /// Reader stops once 215 bytes are stored, so no reply index goes past 214.
        /// </summary>
        byte[] _Reader = new byte[215];

        /// <summary>
        /// Starts at 127 so the first Writer call wraps it to 32.
        /// </summary>
        byte _Tag = 127;

        readonly IItemAmountCalculator amountCalculator = new AppliedPriceItemAmountCalculator();
        /// <summary>
        /// Default operator used by SetOperatorName; its Name changes after a successful call.
        /// </summary>
        User _User = new User(4, string.Empty, "0000");

        /// <summary>
        /// 213 bytes is the largest frame Writer accepts: _Write up to 213, for 203 content
        /// characters.
        /// </summary>
        public byte[] _Writer = new byte[213];
        bool useDiscount = false;
        FiscalItemDiscountDisplay fiscalItemDiscountDisplay;

        CancelEventHandler LoopEventHandler;
        CancelEventHandler WaitChangedHandler;
        
        /// <summary>
        /// Framing bytes. STX opens a frame, ENQ precedes the checksum and ETX closes it; a NAK
        /// from the printer triggers a resend, and SYN is skipped while waiting.
        /// </summary>
        private const byte ENQ = 5;
        private const byte ETX= 3;
        private const byte STX = 1;
        private const byte NAK = 0x15;
        private const byte SYN = 0x16;

        /// <summary>
        /// Per-byte read wait in milliseconds, used by Reader both for replies and for the resend
        /// after a NAK.
        /// </summary>
        private const int LONG_TIMEOUT = 11000;
        
        private int paperwidth = 35;

        /// <summary>
        /// Card payments allow no cashback; every other type does.
        /// </summary>
        public bool IsCashbackEnabled(PaymentType type)
        {
            if (type == PaymentType.Card)
                return false;
            return true;
            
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
            get
            {
                return true;
            }
        }

        public override int PaperWidth
        {
            get { return paperwidth; }
        }


        public bool SetTimeSynchronizeWithPOS
        {
            get
            {
                return true;
            }
        }

        public bool FlagNonFiscalReceiptAllowed
        {
            get { return false; }
        }

        /// <summary>
        /// Optional text that RegisterPayment puts before the payment line, using entries 0 and 2.
        /// The setter accepts null, which RegisterPayment treats as no text.
        /// </summary>
        IList<string> additionalInfoNonFiscalTextList = new List<string>();
        public IList<string> AdditionalInfoNonFiscalTextList
        { 
            get { return additionalInfoNonFiscalTextList; }
            set { additionalInfoNonFiscalTextList = value; }
        }

        public bool OnLineFiscalization
        {
            get { return false; }
        }

        public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            Header(5, Strings.List[54]);
            Header(7, "");
            Header(6, "");


            Logger.Log.Info("Opening fiscal receipt [void].");
            if ((_Port == IntPtr.Zero) || (statistics == null) || (user == null || user.Password == null))
            {
                return new Errors(CheckResult.None);
            }
            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }
            if (!Writer((byte)85, user.Ptr.ToString() + "," + user.Password + ",1"))
            {
                return new Errors(CheckResult.MessagingError);
            }
            if (!Reader())
            {
                return new Errors(CheckResult.MessagingErrorNoResponse);
            }
            if (!Parser())
            {
                return new Errors(CheckResult.MessagingError);
            }
            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }
            // 48 is '0', so this matches the digit parsing in OpenFiscalReceipt.
            statistics.All = ((((_Parser[0] - 48) * 0x3e8) + ((_Parser[1] - 48) * 100)) + ((_Parser[2] - 48) * 10)) + (_Parser[3] - 48);
            statistics.Receipt = ((((_Parser[5] - 48) * 0x3e8) + ((_Parser[6] - 48) * 100)) + ((_Parser[7] - 48) * 10)) + (_Parser[8] - 48);
            return null;
        }

        /// <summary>
        /// Sends one returned line with command 52 into the receipt opened by
        /// OpenVoidFiscalReceipt; unlike RegisterReceiptItem, no command 51 comes first. The id is
        /// cut to 8 characters and joined to the name by a space, and the line uses PriceOff,
        /// TariffFiscal and Count. An id "1234567890" with name "Milk" starts "12345678 Milk".
        /// </summary>
        public Errors RegisterVoidReceiptItem(Back tradeItem)
        {
            char SQ_Fp700mk_File_2 = '\t';

            string content = string.Empty;
            string SQ_Fp700mk_File_6 = string.Empty;
            // The sign stays '+'; the receipt being a void one comes from command 85 in
            // OpenVoidFiscalReceipt.
            string pSign = "+";

            if ((_Port == IntPtr.Zero))
            {
                return new Errors(CheckResult.None);
            }

            for (int i = 0; i < 6; i++)
            {
                _Flags[i] = 0;
            }

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Registering receipt on backs (VOID) item id = {0}, price = {1}", tradeItem.Ptr, tradeItem.PriceOff);
            }

            SQ_Fp700mk_File_6 = (tradeItem.IdItem.Length > 8 ? tradeItem.IdItem.Substring(0, 8) : tradeItem.IdItem) + " " + this.Maps(tradeItem.Name.TrimEnd(), 20, true);

            string SQ_Fp700mk_File_3 = tradeItem.ItemTagFiscal;
            char SQ_Fp700mk_File_4 = this.Tariffs((byte)tradeItem.TariffFiscal);

            string SQ_Fp700mk_File_5 = tradeItem.PriceOff.ToString(Digits.Neutral);

            string SQ_Fp700mk_File_7 = "*" + tradeItem.Count.ToString(Digits.Neutral);

            // The layout after the name matches the sale line: tab, ItemTagFiscal, group byte,
            // sign, price text and "*" with the count.
            content = string.Format(SQ_Fp700mk_File_6 + 
                SQ_Fp700mk_File_2 + 
                SQ_Fp700mk_File_3 + 
                SQ_Fp700mk_File_4 + 
                pSign + 
                SQ_Fp700mk_File_5 + 
                SQ_Fp700mk_File_7, new object[0]);
            if (!Writer((byte)0x34, content))
            { return new Errors(CheckResult.MessagingError); }
            if (!Reader())
            { return new Errors(CheckResult.MessagingErrorNoResponse); }
            if (!Parser())
            { return new Errors(CheckResult.MessagingError); }
            if ((_Flags[0] & 0x20) != 0)
            {
                return new Errors((((_Flags[2] & 1) != 0) ? CheckResult.WarningsFromFiscalPrinter : CheckResult.ErrorsFromFiscalPrinter));
            }

            return null;
        }

        public Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters)
        {
            return null;
        }

        #region IFiscal Members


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

        public bool ChangeablePrice
        {
            get 
            { 
                return true; 
            }
        }


        
        #endregion

        #region IFiscal Members


        public event OnMessageReceivedHandler OnMessageReceived;

        #endregion
    }
}

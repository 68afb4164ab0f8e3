/*
 * Drives a fiscal printer over a Windows serial port with overlapped I/O and implements IFiscal by
 * turning each operation into one or more framed commands. Most public commands run the same
 * sequence: clear the six status bytes in _Flags, build and send a frame with Writer, collect the
 * reply with Reader, check it and extract its data with Parser, then inspect _Flags or the parsed
 * text. Writer, Reader and Parser share the fixed buffers _Writer, _Reader and _Parser and the
 * counters _Write, _Read and _Parse, so only one command can be in flight, and a reply must be
 * read before the next Writer call replaces the frame. Outgoing text is mapped to the printer's
 * single-byte codes with Maps(string,int,bool) or Maps2, and incoming text is mapped back with
 * Maps(string). Start must open the port first; until then, and after Stop, _Port is IntPtr.Zero
 * and commands return Errors(0).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Albeno.Commons.Binary;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Formats;
namespace Albeno.Pos.Devices
{
	/// <summary>
	/// Bit 32 of _Flags[0] marks a command the printer rejected; methods then return Errors(30) if
	/// bit 1 of _Flags[2] is set and Errors(31) otherwise. Failing to send or a malformed frame
	/// gives Errors(25), and no complete reply gives Errors(27).
	/// </summary>
	internal class Fp700cg : FiscalBase, IFiscal
	{
		/// <summary>
		/// Maps printer text to Unicode one char at a time, for names, owner and serial read back
		/// from replies. Printable ASCII 32..126 passes through unchanged. A code outside that
		/// range, outside the two shifted ranges and not among the listed switch cases becomes '?'.
		/// </summary>
		private string Maps(string buffer)
		{
			string result = string.Empty;
			// Null or empty input yields an empty string, not null.
			if (buffer != null && buffer.Length > 0)
			{
				int code = 0;
                string text = buffer;
                for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					code = c;
					if (code >= 32 && code < 127)
					{
						result += c;
					}
					else
					{
						// Shifts by 848, so 192 becomes 1040 and 224 becomes 1072. Codes 217..223
						// and 249 upward are not shifted.
						if (code >= 192 && code < 217 || code >= 224 && code < 249)
						{
                            result += (char)(code + 688 + 160);
						}
						else
						{
                            // Maps the single bytes 138, 142, 154 and 158 to Š, Ž, š and ž.
                            switch (code)
                            {
                                case 138:
                                    result += 'Š';
                                    break;
                                case 142:
                                    result += 'Ž';
                                    break;
                                case 154:
                                    result += 'š';
                                    break;
                                case 158:
                                    result += 'ž';
                                    break;
                                case 198:
                                    result += 'Ć';
                                    break;
                                case 200:
                                    result += 'Č';
                                    break;
                                case 208:
                                    result += 'Đ';
                                    break;
                                case 230:
                                    result += 'ć';
                                    break;
                                case 232:
                                    result += 'č';
                                    break;
                                case 240:
                                    result += 'đ';
                                    break;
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
		/// Inverse of Maps(string): turns Unicode text into the printer's single-byte codes and
		/// cuts the result to length characters when length is positive. Null gives an empty
		/// string.
		/// </summary>
		private string Maps(string buffer, int length, bool point)
		{
			string result = string.Empty;
			if (buffer != null)
			{
				if (point)
				{
					// Several commands join fields with commas (SetTradeItem, SetOperatorName).
					// Turning a comma into a dot keeps a name such as "Milk, 1L" from being split
					// into an extra field.
					buffer = buffer.Replace(",", ".");
				}
				if (buffer.Length > 0)
				{
					int code = 0;
                    string text = buffer;
                    for (int i = 0; i < text.Length; i++)
					{
						char c = text[i];
						code = c;
						if (code >= 32 && code < 127)
						{
							result += c;
						}
						else
						{
							// Shifts down by 848, so 1040 becomes 192. 1065..1071 and 1097 upward
							// are outside these ranges and end up as '?'.
							if (code >= 1040 && code < 1065 || code >= 1072 && code < 1097)
							{
								result += (char)(code - 848);
							}
							else
							{
                                // Codes up to 273 that are not printable ASCII or in the shifted
                                // ranges go here. 262, 263, 268, 269, 272 and 273 map to the byte
                                // values 198, 230, 200, 232, 208 and 240; any other code becomes
                                // '?'.
                                if (code <= 273)
                                {
                                    // Each continue applies to the enclosing for loop, so once a
                                    // character has been appended the next input char is
                                    // processed.
                                    switch (code)
                                    {
                                        case 268:
                                            result += 'È';
                                            continue;
                                        case 269:
                                            result += 'è';
                                            continue;
                                        default:
                                            switch (code)
                                            {
                                                case 262:
                                                    result += 'Æ';
                                                    continue;
                                                case 263:
                                                    result += 'æ';
                                                    continue;
                                                case 270:
                                                case 271:
                                                    result += '?';
                                                    continue;
                                                case 272:
                                                    result += 'Ð';
                                                    continue;
                                                case 273:
                                                    result += 'ð';
                                                    continue;
                                            }
                                            result += '?';
                                            continue;
                                    }
                                }
                                else
                                {
                                    // 352, 353, 381 and 382 become the single bytes 138, 154, 142
                                    // and 158, the values Maps(string) turns back into Š, š, Ž and
                                    // ž.
                                    switch (code)
                                    {
                                        case 352:
                                            result += '\u008a';
                                            continue;
                                        case 353:
                                            result += '\u009a';
                                            continue;
                                        default:
                                            if (code == 381)
                                            {
                                                result += '\u008e';
                                                continue;
                                            }
                                            if (code == 382)
                                            {
                                                result += '\u009e';
                                                continue;
                                            }
                                            result += '?';
                                            continue;
                                    }
                                }
							}
						}
					}
					// Truncation is done after mapping, and each input char gives exactly one
					// output char. For example, a 50-char name with length 36 keeps its first 36
					// mapped chars.
					if (length > 0 && result.Length > length)
					{
						result = result.Substring(0, length);
					}
				}
			}
			return result;
		}
		
		
		/// <summary>
		/// Same mapping as Maps(string,int,bool) with point false. Display uses it to cap text at
		/// 40 chars.
		/// </summary>
		private string Maps2(string buffer, int length)
		{
			string result = string.Empty;
			if (buffer != null && buffer.Length > 0)
			{
				int code = 0;
                string text = buffer;
                for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					code = c;
					if (code >= 32 && code < 127)
					{
						result += c;
					}
					else
					{
						if (code >= 1040 && code < 1065 || code >= 1072 && code < 1097)
						{
							result += (char)(code - 848);
						}
						else
						{
                            if (code <= 273)
                            {
                                switch (code)
                                {
                                    case 268:
                                        result += 'È';
                                        continue;
                                    case 269:
                                        result += 'è';
                                        continue;
                                    default:
                                        switch (code)
                                        {
                                            case 262:
                                                result += 'Æ';
                                                continue;
                                            case 263:
                                                result += 'æ';
                                                continue;
                                            case 270:
                                            case 271:
                                                result += '?';
                                                continue;
                                            case 272:
                                                result += 'Ð';
                                                continue;
                                            case 273:
                                                result += 'ð';
                                                continue;
                                        }
                                        result += '?';
                                        continue;
                                }
                            }
                            else
                            {
                                switch (code)
                                {
                                    case 352:
                                        result += '\u008a';
                                        continue;
                                    case 353:
                                        result += '\u009a';
                                        continue;
                                    default:
                                        if (code == 381)
                                        {
                                            result += '\u008e';
                                            continue;
                                        }
                                        if (code == 382)
                                        {
                                            result += '\u009e';
                                            continue;
                                        }
                                        result += '?';
                                        continue;
                                }
                            }
						}
					}
				}
				// When length is zero or negative the mapped string is returned whole.
				if (length > 0 && result.Length > length)
				{
					result = result.Substring(0, length);
				}
			}
			return result;
		}
		
		
		
		/// <summary>
		/// Checks the reply frame in _Reader against the frame last sent in _Writer. On success it
		/// copies the six status bytes into _Flags and the data part into _Parser, and sets _Parse
		/// to the data length. On failure _Parse stays 0 and _Flags keeps whatever it held, which
		/// the callers cleared beforehand.
		/// </summary>
		private bool Parser()
		{
			this._Parse = 0U;
			// Layout: 01, length, sequence, command, data, 04, six status bytes, 05, four checksum
			// bytes, 03. Bytes 2 and 3 must echo the sequence tag and command id that Writer sent,
			// so a stale reply to an earlier frame is rejected.
			if (this._Read > 16U && this._Reader[0] == 1 && this._Reader[2] == this._Writer[2] && this._Reader[3] == this._Writer[3] && this._Reader[this._Read - 13U] == 4 && this._Reader[this._Read - 6U] == 5 && this._Reader[this._Read - 1U] == 3)
			{
				// The status bytes sit between the 04 at _Read-13 and the 05 at _Read-6.
				Array.Copy(this._Reader, (long)(this._Read - 12U), this._Flags, 0L, 6L);
				// The fixed part is 17 bytes. A 21-byte reply carries 4 data bytes at indexes
				// 4..7, and a full 215-byte reply carries 198, the size of _Parser.
				this._Parse = this._Read - 17U;
				if (this._Parse > 0U)
				{
					Array.Copy(this._Reader, 4L, this._Parser, 0L, (long)this._Parse);
				}
				if (Logger.Log.IsDebugEnabled)
				{
					Logger.Log.DebugFormat("Printer flags: {0}", ByteArrayHexFormatter.Format(this._Flags));
				}
				return true;
			}
			return false;
		}
		
		
		/// <summary>
		/// Reads a single byte into _Buffer. If the overlapped read is pending, it waits up to wait
		/// milliseconds on _EventRead. It returns true only when exactly one byte arrived, and
		/// false on any other Win32 error.
		/// </summary>
		private bool Read(int wait)
		{
			uint bytesRead = 0U;
			if (Serials.ReadFile(this._Port, this._Buffer, 1U, ref bytesRead, ref this._OverlappedRead[0]))
			{
				return bytesRead == 1U;
			}
			var lastWin32Error = Marshal.GetLastWin32Error();
			if (lastWin32Error == Serials.ERROR_IO_PENDING)
			{
				// On timeout the pending read is cancelled so that a late byte does not land in
				// _Buffer during the next read.
				if (!this._EventRead.WaitOne(wait, false)) Serials.CancelIo(this._Port);
				// bWait is false, so this reports the transfer as it stands now. A cancelled or
				// incomplete read leaves bytesRead short of 1 and gives false.
				Serials.GetOverlappedResult(this._Port, ref this._OverlappedRead[0], ref bytesRead, false);
				return bytesRead == 1U;
			}
			return false;
		}
		
		
		/// <summary>
		/// Collects one reply frame byte by byte into _Reader, starting at index 0, until the
		/// closing 03. Each byte may take up to 11 s. It returns false on timeout, on a third NAK,
		/// or when more than 215 bytes arrive without a 03.
		/// </summary>
		private bool Reader()
		{
			byte from = 0;
			this._Read = 0U;
			while (this.Read(11000))
			{
				switch (this._Buffer[0])
				{
				// The closing 03 is stored too, since Parser checks it at _Read-1.
				case 3:
					this._Reader[this._Read++] = 3;
					return true;
				// On a NAK (21) the same _Writer frame is resent and collection restarts at index
				// 0. The first two NAKs trigger a resend; the third ends with false.
				case 21:
					from += 1;
					if (from < 3 && this.Write(11000))
					{
						this._Read = 0U;
						continue;
					}
					return false;
				// SYN (22) is skipped without being stored, so the loop simply waits for the next
				// byte.
				case 22:
					continue;
				}
				this._Reader[this._Read++] = this._Buffer[0];
				// Indexes 0..214 fill the 215-byte buffer. Once _Read passes 214 the loop breaks
				// before anything can write past the array.
				if (this._Read <= 214U)
				{
					continue;
				}
				break;
			}
			return false;
		}
		
		
		/// <summary>
		/// Converts a tariff letter from a printer reply to 1..8 ('A' gives 1, 'H' gives 8). Any
		/// other char gives 0.
		/// </summary>
		private byte Tariffs(char tariff)
		{
			char c = tariff;
			var result = 0;
			switch (c)
			{
			case 'A':
				result = 1;
				break;
			case 'B':
				result = 2;
				break;
			case 'C':
				result = 3;
				break;
			case 'D':
				result = 4;
				break;
			case 'E':
				result = 5;
				break;
			case 'F':
				result = 6;
				break;
			case 'G':
				result = 7;
				break;
			case 'H':
				result = 8;
				break;
			}
			return (byte)result;
		}
		
		
		/// <summary>
		/// Inverse of Tariffs(char): 1..8 give 'A'..'H', anything else gives '\0'.
		/// </summary>
		private char Tariffs(byte tariff)
		{
			char result = '\0';
			switch (tariff)
			{
			case 1:
				result = 'A';
				break;
			case 2:
				result = 'B';
				break;
			case 3:
				result = 'C';
				break;
			case 4:
				result = 'D';
				break;
			case 5:
				result = 'E';
				break;
			case 6:
				result = 'F';
				break;
			case 7:
				result = 'G';
				break;
			case 8:
				result = 'H';
				break;
			}
			return result;
		}
		
		
		/// <summary>
		/// Sets the printer clock with the '=' command, using the text form dd-MM-yy HH:mm:ss.
		/// Time(bool) uses this after shifting the value read back from the printer.
		/// </summary>
		private Errors Time(DateTime date)
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'=', date.ToString("dd-MM-yy HH:mm:ss")))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// Sends the _Write bytes of _Writer with an overlapped write and waits up to wait
		/// milliseconds on _EventWrite. It succeeds only when every byte of the frame was written.
		/// </summary>
		private bool Write(int wait)
		{
			uint bytesWritten = 0U;
			if (Serials.WriteFile(this._Port, this._Writer, this._Write, ref bytesWritten, ref this._OverlappedWrite[0]))
			{
				return bytesWritten == this._Write;
			}
			var lastWin32Error = Marshal.GetLastWin32Error();
			if (lastWin32Error == Serials.ERROR_IO_PENDING)
			{
				// The wait result is ignored here. The byte count from GetOverlappedResult alone
				// decides success.
				this._EventWrite.WaitOne(wait, false);
				Serials.GetOverlappedResult(this._Port, ref this._OverlappedWrite[0], ref bytesWritten, false);
				return bytesWritten == this._Write;
			}
			return false;
		}
		
		
		/// <summary>
		/// Builds a complete frame for command id with content as its data, then sends it. Reader
		/// resends this same _Writer frame on a NAK, so the frame must stay untouched until the
		/// reply is read.
		/// </summary>
		private bool Writer(byte id, string content)
		{
			char[] chars = content.ToCharArray();
			// The frame is the data plus 10 bytes: 01, length, sequence, command, 05, four
			// checksum bytes and 03. Content longer than 203 chars makes _Write reach 214, and
			// false is returned without sending anything.
			this._Write = 10U + (uint)chars.Length;
			if (this._Write < 214U)
			{
				// The sequence tag runs from 32 to 127 and wraps. Because it starts at 127, the
				// first frame uses 32.
				this._Tag +=1;
				if ((int)this._Tag > 127)
				{
					this._Tag = 32;
				}
				// The length byte counts length, sequence, command, data and the 05, plus 32. For
				// content "1", _Write is 11 and the length byte is 11-6+32 = 37.
				byte b = (byte)(this._Write - 6U + 32U);
				// The checksum sums every byte from the length byte through the 05. The data bytes
				// are added in the loop below.
				uint checksum = (uint)b + (uint)this._Tag + (uint)id + 5U;
				this._Writer[0] = 1;
				this._Writer[1] = b;
				this._Writer[2] = this._Tag;
				this._Writer[3] = id;
				this._Writer[this._Write - 6U] = 5;
				this._Writer[this._Write - 1U] = 3;
				for (int i = 0; i < chars.Length; i++)
				{
					// Each char is cast to a byte and keeps only its low 8 bits, so text has to be
					// mapped to single-byte codes before it reaches this method.
					b = (byte)chars[i];
					this._Writer[i + 4] = b;
					checksum += (uint)b;
				}
				// The checksum is sent as four nibbles, each 0x30 plus the nibble value. Hex
				// letters are lowered by 7, so 0x01AB is sent as '0','1',':',';'. The largest
				// possible sum stays below 0x10000, so X4 always gives exactly four digits.
				char[] checksumDigits = checksum.ToString("X4").ToCharArray();
				for (int i = 0; i < 4; i++)
				{
					char value = checksumDigits[i];
					b = (byte)value;
					if (char.IsLetter(value))
					{
						b -= 7;
					}
					this._Writer[(int)this._Write - 5 + i] = b;
				}
				return this.Write(11000);
			}
			return false;
		}


		/// <summary>
		/// Number of data bytes Parser placed in _Parser; 0 when the last reply failed checking.
		/// </summary>
		private uint _Parse;

		/// <summary>
		/// Number of bytes Reader stored in _Reader for the current reply.
		/// </summary>
		private uint _Read;

		/// <summary>
		/// Total length of the frame in _Writer, which Write sends and Reader resends.
		/// </summary>
		private uint _Write;

		/// <summary>
		/// Replaced by EnablePercentualDiscount whenever UseDiscount is set.
		/// </summary>
		private IItemAmountCalculator amountCalculator = new DiscountItemAmountCalculator();

		/// <summary>
		/// One-byte target of every overlapped read.
		/// </summary>
		private byte[] _Buffer = new byte[1];

		/// <summary>
		/// Signalled when an overlapped read finishes; its handle is placed in _OverlappedRead by
		/// the constructor.
		/// </summary>
		private AutoResetEvent _EventRead = new AutoResetEvent(false);

		private AutoResetEvent _EventWrite = new AutoResetEvent(false);

		/// <summary>
		/// Six status bytes from the last reply that passed checking. Commands clear them first, so
		/// after a failed command the status properties read false.
		/// </summary>
		private byte[] _Flags = new byte[6];

		private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];

		private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];

		/// <summary>
		/// Data part of the last reply, one char per byte.
		/// </summary>
		private char[] _Parser = new char[198];

		/// <summary>
		/// Serial port handle; IntPtr.Zero means not started.
		/// </summary>
		private IntPtr _Port = IntPtr.Zero;

		/// <summary>
		/// 215 bytes holds the largest reply Reader accepts.
		/// </summary>
		private byte[] _Reader = new byte[215];

		/// <summary>
		/// Sequence tag of the last frame sent, which the reply must echo.
		/// </summary>
		private byte _Tag = 127;

		private User _User = new User(4U, string.Empty, "0000");

		/// <summary>
		/// Outgoing frame; Writer keeps frames below 214 bytes, so 213 bytes is enough.
		/// </summary>
		public byte[] _Writer = new byte[213];

		private bool useDiscount;

		private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;

		private IList<string> additionalInfoNonFiscalTextList = new List<string>();

		/// <summary>
		/// Maximum characters of one non-fiscal text line; also reported by PaperWidth.
		/// </summary>
		private int paperwidth = 45;

		/// <summary>
		/// Links each overlapped structure to its event, so a pending read or write signals the
		/// event that Read and Write wait on. The same arrays used in the overlapped calls are
		/// passed to Serials.Pin.
		/// </summary>
		public Fp700cg()
		{
			this._OverlappedRead[0].hEvent = this._EventRead.Handle;
			this._OverlappedWrite[0].hEvent = this._EventWrite.Handle;
			Serials.Pin(this._Buffer, this._Writer, this._OverlappedRead, this._OverlappedWrite);
		}

		/// <summary>
		/// Fills result from two exchanges: the 'a' command returns eight tariff rates, and 'E'
		/// with "0" (the same command PrintZReport sends) returns the report number, the total and
		/// eight per-tariff amounts. Rates are keyed 1..8 so the later amounts can be matched to
		/// them.
		/// </summary>
		public Errors PrintZReportLogged(ReportZResultFiscal result)
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			DateTime now = DateTime.Now;
            // The returned error is ignored. If reading the clock fails, now keeps the local time
            // it was set to.
            this.Time(ref now);

            var taxRates = new ReportFiscalTaxRatesCollection();
			var writer = string.Empty;
			result.FiscalDateTime = now;
			for (var i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
            if (!this.Writer(97, writer))  // 'a'
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			// If the printer rejects the rate query, taxRates stays empty and the report is still
			// requested.
			if ((this._Flags[0] & 32) == 0)
			{
				var taxParse = new string(this._Parser, 0, (int)this._Parse).Split(',');
				taxRates.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(taxParse[0]), 1));
				taxRates.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(taxParse[1]), 2));
				taxRates.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(taxParse[2]), 3));
				taxRates.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(taxParse[3]), 4));
				taxRates.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(taxParse[4]), 5));
				taxRates.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(taxParse[5]), 6));
				taxRates.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(taxParse[6]), 7));
				taxRates.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(taxParse[7]), 8));
			}

			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}

			if (!this.Writer(69, "0"))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
            if ((this._Flags[0] & 32) != 0)
            {
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
            }

			if ((this._Flags[0] & 32) == 0)
			{
				var globalInfoParse = new string(this._Parser, 0, (int)this._Parse).Split(',');
				result.ReportNumber = Converter.Convert2Int(globalInfoParse[0]);
				// Amounts come as integers in hundredths, so "150000" becomes 1500.00.
				result.Total = (decimal)Converter.Convert2Long(globalInfoParse[1]) / 100;
				try
				{
					var incrementValue = (decimal)Converter.Convert2Long(globalInfoParse[2]) / 100;
					taxRates.UpdateValue(1, incrementValue);
					incrementValue = (decimal)Converter.Convert2Long(globalInfoParse[3]) / 100;
					taxRates.UpdateValue(2, incrementValue);
					incrementValue = (decimal)Converter.Convert2Long(globalInfoParse[4]) / 100;
					taxRates.UpdateValue(3, incrementValue);
					incrementValue = (decimal)Converter.Convert2Long(globalInfoParse[5]) / 100;
					taxRates.UpdateValue(4, incrementValue);
					incrementValue = (decimal)Converter.Convert2Long(globalInfoParse[6]) / 100;
					taxRates.UpdateValue(5, incrementValue);
					incrementValue = (decimal)Converter.Convert2Long(globalInfoParse[7]) / 100;
					taxRates.UpdateValue(6, incrementValue);
					incrementValue = (decimal)Converter.Convert2Long(globalInfoParse[8]) / 100;
					taxRates.UpdateValue(7, incrementValue);
					incrementValue = (decimal)Converter.Convert2Long(globalInfoParse[9]) / 100;
					taxRates.UpdateValue(8, incrementValue);
					result.TotalTaxRate1 = taxRates.GetReportFiscalTaxRatesByPtr(1);
					result.TotalTaxRate2 = taxRates.GetReportFiscalTaxRatesByPtr(2);
					result.TotalTaxRate3 = taxRates.GetReportFiscalTaxRatesByPtr(3);
					result.TotalTaxRate4 = taxRates.GetReportFiscalTaxRatesByPtr(4);
					result.TotalTaxRate5 = taxRates.GetReportFiscalTaxRatesByPtr(5);
					result.TotalTaxRate6 = taxRates.GetReportFiscalTaxRatesByPtr(6);
					result.TotalTaxRate7 = taxRates.GetReportFiscalTaxRatesByPtr(7);
					result.TotalTaxRate8 = taxRates.GetReportFiscalTaxRatesByPtr(8);
				}
				catch {}
				return null;
			}
			
			return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
		}


		/// <summary>
		/// Sends command 68 with no data and stores the first reply field in ReportsFreeSpace.
		/// </summary>
		public Errors RemainingZReport(ReportZResultFiscal result)
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer(68, string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) == 0)
			{
                var globalInfoParse = new string(this._Parser, 0, (int)this._Parse).Split(',');
                result.ReportsFreeSpace = Converter.Convert2Int(globalInfoParse[0]);
                return null;
			}
			return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
		}

        /// <summary>
        /// Label placed before a receipt number: entry 722 of Strings.List, upper-cased, followed
        /// by ": ".
        /// </summary>
        public string ReceiptNoLabeler()
        {
            return Strings.List[722].ToUpper() + ": ";
        }

		public Errors Cancel()
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'9', string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// With a zero amount the 'F' command is sent with no data, which only reads the totals;
		/// otherwise the amount is sent in Digits.Neutral format.
		/// </summary>
		public Errors Deposit(Deposit deposit, decimal amount)
		{
			if (this._Port == IntPtr.Zero || deposit == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'F', (amount == 0m) ? string.Empty : amount.ToString(Digits.Neutral)))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			// Only a reply of exactly 43 chars starting with 'P' is parsed. Fields 1..3 are in
			// hundredths and go to Status, In and Out. Any other reply gives Errors(30) or
			// Errors(31).
			if (this._Parse == 43U && this._Parser[0] == 'P')
			{
				try
				{
					var content = new string(this._Parser, 0, (int)this._Parse);
					string[] fields = content.Split(',');
                    deposit.Status = decimal.Parse(fields[1], Digits.Neutral) / 100m;
                    deposit.In = decimal.Parse(fields[2], Digits.Neutral) / 100m;
                    deposit.Out = decimal.Parse(fields[3], Digits.Neutral) / 100m;
					return null;
				}
				catch
				{
				}
				return new Errors(25);
			}
			return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
		}
		
		
		/// <summary>
		/// Identifies the printer in two steps: 'c' gives the owner text, and 'Z' gives the
		/// firmware version and serial number. The result is Errors(28) when Fiscals.Version
		/// rejects the version.
		/// </summary>
		public Errors Detects(Detects detects)
		{
			if (this._Port == IntPtr.Zero || detects == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'c', string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if (this._Parse > 0U)
			{
				// The owner is taken as the first 8 chars of the data, whatever the data length.
				detects.Owner = this.Maps(new string(this._Parser, 0, 8));
				for (int i = 0; i < 6; i++)
				{
					this._Flags[i] = 0;
				}
				if (!this.Writer((byte)'Z', string.Empty))
				{
					return new Errors(25);
				}
				if (!this.Reader())
				{
					return new Errors(27);
				}
				if (!this.Parser())
				{
					return new Errors(25);
				}
				if (this._Parse > 0U)
				{
					try
					{
						var content = new string(this._Parser, 0, (int)this._Parse);
						string[] fields = content.Split(',');
						// Field 1 must be at least 6 chars long, and field 4 must exist. Otherwise
						// an exception is thrown and caught, giving Errors(25).
						detects.Version = fields[1].Substring(0, 6);
						detects.Serial = this.Maps(fields[4]);
						return Fiscals.Version(detects.Version, 1m, "CG") ? null : new Errors(28);
					}
					catch
					{
					}
					return new Errors(25);
				}
			}
			return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
		}
		
		
		/// <summary>
		/// Sends '!' first and checks only that its reply frame is valid. Then it sends 'd' with
		/// the text, mapped and cut to 40 chars; only this second reply's status decides the
		/// result.
		/// </summary>
		public Errors Display(string buffer)
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'!', string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if (!this.Writer((byte)'d', this.Maps2(buffer, 40)))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// Only transport and framing are checked; the status bytes of the reply are not looked at.
		/// </summary>
		public Errors CutPaper()
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'-', string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			return null;
		}
		
		
		public Errors CloseNonFiscalReceipt()
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'\'', string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// A null buffer sends an empty line. Otherwise the text is mapped and cut to paperwidth
		/// chars, 45 here.
		/// </summary>
		public Errors PrintNonFiscalText(string buffer)
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'*', (buffer == null) ? string.Empty : this.Maps(buffer, this.paperwidth, false)))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// Opens a non-fiscal receipt. Success requires exactly 4 data bytes, which are read as a
		/// decimal counter into opens.All when opens is given.
		/// </summary>
		public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'&', string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if (this._Parse == 4U)
			{
				if (opens != null)
				{
					// Each char minus 48 is a digit, so "0123" gives 0*1000+1*100+2*10+3 = 123.
					opens.All = ((int)this._Parser[0] - 48) * 1000 + ((int)this._Parser[1] - 48) * 100 + ((int)this._Parser[2] - 48) * 10 + ((int)this._Parser[3] - 48);
				}
				return null;
			}
			// This error pair is 8/10, unlike the 30/31 returned by the other commands.
			return new Errors((this._Flags[2] & 1) != 0 ? 8 : 10);
		}
		
		
		/// <summary>
		/// Opens a receipt, prints each line, then closes it. A null or empty collection returns
		/// Errors(0) before anything is sent.
		/// </summary>
		public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
		{
			if (buffer == null || buffer.Count == 0)
			{
				return new Errors(0);
			}
			Errors errors;
			if ((errors = this.OpenNonFiscalReceipt(opens)) != null)
			{
				return errors;
			}
			for (int i = 0; i < buffer.Count; i++)
			{
				// On the first failing line the error is returned at once and the close command is
				// not sent.
				if ((errors = this.PrintNonFiscalText(buffer[i])) != null)
				{
					return errors;
				}
			}
			return this.CloseNonFiscalReceipt();
		}


		public Errors Drawer()
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'j', string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		public Errors Duplicate()
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'m', "1"))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		public Errors Finish(ArrayList finish)
		{
			return null;
		}
		
		
		public Errors Header(uint header, string buffer)
		{
			if (header > 5U)
			{
				if (this._Port == IntPtr.Zero || header > 7U)
				{
					return new Errors(0);
				}
				for (int i = 0; i < 6; i++)
				{
					this._Flags[i] = 0;
				}
				if (!this.Writer((byte)'+', header.ToString() + ((buffer == null) ? string.Empty : this.Maps(buffer, 36, false))))
				{
					return new Errors(25);
				}
				if (!this.Reader())
				{
					return new Errors(27);
				}
				if (!this.Parser())
				{
					return new Errors(25);
				}
				if ((this._Flags[0] & 32) != 0)
				{
					return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
				}
			}
			return null;
		}

        /// <summary>
        /// Both of these operations answer Errors(222) without contacting the printer.
        /// </summary>
        public Errors RegisterCashPaymentTotal()
        {
            return new Errors(222);
        }

        public Errors DeleteReceiptItem(bool last)
        {
            return new Errors(222);
        }
		
		
		/// <summary>
		/// Closes the fiscal receipt with '8'. From the reply it reads two four-digit counters:
		/// chars 0..3 into All and chars 5..8 into Receipt, skipping the char at index 4.
		/// </summary>
		public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
		{
			if (this._Port == IntPtr.Zero || opens == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'8', string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			// The digits '0','0','1','2' give 12. The reply is read this way without checking
			// _Parse.
			opens.All = ((int)this._Parser[0] - 48) * 1000 + ((int)this._Parser[1] - 48) * 100 + ((int)this._Parser[2] - 48) * 10 + ((int)this._Parser[3] - 48);
			opens.Receipt = ((int)this._Parser[5] - 48) * 1000 + ((int)this._Parser[6] - 48) * 100 + ((int)this._Parser[7] - 48) * 10 + ((int)this._Parser[8] - 48);
			return null;
		}
		
		
		/// <summary>
		/// Opens a fiscal receipt with '0', sending the given user's Ptr and Password followed by
		/// ",1". It reads back the same two counters as CloseFiscalReceipt.
		/// </summary>
		public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
		{
			if (this._Port == IntPtr.Zero || statistics == null || user == null || user.Password == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'0', user.Ptr.ToString() + "," + user.Password + "," + '1'))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			statistics.All = ((int)this._Parser[0] - 48) * 1000 + ((int)this._Parser[1] - 48) * 100 + ((int)this._Parser[2] - 48) * 10 + ((int)this._Parser[3] - 48);
			statistics.Receipt = ((int)this._Parser[5] - 48) * 1000 + ((int)this._Parser[6] - 48) * 100 + ((int)this._Parser[7] - 48) * 10 + ((int)this._Parser[8] - 48);
			return null;
		}
		
		
		/// <summary>
		/// Sends '5' with a tab, then the char whose code is payment.Fiscal, then the amount in
		/// Digits.Neutral format. A zero or negative amount returns Errors(0).
		/// </summary>
		public Errors RegisterPayment(Payment payment, decimal amount)
		{
			if (this._Port == IntPtr.Zero || amount <= 0m)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'5', "\t" + (char)((int)payment.Fiscal) + amount.ToString(Digits.Neutral)))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// Sells a single unit.
		/// </summary>
		public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
		{
			return this.RegisterReceiptItem(tradeItem, 1m, price, off);
		}
		
		
		/// <summary>
		/// Sells an item with command 58; a negative quantity sends a minus sign before the
		/// builder's fields for the positive quantity. A zero quantity returns Errors(0). The
		/// builder is chosen with the same discount rule as CalculateItemAmount, so the printed
		/// amount matches the one the POS computes.
		/// </summary>
		public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
		{
			if (this._Port == IntPtr.Zero || tradeItem == null || quantity == 0m)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			IRegisterReceiptItemParametersBuilder registerReceiptItemParametersBuilder = RegisterReceiptItemParametersBuilderFactory.Create(useDiscount && !tradeItem.UsePriceAlways && tradeItem.DiscountPercent > 0m, fiscalItemDiscountDisplay);
			if (quantity < 0m)
			{
				if (!Writer(58, "-" + registerReceiptItemParametersBuilder.Build(tradeItem, -quantity)))
				{
					return new Errors(25);
				}
			}
			else if (!Writer(58, registerReceiptItemParametersBuilder.Build(tradeItem, quantity)))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			// After a sale with a discount and a positive quantity, in this display mode, the
			// builder may supply an extra text line, which is sent with '6'. An empty text sends
			// nothing.
			if (tradeItem.DiscountPercent > 0m && quantity > 0m && (this.fiscalItemDiscountDisplay == FiscalItemDiscountDisplay.NoDiscountRedemptionIfAny || this.fiscalItemDiscountDisplay == FiscalItemDiscountDisplay.NoDiscountRedemptionIfAny))
			{
				for (int i = 0; i < 6; i++)
				{
					this._Flags[i] = 0;
				}
				string text = registerReceiptItemParametersBuilder.SetFreeText(tradeItem, quantity, this);
				if (text != string.Empty)
				{
					if (!this.Writer((byte)'6', text))
					{
						return new Errors(25);
					}
					if (!this.Reader())
					{
						return new Errors(27);
					}
					if (!this.Parser())
					{
						return new Errors(25);
					}
					if ((this._Flags[0] & 32) != 0)
					{
						return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
					}
				}
			}
			return null;
		}
		
		
		/// <summary>
		/// Queries the open receipt with 'L' and "T". Field 0 starting with '1' means open; field 1
		/// is the record count; fields 2 and 3 are in hundredths. Tender is 0 when the reply has
		/// only three fields.
		/// </summary>
		public Errors GetFiscalTransactionState(FiscalTransactionState state)
		{
			if (this._Port == IntPtr.Zero || state == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'L', "T"))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if (this._Parse > 0U)
			{
				try
				{
					var content = new string(this._Parser, 0, (int)this._Parse);
					string[] fields = content.Split(',');
					state.Open = (fields[0][0] == '1');
					state.Records = int.Parse(fields[1]);
                    state.Amount = decimal.Parse(fields[2], Digits.Neutral) / 100m;
					state.Tender = ((fields.Length > 3) ? (decimal.Parse(fields[3], Digits.Neutral) / 100m) : 0m);
					return null;
				}
				catch
				{
				}
				return new Errors(25);
			}
			return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
		}
		
		
		/// <summary>
		/// Deletes the item stored at ptr in the printer's item table.
		/// </summary>
		public Errors DeleteTradeItem(int ptr)
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'k', "D" + ptr.ToString()))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// Deletes items 1 to 80999 in a single command.
		/// </summary>
		public Errors DeleteTradeItemAll()
		{
			int first = 1;
			int last = 80999;
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'k', "D" + first.ToString() + "," + last.ToString()))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// Sends 'k' "F" and then reads the item at ptr with 'k' "R". Only the framing of the first
		/// reply is checked.
		/// </summary>
		public Errors GetTradeItem(TradeItem tradeItem, int ptr)
		{
			if (this._Port == IntPtr.Zero || tradeItem == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'k', "F"))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'k', "R" + ptr.ToString()))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if (this._Parse > 0U)
			{
				// A reply starting with 'F' or 'N' gives Errors(23), which CheckTradeItem treats
				// as an item not yet programmed.
				if (this._Parser[0] == 'F' || this._Parser[0] == 'N')
				{
					return new Errors(23);
				}
				try
				{
					var content = new string(this._Parser, 0, (int)this._Parse);
					string[] fields = content.Split(',');
					// The first 6 chars of field 4 are dropped when it is longer than 6. The price
					// in field 2 is taken as sent, and the tariff letter in field 1 becomes 1..8.
					tradeItem.Name = this.Maps((fields[4].Length > 6) ? fields[4].Substring(6, fields[4].Length - 6) : fields[4]);
					tradeItem.Price = decimal.Parse(fields[2], Digits.Neutral);
					tradeItem.Tariff = this.Tariffs(fields[1][0]);
					return null;
				}
				catch
				{
				}
				return new Errors(25);
			}
			return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
		}
		
		
		/// <summary>
		/// Programs an item: 'k' with 'P', the tariff letter, the item number, the price with two
		/// decimals, 0, and the name mapped with commas turned into dots and cut to 36 chars. A
		/// tariff outside 1..8 makes Tariffs(byte) give '\0'.
		/// </summary>
		public Errors SetTradeItem(TradeItem tradeItem, bool names)
		{
			if (this._Port == IntPtr.Zero || tradeItem == null || tradeItem.Name == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			IRegisterReceiptItemParametersBuilder registerReceiptItemParametersBuilder = RegisterReceiptItemParametersBuilderFactory.Create(useDiscount && !tradeItem.UsePriceAlways && tradeItem.DiscountPercent > 0m, fiscalItemDiscountDisplay);
			if (!this.Writer((byte)'k', string.Concat(new object[]
			{
				'P',
				this.Tariffs(tradeItem.Tariff),
				tradeItem.Ptr.ToString(),
				',',
				registerReceiptItemParametersBuilder.GetPriceForProgramming(tradeItem).ToString("N2", Digits.Neutral),
				",0,",
				this.Maps(tradeItem.Name, 36, true)
			})))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		public Errors SetTradeItem(TradeItem tradeItem)
		{
			return null;
		}
		
		
		/// <summary>
		/// Sends any command id with raw content. If the reply has data, records is replaced by a
		/// new list holding each comma-separated field as a string.
		/// </summary>
		public Errors SetTradeItem(ref List<object> records, byte id, string content)
		{
			if (this._Port == IntPtr.Zero || records == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer(id, content))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if (this._Parse > 0U)
			{
				try
				{
					var content2 = new string(this._Parser, 0, (int)this._Parse);
					string[] fields = content2.Split(',');
					records = new List<object>();
					for (int i = 0; i < fields.Length; i++)
					{
						records.Add(fields[i]);
					}
					return null;
				}
				catch
				{
				}
				return new Errors(25);
			}
			return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
		}
		
		
		/// <summary>
		/// Changes the price of item Ptr with 'k' and "C", sending the price with two decimals. A
		/// zero or negative price returns Errors(0).
		/// </summary>
		public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
		{
			if (this._Port == IntPtr.Zero || tradeItem == null || price <= 0m)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'k', "C" + tradeItem.Ptr.ToString() + "," + price.ToString("N2", Digits.Neutral)))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// Reads the item stored under tradeItem.Ptr into a temporary TradeItem. If it exists, null
		/// is returned; tariff is set to the printer's value only when it differs from
		/// tradeItem.Tariff.
		/// </summary>
		public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
		{
			if (this._Port == IntPtr.Zero || tradeItem == null)
			{
				return new Errors(0);
			}
			TradeItem tradeItem2 = new TradeItem();
			Errors errors = this.GetTradeItem(tradeItem2, tradeItem.Ptr);
			if (errors == null)
			{
				if (tradeItem.Tariff != tradeItem2.Tariff)
				{
					tariff = (int)tradeItem2.Tariff;
				}
				return null;
			}
			// An item not yet programmed is written with SetTradeItem; any other error is passed
			// back unchanged.
			if (errors.Ptr == 23)
			{
				return this.SetTradeItem(tradeItem, names);
			}
			return errors;
		}
		
		
		/// <summary>
		/// Field order in the 'k' "I" reply: capacity, count, then the value stored in Name.
		/// </summary>
		public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
		{
			if (this._Port == IntPtr.Zero || tradeItems == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'k', "I"))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if (this._Parse > 0U)
			{
				try
				{
					var content = new string(this._Parser, 0, (int)this._Parse);
					string[] fields = content.Split(',');
                    tradeItems.Name = int.Parse(fields[2], Digits.Neutral);
                    tradeItems.Capacity = int.Parse(fields[0], Digits.Neutral);
                    tradeItems.Count = int.Parse(fields[1], Digits.Neutral);
					return null;
				}
				catch
				{
				}
				return new Errors(25);
			}
			return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
		}
		
		
		public Errors PrintDiagnosticReport()
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'G', string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// 'o' with "1" when all is true, "2" otherwise.
		/// </summary>
		public Errors PrintTradeItemsReport(bool all)
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'o', all ? "1" : "2"))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// Both bounds are sent as ddMMyy, separated by a comma. A start later than stop returns
		/// Errors(40) before anything is sent.
		/// </summary>
		public Errors PrintPeriodicReport(DateTime start, DateTime stop)
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			if (start > stop)
			{
				return new Errors(40);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'O', start.ToString("ddMMyy") + "," + stop.ToString("ddMMyy")))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// 'E' with "2" when partial is true, "3" otherwise. PrintZReport sends the same command
		/// with "0".
		/// </summary>
		public Errors PrintXReport(bool partial)
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'E', partial ? "2" : "3"))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		public Errors PrintZReport()
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'E', "0"))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}
		
		
		/// <summary>
		/// Opens and configures the port. Calling it while already started returns Errors(20) and
		/// keeps the existing handle; a null port or a number outside 1..ComPortMaxValue returns
		/// Errors(0).
		/// </summary>
		public Errors Start(Serials.Port port)
		{
			if (!this.Started)
			{
				if (port == null || port.PortNumber < 1U || (long)((ulong)port.PortNumber) > SerialPortCommunicatorUtil.ComPortMaxValue)
				{
					return new Errors(0);
				}
				// Win32 flags: read and write access (0xC0000000), no sharing, open existing (3),
				// and overlapped I/O (0x40000000), which Read and Write depend on.
				this._Port = Serials.CreateFile("\\\\.\\COM" + port.PortNumber.ToString(), 3221225472U, 0U, IntPtr.Zero, 3U, 1073741824U, IntPtr.Zero);
				if (this._Port.ToInt32() != -1)
				{
					Serials.SetupComm(this._Port, 1024U, 1024U);
					Serials.DCB dcb = default(Serials.DCB);
					dcb.DCBlength = (uint)Marshal.SizeOf(dcb);
					if (Serials.GetCommState(this._Port, ref dcb))
					{
						dcb.BaudRate = port.BaudRate;
						// Parity 0 and StopBits 0 mean no parity and one stop bit in the Win32
						// DCB.
						dcb.Parity = 0;
						dcb.ByteSize = 8;
						dcb.StopBits = 0;
						// Clears DCB flag bits 2..6 and 12..13, the CTS and DSR output flow, DTR
						// control, DSR sensitivity and RTS control fields, so no hardware
						// handshake is used.
						dcb.fBitFields &= 0xFFFFCF83U;
						if (Serials.SetCommState(this._Port, ref dcb))
						{
							var timeouts = default(Serials.COMMTIMEOUTS);
							// A read stops after 100 ms between bytes or 10 s in all. A write may
							// take 100 ms per byte plus 10 s, so a 20-byte frame may take up to
							// 12000 ms.
							timeouts.ReadIntervalTimeout = 100U;
							timeouts.ReadTotalTimeoutConstant = 10000U;
							timeouts.WriteTotalTimeoutMultiplier = 100U;
							timeouts.WriteTotalTimeoutConstant = 10000U;
							if (Serials.SetCommTimeouts(this._Port, ref timeouts))
							{
								return null;
							}
						}
					}
					// Any failed setup step closes the handle, resets _Port and returns
					// Errors(20).
					Serials.CloseHandle(this._Port);
				}
				this._Port = IntPtr.Zero;
			}
			return new Errors(20);
		}
		
		
		public Errors Status()
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'J', string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			return null;
		}


		public event CancelEventHandler LoopEvent;
		
		private void OnLoopEvent(CancelEventArgs e)
		{
			if (this.LoopEvent != null)
			{
				this.LoopEvent(this, e);
			}
		}

		/// <summary>
		/// Closes the port only if it is open, so calling it twice is harmless.
		/// </summary>
		public void Stop()
		{
			if (this.Started)
			{
				Serials.CloseHandle(this._Port);
				this._Port = IntPtr.Zero;
			}
		}
		
		
		public event CancelEventHandler WaitChanged;
		
		private void OnWaitChanged(CancelEventArgs e)
		{
			if (this.WaitChanged != null)
			{
				this.WaitChanged(this, e);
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
		/// Fills tariffs from two commands: 'S' gives usage flags in field 2, and 'a' gives the
		/// eight rates. Slot 8 is always set unused with rate 0. A rejected command returns
		/// Errors(31) without checking _Flags[2], and any parsing exception gives Errors(25).
		/// </summary>
		public Errors Tariffs(Tariffs tariffs)
		{
			if (this._Port == IntPtr.Zero || tariffs == null)
			{
				return new Errors(0);
			}
			try
			{
				for (int i = 0; i < 6; i++)
				{
					this._Flags[i] = 0;
				}
				if (!this.Writer((byte)'S', string.Empty))
				{
					return new Errors(25);
				}
				if (!this.Reader())
				{
					return new Errors(27);
				}
				if (!this.Parser())
				{
					return new Errors(25);
				}
				if ((this._Flags[0] & 32) != 0)
				{
					return new Errors(31);
				}
                var flags = new string(this._Parser, 0, (int)this._Parse);
				string[] fields = flags.Split(',');
				for (int i = 0; i < 8; i++)
				{
					// Field 2 needs at least eight '0'/'1' chars; "11000000" marks Used[0] and
					// Used[1] only.
					tariffs.Used[i] = (fields[2][i] == '1');
				}
				tariffs.Used[8] = false;
				for (int i = 0; i < 6; i++)
				{
					this._Flags[i] = 0;
				}
				if (!this.Writer((byte)'a', string.Empty))
				{
					return new Errors(25);
				}
				if (!this.Reader())
				{
					return new Errors(27);
				}
				if (!this.Parser())
				{
					return new Errors(25);
				}
				if ((this._Flags[0] & 32) != 0)
				{
					return new Errors(31);
				}
                flags = new string(this._Parser, 0, (int)this._Parse);
                fields = flags.Split(',');
				for (int i = 0; i < 8; i++)
				{
                    tariffs.Tariff[i] = decimal.Parse(fields[i], Digits.Neutral);
				}
				tariffs.Tariff[8] = 0m;
				return null;
			}
			catch
			{
			}
			return new Errors(25);
		}
		
		
		public Errors SetTime()
		{
			return null;
		}
		
		
		/// <summary>
		/// Reads the printer clock, moves it one hour back or forward, and writes it back. A failed
		/// read returns that error without writing anything.
		/// </summary>
		public Errors Time(bool back)
		{
			var time = default(DateTime);
			var timeSpan = new TimeSpan(1, 0, 0);
			Errors errors = this.Time(ref time);
			if (errors != null)
			{
				return errors;
			}
			time = ((!back) ? (time + timeSpan) : (time - timeSpan));
			return this.Time(time);
		}
		
		
		/// <summary>
		/// Returns the printer's clock reply as raw text.
		/// </summary>
		public Errors Time(ref string date)
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'>', string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if (this._Parse > 0U)
			{
				date = new string(this._Parser, 0, (int)this._Parse);
				return null;
			}
			return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
		}
		
		
		/// <summary>
		/// Parses the reply by position: day at 0, month at 3, two-digit year at 6 (plus 2000),
		/// hour at 9, minute at 12. Seconds at 15 are used only when the text is longer than 16
		/// chars and default to 0.
		/// </summary>
		public Errors Time(ref DateTime date)
		{
			if (this._Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'>', string.Empty))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if (this._Parse > 0U)
			{
				try
				{
					var content = new string(this._Parser, 0, (int)this._Parse);
					date = new DateTime(2000 + int.Parse(content.Substring(6, 2)), int.Parse(content.Substring(3, 2)), int.Parse(content.Substring(0, 2)), int.Parse(content.Substring(9, 2)), int.Parse(content.Substring(12, 2)), (content.Length > 16) ? int.Parse(content.Substring(15, 2)) : 0);
					return null;
				}
				catch
				{
				}
				return new Errors(25);
			}
			return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
		}


		public Errors CheckServer(string parameter)
		{
			return null;
		}
		
		
		/// <summary>
		/// Sends 'f' with this.User's Ptr and Password and the name mapped with commas turned into
		/// dots and cut to 24 chars. User.Name is changed only after the printer accepts, and it
		/// keeps the unmapped name.
		/// </summary>
		public Errors SetOperatorName(string name)
		{
			if (this._Port == IntPtr.Zero || name == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				this._Flags[i] = 0;
			}
			if (!this.Writer((byte)'f', string.Format("{0},{1},{2}", this.User.Ptr, this.User.Password, this.Maps(name, 24, true))))
			{
				return new Errors(25);
			}
			if (!this.Reader())
			{
				return new Errors(27);
			}
			if (!this.Parser())
			{
				return new Errors(25);
			}
			if ((this._Flags[0] & 32) != 0)
			{
				return new Errors((this._Flags[2] & 1) != 0 ? 30 : 31);
			}
			this.User.Name = name;
			return null;
		}

		/// <summary>
		/// The discounted calculator is used only when UseDiscount is on, the item may not ignore
		/// discounts, and its discount is positive. RegisterReceiptItem applies the same rule when
		/// picking its builder.
		/// </summary>
		public decimal CalculateItemAmount(SaleItem item)
		{
			return RegisterReceiptItemParametersBuilderFactory.CreateCalculator(useDiscount && !item.UsePriceAlways && item.DiscountPercent > 0).CalculateAmount(item);
		}

		public decimal CalculateItemPrice(SaleItem item)
		{
			return RegisterReceiptItemParametersBuilderFactory.CreateCalculator(useDiscount && !item.UsePriceAlways && item.DiscountPercent > 0).CalculatePrice(item);
		}
		
		/// <summary>
		/// Picks the amount calculator matching the discount setting; the UseDiscount setter calls
		/// it before storing the flag.
		/// </summary>
		private void EnablePercentualDiscount(bool enable)
		{
            if (enable)
            {
                amountCalculator = new DiscountItemAmountCalculator();
            }
            else
            {
                amountCalculator = new AppliedPriceItemAmountCalculator();
            }
            
		}

		// Properties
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
				return 1m;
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
		/// These three read bits of the status bytes from the last accepted reply: bit 8 of
		/// _Flags[5], bit 32 of _Flags[2] and bit 8 of _Flags[2]. They read false while _Flags is
		/// cleared.
		/// </summary>
		public bool Fiscalized
		{
			get
			{
				return (this._Flags[5] & 8) != 0;
			}
		}
		
		
		public bool HasDocument
		{
			get
			{
				return (this._Flags[2] & 32) != 0;
			}
		}
		
		
		public bool HasReceipt
		{
			get
			{
				return (this._Flags[2] & 8) != 0;
			}
		}


		public uint Line1
		{
			get
			{
				return 0U;
			}
		}
		
		
		public uint Line2
		{
			get
			{
				return 0U;
			}
		}
		
		public uint LinePtr
		{
			get
			{
				return 6U;
			}
		}
		
		public uint LineUser
		{
			get
			{
				return 7U;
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
		/// Follows _Port: true from a successful Start until Stop.
		/// </summary>
		public bool Started
		{
			get
			{
				return this._Port != IntPtr.Zero;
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
				return this._User;
			}
		}

        public bool ChangeablePrice
        {
            get
            {
                return true;
            }
        }

	    public bool UseDiscount
	    {
	        get
	        {
                return useDiscount;
	        }

	        set
	        {
	            this.EnablePercentualDiscount(value);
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

        public bool IsCashbackEnabled(PaymentType type)
        {
            return true;
        }

        public bool RoundTotalOnPayment
        {
            get
            {
                return false;
            }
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

        public bool FlagNonFiscalReceiptAllowed
        {
            get
            {
                return true;
            }
        }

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

        public bool OnLineFiscalization
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Same width PrintNonFiscalText uses to cut each line.
        /// </summary>
        public override int PaperWidth
        {
            get
            {
                return paperwidth;
            }
        }

        public bool SetTimeSynchronizeWithPOS
        {
            get
            {
                return false;
            }
        }

        public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            return null;
        }

        public Errors RegisterVoidReceiptItem(Back tradeItem)
        {
            return null;
        }

        public Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters)
        {
            return null;
        }

        public event OnMessageReceivedHandler OnMessageReceived;
    }
}

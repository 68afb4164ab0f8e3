/*
 * Drives a fiscal printer over a Windows serial port using a framed request and reply protocol
 * with overlapped I/O. Most device commands follow the same steps: clear the six status bytes,
 * build and send a frame with Writer, collect the reply byte by byte with Reader, check and unpack
 * it with Parser, then turn flag bits or reply fields into an Errors result, where null means
 * success. The frame buffers, sequence tag, counters and flags are instance fields that every
 * command reuses and nothing locks. The Maps family converts text between Unicode and the device's
 * one-byte code page in both directions. Start opens and configures the port and Stop closes it;
 * many interface members are fixed values or return null without any I/O.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using Albeno.Commons.Binary;
using Albeno.Pos.Formats;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
	internal class Fp100bhrs : FiscalBase, IFiscal
	{
		/// <summary>
		/// Number of payload characters Parser copied into _Parser from the last reply; zero when
		/// the frame was rejected or carried no payload.
		/// </summary>
		private uint _Parse;

		/// <summary>
		/// Count of bytes Reader has stored in _Reader; Parser measures the trailer markers back
		/// from this value.
		/// </summary>
		private uint _Read;

		/// <summary>
		/// Total length of the frame Writer built; Write sends exactly this many bytes, and a
		/// resend from Reader reuses the same frame.
		/// </summary>
		private uint _Write;

		private readonly IItemAmountCalculator amountCalculator = new AppliedPriceItemAmountCalculator();

		/// <summary>
		/// Receives one byte per overlapped read; it is pinned because the driver may fill it after
		/// ReadFile has returned.
		/// </summary>
		private byte[] _Buffer = new byte[1];

		/// <summary>
		/// Signalled when an overlapped read completes; the constructor puts its handle into the
		/// read OVERLAPPED so Read can wait on it.
		/// </summary>
		private AutoResetEvent _EventRead = new AutoResetEvent(false);

		/// <summary>
		/// Signalled when an overlapped write completes; wired into the write OVERLAPPED by the
		/// constructor.
		/// </summary>
		private AutoResetEvent _EventWrite = new AutoResetEvent(false);

		/// <summary>
		/// Six status bytes copied from each valid reply. Commands treat bit 0x20 of byte 0 as
		/// failure and use bit 1 of byte 2 to choose between error 30 and 31, while Fiscalized and
		/// HasReceipt read bits of bytes 5 and 2.
		/// </summary>
		private byte[] _Flags = new byte[6];

		/// <summary>
		/// A one-element array so the struct can be pinned and passed by ref to the Win32 calls.
		/// </summary>
		private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];

		private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];

		/// <summary>
		/// Sized for the largest payload: Reader keeps at most 215 bytes, and Parser takes 17 of
		/// them for framing, which leaves 198.
		/// </summary>
		private char[] _Parser = new char[198];

		/// <summary>
		/// Native port handle; IntPtr.Zero means not started, and every command checks for it
		/// before any I/O.
		/// </summary>
		private IntPtr _Port = IntPtr.Zero;

		/// <summary>
		/// Holds up to 215 bytes, which is the longest reply Reader accepts before it gives up.
		/// </summary>
		private byte[] _Reader = new byte[215];

		/// <summary>
		/// Sequence tag; it starts at 127 so the first increment in Writer wraps it to 32, keeping
		/// tags in 32..127. Parser requires the reply to echo it.
		/// </summary>
		private byte _Tag = 127;

		private User _User = new User(1u, string.Empty, "0000");

		/// <summary>
		/// Outgoing frame; Writer only builds frames shorter than 214 bytes, so indexes 0..212 are
		/// enough.
		/// </summary>
		public byte[] _Writer = new byte[213];

		private bool useDiscount;

		private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;
        private IList<string> additionalInfoNonFiscalTextList = new List<string>();

        /// <summary>
        /// Must run before any I/O: it links the completion events to the OVERLAPPED structs and
        /// pins the buffers that the overlapped calls write to asynchronously.
        /// </summary>
        public Fp100bhrs()
		{
			_OverlappedRead[0].hEvent = _EventRead.Handle;
			_OverlappedWrite[0].hEvent = _EventWrite.Handle;
			Serials.Pin(_Buffer, _Writer, _OverlappedRead, _OverlappedWrite);
		}

		/// <summary>
		/// Converts reply text from the device code page to Unicode. Codes 192..216 and 224..248
		/// shift up by 848 into Cyrillic, e.g. 192 + 848 = 1040. The switch covers the other
		/// letters, and anything else becomes '?'. Null or empty input gives an empty string.
		/// </summary>
		private string Maps(string buffer)
		{
			string text = string.Empty;
			if (buffer != null && buffer.Length > 0)
			{
				int code = 0;
				foreach (char c in buffer)
				{
					code = c;
					if (code >= 32 && code < 127)
					{
						text += c;
					}
					else if ((code >= 192 && code < 217) || (code >= 224 && code < 249))
					{
						text += (char) (code + 848);
					}
					else
					{
						switch (code)
						{
							case 220:
								text += 'Ć';
								break;
							case 252:
								text += 'ć';
								break;
							case 218:
								text += 'Đ';
								break;
							case 250:
								text += 'đ';
								break;
							case 221:
								text += 'Č';
								break;
							case 253:
								text += 'č';
								break;
							case 222:
								text += 'Š';
								break;
							case 254:
								text += 'š';
								break;
							case 219:
								text += 'Ž';
								break;
							case 251:
								text += 'ž';
								break;
							case 128:
								text += 'Ђ';
								break;
							case 163:
								text += 'Ј';
								break;
							case 138:
								text += 'Љ';
								break;
							case 140:
								text += 'Њ';
								break;
							case 142:
								text += 'Ћ';
								break;
							case 143:
								text += 'Џ';
								break;
							case 144:
								text += 'ђ';
								break;
							case 188:
								text += 'ј';
								break;
							case 154:
								text += 'љ';
								break;
							case 156:
								text += 'њ';
								break;
							case 158:
								text += 'ћ';
								break;
							case 159:
								text += 'џ';
								break;
							default:
								text += '?';
								break;
						}
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Reverse of the one-argument Maps: Cyrillic 1040..1064 and 1072..1096 shift down by 848,
		/// for example 'А' (1040) becomes 192, the switch handles the other letters, and anything
		/// unknown becomes '?'. When point is set, commas become dots before conversion, so the
		/// text adds no comma separators to a comma-delimited payload.
		/// </summary>
		private string Maps(string buffer, int length, bool point)
		{
			string text = string.Empty;
			if (buffer != null)
			{
				if (point)
				{
					buffer = buffer.Replace(",", ".");
				}
				if (buffer.Length > 0)
				{
					int code = 0;
					foreach (char c in buffer)
					{
						code = c;
						if (code >= 32 && code < 127)
						{
							text += c;
						}
						else if ((code >= 1040 && code < 1065) || (code >= 1072 && code < 1097))
						{
							text += (char) (code - 848);
						}
						else
						{
							switch (code)
							{
								case 262:
									text += 'Ü';
									break;
								case 263:
									text += 'ü';
									break;
								case 268:
									text += 'Ý';
									break;
								case 269:
									text += 'ý';
									break;
								case 272:
									text += 'Ú';
									break;
								case 273:
									text += 'ú';
									break;
								case 352:
									text += 'Þ';
									break;
								case 353:
									text += 'þ';
									break;
								case 381:
									text += 'Û';
									break;
								case 382:
									text += 'û';
									break;
								case 1026:
									text += '\u0080';
									break;
								case 1032:
									text += '£';
									break;
								case 1033:
									text += '\u008a';
									break;
								case 1034:
									text += '\u008c';
									break;
								case 1035:
									text += '\u008e';
									break;
								case 1039:
									text += '\u008f';
									break;
								case 1106:
									text += '\u0090';
									break;
								case 1112:
									text += '¼';
									break;
								case 1113:
									text += '\u009a';
									break;
								case 1114:
									text += '\u009c';
									break;
								case 1115:
									text += '\u009e';
									break;
								case 1119:
									text += '\u009f';
									break;
								default:
									text += '?';
									break;
							}
						}
					}
					// Truncation happens after conversion, so length counts device characters. For
					// example, a 40-character name with length 32 keeps its first 32; zero or a
					// negative length keeps everything.
					if (length > 0 && text.Length > length)
					{
						text = text.Substring(0, length);
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Same mapping as Maps(buffer, length, point), except that accented Latin letters lose
		/// their marks, for example 'Č' (268) becomes 'C'. Display uses it for text shown on the
		/// device display.
		/// </summary>
		private string Maps2(string buffer, int length)
		{
			string text = string.Empty;
			if (buffer != null && buffer.Length > 0)
			{
				int code = 0;
				foreach (char c in buffer)
				{
					code = c;
					if (code >= 32 && code < 127)
					{
						text += c;
					}
					else if ((code >= 1040 && code < 1065) || (code >= 1072 && code < 1097))
					{
						text += (char) (code - 848);
					}
					else
					{
						switch (code)
						{
							case 262:
								text += 'C';
								break;
							case 263:
								text += 'c';
								break;
							case 268:
								text += 'C';
								break;
							case 269:
								text += 'c';
								break;
							case 272:
								text += 'D';
								break;
							case 273:
								text += 'd';
								break;
							case 352:
								text += 'S';
								break;
							case 353:
								text += 's';
								break;
							case 381:
								text += 'Z';
								break;
							case 382:
								text += 'z';
								break;
							case 1026:
								text += '\u0080';
								break;
							case 1032:
								text += '£';
								break;
							case 1033:
								text += '\u008a';
								break;
							case 1034:
								text += '\u008c';
								break;
							case 1035:
								text += '\u008e';
								break;
							case 1039:
								text += '\u008f';
								break;
							case 1106:
								text += '\u0090';
								break;
							case 1112:
								text += '¼';
								break;
							case 1113:
								text += '\u009a';
								break;
							case 1114:
								text += '\u009c';
								break;
							case 1115:
								text += '\u009e';
								break;
							case 1119:
								text += '\u009f';
								break;
							default:
								text += '?';
								break;
						}
					}
				}
				if (length > 0 && text.Length > length)
				{
					text = text.Substring(0, length);
				}
			}
			return text;
		}

		/// <summary>
		/// Accepts the reply only if byte 0 is 1, bytes 2 and 3 echo the tag and command of the
		/// last request, and the markers 4, 5 and 3 sit at _Read-13, _Read-6 and the last byte. The
		/// payload runs from index 4 to _Read-14. For example, with _Read 20 the payload is indexes
		/// 4..6 (20-17 = 3 chars) and the flags are indexes 8..13.
		/// </summary>
		private bool Parser()
		{
			_Parse = 0u;
			if (_Read > 16 && _Reader[0] == 1 && _Reader[2] == _Writer[2] && _Reader[3] == _Writer[3] && _Reader[_Read - 13] == 4 && _Reader[_Read - 6] == 5 && _Reader[_Read - 1] == 3)
			{
				// Flags are copied even when the payload is empty, so commands with no reply data
				// can still report device errors.
				Array.Copy(_Reader, _Read - 12, _Flags, 0L, 6L);
				_Parse = _Read - 17;
				if (_Parse > 0)
				{
					// Array.Copy widens each byte into a char with the same code; Maps later turns
					// these codes into Unicode.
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
		/// Reads exactly one byte into _Buffer. If ReadFile completes at once, its count is used.
		/// If the read is pending, it waits up to wait milliseconds, cancels the I/O on timeout,
		/// then gets the result without waiting again. It returns true only when one byte arrived.
		/// </summary>
		private bool Read(int wait)
		{
			uint NumberOfBytesRead = 0u;
			if (Serials.ReadFile(_Port, _Buffer, 1u, ref NumberOfBytesRead, ref _OverlappedRead[0]))
			{
				return NumberOfBytesRead == 1;
			}
			if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
			{
				if (!_EventRead.WaitOne(wait, false)) Serials.CancelIo(_Port);
				Serials.GetOverlappedResult(_Port, ref _OverlappedRead[0], ref NumberOfBytesRead, false);
				return NumberOfBytesRead == 1;
			}
			return false;
		}

		/// <summary>
		/// Collects one reply frame into _Read and _Reader. Byte 21 makes it resend the frame in
		/// _Writer and start over: the first two times it resends, and the third time it returns
		/// false. Byte 22 is skipped, and byte 3 is stored and ends the frame. A read timeout, or
		/// 215 bytes with no terminator, returns false.
		/// </summary>
		private bool Reader()
		{
			byte b = 0;
			_Read = 0u;
			while (true)
			{
				if (!Read(11000))
				{
					return false;
				}
				switch (_Buffer[0])
				{
					case 21:
						b = (byte) (b + 1);
						if (b < 3 && Write(11000))
						{
							// Discards any partial reply so the answer to the resent frame starts
							// at index 0.
							_Read = 0u;
							continue;
						}
						return false;
					case 22:
						continue;
					case 3:
						_Reader[_Read++] = 3;
                        return true;
				}
				_Reader[_Read++] = _Buffer[0];
				if (_Read <= 214)
				{
					continue;
				}
				break;
			}
			return false;
		}

		/// <summary>
		/// Maps a tariff letter to its index 1..4; any other letter gives 0.
		/// </summary>
		private byte Tariffs(char tariff)
		{
			switch (tariff)
			{
				case 'A':
					return 1;
				case 'E':
					return 2;
				case 'J':
					return 3;
				case 'K':
					return 4;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Inverse of Tariffs(char); an index outside 1..4 gives '\0', which SetTradeItem would
		/// then put into its payload.
		/// </summary>
		private char Tariffs(byte tariff)
		{
			switch (tariff)
			{
				case 1:
					return 'A';
				case 2:
					return 'E';
				case 3:
					return 'J';
				case 4:
					return 'K';
				default:
					return '\0';
			}
		}

		/// <summary>
		/// Sends the first _Write bytes of _Writer. If the write is pending, it waits up to wait
		/// milliseconds and then gets the result without waiting again. It succeeds only if every
		/// byte was written.
		/// </summary>
		private bool Write(int wait)
		{
			uint NumberOfBytesWritten = 0u;
			if (Serials.WriteFile(_Port, _Writer, _Write, ref NumberOfBytesWritten, ref _OverlappedWrite[0]))
			{
				return NumberOfBytesWritten == _Write;
			}
			if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
			{
				_EventWrite.WaitOne(wait, false);
				Serials.GetOverlappedResult(_Port, ref _OverlappedWrite[0], ref NumberOfBytesWritten, false);
				return NumberOfBytesWritten == _Write;
			}
			return false;
		}

		/// <summary>
		/// Builds the frame [1][length][tag][id][payload][5][4 checksum digits][3] and sends it.
		/// The frame length is payload + 10, and content of 204 or more characters is refused. For
		/// example, an empty payload gives _Write 10, a length byte of 36, the marker at 4, the
		/// checksum at 5..8 and the terminator at 9.
		/// </summary>
		private bool Writer(byte id, string content)
		{
			char[] chars = content.ToCharArray();
			_Write = (uint) (10 + chars.Length);
			if (_Write < 214)
			{
				// The tag advances before each new frame, so Parser can match a reply to its
				// request. Resends from Reader keep the old tag because they send the frame again
				// without rebuilding it.
				_Tag += 1;
				if (_Tag > 127)
				{
					_Tag = 32;
				}
				// The length byte is the frame length minus 6, plus 32. The largest frame (213)
				// gives 239, which still fits in a byte.
				uint value = (byte) (_Write - 6 + 32);
				// The checksum covers the length byte, tag, id, payload and the marker 5. With an
				// empty payload, tag 32 and id 74 it is 36+32+74+5 = 147.
				uint checksum = value + _Tag + id + 5;
				_Writer[0] = 1;
				_Writer[1] = (byte) value;
				_Writer[2] = _Tag;
				_Writer[3] = id;
				_Writer[_Write - 6] = 5;
				_Writer[_Write - 1] = 3;
				for (int i = 0; i < chars.Length; i++)
				{
					// The cast keeps only the low 8 bits of each char, so content must already be
					// in device codes, such as the output of Maps.
					value = (byte) chars[i];
					_Writer[i + 4] = (byte) value;
					checksum += value;
				}
				// Four hex digits are always enough: the largest sum is 626 + 203×255 = 52391,
				// which is below 65536. 147 gives "0093".
				char[] checksumDigits = checksum.ToString("X4").ToCharArray();
				for (int j = 0; j < 4; j++)
				{
					char c = checksumDigits[j];
					value = (byte) c;
					if (char.IsLetter(c))
					{
						// Hex letters move down by 7 so every digit byte lies in 48..63; for
						// example, 'A' (65) is sent as 58 and 'B' as 59.
						value -= 7;
					}
					_Writer[_Write - 5u + j] = (byte) value;
				}
				return Write(11000);
			}
			return false;
		}

		public string ReceiptNoLabeler()
		{
			return string.Empty;
		}

		public Errors Cancel()
		{
			return new Errors(222);
		}

		public Errors PrintZReportLogged(ReportZResultFiscal result)
		{
			return PrintZReport();
		}

		public Errors RemainingZReport(ReportZResultFiscal result)
		{
			return null;
		}

		/// <summary>
		/// Runs two exchanges. The reply to command 99 supplies the owner from its first 13
		/// characters. The reply to command 90 is split on commas: the first 6 characters of field
		/// 0 are the version and field 4 is the serial. A failed version check gives 28, a
		/// malformed reply gives 25, and null means success.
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
			// A first reply shorter than 13 characters skips the second exchange and falls through
			// to the flag-based error.
			if (_Parse > 12)
			{
				detects.Owner = Maps(new string(_Parser, 0, 13));
				for (int j = 0; j < 6; j++)
				{
					_Flags[j] = 0;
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
				if (_Parse > 0)
				{
					try
					{
						string[] fields = new string(_Parser, 0, (int) _Parse).Split(',');
						detects.Version = fields[0].Substring(0, 6);
						detects.Serial = Maps(fields[4]);
						if (!Fiscals.Version(detects.Version, new decimal(10, 0, 0, false, 1), "ÁÕ"))
						{
							return new Errors(28);
						}
						return null;
					}
					catch
					{
					}
					return new Errors(25);
				}
			}
			// Failures with no usable reply data map to 30 when bit 1 of flags byte 2 is set, and
			// to 31 otherwise.
			return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
		}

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
			// An amount of 0 sends an empty payload, which only asks for the totals.
			if (!Writer(70, (amount == 0) ? string.Empty : amount.ToString(Digits.Neutral)))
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
			// Only a reply of exactly 43 characters starting with 'P' is accepted; fields 1..3 are
			// in hundredths, so "12345" becomes 123.45.
			if (_Parse == 43 && _Parser[0] == 'P')
			{
				try
				{
					string[] fields = new string(_Parser, 0, (int) _Parse).Split(',');
					deposit.Status = decimal.Parse(fields[1], Digits.Neutral) / 100;
					deposit.In = decimal.Parse(fields[2], Digits.Neutral) / 100;
					deposit.Out = decimal.Parse(fields[3], Digits.Neutral) / 100;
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
		/// Sends command 33 first; its reply must parse, but its flags are not checked. Then it
		/// sends the text, converted by Maps2 and cut to 40 characters, as command 100. Only the
		/// second reply's flags decide the result.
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
			// Bit 0x20 of flags byte 0 marks a failed command; the same check closes most of the
			// commands below.
			if ((_Flags[0] & 0x20) != 0)
			{
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

		public Errors CutPaper()
		{
			return null;
		}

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
		/// A single exchange with command 106 and no payload.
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
			if ((_Flags[0] & 0x20) != 0)
			{
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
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

		public Errors Header(uint header, string buffer)
		{
			if (_Port == IntPtr.Zero || header > 9u)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			// The header number is sent as one digit before the text, for example header 3 with
			// "SHOP" gives "3SHOP". A null buffer sends the digit alone, and the text is cut to 36
			// device characters.
			if (!Writer(43, header + ((buffer == null) ? string.Empty : Maps(buffer, 36, false))))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

		/// <summary>
		/// Uses command 53 with an empty payload; RegisterPayment sends the same command with a
		/// payment code and amount.
		/// </summary>
		public Errors RegisterCashPaymentTotal()
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(53, string.Empty))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

		public Errors DeleteReceiptItem(bool last)
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			// Shares command 52 with RegisterReceiptItem; the payload "VL" or "VF" is chosen by
			// last.
			if (!Writer(52, last ? "VL" : "VF"))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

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
			if ((_Flags[0] & 0x20) != 0)
			{
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			// The reply starts with two four-digit counters, one separator apart, at indexes 0..3
			// and 5..8. Subtracting 48 turns each digit into its value, so "0012,0003" gives All
			// 12 and Receipt 3.
			opens.All = (_Parser[0] - 48) * 1000 + (_Parser[1] - 48) * 100 + (_Parser[2] - 48) * 10 + (_Parser[3] - 48);
			opens.Receipt = (_Parser[5] - 48) * 1000 + (_Parser[6] - 48) * 100 + (_Parser[7] - 48) * 10 + (_Parser[8] - 48);
			return null;
		}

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
			// For example, user Ptr 1, password "0000" and ptr 2 give "0000000000000001,1,0000,2".
			if (!Writer(48, "0000000000000001," + user.Ptr + "," + user.Password + "," + ptr))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			// Same four-digit decoding as in CloseFiscalReceipt.
			statistics.All = (_Parser[0] - 48) * 1000 + (_Parser[1] - 48) * 100 + (_Parser[2] - 48) * 10 + (_Parser[3] - 48);
			statistics.Receipt = (_Parser[5] - 48) * 1000 + (_Parser[6] - 48) * 100 + (_Parser[7] - 48) * 10 + (_Parser[8] - 48);
			return null;
		}

		public Errors RegisterPayment(Payment payment, decimal amount)
		{
			if (_Port == IntPtr.Zero || amount <= 0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			// The payload begins with the character whose code equals payment.Fiscal, followed by
			// the amount in the Digits.Neutral format. Amounts of zero or less are refused before
			// any I/O.
			if (!Writer(53, (char) (int) payment.Fiscal + amount.ToString(Digits.Neutral)))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

		public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
		{
			// Registers a quantity of 1.
			return RegisterReceiptItem(tradeItem, 1, price, off);
		}

		public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
		{
			// A zero quantity is refused; a negative quantity is sent with "S-" and its absolute
			// value, so Ptr 15 and quantity -2 give "S-15*2".
			if (_Port == IntPtr.Zero || tradeItem == null || quantity == 0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (quantity < 0)
			{
				if (!Writer(52, "S-" + tradeItem.Ptr + "*" + (-quantity).ToString(Digits.Neutral)))
				{
					return new Errors(25);
				}
			}
			else if (!Writer(52, "S" + tradeItem.Ptr + "*" + quantity.ToString(Digits.Neutral)))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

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
			// The reply fields are: field 0 with '1' meaning open, field 1 the record count, field
			// 2 the amount in hundredths, and an optional field 3 with the tender in hundredths,
			// which is 0 when absent.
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
			if (_Parse > 0)
			{
				try
				{
					string[] fields = new string(_Parser, 0, (int) _Parse).Split(',');
					state.Open = fields[0][0] == '1';
					state.Records = int.Parse(fields[1]);
					state.Amount = decimal.Parse(fields[2], Digits.Neutral) / 100;
					state.Tender = ((fields.Length <= 3) ? 0 : (decimal.Parse(fields[3], Digits.Neutral) / 100));
					return null;
				}
				catch
				{
				}
				return new Errors(25);
			}
			return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
		}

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
			// Deletes the device article at ptr with command 107 and payload "D" + ptr.
			if (!Writer(107, "D" + ptr))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

		public Errors DeleteTradeItemAll()
		{
			return null;
		}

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
			if (!Writer(107, "R" + ptr))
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
				// A reply starting with 'F' or 'N' gives 23, which CheckTradeItem treats as
				// "article not stored".
				if (_Parser[0] == 'F' || _Parser[0] == 'N')
				{
					return new Errors(23);
				}
				try
				{
					// Field 5 holds the name, field 3 the price (used as sent, with no division by
					// 100) and field 2 the tariff letter. An index out of range or a parse error
					// is caught and gives 25.
					string[] fields = new string(_Parser, 0, (int) _Parse).Split(',');
					tradeItem.Name = Maps(fields[5]);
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

		public Errors SetTradeItem(TradeItem tradeItem, bool names)
		{
			if (_Port == IntPtr.Zero || tradeItem == null || tradeItem.Name == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			// The payload is 'P' or 'p', then the tariff letter, Ptr, a comma, the price and a
			// comma before the name (at most 32 characters, commas turned into dots). For example,
			// tariff 2, Ptr 7, name "Milk" and names true give "PE7,<price>,Milk".
			if (!Writer(107, (names ? "P" : "p") + Tariffs(tradeItem.Tariff) + tradeItem.Ptr + "," + tradeItem.Price.ToString(Digits.Neutral) + "," + Maps(tradeItem.Name, 32, true)))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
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
		/// Reads the stored article first. A different stored tariff is only reported through
		/// tariff and not rewritten; a different price triggers UpdateTradeItem; error 23 programs
		/// the article with SetTradeItem; any other error is returned unchanged.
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
					tariff = tradeItem2.Tariff;
				}
				if (tradeItem.Price == tradeItem2.Price)
				{
					return null;
				}
				return UpdateTradeItem(tradeItem, tradeItem.Price);
			}
			if (errors.Ptr == 23)
			{
				return SetTradeItem(tradeItem, names);
			}
			return errors;
		}

		public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
		{
			// Prices of zero or less are refused before any I/O.
			if (_Port == IntPtr.Zero || tradeItem == null || price <= 0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(107, "C" + tradeItem.Ptr + "," + price.ToString(Digits.Neutral)))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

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
			if (_Parse > 0)
			{
				try
				{
					// The reply has three comma fields, read as integers in order.
					string[] fields = new string(_Parser, 0, (int) _Parse).Split(',');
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
			if ((_Flags[0] & 0x20) != 0)
			{
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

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
			// Sends "1" when all is set and "0" otherwise.
			if (!Writer(111, all ? "1" : "0"))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

		public Errors PrintPeriodicReport(DateTime start, DateTime stop)
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			// A reversed range gives 40 before any I/O; otherwise both bounds are sent as
			// six-digit ddMMyy text.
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
			if ((_Flags[0] & 0x20) != 0)
			{
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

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
			// Shares command 69 with PrintZReport: "1" or "2" here, "0A" for the Z report.
			if (!Writer(69, partial ? "1" : "2"))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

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
			if (!Writer(69, "0A"))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

		/// <summary>
		/// Opens COM port PortNumber in overlapped mode, sets 1024-byte queues, the baud rate from
		/// port and 8 data bits, clears selected DCB bit fields, then sets the timeouts. If any
		/// step fails, the handle is closed and _Port is reset. Calling it while already started
		/// also returns 20 without touching the open port.
		/// </summary>
		public Errors Start(Serials.Port port)
		{
			if (!Started)
			{
				if (port == null || port.PortNumber < 1 || port.PortNumber > SerialPortCommunicatorUtil.ComPortMaxValue)
				{
					return new Errors(0);
				}
				_Port = Serials.CreateFile("\\\\.\\COM" + port.PortNumber, 3221225472u, 0u, IntPtr.Zero, 3u, 1073741824u, IntPtr.Zero);
				// CreateFile reports failure as -1; on that path there is no handle to close, only
				// _Port to reset.
				if (_Port.ToInt32() != -1)
				{
					Serials.SetupComm(_Port, 1024u, 1024u);
					Serials.DCB lpDCB = default(Serials.DCB);
					lpDCB.DCBlength = (uint) Marshal.SizeOf(lpDCB);
					if (Serials.GetCommState(_Port, ref lpDCB))
					{
						lpDCB.BaudRate = port.BaudRate;
						lpDCB.Parity = 0;
						lpDCB.ByteSize = 8;
						lpDCB.StopBits = 0;
						lpDCB.fBitFields &= 0xFFFFCF83u;
						if (Serials.SetCommState(_Port, ref lpDCB))
						{
							Serials.COMMTIMEOUTS lpCommTimeouts = default(Serials.COMMTIMEOUTS);
							lpCommTimeouts.ReadIntervalTimeout = 100u;
							lpCommTimeouts.ReadTotalTimeoutConstant = 10000u;
							lpCommTimeouts.WriteTotalTimeoutMultiplier = 100u;
							lpCommTimeouts.WriteTotalTimeoutConstant = 10000u;
							if (Serials.SetCommTimeouts(_Port, ref lpCommTimeouts))
							{
								return null;
							}
						}
					}
					Serials.CloseHandle(_Port);
				}
				_Port = IntPtr.Zero;
			}
			return new Errors(20);
		}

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
			if ((_Flags[0] & 0x20) != 0)
			{
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

		/// <summary>
		/// Does nothing if the port is not open; afterwards Started is false, so every command
		/// returns 0 until Start succeeds again.
		/// </summary>
		public void Stop()
		{
			if (Started)
			{
				Serials.CloseHandle(_Port);
				_Port = IntPtr.Zero;
			}
		}

		public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
		{
			return record;
		}

		public Errors Tariffs(Tariffs tariffs)
		{
			if (_Port == IntPtr.Zero || tariffs == null)
			{
				return new Errors(0);
			}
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
			if ((_Flags[0] & 0x20) != 0)
			{
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			try
			{
				// Field 1 holds one '1' or '0' per tariff, and fields 2..5 hold the rates for the
				// four tariffs of TariffLimit. A short reply, or target arrays shorter than four,
				// raise an exception that becomes 25.
				string[] fields = new string(_Parser, 0, (int) _Parse).Split(',');
				for (int j = 0; j < TariffLimit; j++)
				{
					tariffs.Used[j] = fields[1][j] == '1';
					tariffs.Tariff[j] = decimal.Parse(fields[j + 2], Digits.Neutral);
				}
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

		public Errors Time(bool back)
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			// Sends "0" when back is set and "1" otherwise.
			if (!Writer(60, back ? "0" : "1"))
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
				return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
			}
			return null;
		}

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
			if (_Parse > 0)
			{
				// Returns the device's date text unparsed; an empty reply falls through to the
				// flag-based error.
				date = new string(_Parser, 0, (int) _Parse);
				return null;
			}
			return new Errors(((_Flags[2] & 1) != 0) ? 30 : 31);
		}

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
			if (_Parse > 0)
			{
				try
				{
					string text = new string(_Parser, 0, (int) _Parse);
					// Reads fixed positions: day at 0, month at 3, a two-digit year at 6 taken as
					// 2000 onward, hour at 9 and minute at 12. Seconds at 15 are read only when
					// the text is longer than 16 characters, otherwise they are 0.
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

		public Errors SetOperatorName(string name)
		{
			return null;
		}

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

		public event CancelEventHandler LoopEvent;

		/// <summary>
		/// Invokes subscribers only when at least one handler is attached.
		/// </summary>
		private void OnLoopEvent(CancelEventArgs e)
		{
			if (this.LoopEvent != null)
			{
				this.LoopEvent(this, e);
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

		public int Capacity => 65023;

        public decimal FaultLimit => 5M;

        public bool FinishAll => false;

        public bool FlagBacks => true;

        public bool FlagCancel => false;

        public bool FlagDetect => true;

        public bool FlagDuplicate => false;

        public bool FlagPaidFault => true;

        public int FlagPaidReprintDisplay => 0;

        public bool FlagSkipOff => false;

        public bool FlagTimeAdjust => true;

        public bool FlagTimeAdjustOne => true;

        public bool FlagZeroPrint => false;

        /// <summary>
        /// Reads bit 8 of flags byte 5 from the last parsed reply; because commands clear the flags
        /// first, it is false after an exchange that failed.
        /// </summary>
        public bool Fiscalized => (_Flags[5] & 8) != 0;

        public bool HasDocument => false;

        /// <summary>
        /// Bit 8 of flags byte 2 from the last parsed reply, with the same clearing caveat as
        /// Fiscalized.
        /// </summary>
        public bool HasReceipt => (_Flags[2] & 8) != 0;

        public uint Line1 => 8u;

        public uint Line2 => 9u;

        public uint LinePtr => 6u;

        public uint LineUser => 7u;

        public bool PaidBorder => true;

        public int PaidHeader => 8;

        public bool PaidPartner => true;

        public bool RaiseLoop => false;

        public bool RaiseWait => false;

        public bool Started => _Port != IntPtr.Zero;

        public bool StatusOnRecord => true;

        /// <summary>
        /// Sets how many tariffs the Tariffs method reads from the reply.
        /// </summary>
        public int TariffLimit => 4;

        public User User => _User;

        public bool ChangeablePrice => false;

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

		public bool IsCashbackEnabled(PaymentType type)
		{
			return true;
		}

		public bool RoundTotalOnPayment => false;

        public bool NotCloseBillInstitutionOnFiscal => false;

        public bool NoVoidItemOnFiscal => false;

        public bool SetTimeSynchronizeWithPOS => false;

        public bool FlagNonFiscalReceiptAllowed => true;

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

        public bool OnLineFiscalization => false;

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

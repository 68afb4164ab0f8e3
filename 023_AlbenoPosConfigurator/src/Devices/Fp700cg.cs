/*
 * Drives a fiscal printer over a Windows serial port with a framed, checksummed request and reply
 * protocol. Start opens and configures the port. Each command method that talks to the device then
 * clears the six status bytes, builds and sends one frame with Writer, collects the reply byte by
 * byte through Reader and Read, and checks and unpacks it with Parser before reading its
 * comma-separated data or status bits. All exchanges share one set of buffers, counters and
 * overlapped structures, so only one exchange may run at a time, and the status properties
 * describe the last reply. Outgoing text is narrowed to single-byte codes by Maps and Maps2, and
 * incoming text is widened by the one-argument Maps.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections.Specialized;
using Albeno.Pos.Configurator.UI.Forms;
using Albeno.Pos.Configurator.Formats;
using System.Threading;
using System.Windows.Forms;

namespace Albeno.Pos.Configurator.Devices
{
	internal class Fp700cg : IFiscal
	{
		/// <summary>
		/// One-byte receive buffer that Read fills on each call; Reader inspects _Buffer[0] after
		/// every read.
		/// </summary>
		private byte[] _Buffer = new byte[1];

		/// <summary>
		/// Completion events for the overlapped read and write; the constructor puts their handles
		/// into the OVERLAPPED structs so Read and Write can wait on them with a timeout.
		/// </summary>
		private AutoResetEvent _EventRead = new AutoResetEvent(false);

		private AutoResetEvent _EventWrite = new AutoResetEvent(false);

		/// <summary>
		/// Six status bytes copied from the last valid reply by Parser; commands zero them before
		/// sending, so an exchange that fails early leaves them all clear.
		/// </summary>
		private byte[] _Flags = new byte[6];

		private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];

		private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];

		/// <summary>
		/// Data section of the last reply, one char per byte; the largest accepted reply is 215
		/// bytes, and minus 17 framing bytes that leaves 198, the size of this array.
		/// </summary>
		private char[] _Parser = new char[198];

		/// <summary>
		/// Win32 handle of the open port; IntPtr.Zero means not started, which every command checks
		/// before any I/O.
		/// </summary>
		private IntPtr _Port = IntPtr.Zero;

		/// <summary>
		/// Raw reply frame including its terminator; _Read counts the bytes stored.
		/// </summary>
		private byte[] _Reader = new byte[215];

		/// <summary>
		/// Sequence byte placed at index 2 of each request and expected back in the reply; Writer
		/// keeps it in 32..127, so starting at 127 makes the first frame use 32.
		/// </summary>
		private byte _Tag = 127;

		private uint _Parse;

		private uint _Read;

		/// <summary>
		/// Length of the frame now in _Writer; Reader reuses it when it resends after a 21 byte.
		/// </summary>
		private uint _Write;

		private User _User = new User(4U, string.Empty, "0000");

		/// <summary>
		/// Outgoing frame; it stays intact after sending so Reader can resend the same bytes.
		/// </summary>
		public byte[] _Writer = new byte[213];

		public Fp700cg()
		{
			_OverlappedRead[0].hEvent = _EventRead.Handle;
			_OverlappedWrite[0].hEvent = _EventWrite.Handle;
			Serials.Pin(_Buffer, _Writer, _OverlappedRead, _OverlappedWrite);
		}

		/// <summary>
		/// These properties read bits of the status bytes from the last reply; because each command
		/// zeroes _Flags first, they read false after an exchange that failed before Parser
		/// succeeded.
		/// </summary>
		public bool Bit3 { get { return (_Flags[0] & 8) != 0; } }

		public bool Detect { get { return true; } }

		public bool Error { get { return (_Flags[0] & 32) != 0; } }

		public bool ErrorModule { get { return (_Flags[4] & 32) != 0; } }

		public bool Fiscalized { get { return (_Flags[5] & 8) != 0; } }

		public bool HasDocument { get { return (_Flags[2] & 32) != 0; } }

		public bool HasReceipt { get { return (_Flags[2] & 8) != 0; } }

		public bool NoSetup { get { return false; } }

		public bool Started { get { return _Port != IntPtr.Zero; } }

		public User User { get { return _User; } }

		/// <summary>
		/// Turns device text into Unicode: 192 to 216 and 224 to 248 move up by 848 into Cyrillic
		/// (192 becomes 1040), a few codes map to Latin letters with diacritics, and the rest
		/// become '?'.
		/// </summary>
		private string Maps(string buffer)
		{
			string info_result = string.Empty;
			if (buffer != null && buffer.Length > 0)
			{
				int info_ch = 0;
				foreach (char item in buffer.ToCharArray())
				{
					info_ch = (int)item;
					// Printable ASCII passes through unchanged; other codes go to the Cyrillic
					// ranges and then the switch, so control bytes come out as '?'.
					if (info_ch >= 32 && info_ch < 127)
					{
						info_result += item;
						continue;
					}
					if ((info_ch >= 192 && info_ch < 217) || (info_ch >= 224 && info_ch < 249))
					{
						info_result += (char)(info_ch + 848);
						continue;
					}
					// Codes 139, 142, 155 and 158 give Š, Ž, š and ž, the same bytes the
					// two-argument Maps produces for those letters, so they round-trip.
					switch (info_ch)
					{
					case 139:
						info_result += 'Š';
						break;
					case 142:
						info_result += 'Ž';
						break;
					case 155:
						info_result += 'š';
						break;
					case 158:
						info_result += 'ž';
						break;
					case 198:
						info_result += 'Ć';
						break;
					case 199:
					default:
						info_result += '?';
						break;
					case 200:
						info_result += 'Č';
						break;
					case 208:
						info_result += 'Đ';
						break;
					case 230:
						info_result += 'ć';
						break;
					case 231:
						info_result += '?';
						break;
					case 232:
						info_result += 'č';
						break;
					case 240:
						info_result += 'đ';
						break;
					}
				}
			}
			return info_result;
		}

		private string Maps(string buffer, int length, bool point)
		{
			string info_result = string.Empty;
			if (buffer != null)
			{
				// With point set, commas become dots first, because command parameters are comma
				// separated and a comma inside a name would split the field list; Record(record,
				// names) relies on this.
				if (point)
				{
					buffer = buffer.Replace(",", ".");
				}
				if (buffer.Length > 0)
				{
					int info_ch = 0;
					foreach (char value in buffer.ToCharArray())
					{
						info_ch = (int)value;
						if (info_ch >= 32 && info_ch < 127)
						{
							info_result += value;
							continue;
						}
						// Cyrillic 1040..1064 and 1072..1096 drop by 848 into 192..216 and
						// 224..248, e.g. 1040 becomes 192; results must fit a byte because Writer
						// sends each char as one byte.
						if ((info_ch >= 1040 && info_ch < 1065) || (info_ch >= 1072 && info_ch < 1097))
						{
							info_result += (char)(info_ch - 848);
							continue;
						}
						switch (info_ch)
						{
						case 262:
							info_result += 'Æ';
							break;
						case 263:
							info_result += 'æ';
							break;
						case 268:
							info_result += 'È';
							break;
						case 269:
							info_result += 'è';
							break;
						case 270:
						case 271:
							info_result += '?';
							break;
						case 272:
							info_result += 'Ð';
							break;
						case 273:
							info_result += 'ð';
							break;
						default:
							switch (info_ch)
							{
							// Š, š, Ž and ž go to 0x8B, 0x9B, 0x8E and 0x9E, which the
							// one-argument Maps turns back into the same letters.
							case 352:
								info_result += '\u008b';
								break;
							case 353:
								info_result += '\u009b';
								break;
							case 381:
								info_result += '\u008e';
								break;
							case 382:
								info_result += '\u009e';
								break;
							default:
								info_result += '?';
								break;
							}
							break;
						}
					}
					// Truncation is applied after mapping, so length counts output bytes; a length
					// of zero or less disables the cut.
					if (length > 0 && info_result.Length > length)
					{
						info_result = info_result.Substring(0, length);
					}
				}
			}
			return info_result;
		}

		/// <summary>
		/// Same mapping as the three-argument Maps with point false; a null or empty buffer returns
		/// an empty string.
		/// </summary>
		private string Maps2(string buffer, int length)
		{
			string info_result = string.Empty;
			if (buffer != null && buffer.Length > 0)
			{
				int info_ch = 0;
				foreach (char value in buffer.ToCharArray())
				{
					info_ch = (int)value;
					if (info_ch >= 32 && info_ch < 127)
					{
						info_result += value;
						continue;
					}
					if ((info_ch >= 1040 && info_ch < 1065) || (info_ch >= 1072 && info_ch < 1097))
					{
						info_result += (char)(info_ch - 848);
						continue;
					}
					switch (info_ch)
					{
					case 262:
						info_result += 'Æ';
						break;
					case 263:
						info_result += 'æ';
						break;
					case 268:
						info_result += 'È';
						break;
					case 269:
						info_result += 'è';
						break;
					case 270:
					case 271:
						info_result += '?';
						break;
					case 272:
						info_result += 'Ð';
						break;
					case 273:
						info_result += 'ð';
						break;
					default:
						switch (info_ch)
						{
						case 352:
							info_result += '\u008b';
							break;
						case 353:
							info_result += '\u009b';
							break;
						case 381:
							info_result += '\u008e';
							break;
						case 382:
							info_result += '\u009e';
							break;
						default:
							info_result += '?';
							break;
						}
						break;
					}
				}
				if (length > 0 && info_result.Length > length)
				{
					info_result = info_result.Substring(0, length);
				}
			}
			return info_result;
		}

		private bool Parser()
		{
			// Reset first so a rejected frame reports no data.
			_Parse = 0U;
			// A reply is 0x01, a length byte, the echoed sequence and command bytes, the data,
			// 0x04, six status bytes, 0x05, four check bytes and 0x03, so 17 bytes are framing;
			// matching bytes 2 and 3 against _Writer rejects replies to a different request.
			if (_Read > 16U && _Reader[0] == 1 && _Reader[2] == _Writer[2] && _Reader[3] == _Writer[3] && _Reader[_Read - 13U] == 4 && _Reader[_Read - 6U] == 5 && _Reader[_Read - 1U] == 3)
			{
				// Example: with _Read 20, 0x04 is at index 7, status bytes are 8..13, 0x05 is at
				// 14, the terminator at 19, and _Parse is 3, covering indices 4..6.
				Array.Copy(_Reader, (long)(_Read - 12U), _Flags, 0L, 6L);
				_Parse = _Read - 17U;
				if (_Parse > 0U)
				{
					Array.Copy(_Reader, 4L, _Parser, 0L, (long)_Parse);
				}
				return true;
			}
			return false;
		}

		private bool Read(int wait)
		{
			uint info_read = 0U;
			// Requests a single byte; if ReadFile completes at once, the count is checked
			// directly.
			if (Serials.ReadFile(_Port, _Buffer, 1U, ref info_read, ref _OverlappedRead[0]))
			{
				return info_read == 1U;
			}
			// When pending, waits up to wait milliseconds and cancels the I/O on timeout, then
			// reads the result without blocking, so the call is false unless the byte arrived.
			if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
			{
				if (!_EventRead.WaitOne(wait, false)) Serials.CancelIo(_Port);
				Serials.GetOverlappedResult(_Port, ref _OverlappedRead[0], ref info_read, false);
				return info_read == 1U;
			}
			return false;
		}

		private bool Reader()
		{
			// Counts 21 bytes received during this reply.
			byte info_x = 0;
			_Read = 0U;
			while (true)
			{
				if (!Read(11000))
				{
					return false;
				}
				// A 21 resends the unchanged frame in _Writer and restarts the reply; the third
				// 21, or a failed resend, ends with false, so at most two resends happen. A 22 is
				// skipped, and each byte gets a fresh 11-second wait.
				switch (_Buffer[0])
				{
				case 21:
					if (!(++info_x < 3) || !Write(11000))
					{
						break;
					}
					_Read = 0U;
					continue;
				case 22:
					continue;
				case 3:
					// The terminator is stored so Parser can check it at _Read-1.
					_Reader[_Read++] = 3;
					return true;
				default:
					_Reader[_Read++] = _Buffer[0];
					// A non-terminator arriving at index 214 makes _Read 215 and fails the read; a
					// terminator may still land at index 214, the last slot of _Reader.
					if (_Read > 214U)
					{
						break;
					}
					continue;
				}
				break;
			}
			return false;
		}

		/// <summary>
		/// Maps letters 'A'..'H' to 1..8; any other char gives 0.
		/// </summary>
		private byte Tariffs(char tariff)
		{
			switch (tariff)
			{
			default:
				return 0;
			case 'A':
				return 1;
			case 'B':
				return 2;
			case 'C':
				return 3;
			case 'D':
				return 4;
			case 'E':
				return 5;
			case 'F':
				return 6;
			case 'G':
				return 7;
			case 'H':
				return 8;
			}
		}

		/// <summary>
		/// Inverse of the char overload; values outside 1..8 give '\0'.
		/// </summary>
		private char Tariffs(byte tariff)
		{
			switch (tariff)
			{
			default:
				return '\0';
			case 1:
				return 'A';
			case 2:
				return 'B';
			case 3:
				return 'C';
			case 4:
				return 'D';
			case 5:
				return 'E';
			case 6:
				return 'F';
			case 7:
				return 'G';
			case 8:
				return 'H';
			}
		}

		private bool Write(int wait)
		{
			uint info_write = 0U;
			// True only when the reported count equals the frame length; after a pending write the
			// result is read without blocking once the wait ends.
			if (Serials.WriteFile(_Port, _Writer, _Write, ref info_write, ref _OverlappedWrite[0]))
			{
				return info_write == _Write;
			}
			if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
			{
				_EventWrite.WaitOne(wait, false);
				Serials.GetOverlappedResult(_Port, ref _OverlappedWrite[0], ref info_write, false);
				return info_write == _Write;
			}
			return false;
		}

		private bool Writer(byte id, string content)
		{
			// Builds the request in _Writer: 0x01, length byte, sequence, command id, content
			// bytes, 0x05, four check bytes, 0x03, so _Write is 10 plus the content length.
			char[] info_chars = content.ToCharArray();
			_Write = (uint)(10 + info_chars.Length);
			// Content over 203 chars makes _Write reach 214 and returns false without sending or
			// advancing the sequence.
			if (_Write < 214U)
			{
				if (++_Tag > 127)
				{
					_Tag = 32;
				}
				// The length byte counts bytes 1 through the 0x05 marker plus 32; empty content
				// gives _Write 10 and a length byte of 36.
				byte info_num = (byte)(_Write - 6U + 32U);
				// The checksum adds the length byte, sequence, command id, the 0x05 marker and
				// every content byte.
				uint info_sum = (uint)info_num + (uint)_Tag + (uint)id + 5U;
				_Writer[0] = 1;
				_Writer[1] = info_num;
				_Writer[2] = _Tag;
				_Writer[3] = id;
				_Writer[_Write - 6U] = 5;
				_Writer[_Write - 1U] = 3;
				for (int info_i = 0; info_i < info_chars.Length; info_i++)
				{
					// Each char is cut to its low byte, so content must already be in the
					// single-byte codes the two-argument Maps produces.
					info_num = (byte)info_chars[info_i];
					_Writer[info_i + 4] = info_num;
					info_sum += (uint)info_num;
				}
				// The sum is written as four hex digits, each sent as 0x30 plus its value: letters
				// drop by 7, so 'A' (65) becomes 58. Sum 0x01A3 gives 0x30, 0x31, 0x3A, 0x33. The
				// largest possible sum, 52,391, stays within four digits.
				char[] info_lrc = info_sum.ToString("X4").ToCharArray();
				for (int info_ii = 0; info_ii < 4; info_ii++)
				{
					info_num = (byte)info_lrc[info_ii];
					if (char.IsLetter(info_lrc[info_ii]))
					{
						info_num -= 7;
					}
					_Writer[(long)(_Write - 5U) + info_ii] = info_num;
				}
				return Write(11000);
			}
			return false;
		}

		public Errors SetBytes(byte[] bytes)
		{
			return null;
		}

		public Errors SetTime()
		{
			return null;
		}

		public Errors Time(ref DateTime date)
		{
			return null;
		}

		public Errors Detects(Fiscals.Detects detects)
		{
			if (_Port == IntPtr.Zero || detects == null)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			// First exchange, command 99: the first 8 data chars become Owner.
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
			if (_Parse > 0U)
			{
				detects.Owner = Maps(new string(_Parser, 0, 8));
				for (int i = 0; i < 6; i++)
				{
					_Flags[i] = 0;
				}
				// Second exchange, command 90: the reply is split on commas; field 1's first 6
				// chars give Version and field 4 gives Serial.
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
				if (_Parse > 0U)
				{
					try
					{
						string info_string = new string(_Parser, 0, (int)_Parse);
						string[] info_values = info_string.Split(new char[] { ',' });
						detects.Version = info_values[1].Substring(0, 6);
						detects.Serial = Maps(info_values[4]);
						// A short field or missing index throws and is reported as Errors(25); a
						// version Fiscals.Version rejects gives Errors(28).
						return Fiscals.Version(detects.Version, 1M, "CG") ? null : new Errors(28);
					}
					catch
					{
						return new Errors(25);
					}
				}
			}
			// Reached when either reply carried no data; bit 0 of status byte 2 picks 30 or 31,
			// the rule the other commands also use.
			return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
		}

		public Errors Document()
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			// Command 39 with no data; success means bit 5 of status byte 0 is clear.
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
			return (_Flags[0] & 32) == 0 ? null : new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
		}

		public Errors Document(string buffer)
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			// Command 42 with the text mapped to device bytes and cut to 30; null sends an empty
			// line.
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
			return (_Flags[0] & 32) == 0 ? null : new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
		}

		public Errors Document(Fiscals.Opens opens)
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			// Command 38; the reply must carry exactly four chars, read as a decimal number, e.g.
			// "0127" gives 127. Any other length returns 8 or 10 by bit 0 of status byte 2,
			// leaving opens unchanged; a null opens is allowed.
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
			if (_Parse != 4U)
			{
				return new Errors((_Flags[2] & 1) != 0 ? 8 : 10);
			}
			if (opens != null)
			{
				opens.All = (_Parser[0] - '0') * 1000 + (_Parser[1] - '0') * 100 + (_Parser[2] - '0') * 10 + (_Parser[3] - '0');
			}
			return null;
		}

		public Errors Document(Fiscals.Opens opens, StringCollection buffer)
		{
			// Runs a whole document: opening (38), one 42 per line in order, then closing (39). A
			// null or empty list is refused before any I/O, and the first failing step returns its
			// error with no further command sent.
			if (buffer == null || buffer.Count == 0)
			{
				return new Errors(0);
			}
			Errors info_error = Document(opens);
			if (info_error != null)
			{
				return info_error;
			}
			for (int info_i = 0; info_i < buffer.Count; info_i++)
			{
				info_error = Document(buffer[info_i]);
				if (info_error != null)
				{
					return info_error;
				}
			}
			return Document();
		}

		public Errors Record(int ptr)
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			// Command 107 with "D" and the number, e.g. 5 sends "D5".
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
			return (_Flags[0] & 32) == 0 ? null : new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
		}

		public Errors Record(int start, int end)
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			// Same command with a range, e.g. start 3 and end 10 send "D3,10".
			if (!Writer(107, "D" + start + "," + end))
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
			return (_Flags[0] & 32) == 0 ? null : new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
		}

		public Errors Record(Fiscals.Record record, bool names)
		{
			if (_Port == IntPtr.Zero || record == null || record.Name == null)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			// Concatenates "P", the tariff letter, the number, the price, "0" and the name, comma
			// separated; Tariff 2 and Ptr 15 start the text with "PB15,". The name is mapped,
			// commas turned to dots and cut to 32.
			if (!Writer(107, string.Concat(new object[]
				{
					"P",
					Tariffs(record.Tariff),
					record.Ptr,
					",",
					record.Price.ToString(Digits.Neutral),
					",0,",
					Maps(record.Name, 32, true)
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
			return (_Flags[0] & 32) == 0 ? null : new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
		}

		public Errors Record(Fiscals.Record record)
		{
			if (_Port == IntPtr.Zero || record == null)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			// Command 107 "F" reads one record back.
			if (!Writer(107, "F"))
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
			if (_Parse <= 0U)
			{
				return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
			}
			// Data starting with 'F' or 'N' returns Errors(23) without parsing.
			if (_Parser[0] == 'F' || _Parser[0] == 'N')
			{
				return new Errors(23);
			}
			try
			{
				string info_string = new string(_Parser, 0, (int)_Parse);
				string[] info_values = info_string.Split(new char[] { ',' });
				// Field 0 minus its first char is the number, field 1's first letter the tariff,
				// field 2 the price and field 4 the name; field 3 is not read.
				// "P15,B,12.50,0,Milk" gives Ptr 15, Tariff 2, Name "Milk" and the price parsed
				// from "12.50". A throw after the first assignments leaves earlier fields already
				// changed.
				string info_value = ((info_values[0].Length > 1) ? info_values[0].Substring(1, info_values[0].Length - 1) : string.Empty);
				record.Ptr = int.Parse(info_value, Digits.Neutral);
				record.Name = Maps(info_values[4]);
				record.Price = decimal.Parse(info_values[2], Digits.Neutral);
				record.Tariff = Tariffs(info_values[1][0]);
				return null;
			}
			catch
			{
			}
			return new Errors(25);
		}

		public Errors Record(Fiscals.Records records)
		{
			if (_Port == IntPtr.Zero || records == null)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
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
			if (_Parse <= 0U)
			{
				return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
			}
			try
			{
				string info_string = new string(_Parser, 0, (int)_Parse);
				string[] info_values = info_string.Split(new char[] { ',' });
				// Fields 0, 1 and 2 go to Capacity, Count and Name; a missing or non-numeric field
				// throws and gives Errors(25).
				records.Name = int.Parse(info_values[2], Digits.Neutral);
				records.Capacity = int.Parse(info_values[0], Digits.Neutral);
				records.Count = int.Parse(info_values[1], Digits.Neutral);
				return null;
			}
			catch
			{
			}
			return new Errors(25);
		}

		public Errors Record(ref List<object> records, byte id, string content)
		{
			if (_Port == IntPtr.Zero || records == null)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			// Sends any command id with raw content, so content is not mapped and must already be
			// single-byte. On success records is replaced by a new list with each comma field as a
			// string; an empty reply leaves it untouched.
			if (!Writer(id, content))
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
			if (_Parse <= 0U)
			{
				return new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
			}
			try
			{
				string info_string = new string(_Parser, 0, (int)_Parse);
				string[] info_values = info_string.Split(new char[] { ',' });
				records = new List<object>();
				for (int info_i = 0; info_i < info_values.Length; info_i++)
				{
					records.Add(info_values[info_i]);
				}
				return null;
			}
			catch
			{
			}
			return new Errors(25);
		}

		public Errors Report(bool all)
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			// Command 111 with "1" when all is set, otherwise "2".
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
			return (_Flags[0] & 32) == 0 ? null : new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
		}

		public Errors ReportX(bool partial)
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			// Command 69 with "2" for partial and "3" otherwise; ReportZ sends the same command
			// with "0".
			if (!Writer(69, partial ? "2" : "3"))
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
			return (_Flags[0] & 32) == 0 ? null : new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
		}

		public Errors ReportZ()
		{
			if (_Port == IntPtr.Zero)
			{
				return new Errors(0);
			}
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			if (!Writer(69, "0"))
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
			return (_Flags[0] & 32) == 0 ? null : new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
		}

		public Errors Start(Serials.Port port)
		{
			// When already started, setup is skipped and Errors(20) is returned while the open
			// port stays in place.
			if (!Started)
			{
				// Port numbers outside 1..PortBindableItem.comPortMaxValue are refused with
				// Errors(0).
				if (port == null || port.Ptr < 1U || port.Ptr > PortBindableItem.comPortMaxValue)
				{
					return new Errors(0);
				}
				_Port = Serials.CreateFile("\\\\.\\COM" + port.Ptr, 3221225472U, 0U, IntPtr.Zero, 3U, 1073741824U, IntPtr.Zero);
				// -1 is the invalid handle value CreateFile returns on failure.
				if (_Port.ToInt32() != -1)
				{
					Serials.SetupComm(_Port, 1024U, 1024U);
					Serials.DCB info_dcb = default(Serials.DCB);
					info_dcb.DCBlength = (uint)Marshal.SizeOf(info_dcb);
					if (Serials.GetCommState(_Port, ref info_dcb))
					{
						// Keeps the settings GetCommState returned except baud from port, 8 data
						// bits, parity and stop-bit codes of 0, and the flag bits cleared by the
						// mask.
						info_dcb.BaudRate = port.Baud;
						info_dcb.Parity = 0;
						info_dcb.ByteSize = 8;
						info_dcb.StopBits = 0;
						info_dcb.fBitFields &= 4294954883U;
						if (Serials.SetCommState(_Port, ref info_dcb))
						{
							Serials.COMMTIMEOUTS info_timeouts = default(Serials.COMMTIMEOUTS);
							// A read ends after 10 s total or 100 ms between bytes; a write allows
							// 10 s plus 100 ms per byte. Read's own 11-second wait sits above
							// these limits.
							info_timeouts.ReadIntervalTimeout = 100U;
							info_timeouts.ReadTotalTimeoutConstant = 10000U;
							info_timeouts.WriteTotalTimeoutMultiplier = 100U;
							info_timeouts.WriteTotalTimeoutConstant = 10000U;
							if (Serials.SetCommTimeouts(_Port, ref info_timeouts))
							{
								return null;
							}
						}
					}
					// Any failed setup step closes the handle and resets _Port, so Started stays
					// false and Errors(20) is returned.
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
			for (int info_i = 0; info_i < 6; info_i++)
			{
				_Flags[info_i] = 0;
			}
			// Command 74 with no data; the result depends only on the status bits.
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
			return (_Flags[0] & 32) == 0 ? null : new Errors((_Flags[2] & 1) != 0 ? 30 : 31);
		}

		public void Stop()
		{
			// Does nothing when not started; resetting _Port makes later commands return Errors(0)
			// until Start succeeds again.
			if (Started)
			{
				Serials.CloseHandle(_Port);
				_Port = IntPtr.Zero;
			}
		}

		public Errors Tariffs(Fiscals.Tariffs tariffs)
		{
			if (_Port == IntPtr.Zero || tariffs == null)
			{
				return new Errors(0);
			}
			try
			{
				for (int info_i = 0; info_i < 6; info_i++)
				{
					_Flags[info_i] = 0;
				}
				// First exchange, command 83: field 2 must hold at least eight '0' or '1' chars,
				// e.g. "11000000" marks only the first two as used; slot 8 is always cleared.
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
				// Here a set error bit always returns 31, without the status byte 2 check the
				// other commands make.
				if ((_Flags[0] & 32) != 0)
				{
					return new Errors(31);
				}
				string info_string = new string(_Parser, 0, (int)_Parse);
				string[] info_values = info_string.Split(new char[] { ',' });
				for (int i = 0; i < 8; i++)
				{
					tariffs.Used[i] = info_values[2][i] == '1';
				}
				tariffs.Used[8] = false;
				for (int j = 0; j < 6; j++)
				{
					_Flags[j] = 0;
				}
				// Second exchange, command 97: the first eight comma fields parse as decimals into
				// Tariff[0..7] and slot 8 becomes 0; a short or bad field throws and gives
				// Errors(25), after Used has already been filled.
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
				string info_string2 = new string(_Parser, 0, (int)_Parse);
				string[] info_values2 = info_string2.Split(new char[] { ',' });
				for (int k = 0; k < 8; k++)
				{
					tariffs.Tariff[k] = decimal.Parse(info_values2[k], Digits.Neutral);
				}
				tariffs.Tariff[8] = 0M;
				return null;
			}
			catch
			{
			}
			return new Errors(25);
		}

	}
}

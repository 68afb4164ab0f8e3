/*
 * Drives a fiscal printer over a Win32 serial port and implements IFiscal on top of one
 * request/reply exchange. Reads take one byte at a time and writes send a whole frame, both
 * through overlapped calls. Most device commands follow the same steps: clear the six status
 * bytes, build a framed request with Writer, collect the reply byte by byte with Reader, check and
 * unpack it with Parser, then turn the status bits into an Errors value, where null means success.
 * Every command reuses the buffers _Writer, _Reader, _Parser and _Flags and the counters _Write,
 * _Read and _Parse, so calls must not overlap, and a reply must be read before the next Writer
 * call. The Maps overloads and Maps2 convert text between Unicode and the device's single-byte
 * codes, and Start must succeed before any command does more than return Errors(0).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Runtime.InteropServices;
using Albeno.Commons.Binary;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Serials = Albeno.Pos.Devices.Serials;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
	class FpE200 : FiscalBase, IFiscal
	{
		/// <summary>
		/// Ties each overlapped structure to its own event, so Read and Write can wait for
		/// completion. It then passes the shared buffers and structures to Serials.Pin, because an
		/// overlapped operation keeps using them after ReadFile or WriteFile returns.
		/// </summary>
		public FpE200()
		{
			_OverlappedRead[0].hEvent = _EventRead.Handle;
			_OverlappedWrite[0].hEvent = _EventWrite.Handle;
			Serials.Pin(_Buffer, _Writer, _OverlappedRead, _OverlappedWrite);
		}

		#region -- Private functions --

		/// <summary>
		/// Ignores result and sends the same command as PrintZReport.
		/// </summary>
		public Errors PrintZReportLogged(ReportZResultFiscal result)
        {
			return PrintZReport();
		}

		/// <summary>
		/// Reports success without contacting the device.
		/// </summary>
		public Errors RemainingZReport(ReportZResultFiscal result)
        {
			return null;
		}

		#region -- Maps --

		/// <summary>
		/// Converts device text back to Unicode. Codes 192..216 and 224..248 shift up by 848, so
		/// 192 becomes 1040 (U+0410). Listed codes map to single letters, and anything else becomes
		/// '?'. Codes above 248 come back only if listed.
		/// </summary>
		private string Maps(string buffer)
		{
			string text = string.Empty;
			if (buffer != null && buffer.Length > 0)
			{
				int i;
				foreach (char j in buffer)
				{
					i = j;
					// Printable ASCII passes through unchanged.
					if (i >= 32 && i < 127)
					{
						text += j;
					}
					else if ((i >= 192 && i < 217) || (i >= 224 && i < 249))
					{
						text += (char)(i + 848);
					}
					else switch (i)
					{
						case 220: text += 'Ć'; break;
						case 252: text += 'ć'; break;
						case 218: text += 'Đ'; break;
						case 250: text += 'đ'; break;
						case 221: text += 'Č'; break;
						case 253: text += 'č'; break;
						case 222: text += 'Š'; break;
						case 254: text += 'š'; break;
						case 219: text += 'Ž'; break;
						case 251: text += 'ž'; break;
						case 128: text += 'Ђ'; break;
						case 163: text += 'Ј'; break;
						case 138: text += 'Љ'; break;
						case 140: text += 'Њ'; break;
						case 142: text += 'Ћ'; break;
						case 143: text += 'Џ'; break;
						case 144: text += 'ђ'; break;
						case 188: text += 'ј'; break;
						case 154: text += 'љ'; break;
						case 156: text += 'њ'; break;
						case 158: text += 'ћ'; break;
						case 159: text += 'џ'; break;
						default: text += '?'; break;
					}
				}
			}
			return text;
		}

		
		/// <summary>
		/// Converts Unicode text to device codes, the inverse of Maps(string): А (1040) drops by
		/// 848 to 192, and the rest of the two shifted ranges follows the same offset. Listed Latin
		/// and Cyrillic letters take fixed codes, and anything else becomes '?'. A null buffer
		/// gives an empty string. When length is above zero, the converted text is cut to that many
		/// characters; zero or less keeps it whole.
		/// </summary>
		private string Maps(string buffer, int length, bool point)
		{
			string text = string.Empty;
			if (buffer != null)
			{
				// With point set, commas become periods before conversion. Text placed inside a
				// comma-separated command, such as the item name in SetTradeItem, then cannot add
				// a field.
				if (point)
				{
					buffer = buffer.Replace(",", ".");
				}
				if (buffer.Length > 0)
				{
					int i;
					foreach (char j in buffer)
					{
						i = j;
						if (i >= 32 && i < 127)
						{
							text += j;
						}
						else if ((i >= 1040 && i < 1065) || (i >= 1072 && i < 1097))
						{
							text += (char)(i - 848);
						}
						else switch (i)
						{
							case 262: text += 'Ü'; break;
							case 263: text += 'ü'; break;
							case 268: text += 'Ý'; break;
							case 269: text += 'ý'; break;
							case 272: text += 'Ú'; break;
							case 273: text += 'ú'; break;
							case 352: text += 'Þ'; break;
							case 353: text += 'þ'; break;
							case 381: text += 'Û'; break;
							case 382: text += 'û'; break;
							case 1026: text += '\x80'; break;
							case 1032: text += '\xA3'; break;
							case 1033: text += '\x8A'; break;
							case 1034: text += '\x8C'; break;
							case 1035: text += '\x8E'; break;
							case 1039: text += '\x8F'; break;
							case 1106: text += '\x90'; break;
							case 1112: text += '\xBC'; break;
							case 1113: text += '\x9A'; break;
							case 1114: text += '\x9C'; break;
							case 1115: text += '\x9E'; break;
							case 1119: text += '\x9F'; break;
							default: text += '?'; break;
						}
					}
					// Each input character yields exactly one output character, so a length of 30
					// keeps the first 30 source characters.
					if (length > 0 && text.Length > length)
					{
						text = text.Substring(0, length);
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Performs the same conversion as Maps(string, int, bool), except that Latin letters with
		/// diacritics become their plain ASCII base letter, so Ć and Č both give C. Cyrillic
		/// letters keep their device codes. Commas are not replaced here, and null or empty input
		/// returns an empty string. Display uses this for its 40-character line.
		/// </summary>
		private string Maps2(string buffer, int length)
		{
			string text = string.Empty;
			if (buffer != null && buffer.Length > 0)
			{
				int i;
				foreach (char j in buffer)
				{
					i = j;
					if (i >= 32 && i < 127)
					{
						text += j;
					}
					else if ((i >= 1040 && i < 1065) || (i >= 1072 && i < 1097))
					{
						text += (char)(i - 848);
					}
					else switch (i)
					{
						case 262:
						case 268: text += 'C'; break;
						case 263:
						case 269: text += 'c'; break;
						case 272: text += 'D'; break;
						case 273: text += 'd'; break;
						case 352: text += 'S'; break;
						case 353: text += 's'; break;
						case 381: text += 'Z'; break;
						case 382: text += 'z'; break;
						case 1026: text += '\x80'; break;
						case 1032: text += '\xA3'; break;
						case 1033: text += '\x8A'; break;
						case 1034: text += '\x8C'; break;
						case 1035: text += '\x8E'; break;
						case 1039: text += '\x8F'; break;
						case 1106: text += '\x90'; break;
						case 1112: text += '\xBC'; break;
						case 1113: text += '\x9A'; break;
						case 1114: text += '\x9C'; break;
						case 1115: text += '\x9E'; break;
						case 1119: text += '\x9F'; break;
						default: text += '?'; break;
					}
				}
				if (length > 0 && text.Length > length)
				{
					text = text.Substring(0, length);
				}
			}
			return text;
		}

		#endregion

		#region --  Parser --

		/// <summary>
		/// Checks that _Reader holds a complete frame that answers the last request. The frame must
		/// start with 1 and repeat the tag and command bytes of _Writer at positions 2 and 3. It
		/// must end with 4, six status bytes, 5, four checksum bytes and 3. That trailer plus the
		/// four header bytes makes 17, so a 25-byte reply carries 8 data bytes at offsets 4..11. On
		/// success the status bytes go to _Flags and the data goes to _Parser as characters. On
		/// failure _Flags keeps the zeros the callers wrote.
		/// </summary>
		private bool Parser()
		{
			// Reset first, so a rejected frame never leaves a stale data length.
			_Parse = 0;
			if (_Read > 16 && _Reader[0] == 1 && _Reader[2] == _Writer[2] && _Reader[3] == _Writer[3] && _Reader[_Read - 13] == 4 && _Reader[_Read - 6] == 5 && _Reader[_Read - 1] == 3)
			{
				Array.Copy(_Reader, (int)_Read - 12, _Flags, 0, 6);
				_Parse = _Read - 17;
				if (_Parse > 0)
				{
					Array.Copy(_Reader, 4, _Parser, 0, (int)_Parse);
				}
				if (Albeno.Pos.Logger.Log.IsDebugEnabled) Albeno.Pos.Logger.Log.DebugFormat("Printer flags: {0}", ByteArrayHexFormatter.Format(_Flags));
				return true;
			}
			return false;
		}

		#endregion

		#region -- Read --

		/// <summary>
		/// Reads one byte into _Buffer. If ReadFile completes at once, the byte count decides the
		/// result. If it is pending, the method waits up to wait milliseconds on _EventRead and
		/// cancels the read on timeout. It then fetches the result without blocking, so a cancelled
		/// or empty read returns false. Any other ReadFile failure also returns false.
		/// </summary>
		private bool Read(int wait)
		{
			uint _NumberCharactersRead = 0;
			if (Albeno.Pos.Devices.Serials.ReadFile(_Port, _Buffer, 1, ref _NumberCharactersRead, ref _OverlappedRead[0]))
			{
				return _NumberCharactersRead == 1;
			}
			if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
			{
				if (!_EventRead.WaitOne(wait, false)) Serials.CancelIo(_Port);
				Albeno.Pos.Devices.Serials.GetOverlappedResult(_Port, ref _OverlappedRead[0], ref _NumberCharactersRead, false);
				return _NumberCharactersRead == 1;
			}
			return false;
		}

		#endregion

		#region -- Read --

		/// <summary>
		/// Collects one reply into _Reader after resetting _Read, allowing each byte up to 11
		/// seconds. 0x16 bytes are skipped and not stored. A 0x15 byte resends the frame still held
		/// in _Writer and restarts collection. _Salvo allows two resends, so the third 0x15 fails.
		/// Byte 3 ends the frame and is stored as its last byte. Collection fails on a read
		/// timeout, or when 215 bytes have been stored without a terminator, which keeps every
		/// index inside _Reader.
		/// </summary>
		private bool Reader()
		{
			byte _Salvo = 0;
			_Read = 0;
			while (Read(11000))
			{
				switch (_Buffer[0])
				{
					case 0x15:
						if (++_Salvo < 3 && Write(11000)) { _Read = 0; continue; }
						return false;
					case 0x16: continue;
					case 0x03: _Reader[_Read++] = 3; return true;
					default: _Reader[_Read++] = _Buffer[0]; break;
				}
				if (_Read > 214)
				{
					return false;
				}
			}
			return false;
		}

		#endregion

		#region -- Tariffs --

		/// <summary>
		/// Maps a tariff code taken raw from a device reply, as GetTradeItem passes it, to tariff
		/// number 1..9. Any other code gives 0. The byte overload below is its inverse and maps
		/// numbers outside 1..9 to '\0'.
		/// </summary>
		private byte Tariffs(char tariff)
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
				default: return 0;
			}
		}

		private char Tariffs(byte tariff)
		{
			switch (tariff)
			{
				case 1: return '\xC0';
				case 2: return '\xC3';
				case 3: return '\xC4';
				case 4: return '\x80';
				case 5: return '\xC5';
				case 6: return '\xC6';
				case 7: return '\xC8';
				case 8: return '\xA3';
				case 9: return '\xCA';
				default: return '\x00';
			}
		}

		#endregion 

		#region -- Write --

		/// <summary>
		/// Sends the first _Write bytes of _Writer. A pending write is waited on for up to wait
		/// milliseconds, and its result is then fetched without blocking. It succeeds only when the
		/// reported count equals the whole frame length.
		/// </summary>
		private bool Write(int wait)
		{
			uint _NumberCharactersWrite = 0;
			if (Albeno.Pos.Devices.Serials.WriteFile(_Port, _Writer, _Write, ref _NumberCharactersWrite, ref _OverlappedWrite[0]))
			{
				return _NumberCharactersWrite == _Write;
			}
			if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
			{
				_EventWrite.WaitOne(wait, false);
				Albeno.Pos.Devices.Serials.GetOverlappedResult(_Port, ref _OverlappedWrite[0], ref _NumberCharactersWrite, false);
				return _NumberCharactersWrite == _Write;
			}
			return false;
		}

		#endregion

		#region -- Writer --

		/// <summary>
		/// Builds a request frame in _Writer and sends it. The frame is 1, a length byte, the tag,
		/// the command id, the content bytes, 5, four checksum bytes and 3. _Write is therefore 10
		/// plus the content length, and content of 204 or more characters is refused without
		/// sending. Each character is cast to a byte, so the text must already be in device codes.
		/// Null content throws.
		/// </summary>
		private bool Writer(byte id, string content)
		{
			char[] _Content = content.ToCharArray();
			if ((_Write = (uint)(10 + _Content.Length)) < 214)
			{
				// The tag advances on every frame and wraps from 127 to 32, so it stays within
				// 32..127. Because the field starts at 127, the first frame carries 32. Parser
				// matches the reply against it.
				if (++_Tag > 127)
				{
					_Tag = 32;
				}
				// The length byte is the four header bytes plus the content, offset by 32. For
				// empty content, _Write is 10 and the byte is 10 - 6 + 32 = 36.
				byte _Length = (byte)(_Write - 6 + 32);
				// The checksum starts from the length, tag, id and the 5 marker; the loop adds
				// each content byte.
				uint _CheckSum = ((uint)_Length) + (uint)_Tag + id + 5;
				_Writer[0] = 1;
				_Writer[1] = _Length;
				_Writer[2] = _Tag;
				_Writer[3] = id;
				_Writer[_Write - 6] = 5;
				_Writer[_Write - 1] = 3;
				int _Counter;
				for (_Counter = 0; _Counter < _Content.Length; _Counter++)
				{
					_Length = (byte)_Content[_Counter];
					_Writer[_Counter + 4] = _Length;
					_CheckSum += _Length;
				}
				// The sum is written as four hex digits, each sent as 0x30 plus its value: digits
				// stay as they are and letters drop by 7. A sum of 0x01AF therefore goes out as
				// 0x30, 0x31, 0x3A, 0x3F.
				char[] _Digit = _CheckSum.ToString("X4").ToCharArray();
				for (int _Position = 0; _Position < 4; _Position++)
				{
					char _Char = _Digit[_Position];
					_Length = (byte)_Char;
					if (char.IsLetter(_Char))
					{
						_Length -= 7;
					}
					_Writer[_Write - 5 + _Position] = _Length;
				}
				return Write(11000);
			}
			return false;
		}

		#endregion

		#endregion

		#region -- Public class --

		#region -- IFiscal Members --

		public string ReceiptNoLabeler()
		{
			return string.Empty;
		}

		/// <summary>
		/// Sends 0x82 with no data. Like most commands below, it returns Errors(0) before Start, 25
		/// when the frame cannot be sent or the reply is malformed, and 27 when no complete reply
		/// arrives. Otherwise it returns null, unless bit 0x20 of the first status byte is set. In
		/// that case the code is 313 if bit 0x20 of the fourth byte is also set, and 31 if not.
		/// </summary>
		public Errors Cancel()
		{
			if (_Port == (IntPtr)0)
			{
				return new Errors(0);
			}
			// Clearing _Flags first means a failed exchange leaves every status bit clear, not the
			// status of an earlier reply.
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x82, string.Empty))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// Runs two exchanges. Command 0x63 must pass three status checks: bit 0x02 of the second
		/// byte gives 314, bit 0x04 of the second byte gives 315, and a clear bit 0x04 in the third
		/// byte gives 316. Its data, converted by Maps, becomes Owner. Command 0x5A then returns
		/// comma-separated fields. The first four characters of field 0 become Version, and field
		/// 4, converted, becomes Serial. The result is null when Fiscals.Version accepts the
		/// version against 2.0, 28 when it does not, and 25 when fields or characters are missing.
		/// A reply without data to either command falls through to the 313/31 code.
		/// </summary>
		public Errors Detects(Detects detects)
		{
			if (_Port == (IntPtr)0 || detects == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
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
			if ((_Flags[1] & 0x02) != 0)
			{
				return new Errors(314);
			}
			if ((_Flags[1] & 0x04) != 0)
			{
				return new Errors(315);
			}
			if ((_Flags[2] & 0x04) == 0)
			{
				return new Errors(316);
			}
			if (_Parse > 0)
			{
				detects.Owner = Maps(new string(_Parser, 0, (int)_Parse));
				for (int i = 0; i < 6; i++)
				{
					_Flags[i] = 0;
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
						string _Content = new string(_Parser, 0, (int)_Parse);
						string[] _Parts = _Content.Split(new char[] { ',' });
						detects.Version = _Parts[0].Substring(0, 4);
						detects.Serial = Maps(_Parts[4]);
						return Fiscals.Version(detects.Version, 2.0M, string.Empty) ? null : new Errors(28);
					}
					catch
					{
					}
					return new Errors(25);
				}
			}
			return new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31);
		}

		/// <summary>
		/// Sends the amount with 0x46, or "0" for zero. A reply whose data starts with 'P' is split
		/// on commas, and fields 1..3 go to Status, In and Out. A parse failure gives 25, and any
		/// other reply gives the 313/31 code.
		/// </summary>
		public Errors Deposit(Deposit deposit, decimal amount)
		{
			if (_Port == (IntPtr)0 || deposit == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x46, (amount == 0) ? "0" : amount.ToString(Formats.Digits.Neutral)))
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
			if (_Parse > 0 && _Parser[0] == 'P')
			{
				try
				{
					string _Parts = new string(_Parser, 0, (int)_Parse);
					string[] _Parts2 = _Parts.Split(new char[] { ',' });
					deposit.Status = decimal.Parse(_Parts2[1], Formats.Digits.Neutral);
					deposit.In = decimal.Parse(_Parts2[2], Formats.Digits.Neutral);
					deposit.Out = decimal.Parse(_Parts2[3], Formats.Digits.Neutral);
					return null;
				}
				catch
				{
				}
				return new Errors(25);
			}
			return new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31);
		}

		/// <summary>
		/// Sends 0x21 with no data, then 0x64 with the text folded by Maps2 and cut to 40
		/// characters. A transport failure on either exchange returns at once, and only the second
		/// reply's status bits decide the result.
		/// </summary>
		public Errors Display(string buffer)
		{
			if (_Port == (IntPtr)0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		public Errors CutPaper()
		{
			return null;
		}

		/// <summary>
		/// Sends command 0x27 with no data and uses the same error mapping as Cancel.
		/// </summary>
		public Errors CloseNonFiscalReceipt()
		{
			if (_Port == (IntPtr)0)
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// Prints one line with 0x2A. The text is converted and cut to 30 characters, and null or
		/// empty text is sent as a single space.
		/// </summary>
		public Errors PrintNonFiscalText(string buffer)
		{
			if (_Port == (IntPtr)0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x2A, (buffer == null || buffer.Length == 0) ? " " : Maps(buffer, 30, false)))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// Sends 0x26 and expects the reply data to be a whole number, which is stored in opens.All
		/// when opens is given. A reply without data, or with non-numeric data, gives the 313/31
		/// code.
		/// </summary>
		public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
		{
			if (_Port == (IntPtr)0)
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
			if (_Parse > 0)
			{
				try
				{
					int _All = int.Parse(new string(_Parser, 0, (int)_Parse));
					if (opens != null)
					{
						opens.All = _All;
					}
					return null;
				}
				catch
				{
				}
			}
			return new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31);
		}

		/// <summary>
		/// Opens a non-fiscal receipt, prints each line in order and closes it. It stops at the
		/// first Errors and returns it, in which case the close command is not sent. A null or
		/// empty collection returns Errors(0) before the device is contacted.
		/// </summary>
		public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
		{
			if (buffer == null || buffer.Count == 0)
			{
				return new Errors(0);
			}
			Errors _Error;
			if ((_Error = OpenNonFiscalReceipt(opens)) != null)
			{
				return _Error;
			}
			for (int i = 0; i < buffer.Count; i++)
			{
				if ((_Error = PrintNonFiscalText(buffer[i])) != null)
				{
					return _Error;
				}
			}
			return CloseNonFiscalReceipt();
		}

		/// <summary>
		/// Sends 0x6A with no data and uses the same error mapping as Cancel.
		/// </summary>
		public Errors Drawer()
		{
			if (_Port == (IntPtr)0)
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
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
			if (_Port == (IntPtr)0 || header > 9)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x2B, ((uint)header) + ((buffer == null) ? string.Empty : Maps(buffer, 36, false))))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// Returns code 222 without contacting the device.
		/// </summary>
		public Errors RegisterCashPaymentTotal()
		{
			return new Errors(222);
		}

		/// <summary>
		/// Sends 0x34 with "VL" when last is set and "VF" otherwise.
		/// </summary>
		public Errors DeleteReceiptItem(bool last)
		{
			if (_Port == (IntPtr)0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x34, last ? "VL" : "VF"))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// Sends 0x38 and, on success, reads two four-digit counters from fixed positions of the
		/// reply, each digit taken as its character code minus 48. Characters 0..3 go to All and
		/// 5..8 to Receipt, so a reply with "0123" and "0045" there gives 123 and 45.
		/// </summary>
		public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
		{
			if (_Port == (IntPtr)0 || opens == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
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
				return new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31);
			}
			opens.All = (_Parser[0] - 48) * 1000 + (_Parser[1] - 48) * 100 + (_Parser[2] - 48) * 10 + (_Parser[3] - 48);
			opens.Receipt = (_Parser[5] - 48) * 1000 + (_Parser[6] - 48) * 100 + (_Parser[7] - 48) * 10 + (_Parser[8] - 48);
			return null;
		}

		/// <summary>
		/// Sends "ptr;password,1" with 0x30; user 1 with password abc sends "1;abc,1". It then
		/// reads the same two counters as CloseFiscalReceipt.
		/// </summary>
		public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
		{
			if (_Port == (IntPtr)0 || statistics == null || user == null || user.Password == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x30, user.Ptr + ";" + user.Password + ",1"))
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
				return new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31);
			}
			statistics.All = (_Parser[0] - 48) * 1000 + (_Parser[1] - 48) * 100 + (_Parser[2] - 48) * 10 + (_Parser[3] - 48);
			statistics.Receipt = (_Parser[5] - 48) * 1000 + (_Parser[6] - 48) * 100 + (_Parser[7] - 48) * 10 + (_Parser[8] - 48);
			return null;
		}

		/// <summary>
		/// payment.Fiscal is cast to one character and placed directly before the amount. Amounts
		/// of zero or less are refused with Errors(0).
		/// </summary>
		public Errors RegisterPayment(Payment payment, decimal amount)
		{
			if (_Port == (IntPtr)0 || amount <= 0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x35, ((char)payment.Fiscal) + amount.ToString(Formats.Digits.Neutral)))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// Registers a quantity of one.
		/// </summary>
		public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
		{
			return RegisterReceiptItem(tradeItem, 1, price, off);
		}

		/// <summary>
		/// Sells a programmed item by number with 0x3A. The data is "S", then '-' for a negative
		/// quantity, the item number, '*' and the absolute quantity, so item 12 with quantity -2
		/// sends "S-12*2". A zero quantity is refused with Errors(0).
		/// </summary>
		public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
		{
			if (_Port == (IntPtr)0 || tradeItem == null || quantity == 0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (quantity < 0)
			{
				if (!Writer(0x3A, "S-" + tradeItem.Ptr + "*" + (-quantity).ToString(Formats.Digits.Neutral)))
				{
					return new Errors(25);
				}
			}
			else if (!Writer(0x3A, "S" + tradeItem.Ptr + "*" + quantity.ToString(Formats.Digits.Neutral)))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// Sends 0x4C with "T" and splits the reply on commas. Field 0 starting with '1' sets Open,
		/// field 1 is Records and field 2 is Amount. Field 3 is Tender, or 0 when absent. Malformed
		/// data gives 25, and an empty reply gives the 313/31 code.
		/// </summary>
		public Errors GetFiscalTransactionState(FiscalTransactionState state)
		{
			if (_Port == (IntPtr)0 || state == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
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
					string _Content = new string(_Parser, 0, (int)_Parse);
					string[] _Parts = _Content.Split(new char[] { ',' });
					state.Open = _Parts[0][0] == '1';
					state.Records = int.Parse(_Parts[1]);
					state.Amount = decimal.Parse(_Parts[2], Formats.Digits.Neutral);
					state.Tender = (_Parts.Length > 3) ? decimal.Parse(_Parts[3], Formats.Digits.Neutral) : 0;
					return null;
				}
				catch
				{
				}
				return new Errors(25);
			}
			return new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31);
		}

		/// <summary>
		/// Item commands share id 0x6B and differ by their first data character; 'D' followed by
		/// the number deletes.
		/// </summary>
		public Errors DeleteTradeItem(int ptr)
		{
			if (_Port == (IntPtr)0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x6B, 'D' + ptr.ToString()))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		public Errors DeleteTradeItemAll()
		{
			return null;
		}

		/// <summary>
		/// 'R' followed by the item number reads an item. A reply starting 'F' or 'N' returns
		/// Errors(23), which CheckTradeItem answers by programming the item. Otherwise field 5
		/// becomes Name through Maps, and field 3 becomes Price. The first character of field 2
		/// becomes the tariff number through Tariffs(char).
		/// </summary>
		public Errors GetTradeItem(TradeItem tradeItem, int ptr)
		{
			if (_Port == (IntPtr)0 || tradeItem == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x6B,  'R' + ptr.ToString()))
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
				if (_Parser[0] == 'F' || _Parser[0] == 'N')
				{
					return new Errors(23);
				}
				try
				{
					string _Content = new string(_Parser, 0, (int)_Parse);
					string[] _Parts = _Content.Split(new char[] { ',' });
					tradeItem.Name = Maps(_Parts[5]);
					tradeItem.Price = decimal.Parse(_Parts[3], Formats.Digits.Neutral);
					tradeItem.Tariff = Tariffs(_Parts[2][0]);
					return null;
				}
				catch
				{
				}
				return new Errors(25);
			}
			return new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31);
		}

		/// <summary>
		/// Programs an item: 'P' when names is set and 'p' otherwise, then the tariff code from
		/// Tariffs(byte), the item number, a comma, the price, a comma and the name. The name has
		/// its commas turned into periods and is cut to 32 characters. A null name is refused with
		/// Errors(0).
		/// </summary>
		public Errors SetTradeItem(TradeItem tradeItem, bool names)
		{
			if (_Port == (IntPtr)0 || tradeItem == null || tradeItem.Name == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x6B, ((names) ? "P" : "p") + Tariffs(tradeItem.Tariff) + tradeItem.Ptr.ToString() + "," + tradeItem.Price.ToString(Formats.Digits.Neutral) + "," + Maps(tradeItem.Name, 32, true)))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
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
		/// Reads the stored item into a scratch TradeItem and reconciles it. A different stored
		/// tariff is reported through tariff without changing the device. A different price is sent
		/// through UpdateTradeItem, and equal prices return null. A read that fails with code 23
		/// programs the item through SetTradeItem. Any other error is returned unchanged, and
		/// tariff is untouched when the tariffs match.
		/// </summary>
		public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
		{
			if (_Port == (IntPtr)0 || tradeItem == null)
			{
				return new Errors(0);
			}
			TradeItem item = new TradeItem();
			Errors _Error = GetTradeItem(item, tradeItem.Ptr);
			if (_Error == null)
			{
				if (tradeItem.Tariff != item.Tariff)
				{
					tariff = item.Tariff;
				}
				if (tradeItem.Price == item.Price)
				{
					return null;
				}
				return UpdateTradeItem(tradeItem, tradeItem.Price);
			}
			if (_Error.Ptr == 23)
			{
				return SetTradeItem(tradeItem, names);
			}
			return _Error;
		}

		/// <summary>
		/// 'C', the number, a comma and the price change only the price. Prices of zero or less
		/// give Errors(0).
		/// </summary>
		public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
		{
			if (_Port == (IntPtr)0 || tradeItem == null || price <= 0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x6B, "C" + tradeItem.Ptr.ToString() + "," + price.ToString(Formats.Digits.Neutral)))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// 'I' returns three comma-separated integers, stored as Name, Capacity and Count in that
		/// order.
		/// </summary>
		public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
		{
			if (_Port == (IntPtr)0 || tradeItems == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x6B, "I"))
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
					string _Content = new string(_Parser, 0, (int)_Parse);
					string[] _Parts = _Content.Split(new char[] { ',' });
					tradeItems.Name = int.Parse(_Parts[0], Formats.Digits.Neutral);
					tradeItems.Capacity = int.Parse(_Parts[1], Formats.Digits.Neutral);
					tradeItems.Count = int.Parse(_Parts[2], Formats.Digits.Neutral);
					return null;
				}
				catch
				{
				}
				return new Errors(25);
			}
			return new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31);
		}

		/// <summary>
		/// Sends 0x47 with no data and uses the same error mapping as Cancel.
		/// </summary>
		public Errors PrintDiagnosticReport()
		{
			if (_Port == (IntPtr)0)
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// Sends 0x6F with "1" when all is set or "0" otherwise, followed by the fixed fields 1 and
		/// 65023. 65023 is the same value Capacity returns.
		/// </summary>
		public Errors PrintTradeItemsReport(bool all)
		{
			if (_Port == (IntPtr)0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x6F, ((all) ? "1" : "0") + ",1,65023"))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// Dates go out as two ddMMyy values joined by a comma. A start later than stop gives
		/// Errors(40) before anything is sent.
		/// </summary>
		public Errors PrintPeriodicReport(DateTime start, DateTime stop)
		{
			if (_Port == (IntPtr)0)
			{
				return new Errors(0);
			}
			if (start > stop)
			{
				return new Errors(40);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// X and Z reports share 0x45: a partial X report sends "1", a full one sends "2", and
		/// PrintZReport sends "0A".
		/// </summary>
		public Errors PrintXReport(bool partial)
		{
			if (_Port == (IntPtr)0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x45, partial ? "1" : "2"))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		public Errors PrintZReport()
		{
			if (_Port == (IntPtr)0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x45, "0A"))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// Opens COMn for port numbers 1..ComPortMaxValue and configures it. A null or out-of-range
		/// port gives Errors(0). A call while already started, and any failed setup step, gives
		/// Errors(20). After a failure the handle is closed and _Port returns to 0, so Started
		/// stays false.
		/// </summary>
		public Errors Start(Serials.Port port)
		{
			if (!Started)
			{
				if (port == null || port.PortNumber < 1 || port.PortNumber > SerialPortCommunicatorUtil.ComPortMaxValue)
				{
					return new Errors(0);
				}
				// The \\.\ device prefix lets port numbers above 9 open as well.
				_Port = Serials.CreateFile("\\\\.\\COM" + port.PortNumber.ToString(), 3221225472U, 0U, (IntPtr)0, 3U, 1073741824U, (IntPtr)0);
				// CreateFile signals failure with the handle value -1.
				if (_Port.ToInt32() != -1)
				{
					Serials.SetupComm(_Port, 1024U, 1024U);
					Serials.DCB _Dcb = new Serials.DCB();
					_Dcb.DCBlength = (uint)Marshal.SizeOf(_Dcb);
					if (Serials.GetCommState(_Port, ref _Dcb))
					{
						// Only baud rate, parity, byte size, stop bits and some control bits
						// change; the rest of the state read by GetCommState is kept.
						_Dcb.BaudRate = port.BaudRate;
						_Dcb.Parity = 0;
						_Dcb.ByteSize = 8;
						_Dcb.StopBits = 0;
						_Dcb.fBitFields &= 4294954883u;
						if (Serials.SetCommState(_Port, ref _Dcb))
						{
							Serials.COMMTIMEOUTS _Timeouts = new Serials.COMMTIMEOUTS();
							// Timeouts are in milliseconds. A read ends after 100 ms of silence
							// between bytes or 10 s in total. A write is allowed 10 s plus 100 ms
							// per byte.
							_Timeouts.ReadIntervalTimeout = 100;
							_Timeouts.ReadTotalTimeoutConstant = 10000;
							_Timeouts.WriteTotalTimeoutMultiplier = 100;
							_Timeouts.WriteTotalTimeoutConstant = 10000;
							if (Serials.SetCommTimeouts(_Port, ref _Timeouts))
							{
								return null;
							}
						}
					}
					Serials.CloseHandle(_Port);
				}
				_Port = (IntPtr)0;
				return new Errors(20);
			}
			return new Errors(20);
		}

		/// <summary>
		/// Sends 0x4A with no data and uses the same error mapping as Cancel.
		/// </summary>
		public Errors Status()
		{
			if (_Port == (IntPtr)0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x4A, string.Empty))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// Closes the handle and resets _Port so Start can run again; it does nothing when not
		/// started.
		/// </summary>
		public void Stop()
		{
			if (Started)
			{
				Serials.CloseHandle(_Port);
				_Port = (IntPtr)0;
			}
		}

		#endregion

		#endregion

		#region -- Fields --

		/// <summary>
		/// _Parse is the data length of the last accepted reply and _Read is the number of bytes
		/// held in _Reader. _Write is the length of the frame in _Writer, which Reader resends on
		/// 0x15.
		/// </summary>
		private uint _Parse;
		private uint _Read;
		private uint _Write;

		/// <summary>
		/// One-byte landing buffer for each overlapped read.
		/// </summary>
		private byte[] _Buffer = new byte[1];
		private AutoResetEvent _EventRead = new AutoResetEvent(false);
		private AutoResetEvent _EventWrite = new AutoResetEvent(false);
		/// <summary>
		/// Six status bytes of the last accepted reply, zeroed before every exchange and read by
		/// Fiscalized, HasDocument and HasReceipt.
		/// </summary>
		private byte[] _Flags = new byte[6];
		private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
		private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
		/// <summary>
		/// 198 characters is the largest data part: a 215-byte reply minus the 17 framing bytes.
		/// </summary>
		private char[] _Parser = new char[198];
		private IntPtr _Port = (IntPtr)0;
		private byte[] _Reader = new byte[215];
		/// <summary>
		/// Starts at 127 so the first frame wraps to 32.
		/// </summary>
		private byte _Tag = 127;
		private User _User = new User(4, string.Empty, "0000");
		/// <summary>
		/// Sized for the largest frame Writer accepts, whose _Write is at most 213.
		/// </summary>
		public byte[] _Writer = new byte[213];

		/// <summary>
		/// Item amounts and prices come from this calculator, not from the device.
		/// </summary>
		private readonly IItemAmountCalculator amountCalculator = new AppliedPriceItemAmountCalculator();

		#endregion

		#region -- Events --


		public event CancelEventHandler LoopEvent;

		/// <summary>
		/// Raises LoopEvent only when a handler is attached.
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
		/// Raises WaitChanged only when a handler is attached.
		/// </summary>
		private void OnWaitChanged(CancelEventArgs e)
		{
			if ((WaitChanged != null))
			{
				WaitChanged(this, e);
			}
		}

		#endregion

		#region --  Interface --


		/// <summary>
		/// The same value PrintTradeItemsReport sends as its last field.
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
				return 0;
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
				return true;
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
		/// These status properties read _Flags as the last command left it, so they only carry
		/// meaning after an exchange completes. Fiscalized tests bit 0x08 of the sixth status byte.
		/// </summary>
		public bool Fiscalized
		{
			get
			{
				return (_Flags[5] & 0x08) != 0;
			}
		}

		public bool HasDocument
		{
			get
			{
				return (_Flags[2] & 0x20) != 0;
			}
		}

		public bool HasReceipt
		{
			get
			{
				return (_Flags[2] & 0x08) != 0;
			}
		}

		public uint Line1
		{
			get
			{
				return 8;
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
				return 6;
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
				return true;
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
		/// Only Start and Stop change _Port, so this is true exactly while a port handle is held.
		/// </summary>
		public bool Started
		{
			get
			{
				return _Port != (IntPtr)0;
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
			get { return false; }
        }

		private bool useDiscount;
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

		private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;
        public FiscalItemDiscountDisplay FiscalItemDiscountDisplay
        {
            get { return fiscalItemDiscountDisplay; }
            set { fiscalItemDiscountDisplay = value; }
        }

		public bool IsCashbackEnabled(PaymentType type)
        {
			return true;
		}
		public bool RoundTotalOnPayment
        {
			get { return false; }
        }

		public bool NotCloseBillInstitutionOnFiscal
		{
			get { return false; }
		}

		
		public bool NoVoidItemOnFiscal
        {
			get { return false; }
		}

        public bool SetTimeSynchronizeWithPOS
        {
            get { return false; }
        }

        public bool FlagNonFiscalReceiptAllowed
        {
            get { return true; }
        }

        private IList<string> additionalInfoNonFiscalTextList = new List<string>();
        public IList<string> AdditionalInfoNonFiscalTextList
        {
            get { return additionalInfoNonFiscalTextList; }
            set { additionalInfoNonFiscalTextList = value; }
        }

        public bool OnLineFiscalization
        {
            get { return false; }
        }

		#endregion

		public Errors SetTime()
		{
			return null;
		}

		/// <summary>
		/// Sends 0x3C with "0" when back is set and "1" otherwise.
		/// </summary>
		public Errors Time(bool back)
        {
			if (_Port == (IntPtr)0)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x3C, (back) ? "0" : "1"))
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
			return ((_Flags[0] & 0x20) != 0) ? new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31) : null;
		}

		/// <summary>
		/// Sends 0x3E and copies the reply data unchanged into date.
		/// </summary>
		public Errors Time(ref string date)
		{
			if (_Port == (IntPtr)0)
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
			return new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31);
		}

		/// <summary>
		/// Parses the 0x3E reply by fixed positions: day at 0-1, month at 3-4, two-digit year at
		/// 6-7 counted from 2000, hour at 9-10 and minute at 12-13. Seconds come from 15-16 only
		/// when the text is longer than 16 characters, and are 0 otherwise. A short or non-numeric
		/// reply, or an impossible date, gives 25.
		/// </summary>
		public Errors Time(ref DateTime date)
		{
			if (_Port == (IntPtr)0)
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
					string _Content = new string(_Parser, 0, (int)_Parse);
					date = new DateTime(2000 + int.Parse(_Content.Substring(6, 2)), int.Parse(_Content.Substring(3, 2)), int.Parse(_Content.Substring(0, 2)), int.Parse(_Content.Substring(9, 2)), int.Parse(_Content.Substring(12, 2)), (_Content.Length > 16) ? int.Parse(_Content.Substring(15, 2)) : 0);
					return null;
				}
				catch
				{
				}
				return new Errors(25);
			}
			return new Errors(((_Flags[3] & 0x20) != 0) ? 313 : 31);
		}

        public Errors CheckServer(string parameter)
        {
			return null;
		}

        public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
        {
			return record;
		}

        public Errors SetOperatorName(string name)
        {
			return null;
		}

        /// <summary>
        /// Sends 0x53; field 1 of the reply holds one '0' or '1' per tariff, and the rates follow
        /// from field 2. For each slot of tariffs.Tariff, a '1' marks it used and reads its rate
        /// from field i + 2, while unused slots keep their previous rate. If field 1 is shorter
        /// than the slot count, or a rate is missing or malformed, the exception becomes
        /// Errors(25).
        /// </summary>
        public Errors Tariffs(Tariffs tariffs)
        {
			if (_Port == (IntPtr)0 || tariffs == null)
			{
				return new Errors(0);
			}
			for (int i = 0; i < 6; i++)
			{
				_Flags[i] = 0;
			}
			if (!Writer(0x53, string.Empty))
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
			try
			{
				string _Content = new string(_Parser, 0, (int)_Parse);
				string[] _Parts = _Content.Split(new char[] { ',' });
				for (int i = 0; i < tariffs.Tariff.Length; i++)
				{
					tariffs.Used[i] = _Parts[1][i] == '1';
					if (tariffs.Used[i])
					{
						tariffs.Tariff[i] = decimal.Parse(_Parts[i + 2], Formats.Digits.Neutral);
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
        /// Both calculations are delegated to amountCalculator.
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
		/// Reports success without contacting the device.
		/// </summary>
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

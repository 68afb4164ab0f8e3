/*
 * Drives a fiscal printer through a Windows serial port with overlapped I/O. Start opens and
 * configures the port and must succeed before any command. Each public command zeroes the six
 * status bytes, builds a frame with Writer, collects the answer with Reader and checks it with
 * Parser. It then reads fields from the data section or picks the error from the status bits. All
 * exchanges share the same buffers, sequence counter and status bytes, and text passes through the
 * Maps methods between Unicode and the printer's single-byte character set.
 */
using Albeno.Pos.Configurator.UI.Forms;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Albeno.Pos.Configurator.Devices
{
	using Formats = Albeno.Pos.Configurator.Formats;

	internal class Fp100bhrs : IFiscal
	{
		/// <summary>
		/// Number of data characters the last valid reply carried into _Parser; zero when Parser
		/// rejects the frame.
		/// </summary>
		uint _Parse;
		/// <summary>
		/// Count of bytes collected into _Reader for the current reply, including the closing 0x03.
		/// </summary>
		uint _Read;
		/// <summary>
		/// Total length of the frame in _Writer, kept so that Write and the resends after a NAK
		/// send the same bytes.
		/// </summary>
		uint _Write;
		/// <summary>
		/// One-byte target of each overlapped ReadFile, since Reader handles replies a byte at a
		/// time.
		/// </summary>
		byte[] _Buffer = new byte[1];
		/// <summary>
		/// Each event is signalled when its own overlapped operation completes, so Read and Write
		/// wait on them separately.
		/// </summary>
		AutoResetEvent _EventRead = new AutoResetEvent (false), _EventWrite = new AutoResetEvent (false);
		/// <summary>
		/// Six status bytes copied from the last valid reply; the status properties and the choice
		/// between errors 30 and 31 read them.
		/// </summary>
		byte[] _Flags = new byte[6];
		Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1], _OverlappedWrite = new Serials.OVERLAPPED[1];
		/// <summary>
		/// 198 is the largest data section Reader can accept: 215 bytes of _Reader minus 17 bytes
		/// of framing.
		/// </summary>
		char[] _Parser = new char[198];
		IntPtr _Port = IntPtr.Zero;
		byte[] _Reader = new byte[215];
		/// <summary>
		/// Sequence number sent in byte 2 of each frame; starting at 0x7F makes the first increment
		/// wrap it to 0x20, so frames use 0x20..0x7F.
		/// </summary>
		byte _Tag = 0x7F;
		User _User = new User (4u, string.Empty, "0000");
		/// <summary>
		/// 213 bytes fit the longest frame Writer builds, whose length is at most 213 when its 0xD6
		/// check passes.
		/// </summary>
		public byte[] _Writer = new byte[213];

		public Fp100bhrs ()
		{
			_OverlappedRead[0].hEvent = _EventRead.Handle;
			_OverlappedWrite[0].hEvent = _EventWrite.Handle;
			// Serials.Pin receives the arrays the overlapped calls use; Win32 requires a buffer
			// and its OVERLAPPED structure to keep their address until the operation completes.
			Serials.Pin(_Buffer, _Writer, _OverlappedRead, _OverlappedWrite);
		}

		/// <summary>
		/// Converts text from the printer's character set to Unicode. Codes 0xC0..0xD8 and
		/// 0xE0..0xF8 shift up by 0x350 into Cyrillic; for example, 0xC0 becomes U+0410. Printable
		/// ASCII passes through, and anything unmapped becomes '?'. Null or empty input yields an
		/// empty string.
		/// </summary>
		string Maps (string buffer)
		{
			string result = string.Empty;
			if (buffer != null && buffer.Length > 0) {
				uint code = 0u;
				foreach (char c in buffer) {
					code = c;
					if (code >= 32 && code < 0x007F) {
						result += c;
					} else if ((code >= 0x00c0 && code < 0x00d9) || (code >= 0x00e0 && code < 0x00f9)) {
						result += (char)(code + 0x0350);
					} else {
						switch (code) {
						case 0x00dc: result += 'Ć'; break;
						case 0x00fc: result += 'ć'; break;
						case 0x00da: result += 'Đ'; break;
						case 0x00fa: result += 'đ'; break;
						case 0x00dd: result += 'Č'; break;
						case 0x00fd: result += 'č'; break;
						case 0x00de: result += 'Š'; break;
						case 0x00fe: result += 'š'; break;
						case 0x00db: result += 'Ž'; break;
						case 0x00fb: result += 'ž'; break;
						case 0x0080: result += 'Ђ'; break;
						case 0x00a3: result += 'Ј'; break;
						case 0x008a: result += 'Љ'; break;
						case 0x008c: result += 'Њ'; break;
						case 0x008e: result += 'Ћ'; break;
						case 0x008f: result += 'Џ'; break;
						case 0x0090: result += 'ђ'; break;
						case 0x00bc: result += 'ј'; break;
						case 0x009a: result += 'љ'; break;
						case 0x009c: result += 'њ'; break;
						case 0x009e: result += 'ћ'; break;
						case 0x009f: result += 'џ'; break;
						default: result += '?'; break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reverse of Maps: turns Unicode into the printer's single-byte codes, e.g. U+0410 becomes
		/// 0xC0 by subtracting 0x350. With point set, commas become dots first, because commas
		/// separate fields in command data. The result is cut to length characters when length is
		/// positive. Every output char is below U+0100, so the byte cast in Writer keeps it intact.
		/// </summary>
		string Maps (string buffer, int length, bool point)
		{
			string result = string.Empty;
			if (buffer != null) {
				if (point) {
					buffer = buffer.Replace (",", ".");
				}
				if (buffer.Length > 0) {
					uint code = 0u;
					foreach (char c in buffer) {
						code = c;
						if (code >= 32 && code < 0x007F) {
							result += c;
						} else if ((code >= 0x0410 && code < 0x0429) || (code >= 0x0430 && code < 0x0449)) {
							result += (char)(code - 0x0350);
						} else {
							switch (code) {
							case 0x0106: result += 'Ü'; break;
							case 0x0107: result += 'ü'; break;
							case 0x0110: result += 'Ú'; break;
							case 0x0111: result += 'ú'; break;
							case 0x010c: result += 'Ý'; break;
							case 0x010d: result += 'ý'; break;
							case 0x0160: result += 'Þ'; break;
							case 0x0161: result += 'þ'; break;
							case 0x017d: result += 'Û'; break;
							case 0x017e: result += 'û'; break;
							case 0x0402: result += '\u0080'; break;
							case 0x0408: result += '£'; break;
							case 0x0409: result += '\u008a'; break;
							case 0x040a: result += '\u008c'; break;
							case 0x040b: result += '\u008e'; break;
							case 0x040f: result += '\u008f'; break;
							case 0x0452: result += '\u0090'; break;
							case 0x0458: result += '¼'; break;
							case 0x0459: result += '\u009a'; break;
							case 0x045a: result += '\u009c'; break;
							case 0x045b: result += '\u009e'; break;
							case 0x045f: result += '\u009f'; break;
							default: result += '?'; break;
							}
						}
					}
					if (length > 0 && result.Length > length) {
						result = result.Substring (0, length);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Works like the three-argument Maps without the comma replacement, except that Latin
		/// letters with diacritics fold to plain ASCII letters, e.g. U+010D becomes 'c'.
		/// </summary>
		string Maps2 (string buffer, int length)
		{
			string result = string.Empty;
			if (buffer != null && buffer.Length > 0) {
				uint code = 0u;
				foreach (char c in buffer) {
					code = c;
					if (code >= 32 && code < 0x007F) {
						result += c;
					} else if ((code >= 0x0410 && code < 0x0429) || (code >= 0x0430 && code < 0x0449)) {
						result += (char)(code - 0x0350);
					} else {
						switch (code) {
						case 0x0106: result += 'C'; break;
						case 0x0107: result += 'c'; break;
						case 0x0110: result += 'D'; break;
						case 0x0111: result += 'd'; break;
						case 0x010c: result += 'C'; break;
						case 0x010d: result += 'c'; break;
						case 0x0160: result += 'S'; break;
						case 0x0161: result += 's'; break;
						case 0x017d: result += 'Z'; break;
						case 0x017e: result += 'z'; break;
						case 0x0402: result += '\u0080'; break;
						case 0x0408: result += '£'; break;
						case 0x0409: result += '\u008a'; break;
						case 0x040a: result += '\u008c'; break;
						case 0x040b: result += '\u008e'; break;
						case 0x040f: result += '\u008f'; break;
						case 0x0452: result += '\u0090'; break;
						case 0x0458: result += '¼'; break;
						case 0x0459: result += '\u009a'; break;
						case 0x045a: result += '\u009c'; break;
						case 0x045b: result += '\u009e'; break;
						case 0x045f: result += '\u009f'; break;
						default: result += '?'; break;
						}
					}
				}
				if (length > 0 && result.Length > length) {
					result = result.Substring (0, length);
				}
			}
			return result;
		}

		/// <summary>
		/// Checks the reply in _Reader against the frame last sent and splits it. The layout is
		/// 0x01, a length byte, sequence, command, data, 0x04, six status bytes, 0x05, four
		/// checksum bytes and 0x03, which is 17 bytes around the data. For example, _Read 30 gives
		/// _Parse 13 with data at offsets 4..16 and status bytes at 18..23.
		/// </summary>
		bool Parser ()
		{
			_Parse = 0u;
			// Sequence and command must echo bytes 2 and 3 of the request, so a reply carrying
			// another sequence number is rejected.
			if (_Read > 16u && _Reader[0] == 0x01 && _Reader[2] == _Writer[2] && _Reader[3] == _Writer[3] && _Reader[_Read - 13] == 0x04 && _Reader[_Read - 6] == 0x05 && _Reader[_Read - 1] == 0x03) {
				Array.Copy (_Reader, _Read - 12, _Flags, 0, 6);
				_Parse = _Read - 17;
				if (_Parse > 0) {
					Array.Copy (_Reader, 4, _Parser, 0, _Parse);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// When ReadFile returns ERROR_IO_PENDING (0x3E5), this waits up to wait milliseconds for
		/// the event and cancels the read on timeout. It then takes the byte count without waiting;
		/// any other error fails.
		/// </summary>
		bool Read (int wait)
		{
			uint read = 0u;
			if (Serials.ReadFile (_Port, _Buffer, 1u, ref read, ref _OverlappedRead[0])) {
				return read == 1u;
			}
			int ec = Marshal.GetLastWin32Error ();
			if (ec == 0x000003e5) {
				if (!_EventRead.WaitOne (wait, false)) Serials.CancelIo (_Port);
				Serials.GetOverlappedResult (_Port, ref _OverlappedRead[0], ref read, false);
				return read == 1u;
			}
			return false;
		}

		/// <summary>
		/// Collects one reply frame byte by byte, allowing 11 seconds per byte. 0x03 ends the
		/// frame. NAK (0x15) resends the frame in _Writer and restarts collection, at most twice
		/// before failing, and SYN (0x16) bytes are skipped while waiting continues.
		/// </summary>
		bool Reader ()
		{
			byte da = 0;
			for (_Read = 0u;;) {
				if (!Read (11000)) {
					return false;
				}
				switch (_Buffer[0]) {
				case 0x03:
					_Reader[_Read++] = 0x03;
					return true;
				case 0x15:
					da++;
					if (da < 3 && Write (11000)) {
						_Read = 0u;
					} else {
						return false;
					}
					break;
				case 0x16:
					break;
				default:
					_Reader[_Read++] = _Buffer[0];
					// Failing past 214 bytes leaves room for the closing 0x03 in the 215-byte
					// _Reader and keeps the data section within the 198 chars of _Parser.
					if (_Read > 0xD6) {
						return false;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Converts a tariff character from a reply to its number 1..4, or 0 for any other
		/// character.
		/// </summary>
		byte Tariffs (char tariff)
		{
			switch (tariff) {
			case 'À': return 1;
			case 'Å': return 2;
			case '£': return 3;
			case 'Ê': return 4;
			default: return 0;
			}
		}

		/// <summary>
		/// Inverse of the method above: turns 1..4 into the tariff character sent in commands; any
		/// other value gives '\0'.
		/// </summary>
		char Tariffs (byte tariff)
		{
			switch (tariff) {
			case 1: return 'À';
			case 2: return 'Å';
			case 3: return '£';
			case 4: return 'Ê';
			default: return '\0';
			}
		}

		/// <summary>
		/// Sends _Write bytes from _Writer. A pending write waits up to wait milliseconds and
		/// succeeds only if every byte went out.
		/// </summary>
		bool Write (int wait)
		{
			uint write = 0u;
			if (Serials.WriteFile (_Port, _Writer, _Write, ref write, ref _OverlappedWrite[0])) {
				return write == _Write;
			}
			int ec = Marshal.GetLastWin32Error ();
			if (ec == 0x000003e5) {
				_EventWrite.WaitOne (wait, false);
				Serials.GetOverlappedResult (_Port, ref _OverlappedWrite[0], ref write, false);
				return write == _Write;
			}
			return false;
		}

		/// <summary>
		/// Builds a frame for command id and sends it. _Write is the content length plus 10, so
		/// empty content gives _Write 10 and a length byte of 10 - 6 + 0x20 = 0x24. Content longer
		/// than 203 characters is refused. Each char is cast to a byte keeping its low 8 bits, so
		/// text must pass through Maps first.
		/// </summary>
		bool Writer (byte id, string content)
		{
			char[] cs = content.ToCharArray ();
			_Write = (uint)(0x0A + cs.Length);
			if (_Write < 0x00d6) {
				_Tag++;
				if (_Tag > 0x7F) {
					_Tag = 0x20;
				}
				byte tag = (byte)(_Write - 0x06u + 0x20);
				// The checksum sums every byte from the length byte through the 0x05 terminator;
				// the loop below adds the content bytes.
				uint cs2 = (uint)tag + _Tag + id + 0x05;
				_Writer[0] = 0x01;
				_Writer[1] = tag;
				_Writer[2] = _Tag;
				_Writer[3] = id;
				_Writer[_Write - 6] = 0x05;
				_Writer[_Write - 1] = 0x03;
				int ie;
				for (ie = 0; ie < cs.Length; ie++) {
					tag = (byte)cs[ie];
					_Writer[4 + ie] = tag;
					cs2 += tag;
				}
				// The checksum goes out as four hex digits shifted so that each nibble n becomes
				// 0x30 + n, with letters lowered by 7. For example, 0x00AB gives bytes 0x30 0x30
				// 0x3A 0x3B.
				char[] cs1 = cs2.ToString ("X4").ToCharArray ();
				for (int it = 0; it < 4; it++) {
					char c = cs1[it];
					tag = (byte)c;
					if (char.IsLetter (c)) {
						tag -= 0x07;
					}
					_Writer[_Write - 5 + it] = tag;
				}
				return Write (11000);
			}
			return false;
		}

		#region IFiscal Members

		public Errors SetBytes (byte[] bytes)
		{
			return null;
		}

		public Errors SetTime ()
		{
			return null;
		}

		public Errors Time (ref DateTime date)
		{
			return null;
		}

		/// <summary>
		/// Command 99 supplies the first 13 characters as Owner. Command 90 then returns
		/// comma-separated fields: the first six characters of field 0 give the version and field 4
		/// the serial. A reply too short for either step falls through to error 30 or 31, chosen by
		/// bit 0 of status byte 2.
		/// </summary>
		public Errors Detects (Fiscals.Detects detects)
		{
			if (_Port == IntPtr.Zero || detects == null) {
				return new Errors ((ushort)0u);
			}
			int i;
			// Status bytes are zeroed before every exchange, so after a failed exchange the status
			// properties read false instead of the previous reply.
			for (i = 0; i < 6; i++) {
				_Flags[i] = 0;
			}
			if (!Writer (99, string.Empty)) {
				return new Errors ((ushort)25u);
			}
			if (!Reader ()) {
				return new Errors ((ushort)27u);
			}
			if (!Parser ()) {
				return new Errors ((ushort)25u);
			}
			if (_Parse > 12u) {
				detects.Owner = Maps (new string (_Parser, 0, 13));
				for (i = 0; i < 6; i++) {
					_Flags[i] = 0;
				}
				if (!Writer (90, string.Empty)) {
					return new Errors ((ushort)25u);
				}
				if (!Reader ()) {
					return new Errors ((ushort)27u);
				}
				if (!Parser ()) {
					return new Errors ((ushort)25u);
				}
				if (_Parse > 0u) {
					// A reply missing fields makes the indexing or Substring throw, and the catch
					// turns it into error 25.
					try {
						string reply = new string (_Parser, 0, (int)_Parse);
						string[] values = reply.Split (',');
						detects.Version = values[0].Substring (0, 6);
						detects.Serial = Maps (values[4]);
						// A version rejected by Fiscals.Version gives error 28; an accepted one
						// has its last two characters replaced before success is returned.
						if (!Fiscals.Version (detects.Version, 1.0M, "ÁÕ")) {
							return new Errors ((ushort)28u);
						}
						detects.Version = detects.Version.Substring (0, detects.Version.Length - 2) + "БХ";
						return null;
					} catch {
					}
					return new Errors ((ushort)25u);
				}
			}
			return new Errors ((ushort)((_Flags[2] & 0x01) != 0 ? 30u : 31u));
		}

		public Errors Document ()
		{
			return null;
		}

		public Errors Document (string buffer)
		{
			return null;
		}

		public Errors Document (Fiscals.Opens opens)
		{
			return null;
		}

		public Errors Document (Fiscals.Opens opens, StringCollection buffer)
		{
			return null;
		}

		/// <summary>
		/// Sends command 107 with "D" and the number, e.g. ptr 15 sends "D15". Only the error bit
		/// 0x20 of status byte 0 decides the result.
		/// </summary>
		public Errors Record (int ptr)
		{
			if (_Port == IntPtr.Zero) {
				return new Errors ((ushort)0u);
			}
			for (int i = 0; i < 6; i++) {
				_Flags[i] = 0;
			}
			if (!Writer (107, "D" + ptr.ToString ())) {
				return new Errors ((ushort)25u);
			}
			if (!Reader ()) {
				return new Errors ((ushort)27u);
			}
			if (!Parser ()) {
				return new Errors ((ushort)25u);
			}
			if ((_Flags[0] & 0x20) != 0) {
				return new Errors ((ushort)((_Flags[2] & 0x01) != 0 ? 30u : 31u));
			}
			return null;
		}

		public Errors Record (int start, int end)
		{
			return new Errors ((ushort)222u);
		}

		public Errors Record (Fiscals.Record record, bool names)
		{
			if (_Port == IntPtr.Zero || record == null || record.Name == null) {
				return new Errors ((ushort)0u);
			}
			int i;
			for (i = 0; i < 6; i++) {
				_Flags[i] = 0;
			}
			byte cmd = 0x6B;
			// The data is "P" or "p" chosen by names, the tariff character, then the number, the
			// price formatted with Formats.Digits.Neutral and the name, separated by commas. The
			// name is mapped, cut to 32 characters and has its commas turned into dots, so it
			// cannot add fields. All tariff characters are below U+0100 and survive the byte cast
			// in Writer.
			if (!Writer (cmd, (names ? "P" : "p") + Tariffs (record.Tariff) + record.Ptr.ToString () + "," + record.Price.ToString (Formats.Digits.Neutral) + "," + Maps (record.Name, 32, true))) {
				return new Errors ((ushort)25u);
			}
			if (!Reader ()) {
				return new Errors ((ushort)27u);
			}
			if (!Parser ()) {
				return new Errors ((ushort)25u);
			}
			if ((_Flags[0] & 0x20) != 0) {
				return new Errors ((ushort)((_Flags[2] & 0x01) != 0 ? 30u : 31u));
			}
			return null;
		}

		/// <summary>
		/// Reads a record with command 107 "F". Data starting with 'F' or 'N' gives error 23.
		/// Otherwise fields 1, 2, 3 and 5 give number, tariff, price and name. A missing field or a
		/// bad number throws and becomes error 25, and any record properties set before the failure
		/// stay changed.
		/// </summary>
		public Errors Record (Fiscals.Record record)
		{
			if (_Port == IntPtr.Zero || record == null) {
				return new Errors ((ushort)0u);
			}
			int i;
			for (i = 0; i < 6; i++) {
				_Flags[i] = 0;
			}
			if (!Writer (107, "F")) {
				return new Errors ((ushort)25u);
			}
			if (!Reader ()) {
				return new Errors ((ushort)27u);
			}
			if (!Parser ()) {
				return new Errors ((ushort)25u);
			}
			if (_Parse > 0u) {
				if (_Parser[0] == 'F' || _Parser[0] == 'N') {
					return new Errors ((ushort)23u);
				}
				try {
					string reply = new string (_Parser, 0, (int)_Parse);
					string[] values = reply.Split (',');
					record.Ptr = int.Parse (values[1], Formats.Digits.Neutral);
					record.Name = Maps (values[5]);
					record.Price = decimal.Parse (values[3], Formats.Digits.Neutral);
					record.Tariff = Tariffs (values[2][0]);
					return null;
				} catch {
				}
				return new Errors ((ushort)25u);
			}
			return new Errors ((ushort)((_Flags[2] & 0x01) != 0 ? 30u : 31u));
		}

		/// <summary>
		/// Command 107 "I" returns three comma-separated integers that fill Name, Capacity and
		/// Count in that order.
		/// </summary>
		public Errors Record (Fiscals.Records records)
		{
			if (_Port == IntPtr.Zero || records == null) {
				return new Errors ((ushort)0u);
			}
			int i;
			for (i = 0; i < 6; i++) {
				_Flags[i] = 0;
			}
			if (!Writer (107, "I")) {
				return new Errors ((ushort)25u);
			}
			if (!Reader ()) {
				return new Errors ((ushort)27u);
			}
			if (!Parser ()) {
				return new Errors ((ushort)25u);
			}
			if (_Parse > 0u) {
				try {
					string reply = new string (_Parser, 0, (int)_Parse);
					string[] values = reply.Split (',');
					records.Name = int.Parse (values[0], Formats.Digits.Neutral);
					records.Capacity = int.Parse (values[1], Formats.Digits.Neutral);
					records.Count = int.Parse (values[2], Formats.Digits.Neutral);
					return null;
				} catch {
				}
				return new Errors ((ushort)25u);
			}
			return new Errors ((ushort)((_Flags[2] & 0x01) != 0 ? 30u : 31u));
		}

		public Errors Record (ref List<object> records, byte id, string content)
		{
			return null;
		}

		public Errors Report (bool all)
		{
			if (_Port == IntPtr.Zero) {
				return new Errors ((ushort)0u);
			}
			int i;
			for (i = 0; i < 6; i++) {
				_Flags[i] = 0;
			}
			// Command 111 takes "1" when all is set and "0" otherwise.
			if (!Writer (111, all ? "1" : "0")) {
				return new Errors ((ushort)25u);
			}
			if (!Reader ()) {
				return new Errors ((ushort)27u);
			}
			if (!Parser ()) {
				return new Errors ((ushort)25u);
			}
			if ((_Flags[0] & 0x20) != 0) {
				return new Errors ((ushort)((_Flags[2] & 0x01) != 0 ? 30u : 31u));
			}
			return null;
		}

		public Errors ReportX (bool partial)
		{
			if (_Port == IntPtr.Zero) {
				return new Errors ((ushort)0u);
			}
			int i;
			for (i = 0; i < 6; i++) {
				_Flags[i] = 0;
			}
			// ReportX and ReportZ share command 69: ReportX sends "1" or "2" depending on partial,
			// and ReportZ sends "0A".
			if (!Writer (69, partial ? "1" : "2")) {
				return new Errors ((ushort)25u);
			}
			if (!Reader ()) {
				return new Errors ((ushort)27u);
			}
			if (!Parser ()) {
				return new Errors ((ushort)25u);
			}
			if ((_Flags[0] & 0x20) != 0) {
				return new Errors ((ushort)((_Flags[2] & 0x01) != 0 ? 30u : 31u));
			}
			return null;
		}

		public Errors ReportZ ()
		{
			if (_Port == IntPtr.Zero) {
				return new Errors ((ushort)0u);
			}
			int i;
			for (i = 0; i < 6; i++) {
				_Flags[i] = 0;
			}
			if (!Writer (69, "0A")) {
				return new Errors ((ushort)25u);
			}
			if (!Reader ()) {
				return new Errors ((ushort)27u);
			}
			if (!Parser ()) {
				return new Errors ((ushort)25u);
			}
			if ((_Flags[0] & 0x20) != 0) {
				return new Errors ((ushort)((_Flags[2] & 0x01) != 0 ? 30u : 31u));
			}
			return null;
		}

		/// <summary>
		/// Opens COM port port.Ptr and sets it to port.Baud, 8 data bits, no parity and one stop
		/// bit. Numbers outside 1..PortBindableItem.comPortMaxValue give error 0. An instance that
		/// is already started, or any failed step, gives error 20, and a failed setup closes the
		/// handle and leaves _Port zero.
		/// </summary>
		public Errors Start (Serials.Port port)
		{
			if (!Started) {
				if (port == null || port.Ptr < 1 || port.Ptr > PortBindableItem.comPortMaxValue) {
					return new Errors ((ushort)0u);
				}
				// The \\.\ prefix lets CreateFile open ports numbered above 9. The flags ask for
				// read and write access to an existing device with overlapped I/O, which Read and
				// Write depend on.
				_Port = Serials.CreateFile ("\\\\.\\COM" + port.Ptr.ToString (),
				                            0xC0000000u,
				                            0u, IntPtr.Zero,
				                            3u,
				                            0x40000000u, IntPtr.Zero);
				// CreateFile signals failure with INVALID_HANDLE_VALUE, which is -1.
				if (_Port.ToInt32 () != -1) {
					Serials.SetupComm (_Port, 0x400, 0x400);
					Serials.DCB dcb = new Serials.DCB ();
					dcb.DCBlength = (uint)Marshal.SizeOf (dcb);
					if (Serials.GetCommState (_Port, ref dcb)) {
						dcb.BaudRate = port.Baud;
						dcb.Parity = 0;
						dcb.ByteSize = 0x08;
						dcb.StopBits = 0;
						// Clears the DCB flag bits selected by the mask and keeps the others as
						// GetCommState returned them.
						dcb.fBitFields &= ~0x307Cu;
						if (Serials.SetCommState (_Port, ref dcb)) {
							Serials.COMMTIMEOUTS timeouts = new Serials.COMMTIMEOUTS ();
							// Reads end after 100 ms between bytes or 10 s in total. Writes get
							// 100 ms per byte plus 10 s.
							timeouts.ReadIntervalTimeout = 100;
							timeouts.ReadTotalTimeoutConstant = 10000;
							timeouts.WriteTotalTimeoutMultiplier = 100;
							timeouts.WriteTotalTimeoutConstant = 10000;
							if (Serials.SetCommTimeouts (_Port, ref timeouts)) {
								return null;
							}
						}
					}
					Serials.CloseHandle (_Port);
				}
				_Port = IntPtr.Zero;
			}
			return new Errors ((ushort)20u);
		}

		public Errors Status ()
		{
			if (_Port == IntPtr.Zero) {
				return new Errors ((ushort)0u);
			}
			int i;
			for (i = 0; i < 6; i++) {
				_Flags[i] = 0;
			}
			// Command 74 without data refreshes the status bytes that the properties read.
			if (!Writer (74, string.Empty)) {
				return new Errors ((ushort)25u);
			}
			if (!Reader ()) {
				return new Errors ((ushort)27u);
			}
			if (!Parser ()) {
				return new Errors ((ushort)25u);
			}
			if ((_Flags[0] & 0x20) != 0) {
				return new Errors ((ushort)((_Flags[2] & 0x01) != 0 ? 30u : 31u));
			}
			return null;
		}

		/// <summary>
		/// Closing the handle and zeroing _Port makes later commands return error 0 and lets Start
		/// open the port again.
		/// </summary>
		public void Stop ()
		{
			if (Started) {
				Serials.CloseHandle (_Port);
				_Port = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Command 83 returns four '0'/'1' characters in field 1 marking which tariffs are used,
		/// and their rates in fields 2..5. A reply with fewer fields, including an empty one, makes
		/// the indexing throw and gives error 25.
		/// </summary>
		public Errors Tariffs (Fiscals.Tariffs tariffs)
		{
			if (_Port == IntPtr.Zero || tariffs == null) {
				return new Errors ((ushort)0u);
			}
			int i;
			for (i = 0; i < 6; i++) {
				_Flags[i] = 0;
			}
			if (!Writer (83, string.Empty)) {
				return new Errors ((ushort)25u);
			}
			if (!Reader ()) {
				return new Errors ((ushort)27u);
			}
			if (!Parser ()) {
				return new Errors ((ushort)25u);
			}
			if ((_Flags[0] & 0x20) != 0) {
				return new Errors ((ushort)((_Flags[2] & 0x01) != 0 ? 30u : 31u));
			}
			try {
				string reply = new string (_Parser, 0, (int)_Parse);
				string[] values = reply.Split (',');
				for (i = 0; i < 4; i++) {
					tariffs.Used[i] = values[1][i] == '1';
					tariffs.Tariff[i] = decimal.Parse (values[i + 2], Formats.Digits.Neutral);
				}
				return null;
			} catch {
			}
			return new Errors ((ushort)25u);
		}

		#endregion

		#region IFiscal Properties

		/// <summary>
		/// Each status property reads one bit of the status bytes from the last valid reply. Every
		/// command clears those bytes first, so after a failed exchange all of these bits read
		/// false.
		/// </summary>
		public bool Bit3 {
			get {
				return (_Flags[0] & 0x08) != 0;
			}
		}

		public bool Detect {
			get {
				return true;
			}
		}

		public bool Error {
			get {
				return (_Flags[0] & 0x20) != 0;
			}
		}

		public bool ErrorModule {
			get {
				return (_Flags[4] & 0x20) != 0;
			}
		}

		public bool Fiscalized {
			get {
				return (_Flags[5] & 0x08) != 0;
			}
		}

		public bool HasDocument {
			get {
				return (_Flags[2] & 0x20) != 0;
			}
		}

		public bool HasReceipt {
			get {
				return (_Flags[2] & 0x08) != 0;
			}
		}

		public bool Started {
			get {
				return _Port != IntPtr.Zero;
			}
		}

		public User User {
			get {
				return _User;
			}
		}

		public bool NoSetup {
			get {
				return false;
			}
		}

		#endregion
	}
}

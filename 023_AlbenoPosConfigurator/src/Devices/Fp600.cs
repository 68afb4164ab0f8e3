/*
 * Drives a fiscal printer over a Windows serial port using overlapped I/O, as the IFiscal
 * implementation. Each public command runs the same steps: it clears the six status bytes, then
 * Writer frames and sends a request, then Reader collects the reply byte by byte through Read, and
 * Parser validates it and unpacks it into _Parser and _Flags. Results come from the
 * comma-separated payload. Text passes through the Maps overloads and tariffs through the Tariffs
 * overloads. Start must succeed before any command. All frame buffers are shared fields, so calls
 * must not overlap. Null means success.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Threading;

using Albeno.Pos.Configurator;
using Albeno.Pos.Configurator.UI.Forms;

namespace Albeno.Pos.Configurator.Devices
{
   /// <summary>
   /// Holds one open port handle and one set of request and reply buffers, so one instance serves
   /// one port and runs its commands one after another.
   /// </summary>
   internal class Fp600 : IFiscal
   {
      #region Private members

      /// <summary>
      /// Length of the payload that the last successful Parser call copied into _Parser; zero after
      /// a rejected reply.
      /// </summary>
      private uint _Parse;
      /// <summary>
      /// Count of reply bytes stored in _Reader by Reader, including the final byte 3.
      /// </summary>
      private uint _Read;
      /// <summary>
      /// Length of the frame built in _Writer; Write sends exactly this many bytes, and Reader's
      /// resend reuses it.
      /// </summary>
      private uint _Write;

      /// <summary>
      /// Single-byte target of each overlapped read; Reader inspects _Buffer[0] after every Read.
      /// </summary>
      private byte[] _Buffer = new byte[1];
      /// <summary>
      /// Signalled when the overlapped operation tied to it in the constructor completes; Read and
      /// Write wait on these.
      /// </summary>
      private AutoResetEvent _EventRead = new AutoResetEvent(false);
      private AutoResetEvent _EventWrite = new AutoResetEvent(false);
      /// <summary>
      /// Six status bytes copied from the latest reply by Parser; every command zeroes them first,
      /// and both the public properties and the choice of error codes read them.
      /// </summary>
      private byte[] _Flags = new byte[6];
      /// <summary>
      /// One-element arrays so that ReadFile and WriteFile can take a ref to element 0 and the same
      /// structs can be passed to Serials.Pin.
      /// </summary>
      private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
      private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
      /// <summary>
      /// Holds the reply payload; 198 is the largest payload a 215-byte reply can carry, since 215
      /// - 17 = 198.
      /// </summary>
      private char[] _Parser = new char[198];
      /// <summary>
      /// Open COM handle, IntPtr.Zero while stopped; Started and every command test it.
      /// </summary>
      private IntPtr _Port = IntPtr.Zero;
      /// <summary>
      /// Raw reply frame; Reader fails once more than 215 bytes arrive without a byte 3.
      /// </summary>
      private byte[] _Reader = new byte[215];
      /// <summary>
      /// Frame sequence byte; it starts at 127 so the first Writer call wraps it to 32, and it then
      /// stays in 32..127.
      /// </summary>
      private byte _Tag = 127;
      /// <summary>
      /// Returned unchanged by the User property.
      /// </summary>
      private User _User = new User(4, string.Empty, "0000");
      /// <summary>
      /// Request frame; 213 bytes fit the largest frame Writer accepts, where _Write is at most
      /// 213.
      /// </summary>
      public byte[] _Writer = new byte[213];

      #endregion

      #region Constructors and Destructors

      /// <summary>
      /// Ties each OVERLAPPED to its event so that a pending read or write signals _EventRead or
      /// _EventWrite. It then hands the I/O buffers and structs to Serials.Pin before any ReadFile
      /// or WriteFile uses them.
      /// </summary>
      public Fp600()
      {
         _OverlappedRead[0].hEvent = _EventRead.Handle;
         _OverlappedWrite[0].hEvent = _EventWrite.Handle;
         Serials.Pin(_Buffer, _Writer, _OverlappedRead, _OverlappedWrite);
      }

      #endregion

      #region Private methods

      /// <summary>
      /// Decodes device text into .NET characters. Printable ASCII is kept, the listed device codes
      /// become Latin or Cyrillic letters, and everything else becomes '?'. Null or empty input
      /// gives an empty string. Used on the owner, serial and item names read back from replies.
      /// </summary>
      private string Maps(string buffer)
      {
         string result = string.Empty;

         if ((buffer != null) && (buffer.Length > 0))
         {
            int code = 0;
            foreach (char c in buffer)
            {
               code = (ushort)c;
               // Codes 192..216 and 224..248 are shifted by 848 into the Cyrillic block. Example:
               // 192 + 848 = 1040, 'А'. Only 25 letters of each case fall in this range. The rest
               // are listed one by one below.
               if ((code >= 32) && (code < 127))
                  result += c;
               else if (((code >= 192) && (code < 217)) || ((code >= 224) && (code < 249)))
                  result += (char)(code + 848);
               else
               {
                  switch (code)
                  {
                     //Ć
                     case 220:
                        result += (char)262; break;
                     //ć
                     case 252:
                        result += (char)263; break;
                     //Đ
                     case 218:
                        result += (char)272; break;
                     //đ
                     case 250:
                        result += (char)273; break;
                     //Č
                     case 221:
                        result += (char)268; break;
                     //č
                     case 253:
                        result += (char)269; break;
                     //Š
                     case 222:
                        result += (char)352; break;
                     //š
                     case 254:
                        result += (char)353; break;
                     //Ž
                     case 219:
                        result += (char)381; break;
                     //ž
                     case 251:
                        result += (char)382; break;

                     //Ђ
                     case 128:
                        result += (char)1026; break;
                     //Ј
                     case 163:
                        result += (char)1032; break;
                     //Љ
                     case 138:
                        result += (char)1033; break;
                     //Њ
                     case 140:
                        result += (char)1034; break;
                     //Ћ
                     case 142:
                        result += (char)1035; break;
                     //Џ
                     case 143:
                        result += (char)1039; break;
                     //ђ
                     case 144:
                        result += (char)1106; break;
                     //ј
                     case 188:
                        result += (char)1112; break;
                     //љ
                     case 154:
                        result += (char)1113; break;
                     //њ
                     case 156:
                        result += (char)1114; break;
                     //ћ
                     case 158:
                        result += (char)1115; break;
                     //џ
                     case 159:
                        result += (char)1119; break;

                     //?
                     default:
                        // Any other code, including control bytes below 32 and 127 itself, becomes
                        // '?', so the output has as many characters as the input.
                        result += '?'; break;
                  }
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Encodes text for the device, the reverse of Maps(string). Printable ASCII is kept, and
      /// Cyrillic U+0410..U+0428 and U+0430..U+0448 move down by 848, so 1040 becomes 192. The
      /// listed letters get single codes and all others become '?'. A positive length cuts the
      /// result; zero or less means no limit. Null gives an empty string.
      /// </summary>
      private string Maps(string buffer, int length, bool point)
      {
         string result = string.Empty;

         if (buffer != null)
         {
            // Commas become dots before encoding; Record sends the item name inside a
            // comma-separated command, so a comma in the name would split it into an extra field.
            if (point)
               buffer = buffer.Replace(",", ".");

            if (buffer.Length > 0)
            {
               int code = 0;
               foreach (char c in buffer)
               {
                  code = (ushort)c;
                  if ((code >= 32) && (code < 127))
                     result += c;
                  else if (((code >= 1040) && (code < 1065)) || ((code >= 1072) && (code < 1097)))
                     result += (char)(code - 848);
                  else
                  {
                     switch (code)
                     {
                        #region Alt + 0196

                        //Ü
                        case 262:
                           result += (char)220;
                           break;

                        //ü
                        case 263:
                           result += (char)252;
                           break;

                        //Ú
                        case 272:
                           result += (char)218;
                           break;

                        //ú
                        case 273:
                           result += (char)250;
                           break;

                        //Ý
                        case 268:
                           result += (char)221;
                           break;

                        //ý
                        case 269:
                           result += (char)253;
                           break;

                        //Þ
                        case 352:
                           result += (char)222;
                           break;

                        //þ
                        case 353:
                           result += (char)254;
                           break;

                        //Û
                        case 381:
                           result += (char)219;
                           break;

                        //û
                        case 382:
                           result += (char)251;
                           break;
                        #endregion

                        #region Alt + 0128

                        //Ђ
                        case 1026:
                           result += (char)128;
                           break;
                        //Ј
                        case 1032:
                           result += (char)163;
                           break;
                        //Љ
                        case 1033:
                           result += (char)138;
                           break;
                        //Њ
                        case 1034:
                           result += (char)140;
                           break;
                        //Ћ
                        case 1035:
                           result += (char)142;
                           break;
                        //Џ
                        case 1039:
                           result += (char)143;
                           break;

                        //ђ
                        case 1106:
                           result += (char)144;
                           break;
                        //ј
                        case 1112:
                           result += (char)188;
                           break;
                        //љ
                        case 1113:
                           result += (char)154;
                           break;
                        //њ
                        case 1114:
                           result += (char)156;
                           break;
                        //ћ
                        case 1115:
                           result += (char)158;
                           break;
                        //џ
                        case 1119:
                           result += (char)159;
                           break;
                        #endregion

                        //?
                        default:
                           result += '?';
                           break;
                     }
                  }
               }

               // The cut happens after encoding, one output character per input character, so a
               // 40-letter name with length 32 keeps its first 32 letters.
               if ((length > 0) && (result.Length > length))
                  result = result.Substring(0, length);
            }
         }

         return result;
      }

      /// <summary>
      /// Encodes like Maps(buffer, length, false), except that the ten Latin letters with
      /// diacritics are sent as their plain ASCII base letter rather than device codes: Č and Ć
      /// both become 'C'. Cyrillic letters are still mapped. There is no comma replacement, and
      /// null or empty gives an empty string.
      /// </summary>
      private string Maps2(string buffer, int length)
      {
         string result = string.Empty;

         if ((buffer != null) && (buffer.Length > 0))
         {
            int code = 0;
            foreach (char c in buffer)
            {
               code = (ushort)c;
               if ((code >= 32) && (code < 127))
                  result += c;
               else if (((code >= 1040) && (code < 1065)) || ((code >= 1072) && (code < 1097)))
                  result += (char)(code - 848);
               else
               {
                  switch (code)
                  {
                     #region Alt + 0196

                     //Ć
                     case 262:
                        result += 'C';
                        break;

                     //ć
                     case 263:
                        result += 'c';
                        break;

                     //Đ
                     case 272:
                        result += 'D';
                        break;

                     //đ
                     case 273:
                        result += 'd';
                        break;

                     //Č
                     case 268:
                        result += 'C';
                        break;

                     //č
                     case 269:
                        result += 'c';
                        break;

                     //Š
                     case 352:
                        result += 'S';
                        break;

                     //š
                     case 353:
                        result += 's';
                        break;

                     //Ž
                     case 381:
                        result += 'Z';
                        break;

                     //ž
                     case 382:
                        result += 'z';
                        break;
                     #endregion

                     #region Alt + 0128

                     //Ђ
                     case 1026:
                        result += (char)128;
                        break;
                     //Ј
                     case 1032:
                        result += (char)163;
                        break;
                     //Љ
                     case 1033:
                        result += (char)138;
                        break;
                     //Њ
                     case 1034:
                        result += (char)140;
                        break;
                     //Ћ
                     case 1035:
                        result += (char)142;
                        break;
                     //Џ
                     case 1039:
                        result += (char)143;
                        break;

                     //ђ
                     case 1106:
                        result += (char)144;
                        break;
                     //ј
                     case 1112:
                        result += (char)188;
                        break;
                     //љ
                     case 1113:
                        result += (char)154;
                        break;
                     //њ
                     case 1114:
                        result += (char)156;
                        break;
                     //ћ
                     case 1115:
                        result += (char)158;
                        break;
                     //џ
                     case 1119:
                        result += (char)159;
                        break;
                     #endregion

                     //?
                     default:
                        result += '?';
                        break;
                  }
               }
            }

            if ((length > 0) && (result.Length > length))
               result = result.Substring(0, length);
         }

         return result;
      }

      /// <summary>
      /// Validates the reply in _Reader against the request in _Writer. It needs a leading 1, the
      /// request's tag and command at indexes 2 and 3, and then 4, six status bytes, 5, four bytes
      /// and 3 at the end. Example: a 20-byte reply has 4 at index 7, status at 8..13, 5 at 14 and
      /// 3 at 19, which leaves a payload at 4..6 of 20 - 17 = 3 bytes. On a rejected reply it
      /// returns false with _Parse zero and _Flags untouched.
      /// </summary>
      private bool Parser()
      {
         _Parse = 0;

         // Seventeen bytes is a frame with an empty payload, so requiring more than 16 keeps every
         // index computed below non-negative.
         if ((_Read > 16) && (_Reader[0] == 1))
         {
            // Requiring the same tag and command as the request rejects a reply that belongs to an
            // earlier frame.
            if ((_Reader[2] == _Writer[2]) && (_Reader[3] == _Writer[3]))
            {
               if ((_Reader[_Read - 13] == 4) && (_Reader[_Read - 6] == (byte)5) && (_Reader[_Read - 1] == 3))
               {
                  Array.Copy(_Reader, _Read - 12, _Flags, 0, 6);
                  _Parse = _Read - 17;

                  if (_Parse > 0)
                     Array.Copy(_Reader, 4, _Parser, 0, _Parse);

                  return true;
               }
            }
         }

         return false;
      }

      /// <summary>
      /// Reads one byte into _Buffer[0]. An immediate completion returns at once. A pending read is
      /// waited on for up to wait milliseconds and cancelled if the event does not fire; its result
      /// is then collected without blocking. Returns true only when exactly one byte arrived; any
      /// other ReadFile error gives false.
      /// </summary>
      private bool Read(int wait)
      {
         uint wrote = 0;
         if (Serials.ReadFile(_Port, _Buffer, 1, ref wrote, ref _OverlappedRead[0]))
            return wrote == 1;

         int error = Marshal.GetLastWin32Error();
         if (error == Serials.ERROR_IO_PENDING)
         {
            // The 10000 ms total read timeout set in Start normally ends the read before this
            // 11000 ms wait expires; CancelIo ends a read that is still pending when the wait runs
            // out.
            if (!_EventRead.WaitOne(wait, false)) Serials.CancelIo(_Port);
            Serials.GetOverlappedResult(_Port, ref _OverlappedRead[0], ref wrote, false);
            return wrote == 1;
         }

         return false;
      }

      /// <summary>
      /// Collects one reply into _Reader until a byte 3 arrives; that byte is stored and Reader
      /// returns true. It returns false when a byte read fails, when the frame passes 215 bytes, or
      /// on the third byte 21.
      /// </summary>
      private bool Reader()
      {
         byte cancel = 0;
         _Read = 0;

         while (true)
         {
            if (!Read(11000))
               return false;

            switch (_Buffer[0])
            {
               // Byte 21 makes the current _Writer frame be sent again and discards what was
               // stored. The first two are retried; the third, or a failed resend, gives false.
               case 21:
                  cancel++;
                  if (cancel < 3)
                  {
                     if (Write(11000))
                     {
                        _Read = 0;
                        continue;
                     }
                  }
                  return false;

               // Byte 22 is skipped without being stored, and the wait for the next byte starts
               // again, each wait with its own 11000 ms limit.
               case 22:
                  continue;

               // Any byte 3 ends the frame, including one inside the payload; Parser then judges
               // whether the frame is complete.
               case 3:
                  _Reader[_Read++] = (byte)3;
                  return true;

               default:
                  _Reader[_Read++] = _Buffer[0];
                  // After index 214 is stored, _Read is 215 and the break falls through to return
                  // false, so no byte is ever written past the end of _Reader.
                  if (_Read > 214)
                     break;
                  continue;
            }
            return false;
         }
      }

      /// <summary>
      /// Converts a device tariff letter to its index 1..9; any other character gives 0.
      /// Record(record) applies it to the tariff field of a reply.
      /// </summary>
      private byte Tariffs(char tariff)
      {
         switch ((ushort)tariff)
         {
            //À
            case 192:
               return (byte)1;
            //Ã
            case 195:
               return (byte)2;
            //Ä
            case 196:
               return (byte)3;
            //€
            case 128:
               return (byte)4;
            //Å
            case 197:
               return (byte)5;
            //Æ
            case 198:
               return (byte)6;
            //È
            case 200:
               return (byte)7;
            //£
            case 163:
               return (byte)8;
            //Ê
            case 202:
               return (byte)9;
            //?
            default:
               return (byte)0;
         }
      }

      /// <summary>
      /// Inverse of Tariffs(char): an index 1..9 becomes the device tariff letter and anything else
      /// becomes char 0. Record(record, names) puts this letter in the command.
      /// </summary>
      private char Tariffs(byte tariff)
      {
         switch (tariff)
         {
            //À
            case 1:
               return (char)192;
            //Ã
            case 2:
               return (char)195;
            //Ä
            case 3:
               return (char)196;
            //€
            case 4:
               return (char)128;
            //Å
            case 5:
               return (char)197;
            //Æ
            case 6:
               return (char)198;
            //È
            case 7:
               return (char)200;
            //£
            case 8:
               return (char)163;
            //Ê
            case 9:
               return (char)202;
            //?
            default:
               return (char)0;
         }
      }

      /// <summary>
      /// Sends the first _Write bytes of _Writer. A pending write is waited on for up to wait
      /// milliseconds and its result is collected without blocking. Returns true only when all
      /// _Write bytes were reported written.
      /// </summary>
      private bool Write(int wait)
      {
         uint wrote = 0;
         if (Serials.WriteFile(_Port, _Writer, _Write, ref wrote, ref _OverlappedWrite[0]))
            return wrote == _Write;

         int error = Marshal.GetLastWin32Error();
         if (error == Serials.ERROR_IO_PENDING)
         {
            _EventWrite.WaitOne(wait, false);
            Serials.GetOverlappedResult(_Port, ref _OverlappedWrite[0], ref wrote, false);
            return wrote == _Write;
         }

         return false;
      }

      /// <summary>
      /// Builds a request in _Writer and sends it. The frame is 1, a length byte, the tag, the
      /// command id, the content, 5, four checksum bytes and 3, so it is the content length plus 10
      /// bytes. It returns false without sending when that would reach 214, that is, content over
      /// 203 characters. Each char is cast to a byte, so callers pass text already encoded with
      /// Maps.
      /// </summary>
      private bool Writer(byte id, string content)
      {
         char[] buffer = content.ToCharArray();
         _Write = (uint)(10 + buffer.Length);
         if (_Write < 214)
         {
            _Tag++;
            if (_Tag > 127)
               _Tag = 32;

            // The length byte counts index 1 through the 5 byte, plus 32; for empty content _Write
            // is 10 and code is 10 - 6 + 32 = 36.
            byte code = (byte)(_Write - 6 + 32);
            // The checksum starts with the length byte, the tag, the id and the 5 byte; the loop
            // below adds each content byte.
            uint sum = (uint)(code + _Tag + id + 5);

            _Writer[0] = 1;
            _Writer[1] = code;
            _Writer[2] = _Tag;
            _Writer[3] = id;
            _Writer[_Write - 6] = 5;
            _Writer[_Write - 1] = 3;

            int pItem;
            for (pItem = 0; pItem < buffer.Length; pItem++)
            {
               code = (byte)buffer[pItem];
               _Writer[4 + pItem] = code;
               sum += code;
            }

            // Each of the four hex digits is sent as 48 plus its value, because letters lose 7:
            // 'A' (65) becomes 58. Example: command 'J' (74), tag 32 and empty content give 36 +
            // 32 + 74 + 5 = 147 = 0x0093, sent as 48, 48, 57, 51.
            char[] flags = sum.ToString("X4").ToCharArray();

            int cItem;
            for (cItem = 0; cItem < 4; cItem++)
            {
               code = (byte)flags[cItem];
               if (char.IsLetter(flags[cItem]))
                  code -= 7;

               _Writer[_Write - 5 + cItem] = code;
            }

            return Write(11000);
         }

         return false;
      }

      #endregion

      #region Public methods

      /// <summary>
      /// Returns null, the success value, without sending anything to the device.
      /// </summary>
      public Errors SetBytes(byte[] bytes)
      {
         return null;
      }

      /// <summary>
      /// Returns null without sending anything to the device.
      /// </summary>
      public Errors SetTime()
      {
         return null;
      }

      /// <summary>
      /// Returns null and leaves date unchanged.
      /// </summary>
      public Errors Time(ref DateTime date)
      {
         return null;
      }

      /// <summary>
      /// Fills detects from two exchanges. Command 'c' must return at least 10 payload characters,
      /// and the first 10 are decoded into Owner. Command 'Z' returns comma-separated fields:
      /// Version is the first 6 characters of field 0, and Serial is field 4 decoded.
      /// Fiscals.Version rejecting the version gives 28. A short list gives 25. An empty payload
      /// gives 30 or 31 from bit 0x01 of status byte 2.
      /// </summary>
      public Errors Detects(Fiscals.Detects detects)
      {
         // Error 0 covers a stopped port or nothing to fill, and is returned before any byte is
         // sent.
         if ((_Port == IntPtr.Zero) || (detects == null))
            return new Errors(0);

         // Zeroing the status bytes first means a failed exchange cannot leave flags from the
         // previous reply.
         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         //Owner
         if (!Writer((byte)'c', string.Empty))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if (_Parse > 9)
         {
            detects.Owner = Maps(new string(_Parser, 0, 10));

            // Cleared again so that the status examined next comes from the 'Z' reply alone.
            for (pItem = 0; pItem < 6; pItem++)
               _Flags[pItem] = 0;

            //Version + Serial
            if (!Writer((byte)'Z', string.Empty))
               return new Errors(25);

            if (!Reader())
               return new Errors(27);

            if (!Parser())
               return new Errors(25);

            if (_Parse > 0)
            {
               try
               {
                  string result = new string(_Parser, 0, (int)_Parse);
                  string[] items = result.Split(',');
                  detects.Version = items[0].Substring(0, 6);
                  detects.Serial = Maps(items[4]);

                  if (!Fiscals.Version(detects.Version, 1.0m, "SR"))
                     return new Errors(28);
               }
               catch { return new Errors(25); }
            }
            else
               return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
         }
         else
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

         return null;
      }

      /// <summary>
      /// Sends command '\'' with no data. Returns 30 or 31 when bit 0x20 of status byte 0 is set in
      /// the reply. Document(opens, buffer) calls it last.
      /// </summary>
      public Errors Document()
      {
         if (_Port == IntPtr.Zero)
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer((byte)'\'', string.Empty))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if ((_Flags[0] & 0x20) != 0)
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

         return null;
      }

      /// <summary>
      /// Sends one text line as command 42, encoded and cut to 30 characters, with commas kept. A
      /// null line is sent as empty content.
      /// </summary>
      public Errors Document(string buffer)
      {
         if (_Port == IntPtr.Zero)
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer(42, buffer == null ? string.Empty : Maps(buffer, 30, false)))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if ((_Flags[0] & 0x20) != 0)
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

         return null;
      }

      /// <summary>
      /// Sends command '&amp;' and expects exactly four payload digits, read as a decimal count:
      /// "0123" gives 0*1000 + 1*100 + 2*10 + 3 = 123 in opens.All. Any other payload length gives
      /// 8 or 10, chosen by bit 0x01 of status byte 2. A null opens still sends the command.
      /// </summary>
      public Errors Document(Fiscals.Opens opens)
      {
         if (_Port == IntPtr.Zero)
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer((byte)'&', string.Empty))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if (_Parse == 4)
         {
            if (opens != null)
               opens.All = ((_Parser[0] - 48) * 1000) + ((_Parser[1] - 48) * 100) + ((_Parser[2] - 48) * 10) + (_Parser[3] - 48);

            return null;
         }
         return new Errors((_Flags[2] & 0x01) != 0 ? 8 : 10);
      }

      /// <summary>
      /// Runs a whole document: the '&amp;' command, then each line in order through
      /// Document(string), then the closing command. The first error stops the sequence and is
      /// returned. A null or empty collection gives 0 before anything is sent.
      /// </summary>
      public Errors Document(Fiscals.Opens opens, StringCollection buffer)
      {
         if ((buffer == null) || (buffer.Count == 0))
            return new Errors(0);

         Errors error = Document(opens);
         if (error != null)
            return error;

         int index;
         for (index = 0; index < buffer.Count; index++)
         {
            error = Document(buffer[index]);
            if (error != null)
               return error;
         }

         return Document();
      }

      /// <summary>
      /// Sends 'k' with "D" plus the number; ptr 5 gives the content "D5".
      /// </summary>
      public Errors Record(int ptr)
      {
         if (_Port == IntPtr.Zero)
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer((byte)'k', "D" + ptr.ToString()))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if ((_Flags[0] & 0x20) != 0)
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

         return null;
      }

      /// <summary>
      /// Like Record(int) but with a range: start 1 and end 20 give "D1,20".
      /// </summary>
      public Errors Record(int start, int end)
      {
         if (_Port == IntPtr.Zero)
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer((byte)'k', "D" + start.ToString() + "," + end.ToString()))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if ((_Flags[0] & 0x20) != 0)
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

         return null;
      }

      /// <summary>
      /// Sends one item with 'k'. The content is "P" when names is true, else "p", then the tariff
      /// letter, the number, the price, and the name encoded to at most 32 characters with commas
      /// turned to dots. Example: tariff 1, number 5 and name "Hleb" give "P", char 192, "5,", the
      /// price, then ",Hleb". A null record or name gives 0.
      /// </summary>
      public Errors Record(Fiscals.Record record, bool names)
      {
         if ((_Port == IntPtr.Zero) || (record == null) || (record.Name == null))
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer((byte)'k', (names ? "P" : "p") + Tariffs(record.Tariff) + record.Ptr.ToString() + "," + record.Price.ToString(Formats.Digits.Neutral) + "," + Maps(record.Name, 32, true)))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if ((_Flags[0] & 0x20) != 0)
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

         return null;
      }

      /// <summary>
      /// Sends 'k' "F" and fills record from the reply: field 1 is the number, field 2 the tariff
      /// letter, field 3 the price and field 5 the decoded name. A payload starting with 'F' or 'N'
      /// gives 23, a field that fails to parse gives 25, and an empty payload gives 30 or 31.
      /// Fields assigned before a failing parse keep their new values.
      /// </summary>
      public Errors Record(Fiscals.Record record)
      {
         if ((_Port == IntPtr.Zero) || (record == null))
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer((byte)'k', "F"))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if (_Parse > 0)
         {
            if ((_Parser[0] == 'F') || (_Parser[0] == 'N'))
               return new Errors(23);

            try
            {
               string result = new string(_Parser, 0, (int)_Parse);
               string[] items = result.Split(',');
               record.Ptr = int.Parse(items[1], Formats.Digits.Neutral);
               record.Name = Maps(items[5]);
               record.Price = decimal.Parse(items[3], Formats.Digits.Neutral);
               record.Tariff = Tariffs(items[2][0]);
            }
            catch { return new Errors(25); }
         }
         else
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

         return null;
      }

      /// <summary>
      /// Sends 'k' "I" and parses the first three reply fields as integers into Name, Capacity and
      /// Count.
      /// </summary>
      public Errors Record(Fiscals.Records records)
      {
         if ((_Port == IntPtr.Zero) || (records == null))
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer((byte)'k', "I"))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if (_Parse > 0)
         {
            try
            {
               string result = new string(_Parser, 0, (int)_Parse);
               string[] items = result.Split(',');
               records.Name = int.Parse(items[0], Formats.Digits.Neutral);
               records.Capacity = int.Parse(items[1], Formats.Digits.Neutral);
               records.Count = int.Parse(items[2], Formats.Digits.Neutral);
            }
            catch { return new Errors(25); }
         }
         else
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

         return null;
      }

      /// <summary>
      /// Sends any command id with raw content, not passed through Maps, and returns the reply's
      /// comma-separated fields as strings. records is replaced by a new list only when the reply
      /// has a payload, yet it must be non-null on entry.
      /// </summary>
      public Errors Record(ref List<object> records, byte id, string content)
      {
         if ((_Port == IntPtr.Zero) || (records == null))
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer(id, content))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if (_Parse > 0)
         {
            try
            {
               string result = new string(_Parser, 0, (int)_Parse);
               string[] items = result.Split(',');
               records = new List<object>();

               for (pItem = 0; pItem < items.Length; pItem++)
                  records.Add(items[pItem]);
            }
            catch { return new Errors(25); }
         }
         else
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

         return null;
      }

      /// <summary>
      /// Command 'o' with "1" when all is true, else "0"; only the error bit of the reply is
      /// checked.
      /// </summary>
      public Errors Report(bool all)
      {
         if (_Port == IntPtr.Zero)
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer((byte)'o', all ? "1" : "0"))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if ((_Flags[0] & 0x20) != 0)
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
         return null;
      }

      /// <summary>
      /// Command 'E' with "1" when partial is true, else "2"; ReportZ uses the same command with
      /// "0A".
      /// </summary>
      public Errors ReportX(bool partial)
      {
         if (_Port == IntPtr.Zero)
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer((byte)'E', partial ? "1" : "2"))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if ((_Flags[0] & 0x20) != 0)
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
         return null;
      }

      public Errors ReportZ()
      {
         if (_Port == IntPtr.Zero)
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer((byte)'E', "0A"))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if ((_Flags[0] & 0x20) != 0)
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
         return null;
      }

      /// <summary>
      /// Opens COM port number port.Ptr for exclusive overlapped access and configures it; null
      /// means success. A null port, or a number outside 1..PortBindableItem.comPortMaxValue, gives
      /// 0. Calling it while already started, or any failed setup step, gives 20; after a failed
      /// step the handle is closed and _Port is zero again.
      /// </summary>
      public Errors Start(Serials.Port port)
      {
         if (!Started)
         {
            if ((port == null) || (port.Ptr < 1) || (port.Ptr > PortBindableItem.comPortMaxValue))
               return new Errors(0);

            _Port = Serials.CreateFile("\\\\.\\COM" + port.Ptr.ToString(),
                                       Serials.GENERIC_READ | Serials.GENERIC_WRITE,
                                       Serials.NO_SHARE,
                                       IntPtr.Zero,
                                       Serials.OPEN_EXISTING,
                                       Serials.FILE_FLAG_OVERLAPPED,
                                       IntPtr.Zero);

            if (_Port.ToInt32() != Serials.INVALID_HANDLE_VALUE)
            {
               // Asks for 1024-byte driver queues in each direction.
               Serials.SetupComm(_Port, 1024, 1024);

               Serials.DCB config = new Serials.DCB();
               config.DCBlength = (uint)Marshal.SizeOf(config);

               if (Serials.GetCommState((IntPtr)_Port, ref config))
               {
                  config.BaudRate = (uint)port.Baud;
                  config.Parity = Serials.NOPARITY;
                  config.ByteSize = 8;
                  // In the Win32 DCB, a StopBits value of 0 means one stop bit.
                  config.StopBits = 0;
                  // Clears bits 2..6 and 12..13 (the complement of the mask is 0x307C). In the
                  // Win32 DCB layout these are CTS and DSR output flow, DTR control, DSR
                  // sensitivity and RTS control, so hardware handshaking is off. The binary,
                  // parity and XON/XOFF bits keep their current values.
                  config.fBitFields &= 0xFFFFCF83;

                  if (Serials.SetCommState(_Port, ref config))
                  {
                     Serials.COMMTIMEOUTS timeouts = new Serials.COMMTIMEOUTS();
                     // A read ends 100 ms after a gap between bytes or 10000 ms after it starts. A
                     // write may take 100 ms per byte plus 10000 ms. Read waits 11000 ms on its
                     // event, so these limits normally end a silent read first.
                     timeouts.ReadIntervalTimeout = 100;
                     timeouts.ReadTotalTimeoutConstant = 10000;
                     timeouts.WriteTotalTimeoutMultiplier = 100;
                     timeouts.WriteTotalTimeoutConstant = 10000;

                     if (Serials.SetCommTimeouts(_Port, ref timeouts))
                        return null;
                  }
               }

               Serials.CloseHandle(_Port);
            }

            _Port = IntPtr.Zero;
         }
         // Also reached when already started, so a second Start leaves the open port untouched and
         // reports 20.
         return new Errors(20);
      }

      /// <summary>
      /// Command 'J' with no data; it refreshes the status bytes that the properties read, and
      /// returns 30 or 31 when the reply's error bit is set.
      /// </summary>
      public Errors Status()
      {
         if (_Port == IntPtr.Zero)
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         //Flags
         if (!Writer((byte)'J', string.Empty))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if ((_Flags[0] & 0x20) != 0)
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);

         return null;
      }

      /// <summary>
      /// Closes the handle and marks the port stopped; it does nothing when the port is not
      /// started.
      /// </summary>
      public void Stop()
      {
         if (Started)
         {
            Serials.CloseHandle(_Port);
            _Port = IntPtr.Zero;
         }
      }

      /// <summary>
      /// Command 'S' reads the tariffs: field 1 holds one '1' or '0' per tariff, and fields 2
      /// onward are the rates. Example with three slots: "x,101,20,0,10" gives Used true, false,
      /// true and rates 20, 0, 10. Used must be at least as long as Tariff. A short reply gives 25.
      /// </summary>
      public Errors Tariffs(Fiscals.Tariffs tariffs)
      {
         if ((_Port == IntPtr.Zero) || (tariffs == null))
            return new Errors(0);

         int pItem;
         for (pItem = 0; pItem < 6; pItem++)
            _Flags[pItem] = 0;

         if (!Writer((byte)'S', string.Empty))
            return new Errors(25);

         if (!Reader())
            return new Errors(27);

         if (!Parser())
            return new Errors(25);

         if ((_Flags[0] & 0x20) != 0)
            return new Errors((_Flags[2] & 0x01) != 0 ? 30 : 31);
         else
         {
            try
            {
               string result = new string(_Parser, 0, (int)_Parse);
               string[] items = result.Split(',');

               for (pItem = 0; pItem < tariffs.Tariff.Length; pItem++)
               {
                  tariffs.Used[pItem] = items[1][pItem] == '1';
                  tariffs.Tariff[pItem] = decimal.Parse(items[pItem + 2], Formats.Digits.Neutral);
               }
            }
            catch { return new Errors(25); }
         }

         return null;
      }

      #endregion

      #region Public properties

      /// <summary>
      /// These properties read the status bytes of the last parsed reply. Every command that
      /// reaches the port zeroes them first, so a failed exchange leaves them all false.
      /// </summary>
      public bool Bit3
      {
         get { return (_Flags[0] & 0x08) != 0; }
      }

      /// <summary>
      /// Always true.
      /// </summary>
      public bool Detect
      {
         get { return true; }
      }

      /// <summary>
      /// Bit 0x20 of status byte 0, the same bit every command checks before choosing error 30 or
      /// 31.
      /// </summary>
      public bool Error
      {
         get { return (_Flags[0] & 0x20) != 0; }
      }

      public bool ErrorModule
      {
         get { return (_Flags[4] & 0x20) != 0; }
      }

      public bool Fiscalized
      {
         get { return (_Flags[5] & 0x08) != 0; }
      }

      public bool HasDocument
      {
         get { return (_Flags[2] & 0x20) != 0; }
      }

      public bool HasReceipt
      {
         get { return (_Flags[2] & 0x08) != 0; }
      }

      public bool Started
      {
         get { return (_Port != IntPtr.Zero); }
      }

      /// <summary>
      /// Returns the same User instance on every call, created with the field.
      /// </summary>
      public User User
      {
         get { return _User; }
      }

      /// <summary>
      /// Indicate if no tarif configuration is suported.
      /// </summary>
      public bool NoSetup { get { return false; } }

      #endregion
   }
}

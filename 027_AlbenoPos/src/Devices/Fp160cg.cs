/*
 * Drives a fiscal printer over a Windows serial port opened for overlapped I/O, and implements
 * IFiscal by turning each operation into one or more framed request/reply exchanges. Most public
 * commands follow the same order: clear the six status bytes in _Flags, build and send a frame
 * with Writer, collect the reply with Reader, then check it and split it with Parser. After that
 * they test the status bits and read the comma-separated data left in _Parser. All exchanges share
 * one set of buffers, counters and the rolling sequence tag, so calls must not overlap, and
 * commands only reach the port after Start has succeeded. Text is re-encoded in both directions
 * because Writer sends each character as a single byte.
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Pos;
    using Albeno.Pos.Formats;
    using Albeno.Pos.SCO;
    using Albeno.Pos.UI;
    using Albeno.Pos.UI.Forms;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using Albeno.Pos.Configuration;

    /// <summary>
    /// Fixed capability properties near the end describe how callers should drive this device; the
    /// status properties instead read whatever _Flags holds from the last parsed reply.
    /// </summary>
    internal class Fp160cg : FiscalBase, IFiscal
    {
        /// <summary>
        /// Number of data characters Parser copied into _Parser for the last reply; 0 when the
        /// reply carried status only.
        /// </summary>
        private uint _Parse;
        /// <summary>
        /// Count of bytes Reader has stored in _Reader for the current reply, including the leading
        /// 0x01 and the closing 0x03.
        /// </summary>
        private uint _Read;
        /// <summary>
        /// Length of the frame Writer built in _Writer, always 10 plus the content length; Write
        /// sends exactly this many bytes, and a NAK resend reuses it.
        /// </summary>
        private uint _Write;
        /// <summary>
        /// Set through UseDiscount; each call combines it with the item's UsePriceAlways and
        /// DiscountPercent to choose the parameter builder and the amount calculator.
        /// </summary>
        private bool useDiscount;
        /// <summary>
        /// Passed to the builder factory in RegisterReceiptItem and SetTradeItem; only
        /// NoDiscountRedemptionIfAny makes RegisterReceiptItem print its extra discount line.
        /// </summary>
        private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;

        /// <summary>
        /// Runs a Z report and fills result from three exchanges: a clock read, a tax-rate query
        /// (command 0x61) and the report itself (command 0x45 with "0a"). The rate query has to
        /// come first, because the report reply carries only net amounts per rate slot, and
        /// UpdateValueFromNett applies those to the rates collected earlier. The method returns
        /// null once the report reply is accepted, even when filling the per-rate totals throws.
        /// </summary>
        public Errors PrintZReportLogged(Albeno.Pos.UI.Forms.ReportZResultFiscal result)
        {
            // Every device command starts with this check; code 0 is also what other methods
            // return for null or out-of-range arguments, before any I/O.
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            // _Flags is zeroed so that a failed exchange cannot leave an earlier reply's status
            // behind for the bit tests below or for the status properties.
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            // The error from the clock read is not checked; if it fails, Time leaves now
            // untouched, so FiscalDateTime falls back to the local clock.
            DateTime now = DateTime.Now;
            this.Time(ref now);
            Albeno.Pos.UI.Forms.ReportFiscalTaxRatesCollection reportFiscalTaxRatesCollection = new Albeno.Pos.UI.Forms.ReportFiscalTaxRatesCollection();
            string content = string.Empty;
            result.FiscalDateTime = now;
            for (int j = 0; j < 6; j++)
            {
                this._Flags[j] = 0;
            }
            // Command 0x61 returns the configured rates as comma-separated values; this method
            // keeps only the first six and gives them pointers 1 to 6 in the collection.
            if (!this.Writer(0x61, content))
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
            // Rates are collected only when status byte 0 bit 0x20 is clear; otherwise the
            // collection stays empty and the report command is still sent.
            if ((this._Flags[0] & 0x20) == 0)
            {
                // This split is not inside a try block, so a reply with fewer than six fields
                // throws IndexOutOfRangeException out of the method.
                string[] rates = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[0]), 1));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[1]), 2));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[2]), 3));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[3]), 4));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[4]), 5));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[5]), 6));
            }
            for (int k = 0; k < 6; k++)
            {
                this._Flags[k] = 0;
            }
            // Content "0a" selects this variant of command 0x45; PrintZReport sends the same
            // command with no content, and PrintXReport sends "2" or "3".
            if (!this.Writer(0x45, "0a"))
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
            // Status byte 0 bit 0x20 marks the command as failed; byte 2 bit 0 then chooses code
            // 30 over 0x1f, the same pair most commands in this class return.
            if ((this._Flags[0] & 0x20) != 0)
            {
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            if ((this._Flags[0] & 0x20) == 0)
            {
                // Reply fields are the report number, the grand total, then six net amounts, all
                // amounts in hundredths: a total field of 1234567 becomes 12345.67.
                string[] totals = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                result.ReportNumber = Albeno.Pos.SCO.Converter.Convert2Int(totals[0]);
                result.Total = ((decimal)Albeno.Pos.SCO.Converter.Convert2Long(totals[1])) / 100M;
                // Any exception here, such as a reply with fewer than eight fields, is swallowed;
                // because the report has already been printed, the method still returns success
                // with whatever totals were filled.
                try
                {
                    reportFiscalTaxRatesCollection.UpdateValueFromNett(1, ((decimal)Albeno.Pos.SCO.Converter.Convert2Long(totals[2])) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValueFromNett(2, ((decimal)Albeno.Pos.SCO.Converter.Convert2Long(totals[3])) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValueFromNett(3, ((decimal)Albeno.Pos.SCO.Converter.Convert2Long(totals[4])) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValueFromNett(4, ((decimal)Albeno.Pos.SCO.Converter.Convert2Long(totals[5])) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValueFromNett(5, ((decimal)Albeno.Pos.SCO.Converter.Convert2Long(totals[6])) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValueFromNett(6, ((decimal)Albeno.Pos.SCO.Converter.Convert2Long(totals[7])) / 100M);
                    result.TotalTaxRate1 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(1);
                    result.TotalTaxRate2 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(2);
                    result.TotalTaxRate3 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(3);
                    result.TotalTaxRate4 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(4);
                    result.TotalTaxRate5 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(5);
                    result.TotalTaxRate6 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(6);
                }
                catch
                {
                }
                return null;
            }
            if ((this._Flags[2] & 1) != 0)
            {
                return new Errors(30);
            }
            return new Errors(0x1f);
        }

        /// <summary>
        /// Queries command 0x44 and stores the first reply field as ReportsFreeSpace; later fields
        /// are ignored, and no exception handler surrounds the conversion.
        /// </summary>
        public Errors RemainingZReport(Albeno.Pos.UI.Forms.ReportZResultFiscal result)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x44, string.Empty))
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
            // A reply whose byte 0 bit 0x20 is clear counts as success even with an empty data
            // part, since splitting an empty string still yields one empty field.
            if ((this._Flags[0] & 0x20) == 0)
            {
                string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                result.ReportsFreeSpace = Albeno.Pos.SCO.Converter.Convert2Int(fields[0]);
                return null;
            }
            if ((this._Flags[2] & 1) != 0)
            {
                return new Errors(30);
            }
            return new Errors(0x1f);
        }

        /// <summary>
        /// Decodes text read from the printer, where each character is a single byte value.
        /// Printable ASCII 0x20 to 0x7E is kept, and 0xC0 to 0xD8 and 0xE0 to 0xE8 move up by
        /// 0x350, so 0xC0 becomes U+0410. Some other codes map to specific Latin letters, and
        /// anything else, including control bytes, becomes '?'. Null or empty input gives an empty
        /// string. This decoder is used for owner, serial and item names.
        /// </summary>
        private string Maps(string buffer)
        {
            string result = string.Empty;
            if ((buffer != null) && (buffer.Length > 0))
            {
                int code = 0;
                foreach (char ch in buffer)
                {
                    code = ch;
                    // The range test runs before the switch: 0xE5 plus 0x350 gives U+0435, the
                    // counterpart of the downward shift in the encoders.
                    if ((code >= 0x20) && (code < 0x7f))
                    {
                        result = result + ch;
                    }
                    else if (((code >= 0xc0) && (code < 0xd9)) || ((code >= 0xe0) && (code < 0xe9)))
                    {
                        result = result + ((char)(code + 0x350));
                    }
                    else
                    {
                        // Codes outside both ranges, such as 0x8A or 0xF0, are matched one by one;
                        // continue moves on to the next character and skips the '?' fallback.
                        switch (code)
                        {
                            case 0x8a:
                                result = result + 'Š';
                                continue;

                            case 0x8e:
                                result = result + 'Ž';
                                continue;

                            case 0x9a:
                                result = result + 'š';
                                continue;

                            case 0x9e:
                                result = result + 'ž';
                                continue;

                            case 0xc6:
                                result = result + 'Ć';
                                continue;

                            case 200:
                                result = result + 'Č';
                                continue;

                            case 0xd0:
                                result = result + 'Đ';
                                continue;

                            case 230:
                                result = result + 'ć';
                                continue;

                            case 0xe8:
                                result = result + 'č';
                                continue;

                            case 240:
                                result = result + 'đ';
                                continue;
                        }
                        // Reached only when no case matched, so an unknown byte shows up as '?'
                        // instead of vanishing from the text.
                        result = result + '?';
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Encodes outgoing text so that every character fits in one byte, because Writer keeps
        /// only the low byte of each char. Printable ASCII stays, U+0410 to U+0428 and U+0430 to
        /// U+0448 move down by 0x350 (U+0410 becomes 0xC0), certain Latin letters map to
        /// single-byte codes, and anything else becomes '?'. Null input gives an empty string.
        /// </summary>
        private string Maps(string buffer, int length, bool point)
        {
            string result = string.Empty;
            if (buffer != null)
            {
                // With point set, commas become dots, so a name cannot add extra fields to a
                // comma-separated command such as item programming or operator naming.
                if (point)
                {
                    buffer = buffer.Replace(",", ".");
                }
                // One Replace pass halves runs of spaces rather than collapsing them: three spaces
                // become two, and four become two.
                buffer = buffer.Replace("  ", " ");
                if (buffer.Length > 0)
                {
                    int code = 0;
                    foreach (char ch in buffer)
                    {
                        code = ch;
                        if ((code >= 0x20) && (code < 0x7f))
                        {
                            result = result + ch;
                            continue;
                        }
                        if (((code >= 0x410) && (code < 0x429)) || ((code >= 0x430) && (code < 0x449)))
                        {
                            result = result + ((char)(code - 0x350));
                            continue;
                        }
                        switch (code)
                        {
                            case 0x106:
                                result = result + 'Æ';
                                continue;

                            case 0x107:
                                result = result + 'æ';
                                continue;

                            case 0x10c:
                                result = result + 'È';
                                continue;

                            case 0x10d:
                                result = result + 'è';
                                continue;

                            case 0x110:
                                result = result + 'Ð';
                                continue;

                            case 0x111:
                                result = result + 'ð';
                                continue;

                            case 0x160:
                                result = result + '\u008A';
                                continue;

                            case 0x161:
                                result = result + '\u009A';
                                continue;

                            case 0x17d:
                                result = result + '\u008E';
                                continue;

                            case 0x17e:
                                result = result + '\u009E';
                                continue;
                        }
                        result = result + '?';
                    }
                    // Truncation comes after mapping and is skipped when length is 0 or less;
                    // every input character yields exactly one output character, so the limit
                    // counts both equally.
                    if ((length > 0) && (result.Length > length))
                    {
                        result = result.Substring(0, length);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same character encoding as the three-argument Maps, but without the comma and
        /// double-space rewriting; with length 40, a 50-character input keeps its first 40 encoded
        /// characters.
        /// </summary>
        private string Maps2(string buffer, int length)
        {
            string result = string.Empty;
            if ((buffer != null) && (buffer.Length > 0))
            {
                int code = 0;
                foreach (char ch in buffer)
                {
                    code = ch;
                    if ((code >= 0x20) && (code < 0x7f))
                    {
                        result = result + ch;
                        continue;
                    }
                    if (((code >= 0x410) && (code < 0x429)) || ((code >= 0x430) && (code < 0x449)))
                    {
                        result = result + ((char)(code - 0x350));
                        continue;
                    }
                    switch (code)
                    {
                        case 0x106:
                            result = result + 'Æ';
                            continue;

                        case 0x107:
                            result = result + 'æ';
                            continue;

                        case 0x10c:
                            result = result + 'È';
                            continue;

                        case 0x10d:
                            result = result + 'è';
                            continue;

                        case 0x110:
                            result = result + 'Ð';
                            continue;

                        case 0x111:
                            result = result + 'ð';
                            continue;

                        case 0x160:
                            result = result + '\u008A';
                            continue;

                        case 0x161:
                            result = result + '\u009A';
                            continue;

                        case 0x17d:
                            result = result + '\u008E';
                            continue;

                        case 0x17e:
                            result = result + '\u009E';
                            continue;
                    }
                    result = result + '?';
                }
                if ((length > 0) && (result.Length > length))
                {
                    result = result.Substring(0, length);
                }
            }
            return result;
        }

        /// <summary>
        /// Checks a reply in _Reader against the frame last sent, then splits it. The expected
        /// layout is 0x01, a length byte, the sequence tag, the command id, the data, 0x04, six
        /// status bytes, 0x05, four checksum bytes and 0x03, so the data length is _Read minus 17.
        /// For a 25-byte reply, 0x04 sits at index 12, the status bytes at 13 to 18, 0x05 at 19 and
        /// 0x03 at 24, which leaves 8 data characters.
        /// </summary>
        private bool Parser()
        {
            this._Parse = 0;
            // The minimum of 17 bytes, tested first, keeps the unsigned tail indices from
            // wrapping; a reply with no data is exactly 17 bytes. Bytes 2 and 3 must echo the tag
            // and id of _Writer, which ties this reply to the request just sent.
            if ((((this._Read <= 0x10) || (this._Reader[0] != 1)) || ((this._Reader[2] != this._Writer[2]) || (this._Reader[3] != this._Writer[3]))) || (((this._Reader[this._Read - 13] != 4) || (this._Reader[this._Read - 6] != 5)) || (this._Reader[this._Read - 1] != 3)))
            {
                return false;
            }
            // Status bytes are copied even when the reply has no data, so _Flags reflects this
            // reply in every successful parse.
            Array.Copy(this._Reader, (long)(this._Read - 12), this._Flags, 0L, 6L);
            // _Parse is assigned before the comparison, so it stays 0 for a reply without data;
            // the data copy starts right after the command id at index 4.
            if ((this._Parse = this._Read - 0x11) > 0)
            {
                Array.Copy(this._Reader, 4L, this._Parser, 0L, this._Parse);
            }
            // The hex dump of the fresh status bytes is built only when debug logging is on.
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Printer flags: {0}", Albeno.Commons.Binary.ByteArrayHexFormatter.Format(_Flags));
            }

            return true;
        }

        /// <summary>
        /// Reads one byte into _Buffer with overlapped I/O. An immediate completion returns at
        /// once. A pending read waits on _EventRead for up to wait milliseconds, cancels the I/O if
        /// the wait runs out, and then collects the result without blocking. It returns true only
        /// when exactly one byte arrived, so a timeout counts as false.
        /// </summary>
        private bool Read(int wait)
        {
            uint bytesRead = 0;
            if (Serials.ReadFile(this._Port, this._Buffer, 1, ref bytesRead, ref this._OverlappedRead[0]))
            {
                return bytesRead == 1;
            }
            if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
            {
                // CancelIo on timeout stops the outstanding read before its result is collected,
                // so a byte cannot land in _Buffer after this call has given up.
                if (!this._EventRead.WaitOne(wait, false)) Serials.CancelIo(this._Port);
                Serials.GetOverlappedResult(this._Port, ref this._OverlappedRead[0], ref bytesRead, false);
                return (bytesRead == 1);
            }

            // Any other ReadFile failure returns false at once, without waiting on the event.
            return false;
        }

        /// <summary>
        /// Collects one reply frame into _Reader, one byte at a time, each read waiting up to 11000
        /// ms (0x2AF8). A NAK (0x15) resends the request still held in _Writer and starts the frame
        /// again. SYN (0x16) bytes are dropped, and each one starts a new 11000 ms wait, which
        /// keeps the exchange alive. ETX (0x03) is stored and ends the frame. The method fails on a
        /// read timeout or when 215 bytes arrive without an ETX.
        /// </summary>
        private bool Reader()
        {
            byte naks = 0;
            this._Read = 0;
            while (true)
            {
                if (this.Read(0x2af8))
                {
                    switch (this._Buffer[0])
                    {
                        case 0x15:
                            {
                                // naks counts across the whole reply: the first and second NAK
                                // each trigger a resend, while the third, or any failed resend,
                                // breaks out to return false.
                                naks = (byte)(naks + 1);
                                if ((naks < 3) && this.Write(0x2af8))
                                {
                                    // After a resend the frame starts over, so bytes stored before
                                    // the NAK are discarded.
                                    this._Read = 0;
                                    continue;
                                }
                                break;
                            }
                        case 0x16:
                            continue;

                        case 3:
                            {
                                this._Reader[this._Read] = 3;
                                this._Read = this._Read + 1;
                                return true;
                            }
                        default:
                            this._Reader[this._Read] = this._Buffer[0];
                            this._Read = this._Read + 1;
                            // _Reader holds 215 bytes; storing at index 214 leaves _Read at 215
                            // and fails here, so an ETX can land at index 214 at the latest.
                            if (this._Read > 214)
                            {
                                break;
                            }
                            continue;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Turns a tariff letter from a reply into its number, 'A' giving 1 up to 'H' giving 8; any
        /// other character, including lowercase letters, gives 0.
        /// </summary>
        private byte Tariffs(char tariff)
        {
            char ch = tariff;
            switch (ch)
            {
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
            return 0;
        }

        /// <summary>
        /// Inverse lookup used when programming items: 1 to 8 become 'A' to 'H', while 0 or
        /// anything above 8 gives '\0', which Writer would send as a zero byte.
        /// </summary>
        private char Tariffs(byte tariff)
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
                case 5:
                    return 'E';            
                case 6:
                    return 'F';            
                case 7:
                    return 'G';            
                case 8:
                    return 'H';            
            }
            return '\0';
        }

        /// <summary>
        /// Sets the printer clock with command 0x3D, using the 17-character, two-digit-year layout
        /// that Time(ref DateTime) parses back.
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
            if (!this.Writer(0x3d, date.ToString("dd-MM-yy HH:mm:ss")))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Sends the first _Write bytes of _Writer with overlapped I/O, waiting up to wait
        /// milliseconds if the write is pending. Success needs the byte count reported by
        /// GetOverlappedResult to equal _Write exactly.
        /// </summary>
        private bool Write(int wait)
        {
            uint bytesWritten = 0;
            if (Serials.WriteFile(this._Port, this._Writer, this._Write, ref bytesWritten, ref this._OverlappedWrite[0]))
            {
                return (bytesWritten == this._Write);
            }
            if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
            {
                this._EventWrite.WaitOne(wait, false);
                Serials.GetOverlappedResult(this._Port, ref this._OverlappedWrite[0], ref bytesWritten, false);
                return (bytesWritten == this._Write);
            }

            return false;
        }

        /// <summary>
        /// Builds a request frame in _Writer and sends it: 0x01, a length byte, the sequence tag,
        /// the command id, the content bytes, 0x05, four checksum digits, 0x03. For empty content,
        /// _Write is 10 and the length byte is 10 - 6 + 0x20 = 0x24; 0x05 sits at index 4, the
        /// checksum at 5 to 8 and 0x03 at 9.
        /// </summary>
        private bool Writer(byte id, string content)
        {
            // content must not be null, since ToCharArray is called on it.
            char[] chars = content.ToCharArray();
            // A frame of 214 bytes or more is refused before the tag advances, which limits
            // content to 203 characters; _Writer holds 213 bytes.
            if ((this._Write = (uint)(10 + chars.Length)) >= 0xd6)
            {
                return false;
            }
            // The tag runs from 0x20 to 0x7F and wraps back to 0x20; starting from the field's
            // 0x7F, the first frame uses 0x20. Parser requires the reply to echo it.
            this._Tag = (byte)(this._Tag + 1);
            if (this._Tag > 0x7f)
            {
                this._Tag = 0x20;
            }
            byte value = (byte)((this._Write - 6) + 0x20);
            // The checksum is the sum of every byte after 0x01 up to and including 0x05: the
            // length byte, the tag, the id, each content byte (added in the loop) and 5.
            uint checksum = (uint)(((value + this._Tag) + id) + 5);
            // The 0x05 and 0x03 positions are derived from _Write, so the content loop fills
            // exactly the gap from index 4 up to the 0x05.
            this._Writer[0] = 1;
            this._Writer[1] = value;
            this._Writer[2] = this._Tag;
            this._Writer[3] = id;
            this._Writer[this._Write - 6] = 5;
            this._Writer[this._Write - 1] = 3;
            for (int i = 0; i < chars.Length; i++)
            {
                // Only the low byte of each char is kept, so callers pass text through Maps or
                // Maps2 first; an unmapped U+0160 would go out as 0x60.
                value = (byte)chars[i];
                this._Writer[i + 4] = value;
                checksum += value;
            }
            // Each hex digit is sent as 0x30 plus its nibble, because letters drop by 7: a sum of
            // 0x01AF goes out as 0x30, 0x31, 0x3A, 0x3F. The largest possible sum is 239 + 127 +
            // 255 + 5 + 203 × 255 = 52391, below 0x10000, so X4 always gives exactly four digits.
            char[] checksumDigits = checksum.ToString("X4").ToCharArray();
            for (int j = 0; j < 4; j++)
            {
                char c = checksumDigits[j];
                value = (byte)c;
                if (char.IsLetter(c))
                {
                    value = (byte)(value - 7);
                }
                this._Writer[(this._Write - 5) + j] = value;
            }
            // The 11000 ms wait bounds only the send. Callers run Reader next, and Reader's NAK
            // resend depends on this frame still being in _Writer.
            return this.Write(0x2af8);
        }

        /// <summary>
        /// Field initializers have already created the events, arrays and OVERLAPPED structures
        /// when this body runs; it links each wait handle to its structure for Read and Write, and
        /// hands the buffers to Serials.Pin before any I/O can happen.
        /// </summary>
        public Fp160cg()
        {
            this._OverlappedRead[0].hEvent = this._EventRead.Handle;
            this._OverlappedWrite[0].hEvent = this._EventWrite.Handle;
            Serials.Pin(this._Buffer, this._Writer, this._OverlappedRead, this._OverlappedWrite);
        }

        /// <summary>
        /// Returns an empty label without any device I/O.
        /// </summary>
        public string ReceiptNoLabeler()
        {
            return string.Empty;
        }

        /// <summary>
        /// Sends command 0x39 with no content; only the status bits of the reply decide the result.
        /// </summary>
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
            if (!this.Writer(0x39, string.Empty))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Command 70 (0x46) sends empty content when amount is zero, and otherwise the amount
        /// formatted with Digits.Neutral. Success requires a data part of exactly 43 characters
        /// that begins with 'P'; fields 1 to 3, in hundredths, go to Status, In and Out, so "2500"
        /// becomes 25.00.
        /// </summary>
        public Errors Deposit(Albeno.Pos.Devices.Deposit deposit, decimal amount)
        {
            if ((this._Port == IntPtr.Zero) || (deposit == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(70, (amount == 0M) ? string.Empty : amount.ToString(Digits.Neutral)))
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
            // Every other reply, including one of the wrong length, falls through to the code
            // chosen from status byte 2 bit 0 alone; byte 0 is not tested here.
            if ((this._Parse == 0x2b) && (this._Parser[0] == 'P'))
            {
                try
                {
                    // Non-numeric or missing fields end in code 0x19 rather than an exception
                    // leaving the method.
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    deposit.Status = decimal.Parse(fields[1], Digits.Neutral) / 100M;
                    deposit.In = decimal.Parse(fields[2], Digits.Neutral) / 100M;
                    deposit.Out = decimal.Parse(fields[3], Digits.Neutral) / 100M;
                    return null;
                }
                catch
                {
                    return new Errors(0x19);
                }
            }
            if ((this._Flags[2] & 1) != 0)
            {
                return new Errors(30);
            }
            return new Errors(0x1f);
        }

        /// <summary>
        /// Identifies the device in two exchanges. Command 0x63 supplies the owner text in field 0;
        /// command 90 (0x5A) supplies the version and the serial in field 4. The second exchange
        /// runs only if the first returned data. The version is then passed to Fiscals.Version with
        /// 1.6M and "CG"; a false result gives code 0x1C.
        /// </summary>
        public Errors Detects(Albeno.Pos.Devices.Detects detects)
        {
            if ((this._Port == IntPtr.Zero) || (detects == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x63, string.Empty))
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
                string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                detects.Owner = this.Maps(fields[0]);
                for (int j = 0; j < 6; j++)
                {
                    this._Flags[j] = 0;
                }
                if (!this.Writer(90, string.Empty))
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
                        fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                        // The version is the first six characters of field 0; a shorter field, or
                        // a reply with fewer than five fields, throws into the catch below and
                        // gives 0x19.
                        detects.Version = fields[0].Substring(0, 6);
                        detects.Serial = this.Maps(fields[4]);
                        return Fiscals.Version(detects.Version, 1.6M, "CG") ? null : new Errors(0x1c);
                    }
                    catch
                    {
                        return new Errors(0x19);
                    }
                }
            }
            // Reached when either reply had no data part; the code depends only on status byte 2
            // bit 0.
            if ((this._Flags[2] & 1) != 0)
            {
                return new Errors(30);
            }
            return new Errors(0x1f);
        }

        /// <summary>
        /// Writes customer-display text in two steps: command 0x21 with no content, whose reply is
        /// only checked for a valid frame, then command 100 (0x64) with the text. Only the status
        /// of the second reply decides the result. A null buffer is sent as empty content, because
        /// Maps2 returns an empty string for it.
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
            if (!this.Writer(0x21, string.Empty))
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
            // _Flags is not cleared before this second exchange; a successful Parser overwrites
            // all six bytes, and a failed one returns an error before they are read.
            if (!this.Writer(100, this.Maps2(buffer, 40)))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Command 0x2D; once a valid reply frame arrives, the method reports success without
        /// testing the status bits.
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
        /// Command 0x27 with no content; the result comes from the status bits only.
        /// </summary>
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
            if (!this.Writer(0x27, string.Empty))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Sends one line with command 0x2A, encoded by Maps without comma rewriting and cut to 30
        /// characters; a null line is sent as empty content.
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
            if (!this.Writer(0x2a, ((buffer == null) ? string.Empty : this.Maps(buffer, 30, false))))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Command 0x26. Success is recognized by a data part of exactly four characters, read as
        /// decimal digits into opens.All: "0123" gives 0×1000 + 1×100 + 2×10 + 3 = 123. A null
        /// opens still opens the receipt and only skips the count. Any other reply length fails
        /// with 8 or 10, depending on status byte 2 bit 0.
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
            if (!this.Writer(0x26, string.Empty))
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
            if (this._Parse == 4)
            {
                if (opens != null)
                {
                    // The digits are not validated: each character adds its offset from '0' times
                    // its place value.
                    opens.All = ((((this._Parser[0] - '0') * 0x3e8) + ((this._Parser[1] - '0') * 100)) + ((this._Parser[2] - '0') * 10)) + (this._Parser[3] - '0');
                }
                return null;
            }
            if ((this._Flags[2] & 1) != 0)
            {
                return new Errors(8);
            }
            return new Errors(10);
        }

        /// <summary>
        /// Runs open, each line in list order, then close. A null or empty list returns 0 before
        /// any I/O. The first failing step returns its error at once, so no close command follows a
        /// failed line.
        /// </summary>
        public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
        {
            if ((buffer == null) || (buffer.Count == 0))
            {
                return new Errors(0);
            }
            Errors errors = this.OpenNonFiscalReceipt(opens);
            if (errors != null)
            {
                return errors;
            }
            for (int i = 0; i < buffer.Count; i++)
            {
                errors = this.PrintNonFiscalText(buffer[i]);
                if (errors != null)
                {
                    return errors;
                }
            }
            return this.CloseNonFiscalReceipt();
        }

        /// <summary>
        /// Command 0x6A with no content; the result comes from the status bits only.
        /// </summary>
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
            if (!this.Writer(0x6a, string.Empty))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Command 0x6D with content "1"; the result comes from the status bits only.
        /// </summary>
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
            if (!this.Writer(0x6d, "1"))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Returns success without device I/O; the list is not read.
        /// </summary>
        public Errors Finish(ArrayList finish)
        {
            return null;
        }

        public Errors Header(uint header, string buffer)
        {
            if ((this._Port == IntPtr.Zero) || (header > 7))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x2b, header.ToString() + ((buffer == null) ? string.Empty : this.Maps(buffer, 0x24, false))))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Returns code 0xDE unconditionally without device I/O, as DeleteReceiptItem below does
        /// too.
        /// </summary>
        public Errors RegisterCashPaymentTotal()
        {
            return new Errors(0xde);
        }

        public Errors DeleteReceiptItem(bool last)
        {
            return new Errors(0xde);
        }

        /// <summary>
        /// Command 0x38 closes the fiscal receipt; a null opens returns 0 before any I/O. On
        /// success the first nine data characters hold two four-digit counters: positions 0 to 3 go
        /// to All and 5 to 8 to Receipt, with position 4 skipped, so "0123,0045" gives 123 and 45.
        /// </summary>
        public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
        {
            if ((this._Port == IntPtr.Zero) || (opens == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x38, string.Empty))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            opens.All = ((((this._Parser[0] - '0') * 0x3e8) + ((this._Parser[1] - '0') * 100)) + ((this._Parser[2] - '0') * 10)) + (this._Parser[3] - '0');
            opens.Receipt = ((((this._Parser[5] - '0') * 0x3e8) + ((this._Parser[6] - '0') * 100)) + ((this._Parser[7] - '0') * 10)) + (this._Parser[8] - '0');
            return null;
        }

        /// <summary>
        /// Command 0x30 with content "&lt;user.Ptr&gt;,&lt;user.Password&gt;,1"; a null statistics,
        /// user or password returns 0 before any I/O. The two counters in the reply are decoded by
        /// position, as in CloseFiscalReceipt.
        /// </summary>
        public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            if ((((this._Port == IntPtr.Zero) || (statistics == null)) || (user == null)) || (user.Password == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x30, user.Ptr + "," + user.Password + ",1"))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            statistics.All = ((((this._Parser[0] - '0') * 0x3e8) + ((this._Parser[1] - '0') * 100)) + ((this._Parser[2] - '0') * 10)) + (this._Parser[3] - '0');
            statistics.Receipt = ((((this._Parser[5] - '0') * 0x3e8) + ((this._Parser[6] - '0') * 100)) + ((this._Parser[7] - '0') * 10)) + (this._Parser[8] - '0');
            return null;
        }

        /// <summary>
        /// Command 0x35 sends a tab, then payment.Fiscal cast to a single character, then the
        /// amount in Digits.Neutral format. Zero or negative amounts return 0 without I/O; a null
        /// payment throws when Fiscal is read.
        /// </summary>
        public Errors RegisterPayment(Albeno.Pos.Payment payment, decimal amount)
        {
            if ((this._Port == IntPtr.Zero) || (amount <= 0M))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x35, "\t" + ((char)payment.Fiscal) + amount.ToString(Digits.Neutral)))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Overload that forwards with a quantity of 1.
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
        {
            return this.RegisterReceiptItem(tradeItem, 1M, price, off);
        }

        /// <summary>
        /// Starts as the discount calculator; the UseDiscount setter replaces it through
        /// EnablePercentualDiscount.
        /// </summary>
        private IItemAmountCalculator amountCalculator = new DiscountItemAmountCalculator();
        /// <summary>
        /// Sells or returns an item with command 0x3A, using content from a builder chosen for each
        /// call. The discount builder is used only when UseDiscount is on, the item lacks
        /// UsePriceAlways and its DiscountPercent is positive. A quantity of 0 returns 0 without
        /// I/O.
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
        {
            if ((this._Port == IntPtr.Zero) || (tradeItem == null) || (quantity == 0M))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            IRegisterReceiptItemParametersBuilder registerReceiptItemParametersBuilder = RegisterReceiptItemParametersBuilderFactory.Create(this.useDiscount && !tradeItem.UsePriceAlways && tradeItem.DiscountPercent > 0M, this.fiscalItemDiscountDisplay);
            string discountLine = string.Empty;
            // A negative quantity is sent as "-" followed by the content built for its absolute
            // value, so -2 is built with 2 and gets a leading minus.
            if (quantity < 0M)
            {
                if (!this.Writer(0x3a, "-" + registerReceiptItemParametersBuilder.Build(tradeItem, -quantity)))
                {
                    return new Errors(0x19);
                }
            }
            else if (!this.Writer(0x3a, registerReceiptItemParametersBuilder.Build(tradeItem, quantity)))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            // The extra discount line is printed only for sales (positive quantity) of items with
            // a positive DiscountPercent in NoDiscountRedemptionIfAny mode, and only after the
            // item itself was accepted. This test does not look at UseDiscount or UsePriceAlways.
            if (((tradeItem.DiscountPercent > 0M) && (quantity > 0M)) && (this.fiscalItemDiscountDisplay == FiscalItemDiscountDisplay.NoDiscountRedemptionIfAny))
            {
                for (int j = 0; j < 6; j++)
                {
                    this._Flags[j] = 0;
                }
                // Example: OriginalPrice 10, DiscountPercent 20 and quantity 3 give 10 - 10 × 0.20
                // = 8, then 8 × 3 = 24.
                decimal d = tradeItem.OriginalPrice - (tradeItem.OriginalPrice * (tradeItem.DiscountPercent / 100M));
                d *= quantity;
                discountLine = Albeno.Pos.UI.Strings.List[0x2d1];
                discountLine = discountLine + ":";
                // The upper-cased label and colon are followed by the amount, rounded half away
                // from zero to two decimals and left-padded so the line totals 30 characters: a
                // 9-character label pads the amount to 21. A label longer than 29 characters gives
                // PadLeft a negative width, which throws ArgumentOutOfRangeException.
                discountLine = discountLine.ToUpper() + decimal.Round(d, 2, MidpointRounding.AwayFromZero).ToString("N2", Digits.LocalFull).PadLeft(0x1e - discountLine.Length);
                if (!this.Writer(0x36, discountLine))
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
                    if ((this._Flags[2] & 1) != 0)
                    {
                        return new Errors(30);
                    }
                    return new Errors(0x1f);
                }
            }
            return null;
        }

        /// <summary>
        /// Command 0x4C with "T" reports the open receipt. Field 0 starting with '1' means a
        /// receipt is open, field 1 is the record count, and field 2 the amount in hundredths. A
        /// parse failure gives 0x19; an empty data part falls through to the status-based codes.
        /// </summary>
        public Errors GetFiscalTransactionState(FiscalTransactionState state)
        {
            if ((this._Port == IntPtr.Zero) || (state == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x4c, "T"))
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
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    state.Open = fields[0][0] == '1';
                    state.Records = int.Parse(fields[1]);
                    state.Amount = decimal.Parse(fields[2], Digits.Neutral) / 100M;
                    // Tender is optional: a reply with only three fields sets it to 0 instead of
                    // failing.
                    state.Tender = (fields.Length > 3) ? (decimal.Parse(fields[3], Digits.Neutral) / 100M) : 0M;
                    return null;
                }
                catch
                {
                    return new Errors(0x19);
                }
            }
            if ((this._Flags[2] & 1) != 0)
            {
                return new Errors(30);
            }
            return new Errors(0x1f);
        }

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
            if (!this.Writer(0x6b, "D" + ptr))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        public Errors DeleteTradeItemAll()
        {
            return null;
        }

        /// <summary>
        /// Reads item ptr with "R" plus its number on command 0x6B. A data part starting with 'F'
        /// or 'N' gives 0x17, which CheckTradeItem treats as a missing item. Field 2 holds the
        /// tariff letter, field 3 the price and field 5 the name.
        /// </summary>
        public Errors GetTradeItem(TradeItem tradeItem, int ptr)
        {
            if ((this._Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x6b, "R" + ptr))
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
                if ((this._Parser[0] == 'F') || (this._Parser[0] == 'N'))
                {
                    return new Errors(0x17);
                }
                try
                {
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    // A name longer than six characters loses its first six, which removes the
                    // "00000 " number prefix that SetTradeItem writes, so "00042 MILK" reads back
                    // as "MILK".
                    tradeItem.Name = this.Maps((fields[5].Length > 6) ? fields[5].Substring(6, fields[5].Length - 6) : fields[5]);
                    // The price is parsed as sent, without the hundredths scaling used for amounts
                    // in other replies.
                    tradeItem.Price = decimal.Parse(fields[3], Digits.Neutral);
                    tradeItem.Tariff = this.Tariffs(fields[2][0]);
                    return null;
                }
                catch
                {
                    return new Errors(0x19);
                }
            }
            if ((this._Flags[2] & 1) != 0)
            {
                return new Errors(30);
            }
            return new Errors(0x1f);
        }

        /// <summary>
        /// Programs an item with subcommand "P". A null item or name returns 0 without I/O. The
        /// price comes from the builder's GetPriceForProgramming, formatted N2 with Digits.Neutral.
        /// </summary>
        public Errors SetTradeItem(TradeItem tradeItem, bool names)
        {
            if (((this._Port == IntPtr.Zero) || (tradeItem == null)) || (tradeItem.Name == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            IRegisterReceiptItemParametersBuilder registerReceiptItemParametersBuilder = RegisterReceiptItemParametersBuilderFactory.Create(this.useDiscount && !tradeItem.UsePriceAlways && tradeItem.DiscountPercent > 0M, this.fiscalItemDiscountDisplay);
            // The name gets the item number as five digits and a space, commas turned to dots, and
            // is then encoded and cut to 20 characters, which leaves 14 for the name itself.
            // Tariff 2, item 42 and name "MILK" send "PB42,<price>,0,00042 MILK".
            if (!this.Writer(0x6b, string.Concat(new object[] { "P", this.Tariffs(tradeItem.Tariff), tradeItem.Ptr, ",", registerReceiptItemParametersBuilder.GetPriceForProgramming(tradeItem).ToString("N2", Digits.Neutral), ",0,", this.Maps(tradeItem.Ptr.ToString("00000 ") + tradeItem.Name, 20, true) })))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Returns success without device I/O, as the overload below does too.
        /// </summary>
        public Errors SetTradeItem(TradeItem tradeItem)
        {
            return null;
        }

        public Errors SetTradeItem(ref List<object> records, byte id, string content)
        {
            return null;
        }

        /// <summary>
        /// Changes the price of item Ptr with "C&lt;ptr&gt;,&lt;price&gt;", the price in N2
        /// Digits.Neutral format; zero or negative prices return 0 without I/O.
        /// </summary>
        public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
        {
            if ((this._Port == IntPtr.Zero) || ((tradeItem == null) || (price <= 0M)))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x6b, "C" + tradeItem.Ptr + "," + price.ToString("N2", Digits.Neutral)))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Brings one item on the device in line with tradeItem. It reads the item back and reports
        /// a tariff mismatch through the tariff parameter. It reprograms the price when the two
        /// programming prices differ. When GetTradeItem reports the item missing (0x17), it
        /// programs the whole item. This builder always uses FiscalItemDiscountDisplay.Default.
        /// </summary>
        public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
        {
            if ((this._Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(0);
            }
            IRegisterReceiptItemParametersBuilder registerReceiptItemParametersBuilder = RegisterReceiptItemParametersBuilderFactory.Create(this.useDiscount && !tradeItem.UsePriceAlways && tradeItem.DiscountPercent > 0M, FiscalItemDiscountDisplay.Default);
            TradeItem item = new TradeItem();
            Errors errors = this.GetTradeItem(item, tradeItem.Ptr);
            if (errors == null)
            {
                if (tradeItem.Tariff != item.Tariff)
                {
                    // A differing tariff is not reprogrammed; the device's value is handed back,
                    // and tariff is left untouched when the two match.
                    tariff = item.Tariff;
                }
                // Both prices go through the builder chosen from tradeItem's flags; GetTradeItem
                // filled in only Name, Price and Tariff of the read-back item.
                if (registerReceiptItemParametersBuilder.GetPriceForProgramming(tradeItem) != registerReceiptItemParametersBuilder.GetPriceForProgramming(item))
                {
                    return this.UpdateTradeItem(tradeItem, registerReceiptItemParametersBuilder.GetPriceForProgramming(tradeItem));
                }
                return null;
            }
            // Only the missing-item code leads to programming; every other read error, including a
            // lost connection, is returned unchanged.
            if (errors.Ptr == 0x17)
            {
                return this.SetTradeItem(tradeItem, names);
            }
            return errors;
        }

        /// <summary>
        /// Command 0x6B with "I"; the first three fields are parsed as integers into Name, Capacity
        /// and Count, in that order.
        /// </summary>
        public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
        {
            if ((this._Port == IntPtr.Zero) || (tradeItems == null))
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
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    tradeItems.Name = int.Parse(fields[0], Digits.Neutral);
                    tradeItems.Capacity = int.Parse(fields[1], Digits.Neutral);
                    tradeItems.Count = int.Parse(fields[2], Digits.Neutral);
                    return null;
                }
                catch
                {
                    return new Errors(0x19);
                }
            }
            if ((this._Flags[2] & 1) != 0)
            {
                return new Errors(30);
            }
            return new Errors(0x1f);
        }

        /// <summary>
        /// Command 0x47 with no content; the result comes from the status bits only.
        /// </summary>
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
            if (!this.Writer(0x47, string.Empty))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Command 0x6F with "1" when all is set and "0" otherwise.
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
            if (!this.Writer(0x6f, all ? "1" : "0"))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Command 0x4F with both dates as ddMMyy separated by a comma.
        /// </summary>
        public Errors PrintPeriodicReport(DateTime start, DateTime stop)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            // A start after stop returns 40 before any I/O; equal dates are allowed.
            if (start > stop)
            {
                return new Errors(40);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x4f, start.ToString("ddMMyy") + "," + stop.ToString("ddMMyy")))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Command 0x45 with "2" for a partial report and "3" otherwise.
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
            if (!this.Writer(0x45, partial ? "2" : "3"))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Command 0x45 with no content; PrintZReportLogged uses the same command with "0a".
        /// </summary>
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
            if (!this.Writer(0x45, string.Empty))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Opens COM&lt;PortNumber&gt; for overlapped read and write (GENERIC_READ | GENERIC_WRITE,
        /// OPEN_EXISTING, FILE_FLAG_OVERLAPPED), sets 1024-byte queues, then the port's baud rate
        /// with 8 data bits, no parity and one stop bit, and finally the timeouts. Any failing step
        /// closes the handle and returns 20. Calling Start while already started also returns 20
        /// and leaves the open port as it is.
        /// </summary>
        public Errors Start(Albeno.Pos.Devices.Serials.Port port)
        {
            if (!this.Started)
            {
                if ((port == null) || (port.PortNumber < 1) || (port.PortNumber > SerialPortCommunicatorUtil.ComPortMaxValue))
                {
                    return new Errors(0);
                }
                // The \\.\COM prefix lets port numbers above 9 open as well.
                this._Port = Serials.CreateFile("\\\\.\\COM" + port.PortNumber, 0xC0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);
                // CreateFile reports failure as INVALID_HANDLE_VALUE, which ToInt32 shows as -1.
                if (this._Port.ToInt32() != -1)
                {
                    Serials.SetupComm(this._Port, 1024, 1024);
                    Serials.DCB dcb = new Serials.DCB();
                    // GetCommState needs DCBlength set. Starting from the current state keeps
                    // every DCB field that is not changed below.
                    dcb.DCBlength = (uint)Marshal.SizeOf(dcb);
                    if (Serials.GetCommState(this._Port, ref dcb))
                    {
                        dcb.BaudRate = port.BaudRate;
                        dcb.Parity = 0;
                        dcb.ByteSize = 8;
                        dcb.StopBits = 0;
                        // The mask clears selected flag bits of the DCB bit field and keeps the
                        // rest as read from the port.
                        dcb.fBitFields = dcb.fBitFields & 0xFFFFCF83;
                        if (Serials.SetCommState(this._Port, ref dcb))
                        {
                            Serials.COMMTIMEOUTS timeouts = new Serials.COMMTIMEOUTS();
                            // These driver timeouts apply to each ReadFile and WriteFile; Read and
                            // Write add their own 11000 ms waits on the completion events.
                            timeouts.ReadIntervalTimeout = 100;
                            timeouts.ReadTotalTimeoutConstant = 10000;
                            timeouts.WriteTotalTimeoutMultiplier = 100;
                            timeouts.WriteTotalTimeoutConstant = 10000;
                            if (Serials.SetCommTimeouts(this._Port, ref timeouts))
                            {
                                return null;
                            }
                        }
                    }
                    Serials.CloseHandle(this._Port);
                }
                // Reached after any failure, so _Port is reset and Started reads false.
                this._Port = IntPtr.Zero;
            }
            return new Errors(20);
        }

        /// <summary>
        /// Command 0x4A with no content. After a successful call, Fiscalized, HasDocument and
        /// HasReceipt reflect the fresh status bytes.
        /// </summary>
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
            if (!this.Writer(0x4a, string.Empty))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            return null;
        }

        /// <summary>
        /// Closes the port only when started; Started is false afterwards, so a second Stop does
        /// nothing.
        /// </summary>
        public void Stop()
        {
            if (this.Started)
            {
                Serials.CloseHandle(this._Port);
                this._Port = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Returns record unchanged without device I/O.
        /// </summary>
        public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
        {
            return record;
        }

        /// <summary>
        /// Fills tariffs from two queries. In the command 0x53 reply, field 2 holds eight '0'/'1'
        /// characters giving Used for slots 0 to 7. In the command 0x61 reply, the first eight
        /// fields give the rates. Any exception, such as a short field, becomes 0x19; a failed
        /// status returns 0x1f without the byte 2 test.
        /// </summary>
        public Errors Tariffs(Albeno.Pos.Devices.Tariffs tariffs)
        {
            if ((this._Port == IntPtr.Zero) || (tariffs == null))
            {
                return new Errors(0);
            }
            try
            {
                uint i;
                for (i = 0; i < 6; i++)
                {
                    this._Flags[i] = 0;
                }
                if (!this.Writer(0x53, string.Empty))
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
                    return new Errors(0x1f);
                }
                string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                // A field 2 of "11000000" marks slots 0 and 1 as used and the other six as unused.
                for (i = 0; i < 8; i++)
                {
                    tariffs.Used[i] = fields[2][(int)i] == '1';
                }

                // Slot 8 is set explicitly because the reply describes only eight slots.
                tariffs.Used[8] = false;

                for (i = 0; i < 6; i++)
                {
                    this._Flags[i] = 0;
                }
                if (!this.Writer(0x61, string.Empty))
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
                    return new Errors(0x1f);
                }
                fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                for (i = 0; i < 8; i++)
                {
                    tariffs.Tariff[i] = decimal.Parse(fields[i], Digits.Neutral);
                }

                tariffs.Tariff[8] = 0M;

                return null;
            }
            catch
            {
            }
            return new Errors(0x19);
        }

        public Errors SetTime()
        {
            return null;
        }

        /// <summary>
        /// Moves the printer clock by one hour: it reads the clock, subtracts or adds one hour, and
        /// writes the result back with Time(DateTime). A failed read is returned without any write.
        /// </summary>
        public Errors Time(bool back)
        {
            // This default value is replaced by a successful read; on failure the method returns
            // before using it.
            DateTime date = new DateTime();
            TimeSpan span = new TimeSpan(1, 0, 0);
            Errors errors = this.Time(ref date);
            if (errors != null)
            {
                return errors;
            }
            if (back)
            {
                date = date.Subtract(span);
            }
            else
            {
                date = date.Add(span);
            }
            return this.Time(date);
        }

        /// <summary>
        /// Returns the data part of the command 0x3E reply as it arrived, without parsing.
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
            if (!this.Writer(0x3e, string.Empty))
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
                date = new string(this._Parser, 0, (int)this._Parse);
                return null;
            }
            if ((this._Flags[2] & 1) != 0)
            {
                return new Errors(30);
            }
            return new Errors(0x1f);
        }

        /// <summary>
        /// Reads the clock with command 0x3E and parses the reply by position: day at 0 to 1, month
        /// at 3 to 4, year at 6 to 7 plus 2000, hour at 9 to 10, minute at 12 to 13. date changes
        /// only on success; unparsable text gives 0x19.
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
            if (!this.Writer(0x3e, string.Empty))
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
                    string reply = new string(this._Parser, 0, (int)this._Parse);
                    // Seconds are read from 15 to 16 only when the reply is longer than 16
                    // characters, so a 14-character reply gives 0 seconds; a year field of "24"
                    // becomes 2024.
                    date = new DateTime(0x7d0 + int.Parse(reply.Substring(6, 2)), int.Parse(reply.Substring(3, 2)), int.Parse(reply.Substring(0, 2)), int.Parse(reply.Substring(9, 2)), int.Parse(reply.Substring(12, 2)), (reply.Length > 0x10) ? int.Parse(reply.Substring(15, 2)) : 0);
                    return null;
                }
                catch
                {
                }
                return new Errors(0x19);
            }
            if ((this._Flags[2] & 1) != 0)
            {
                return new Errors(30);
            }
            return new Errors(0x1f);
        }

        /// <summary>
        /// Returns success without device I/O; parameter is not read.
        /// </summary>
        public Errors CheckServer(string parameter)
        {
            return null;
        }

        /// <summary>
        /// Command 0x66 with "&lt;User.Ptr&gt;,&lt;User.Password&gt;,&lt;name&gt;"; the name has
        /// commas turned to dots, is encoded and cut to 24 characters.
        /// </summary>
        public Errors SetOperatorName(string name)
        {
            if ((this._Port == IntPtr.Zero) || (name == null))
            {
                return new Errors(0);
            }
            for (int i = 0; i < 6; i++)
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x66, string.Format("{0},{1},{2}", this.User.Ptr, this.User.Password, this.Maps(name, 0x18, true))))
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
                if ((this._Flags[2] & 1) != 0)
                {
                    return new Errors(30);
                }
                return new Errors(0x1f);
            }
            // User.Name receives the unencoded name, and only after the device has accepted the
            // command.
            this.User.Name = name;
            return null;
        }

        /// <summary>
        /// The calculator is chosen for each item with the same three conditions as the builder
        /// selection in RegisterReceiptItem; CalculateItemPrice below uses the same choice.
        /// </summary>
        public decimal CalculateItemAmount(SaleItem item)
        {
            IItemAmountCalculator calculator = RegisterReceiptItemParametersBuilderFactory.CreateCalculator(this.useDiscount && !item.UsePriceAlways && (item.DiscountPercent > 0M));
            return calculator.CalculateAmount(item);
        }

        public decimal CalculateItemPrice(SaleItem item)
        {
            return RegisterReceiptItemParametersBuilderFactory.CreateCalculator(this.useDiscount && !item.UsePriceAlways && (item.DiscountPercent > 0M)).CalculatePrice(item);
        }

        /// <summary>
        /// Replaces amountCalculator; the UseDiscount setter calls it before storing the flag.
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

        /// <summary>
        /// One-byte target of each overlapped ReadFile; Reader copies it into _Reader or acts on
        /// it.
        /// </summary>
        private byte[] _Buffer = new byte[1];
        /// <summary>
        /// Completion events for reads and writes, linked to the OVERLAPPED structures in the
        /// constructor and waited on by Read and Write.
        /// </summary>
        private AutoResetEvent _EventRead = new AutoResetEvent(false);
        private AutoResetEvent _EventWrite = new AutoResetEvent(false);
        /// <summary>
        /// The six status bytes of the last parsed reply; each command clears them first, so after
        /// a failed exchange they read as zero.
        /// </summary>
        private byte[] _Flags = new byte[6];
        private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
        private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
        /// <summary>
        /// 198 characters, the largest data part a 215-byte reply can carry (215 - 17).
        /// </summary>
        private char[] _Parser = new char[0xc6];
        private IntPtr _Port = IntPtr.Zero;
        /// <summary>
        /// 215 bytes, matching Reader's stop at index 214.
        /// </summary>
        private byte[] _Reader = new byte[0xd7];
        /// <summary>
        /// Starts at 0x7F so that Writer's first increment wraps it to 0x20.
        /// </summary>
        private byte _Tag = 0x7f;
        /// <summary>
        /// Its Ptr and Password are sent by SetOperatorName, and its Name is updated there on
        /// success.
        /// </summary>
        private User _User = new User(4, string.Empty, "0000");
        private IList<string> additionalInfoNonFiscalTextList = new List<string>();
        /// <summary>
        /// 213 bytes, the longest frame Writer accepts, since it refuses 214 and above.
        /// </summary>
        public byte[] _Writer = new byte[0xd5];

        public event CancelEventHandler LoopEvent;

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

        public int Capacity
        {
            get
            {
                return 0xfdff;
            }
        }

        public decimal FaultLimit
        {
            get
            {
                return 1M;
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
                return 0x179;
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
        /// Reads status byte 5 bit 0x08 of the last reply, so it means something only after a
        /// successful command such as Status.
        /// </summary>
        public bool Fiscalized
        {
            get
            {
                return ((this._Flags[5] & 8) != 0);
            }
        }

        /// <summary>
        /// Status byte 2 bit 0x20 of the last reply; false after a failed exchange, because _Flags
        /// was cleared.
        /// </summary>
        public bool HasDocument
        {
            get
            {
                return ((this._Flags[2] & 0x20) != 0);
            }
        }

        /// <summary>
        /// Status byte 2 bit 0x08 of the last reply; false after a failed exchange, for the same
        /// reason.
        /// </summary>
        public bool HasReceipt
        {
            get
            {
                return ((this._Flags[2] & 8) != 0);
            }
        }

        /// <summary>
        /// Fixed line numbers, like those below, all within the 0 to 7 range that Header accepts.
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
                return 7;
            }
        }

        public uint LinePtr
        {
            get
            {
                return 4;
            }
        }

        public uint LineUser
        {
            get
            {
                return 5;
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
        /// Every command tests the same condition and returns 0 when it is false.
        /// </summary>
        public bool Started
        {
            get
            {
                return (this._Port != IntPtr.Zero);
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

        /// <summary>
        /// The setter swaps the amount calculator first, then stores the flag that
        /// RegisterReceiptItem, SetTradeItem, CheckTradeItem and the Calculate methods read on
        /// every call.
        /// </summary>
        public bool UseDiscount
        {
            get
            {
                return this.useDiscount;
            }
            set
            {
                this.EnablePercentualDiscount(value);
                this.useDiscount = value;
            }
        }

        /// <summary>
        /// Read on each RegisterReceiptItem and SetTradeItem call; CheckTradeItem always uses
        /// Default instead.
        /// </summary>
        public FiscalItemDiscountDisplay FiscalItemDiscountDisplay
        {
            get
            {
                return this.fiscalItemDiscountDisplay;
            }
            set
            {
                this.fiscalItemDiscountDisplay = value;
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

        public bool SetTimeSynchronizeWithPOS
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
        /// Returns success without device I/O, as RegisterVoidReceiptItem and PrintFiscalWriter
        /// below do too.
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

/*
 * Drives a fiscal printer over a Win32 serial handle opened for overlapped I/O, and implements the
 * IFiscal operations (receipts, items, reports, clock, display, drawer) as request and reply
 * exchanges. Each exchange takes the same path: clear _Flags, build and send a framed command with
 * Writer and Write, collect the reply byte by byte with Reader and Read, then validate it with
 * Parser, which fills the shared _Parser/_Parse data buffer and the six status bytes in _Flags.
 * Those buffers belong to whichever exchange ran last, and several properties read _Flags
 * afterwards, so exchanges must not overlap. Maps, Maps2 and the Tariffs helpers convert text and
 * tax-group codes between Unicode and the printer's one-byte codes.
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Pos;
    using Albeno.Pos.Configuration;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// Most operations share one result convention. Null means success. Errors(0) means the port is
    /// not open or an argument is unusable. 0x19 means a failed send or an unparsable reply, and
    /// 0x1b means no complete reply arrived. When the first status byte has bit 0x20 set, the
    /// result is 30 if bit 0 of the third status byte is set, otherwise 0x1f. Start must succeed
    /// before any printer command, because each one first checks _Port.
    /// </summary>
    internal class Fp150 : FiscalBase, IFiscal
    {
        /// <summary>
        /// Number of data characters in _Parser from the last reply that Parser accepted. It is
        /// reset to 0 at the start of every parse, so it is 0 after a rejected reply. A reply
        /// carries 17 bytes of framing, so the largest 215-byte reply leaves at most 198
        /// characters, which is exactly the size of _Parser.
        /// </summary>
        private uint _Parse;
        /// <summary>
        /// Completion events for the overlapped read and write. The constructor puts their handles
        /// into the OVERLAPPED structs, and Read and Write wait on them with a timeout after
        /// ERROR_IO_PENDING.
        /// </summary>
        private AutoResetEvent _EventRead = new AutoResetEvent(false);
        private AutoResetEvent _EventWrite = new AutoResetEvent(false);
        /// <summary>
        /// Six status bytes copied from each accepted reply. Every command zeroes them first, so a
        /// failed exchange leaves no stale status. Fiscalized, HasDocument and HasReceipt read
        /// them, so those properties describe only the most recent exchange.
        /// </summary>
        private byte[] _Flags = new byte[6];
        /// <summary>
        /// Count of bytes stored in _Reader for the current reply, including the terminating 3 once
        /// it has arrived.
        /// </summary>
        private uint _Read;
        /// <summary>
        /// Kept as one-element arrays so the structs can be handed to Serials.Pin together with the
        /// buffers, and passed by ref to ReadFile and WriteFile as element 0.
        /// </summary>
        private Serials.OVERLAPPED[] _OverlappedRead = new Serials.OVERLAPPED[1];
        private Serials.OVERLAPPED[] _OverlappedWrite = new Serials.OVERLAPPED[1];
        /// <summary>
        /// Receives the data part of an accepted reply as chars, each with the same code as the
        /// reply byte, so it holds raw printer codes until Maps converts them.
        /// </summary>
        private char[] _Parser = new char[0xc6];
        private IntPtr _Port = IntPtr.Zero;
        /// <summary>
        /// Holds up to 0xd7 (215) reply bytes. Reader abandons a reply that fills it without a
        /// terminating 3.
        /// </summary>
        private byte[] _Reader = new byte[0xd7];
        /// <summary>
        /// Frame sequence byte. It starts at 0x7f, so the first Writer call wraps it to 0x20, and
        /// after that it cycles through 0x20..0x7f. Parser accepts only a reply that echoes the tag
        /// and command byte of the frame last built.
        /// </summary>
        private byte _Tag = 0x7f;
        /// <summary>
        /// Internal operator used by SetOperatorName. Its Ptr and Password are sent as the first
        /// two fields of that command, and its Name changes only after the printer accepts a new
        /// name.
        /// </summary>
        private User _User = new User(4, string.Empty, "0000");
        /// <summary>
        /// Outgoing frame buffer. Writer accepts a frame only while its length stays below 0xd6, so
        /// the highest index ever written is 212, inside this 0xd5-byte array.
        /// </summary>
        public byte[] _Writer = new byte[0xd5];
        /// <summary>
        /// One-byte receive buffer. Read fetches exactly one byte into it per call, and Reader
        /// inspects element 0 before storing it in _Reader.
        /// </summary>
        private byte[] _Buffer = new byte[1];
        /// <summary>
        /// Length in bytes of the frame currently in _Writer: 10 framing bytes plus the data. Write
        /// sends exactly this many bytes and treats a shorter transfer as failure.
        /// </summary>
        private uint _Write;
        /// <summary>
        /// CalculateItemAmount and CalculateItemPrice delegate to this calculator. The flag checker
        /// initialised below is replaced by the constructor argument, and OpenFiscalReceipt and
        /// Status use it to turn status bytes into messages.
        /// </summary>
        private readonly IItemAmountCalculator amountCalculator = new AppliedPriceItemAmountCalculator();
        private readonly IPrinterErrorFlagCheck _flagCheck = new PrinterErrorFlagNull();
        private bool useDiscount;
        private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;
        /// <summary>
        /// Backing delegates for LoopEvent and WaitChanged. They are written only through the
        /// compare-and-swap accessors further down.
        /// </summary>
        private CancelEventHandler loopEvent;
        private CancelEventHandler waitChanged;
        /// <summary>
        /// Set by Detects from the serial number reply and returned by
        /// GetDraftItemCollectionReorderType.
        /// </summary>
        private DraftItemCollectionReorderType getDraftItemCollectionReorderType;
        /// <summary>
        /// Backing delegate for OnMessageReceived, invoked by OnFiscalizationMessageReceived after
        /// OpenFiscalReceipt and Status.
        /// </summary>
        private OnMessageReceivedHandler messageReceived;

        public Fp150(IPrinterErrorFlagCheck flagCheck)
        {
            // The read and write events become the completion events of the two OVERLAPPED
            // structs, which is what Read and Write wait on while an operation is pending.
            this._OverlappedRead[0].hEvent = this._EventRead.Handle;
            this._OverlappedWrite[0].hEvent = this._EventWrite.Handle;
            // The objects given to Serials.Pin are the same ones later passed to ReadFile and
            // WriteFile. _Reader does not take part in I/O directly; Reader fills it from _Buffer
            // in managed code.
            Serials.Pin(this._Buffer, this._Writer, this._OverlappedRead, this._OverlappedWrite);
            // OpenFiscalReceipt and Status call MessageReceived on this checker after every
            // accepted reply.
            _flagCheck = flagCheck;
 
        }

        /// <summary>
        /// Prints a Z report and collects its figures into result. It first reads the printer clock
        /// into FiscalDateTime, then sends 0x61 for the nine group rates, then sends the same 0x45
        /// "0A" command as PrintZReport. The reply to that command supplies the report number, the
        /// total and the per-group amounts. All amounts arrive in hundredths, so a field of 12345
        /// becomes 123.45.
        /// </summary>
        public Errors PrintZReportLogged(Albeno.Pos.UI.Forms.ReportZResultFiscal result)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            // Zeroing the status bytes first means a failed exchange leaves every flag clear, so
            // the error-bit test never sees a previous command's status.
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
            }
            DateTime fiscalTime = DateTime.Now;
            // The Time overload for DateTime overwrites fiscalTime only when the clock reply
            // parses. Its result is not examined, so on any failure the local DateTime.Now stands.
            Time(ref fiscalTime);
            Albeno.Pos.UI.Forms.ReportFiscalTaxRatesCollection reportFiscalTaxRatesCollection = new Albeno.Pos.UI.Forms.ReportFiscalTaxRatesCollection();
            string empty = string.Empty;
            result.FiscalDateTime = fiscalTime;
            // The clock query ran a full exchange of its own and left its status in _Flags, so
            // they are cleared again before the rate command.
            for (index = 0; index < 6; index = (byte)(index + 1))
            {
                this._Flags[index] = 0;
            }
            // Command 0x61 carries no data. Its reply is parsed into rates only when the error bit
            // is clear. Otherwise the collection stays empty and the Z report is still attempted.
            if (!this.Writer(0x61, empty))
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
                // The first _Parse chars of _Parser are split on commas, and fields 0..8 are the
                // rates of groups 1..9.
                string[] rates = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });

                // Each rate is stored with a zero amount under its group number 1..9. UpdateValue
                // fills in the amounts after the Z report reply arrives.
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[0]), 1));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[1]), 2));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[2]), 3));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[3]), 4));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[4]), 5));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[5]), 6));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[6]), 7));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[7]), 8));
                reportFiscalTaxRatesCollection.Add(new Albeno.Pos.UI.Forms.ReportFiscalTaxRates(0M, Albeno.Pos.SCO.Converter.Convert2Decimal(rates[8]), 9));
            }
            for (index = 0; index < 6; index = (byte)(index + 1))
            {
                this._Flags[index] = 0;
            }
            // Same command and data as PrintZReport, so this step prints the report itself. Only
            // this reply's status decides whether the method fails.
            if (!this.Writer(0x45, "0A"))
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
            // A rejected Z report returns before any result field except FiscalDateTime has been
            // set.
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            if ((this._Flags[0] & 0x20) == 0)
            {
                // Reply fields are: 0 the report number, 1 the total, and 2..10 the amounts for
                // groups 1..9, all integers in hundredths. A total field of 150075, for example,
                // gives 1500.75.
                string[] totals = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                result.ReportNumber = Albeno.Pos.SCO.Converter.Convert2Int(totals[0]);
                result.Total = Albeno.Pos.SCO.Converter.Convert2Long(totals[1]) / 100M;
                // A missing or unreadable group field is swallowed here, and the method still
                // returns success with ReportNumber and Total set. The TotalTaxRate properties are
                // assigned only when all nine UpdateValue calls succeed.
                try
                {
                    reportFiscalTaxRatesCollection.UpdateValue(1, Albeno.Pos.SCO.Converter.Convert2Long(totals[2]) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValue(2, Albeno.Pos.SCO.Converter.Convert2Long(totals[3]) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValue(3, Albeno.Pos.SCO.Converter.Convert2Long(totals[4]) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValue(4, Albeno.Pos.SCO.Converter.Convert2Long(totals[5]) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValue(5, Albeno.Pos.SCO.Converter.Convert2Long(totals[6]) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValue(6, Albeno.Pos.SCO.Converter.Convert2Long(totals[7]) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValue(7, Albeno.Pos.SCO.Converter.Convert2Long(totals[8]) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValue(8, Albeno.Pos.SCO.Converter.Convert2Long(totals[9]) / 100M);
                    reportFiscalTaxRatesCollection.UpdateValue(9, Albeno.Pos.SCO.Converter.Convert2Long(totals[10]) / 100M);
                    result.TotalTaxRate1 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(1);
                    result.TotalTaxRate2 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(2);
                    result.TotalTaxRate3 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(3);
                    result.TotalTaxRate4 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(4);
                    result.TotalTaxRate5 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(5);
                    result.TotalTaxRate6 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(6);
                    result.TotalTaxRate7 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(7);
                    result.TotalTaxRate8 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(8);
                    result.TotalTaxRate9 = reportFiscalTaxRatesCollection.GetReportFiscalTaxRatesByPtr(9);

                }
                catch
                {

                }
                return null;
            }
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
        }

        /// <summary>
        /// Queries with command 0x44 and stores only the first comma-separated reply field in
        /// ReportsFreeSpace. A reply with the error bit set returns the usual status error instead.
        /// </summary>
        public Errors RemainingZReport(Albeno.Pos.UI.Forms.ReportZResultFiscal result)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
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
            if ((this._Flags[0] & 0x20) == 0)
            {
                string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                result.ReportsFreeSpace = Albeno.Pos.SCO.Converter.Convert2Int(fields[0]);
                return null;
            }
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
        }

        /// <summary>
        /// Converts printer text to Unicode. Printable ASCII 0x20..0x7e passes through unchanged.
        /// Codes 0xC0..0xD8 and 0xE0..0xF8 are shifted up by 0x350 into the Cyrillic letters
        /// U+0410..U+0428 and U+0430..U+0448, so 0xC1 becomes U+0411. The listed single codes map
        /// to individual letters, and anything else becomes '?'. Null or empty input gives an empty
        /// string.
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
                    if ((code >= 0x20) && (code < 0x7f))
                    {
                        result = result + ch;
                    }
                    else if (((code >= 0xc0) && (code < 0xd9)) || ((code >= 0xe0) && (code < 0xf9)))
                    {
                        result = result + ((char)(code + 0x350));
                    }
                    else
                    {
                        switch (code)
                        {
                            // Codes outside the shifted ranges are matched one by one. Each case
                            // here is the exact reverse of a case in Maps(string, int, bool), so
                            // text sent through that method reads back unchanged.
                            case 220:
                                result = result + 'Ć';
                                break;

                            case 252:
                                result = result + 'ć';
                                break;

                            case 0xda:
                                result = result + 'Đ';
                                break;

                            case 250:
                                result = result + 'đ';
                                break;

                            case 0xdd:
                                result = result + 'Č';
                                break;

                            case 253:
                                result = result + 'č';
                                break;

                            case 0xde:
                                result = result + 'Š';
                                break;

                            case 254:
                                result = result + 'š';
                                break;

                            case 0xdb:
                                result = result + 'Ž';
                                break;

                            case 0xfb:
                                result = result + 'ž';
                                break;

                            case 0x80:
                                result += 'Ђ';
                                break;

                            case 0xa3:
                                result += '\u0408';
                                break;

                            case 0x8a:
                                result += 'Љ';
                                break;

                            case 140:
                                result += 'Њ';
                                break;

                            case 0x8e:
                                result += 'Ћ';
                                break;

                            case 0x8f:
                                result += 'Џ';
                                break;

                            case 0x90:
                                result += 'ђ';
                                break;

                            case 0xbc:
                                result += '\u0458';
                                break;

                            case 0x9a:
                                result += 'љ';
                                break;

                            case 0x9c:
                                result += 'њ';
                                break;

                            case 0x9e:
                                result += 'ћ';
                                break;

                            case 0x9f:
                                result = result + 'џ';
                                break;

                            default:
                                result = result + '?';
                                break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Encodes Unicode text into the printer's one-byte codes, the reverse of Maps(string).
        /// U+0410..U+0428 and U+0430..U+0448 shift down by 0x350, so U+0410 becomes 0xC0. The
        /// listed letters map to single codes, printable ASCII passes, and everything else becomes
        /// '?'. With point set, commas become points first, so a name cannot add fields to the
        /// comma-separated commands built in SetTradeItem and SetOperatorName. Null gives an empty
        /// string.
        /// </summary>
        private string Maps(string buffer, int length, bool point)
        {
            string result = string.Empty;
            if (buffer != null)
            {
                if (point)
                {
                    buffer = buffer.Replace(",", ".");
                }
                if (buffer.Length > 0)
                {
                    int code = 0;
                    foreach (char ch in buffer)
                    {
                        code = ch;

                        if ((code >= 0x20) && (code < 0x7f))
                        {
                            result = result + ch;
                        }
                        else if (((code >= 0x410) && (code < 0x429)) || ((code >= 0x430) && (code < 0x449)))
                        {
                            result = result + ((char)(code - 0x350));
                        }
                        else
                        {
                            switch (code)
                            {
                                case 0x106:
                                    result = result + 'Ü';
                                    break;

                                case 0x107:
                                    result = result + 'ü';
                                    break;

                                case 0x10c:
                                    result = result + 'Ý';
                                    break;

                                case 0x10d:
                                    result = result + 'ý';
                                    break;

                                case 0x110:
                                    result = result + 'Ú';
                                    break;

                                case 0x111:
                                    result = result + 'ú';
                                    break;

                                case 0x160:
                                    result = result + 'Þ';
                                    break;

                                case 0x161:
                                    result = result + 'þ';
                                    break;

                                case 0x17d:
                                    result = result + 'Û';
                                    break;

                                case 0x17e:
                                    result = result + 'û';
                                    break;

                                case 0x402:
                                    result = result + '\x0080';
                                    break;

                                case 0x408:
                                    result = result + '£';
                                    break;

                                case 0x409:
                                    result = result + '\x008a';
                                    break;

                                case 0x40a:
                                    result = result + '\x008c';
                                    break;

                                case 0x40b:
                                    result = result + '\x008e';
                                    break;

                                case 0x40f:
                                    result = result + '\x008f';
                                    break;

                                case 0x452:
                                    result = result + '\x0090';
                                    break;

                                case 0x458:
                                    result = result + '¼';
                                    break;

                                case 0x459:
                                    result = result + '\x009a';
                                    break;

                                case 0x45a:
                                    result = result + '\x009c';
                                    break;

                                case 0x45b:
                                    result = result + '\x009e';
                                    break;

                                case 0x45f:
                                    result = result + '\x009f';
                                    break;

                                default:
                                    result = result + '?';
                                    break;
                            }
                        }
                    }
                    // Truncation counts output characters. Every input character yields exactly
                    // one, so a 40-character name with length 0x20 keeps its first 32; a length of
                    // 0 or less keeps everything.
                    if ((length > 0) && (result.Length > length))
                    {
                        result = result.Substring(0, length);
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Same encoding as Maps(string, int, bool) but with no comma replacement, and with the ten
        /// Latin letters carrying diacritics reduced to plain ASCII letters instead of single
        /// printer codes. Display uses it with a limit of 40 characters.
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
                    }
                    else if (((code >= 0x410) && (code < 0x429)) || ((code >= 0x430) && (code < 0x449)))
                    {
                        result = result + ((char)(code - 0x350));
                    }
                    else
                    {
                        switch (code)
                        {
                            // Because both the capital and small forms collapse to plain letters,
                            // Maps(string) cannot restore the original letters from this output.
                            case 0x106:
                                result = result + 'C';
                                break;

                            case 0x107:
                                result = result + 'c';
                                break;

                            case 0x10c:
                                result = result + 'C';
                                break;

                            case 0x10d:
                                result = result + 'c';
                                break;

                            case 0x110:
                                result = result + 'D';
                                break;

                            case 0x111:
                                result = result + 'd';
                                break;

                            case 0x160:
                                result += 'S';
                                break;

                            case 0x161:
                                result += 's';
                                break;

                            case 0x17d:
                                result += 'Z';
                                break;

                            case 0x17e:
                                result += 'z';
                                break;

                            case 0x402:
                                result = result + '\x0080';
                                break;

                            case 0x408:
                                result = result + '£';
                                break;

                            case 0x409:
                                result = result + '\x008a';
                                break;

                            case 0x40a:
                                result = result + '\x008c';
                                break;

                            case 0x40b:
                                result = result + '\x008e';
                                break;

                            case 0x40f:
                                result = result + '\x008f';
                                break;

                            case 0x452:
                                result = result + '\x0090';
                                break;

                            case 0x458:
                                result = result + '¼';
                                break;

                            case 0x459:
                                result = result + '\x009a';
                                break;

                            case 0x45a:
                                result = result + '\x009c';
                                break;

                            case 0x45b:
                                result = result + '\x009e';
                                break;

                            case 0x45f:
                                result = result + '\x009f';
                                break;

                            default:
                                result = result + '?';
                                break;
                        }
                    }
                }
                if ((length > 0) && (result.Length > length))
                {
                    result = result.Substring(0, length);
                }
            }
            return result;
        }

        /// <summary>
        /// Accepts the reply in _Reader only if it is longer than 16 bytes, starts with 1, and
        /// echoes the tag and command bytes of _Writer. It must also have a 4 thirteen bytes from
        /// the end, a 5 six bytes from the end, and 3 as the last byte. The layout is 1, length,
        /// tag, command, data, 4, six status bytes, 5, four checksum bytes, 3, so the data length
        /// is _Read - 17. For a 20-byte reply, _Flags gets bytes 8..13 and _Parser gets the three
        /// data bytes at 4..6.
        /// </summary>
        private bool Parser()
        {
            this._Parse = 0;
            if (((this._Read > 0x10) && (this._Reader[0] == 1)) && (((this._Reader[2] == this._Writer[2]) && (this._Reader[3] == this._Writer[3])) && ((((this._Reader[this._Read - 13] == 4) && (this._Reader[this._Read - 6] == 5)) && ((this._Reader[this._Read - 1] == 3))))))
            {
                // The copy from the byte array into the char array gives each char the code of the
                // reply byte it came from.
                Array.Copy(this._Reader, (long)(this._Read - 12), this._Flags, 0L, (long)6L);
                this._Parse = this._Read - 17;
                if (this._Parse > 0)
                {
                    Array.Copy(this._Reader, 4, this._Parser, 0, (long)this._Parse);
                }

                if (Logger.Log.IsDebugEnabled)
                    Logger.Log.DebugFormat("Printer flags: {0}", Albeno.Commons.Binary.ByteArrayHexFormatter.Format(_Flags));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads one byte into _Buffer with overlapped I/O. A synchronous completion returns at
        /// once. On ERROR_IO_PENDING it waits up to wait milliseconds on _EventRead, cancels the
        /// read if the wait timed out, then collects the byte count without blocking, so a timeout
        /// yields false. Any other ReadFile failure also returns false.
        /// </summary>
        private bool Read(int wait)
        {
            uint nNumberOfBytesRead = 0;

            if (Serials.ReadFile(this._Port, this._Buffer, 1, ref nNumberOfBytesRead, ref this._OverlappedRead[0]))
            {
                return (nNumberOfBytesRead == 1);
            }
            else
            {
                int lastError = Marshal.GetLastWin32Error();
                if (lastError == Serials.ERROR_IO_PENDING)
                {
                    // CancelIo is issued for the still-pending read only when the wait times out,
                    // before GetOverlappedResult reports how many bytes arrived.
                    if (!this._EventRead.WaitOne(wait, false)) Serials.CancelIo(this._Port);
                    Serials.GetOverlappedResult(this._Port, ref this._OverlappedRead[0], ref nNumberOfBytesRead, false);
                    return (nNumberOfBytesRead == 1);
                }
                return false;
            }
        }

        /// <summary>
        /// Collects one reply frame into _Reader, waiting up to 0x2af8 ms (11000) for each byte. A
        /// 3 is stored and ends the frame with success. A 0x16 is skipped without being stored. A
        /// 0x15 resends the frame in _Writer and restarts collection. The third 0x15 in one call, a
        /// failed resend, a read timeout, or 215 stored bytes without a 3 all return false.
        /// </summary>
        private bool Reader()
        {
            byte naks = 0;
            this._Read = 0;
            while (true)
            {
                if (!this.Read(0x2af8))
                {
                    return false;
                }
                switch (this._Buffer[0])
                {
                    case 3:
                        // The terminator is stored as well, because Parser checks for it as the
                        // last byte.
                        this._Reader[this._Read++] = 3;
                        return true;
                    case 0x15:
                        naks = (byte)(naks + 1);
                        // The resend reuses _Writer unchanged, so tag and command stay the same
                        // and Parser still matches the eventual reply. With naks counting 1 and 2,
                        // at most two resends happen.
                        if ((naks < 3) && this.Write(0x2af8))
                        {
                            this._Read = 0;
                            continue;
                        }
                        return false;
                    case 0x16:
                        continue;
                }
                this._Reader[this._Read++] = this._Buffer[0];
                // _Read above 0xd6 means all 215 slots of _Reader are used, and another store
                // would overrun it, so the frame is abandoned.
                if (this._Read > 0xd6)
                {
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a tax-group code as found in item replies (the raw first character of field 2 in
        /// GetTradeItem) to group number 1..9. Any other code gives 0.
        /// </summary>
        private byte Tariffs(char tariff)
        {
            switch ((int)tariff)
            {
                case 0xc0:
                    return 1;
                case 0xc3:
                    return 2;
                case 0xc4:
                    return 3;
                case 0x80:
                    return 4;
                case 0xc5:
                    return 5;
                case 0xc6:
                    return 6;
                case 200:
                    return 7;
                case 0xa3:
                    return 8;
                case 0xca:
                    return 9;
            }
            return 0;
        }

        /// <summary>
        /// Gives the one-character tax-group code that SetTradeItem sends for groups 1..9, and the
        /// null character for anything else. Both switches list the same nine codes, so converting
        /// n to a code and back returns n for every n from 1 to 9.
        /// </summary>
        private char Tariffs(byte tariff)
        {
            switch (tariff)
            {
                case 1:
                    return 'À';
                case 2:
                    return 'Ã';
                case 3:
                    return 'Ä';
                case 4:
                    return '\x0080';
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
        /// Sends the _Write bytes of _Writer with overlapped I/O and succeeds only if all of them
        /// were written. On ERROR_IO_PENDING it waits up to wait milliseconds on _EventWrite, then
        /// reads the count without blocking, so a write still pending when the wait ends is
        /// reported as failure.
        /// </summary>
        private bool Write(int wait)
        {
            uint nNumberOfBytesWritten = 0;
            if (Serials.WriteFile(this._Port, this._Writer, this._Write, ref nNumberOfBytesWritten, ref this._OverlappedWrite[0]))
            {
                return (nNumberOfBytesWritten == this._Write);
            }
            else
            {
                int lastError = Marshal.GetLastWin32Error();
                if (lastError == Serials.ERROR_IO_PENDING)
                {
                    this._EventWrite.WaitOne(wait, false);
                    Serials.GetOverlappedResult(this._Port, ref this._OverlappedWrite[0], ref nNumberOfBytesWritten, false);
                    return (nNumberOfBytesWritten == this._Write);
                }
                return false;
            }
        }

        /// <summary>
        /// Builds the frame for command id with content and sends it. The layout is 1, length byte,
        /// tag, id, content from index 4, 5, four checksum bytes, 3, which is 10 + content length
        /// bytes in all. Content of 204 or more characters is rejected without sending. Each char
        /// is stored as its low byte, so text must already be in printer codes, which Maps
        /// produces.
        /// </summary>
        private bool Writer(byte id, string content)
        {
            char[] chars = content.ToCharArray();
            this._Write = (uint)(10 + chars.Length);
            if (this._Write < 0xd6)
            {
                this._Tag = (byte)(this._Tag + 1);
                if (this._Tag > 0x7f)
                {
                    this._Tag = 0x20;
                }
                // The length byte counts the bytes from index 1 up to and including the 5 marker,
                // which is _Write - 6, plus 0x20. A one-character command such as "T" gives _Write
                // 11 and a length byte of 0x25.
                byte value = (byte)((this._Write - 6) + 0x20);
                // The checksum covers the length byte, tag, id and the 5 marker, and each content
                // byte is added in the loop below. The leading 1, the checksum digits and the
                // final 3 are not included.
                uint checksum = (uint)(value + this._Tag + id + 5);
                this._Writer[0] = 1;
                this._Writer[1] = value;
                this._Writer[2] = this._Tag;
                this._Writer[3] = id;
                this._Writer[(long)(this._Write - 6)] = 5;
                this._Writer[(long)(this._Write - 1)] = 3;
                int index = 0;
                while (index < chars.Length)
                {
                    value = (byte)chars[index];
                    this._Writer[(long)(index + 4)] = value;
                    checksum += value;
                    index++;
                }
                // The sum is written as four hex digits with letters lowered by 7, so each digit
                // becomes 0x30 plus its nibble: 0x01AF is sent as 0x30, 0x31, 0x3A, 0x3F. At most
                // 207 summed bytes of at most 255 each keep the sum below 0x10000, so X4 always
                // yields exactly four digits.
                char[] checksumDigits = checksum.ToString("X4").ToCharArray();
                int position = 0;
                foreach (char ch in checksumDigits)
                {
                    value = (byte)ch;
                    if (char.IsLetter(ch))
                    {
                        value = (byte)(value - 7);
                    }
                    this._Writer[(long)(this._Write - 5) + position] = value;
                    position++;
                }
                return this.Write(0x2af8);
            }
            return false;
        }
        #region IFiscal Members
        public string ReceiptNoLabeler()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns error 0xde without any exchange with the printer.
        /// </summary>
        public Errors Cancel()
        {
            return new Errors(0xde);
        }

        /// <summary>
        /// Identifies the printer in two exchanges. Command 0x63 returns a reply whose first ten
        /// characters become Owner. Command 90 returns comma-separated fields: Version is the first
        /// six characters of field 0 and Serial is field 4. A first reply shorter than ten
        /// characters skips the second exchange and returns the status error. Success also requires
        /// Fiscals.Version to accept the version against 1.5 and "SR"; otherwise the result is
        /// error 0x1c.
        /// </summary>
        public Errors Detects(Detects detects)
        {
            if ((this._Port == IntPtr.Zero) || (detects == null))
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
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
            if (this._Parse > 9)
            {
                // Only the first ten characters are converted. Maps turns control codes and
                // unknown codes into '?'.
                detects.Owner = this.Maps(new string(this._Parser, 0, 10));
                for (byte i = 0; i < 6; i = (byte)(i + 1))
                {
                    this._Flags[i] = 0;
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
                        string reply = new string(this._Parser, 0, (int)this._Parse);

                        string[] fields = reply.Split(new char[] { ',' });
                        // A version field shorter than six characters, or a reply with fewer than
                        // five fields, throws here. The outer catch then returns 0x19.
                        detects.Version = fields[0].Substring(0, 6);
                        detects.Serial = this.Maps(fields[4]);

                        try
                        {
                            // The test uses the raw field, not the converted Serial. When its
                            // first two characters, after char.ToUpper, have codes 192 and 163,
                            // the reorder type becomes VoidedItemsOnTop. Other serials leave the
                            // field as it was, and an exception here sets None.
                            if (fields[4].Length >= 2 && this.Compare2U(fields[4][0], 192) && this.Compare2U(fields[4][1], 163))
                            {
                                this.getDraftItemCollectionReorderType = DraftItemCollectionReorderType.VoidedItemsOnTop;
                            }
                        }
                        catch
                        {
                            this.getDraftItemCollectionReorderType = DraftItemCollectionReorderType.None;

                        }
                        // Fiscals.Version decides acceptance. Its false result becomes error 0x1c
                        // even though Owner, Version and Serial have already been filled in.
                        return Fiscals.Version(detects.Version, 1.5M, "SR") ? null : new Errors(0x1c);
                    }
                    catch
                    {
                    }
                    return new Errors(0x19);
                }
            }
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
        }

        /// <summary>
        /// Upper-cases the character with the current culture and compares its code with value, so
        /// Compare2U('à', 192) is true because 'à' upper-cases to the character with code 192.
        /// </summary>
        protected bool Compare2U(char buffer, int value)
        {
            int upper = char.ToUpper(buffer);

            if (upper == value)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends command 70 with the amount formatted by the neutral format, or no data when the
        /// amount is zero, and reads back three cash figures. The reply is accepted only when it is
        /// exactly 0x2b (43) characters and begins with 'P'. Fields 1..3 are amounts in hundredths,
        /// so a field of 2500 sets 25. Any other length or first character gives the status error,
        /// and a parse failure gives 0x19.
        /// </summary>
        public Errors Deposit(Albeno.Pos.Devices.Deposit deposit, decimal amount)
        {
            if ((this._Port == IntPtr.Zero) || (deposit == null))
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(70, (amount == 0M) ? string.Empty : amount.ToString(Albeno.Pos.Formats.Digits.Neutral)))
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
            if ((this._Parse == 0x2b) && (this._Parser[0] == 'P'))
            {
                try
                {
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    deposit.Status = decimal.Parse(fields[1], Albeno.Pos.Formats.Digits.Neutral) / 100M;
                    deposit.In = decimal.Parse(fields[2], Albeno.Pos.Formats.Digits.Neutral) / 100M;
                    deposit.Out = decimal.Parse(fields[3], Albeno.Pos.Formats.Digits.Neutral) / 100M;
                    return null;
                }
                catch
                {
                }
                return new Errors(0x19);
            }
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
        }

        /// <summary>
        ///    clear display and write input characters in the first line
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public Errors Display(string buffer)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Displaying text {0}", buffer);

            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }

            Logger.Log.Debug("Clearing display.");

            // The clear command's reply is checked for framing only; its status bits are
            // overwritten by the next exchange, so only the text command's status decides the
            // result.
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
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }

            Logger.Log.Debug("Showing text.");

            // The text goes through Maps2, which keeps at most 40 characters. A null buffer sends
            // an empty line.
            if (!this.Writer(0x64, this.Maps2(buffer,40)))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Sends 0x2d and succeeds whenever a well-formed reply arrives. Its status bytes stay in
        /// _Flags without being tested.
        /// </summary>
        public Errors CutPaper()
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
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
        /// Sends command 0x27 with no data. The reply's status bits decide success.
        /// </summary>
        public Errors CloseNonFiscalReceipt()
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Prints one line with command 0x2a. The text is encoded by Maps and cut to 0x1e (30)
        /// characters with commas kept, and a null line is sent as empty.
        /// </summary>
        public Errors PrintNonFiscalText(string buffer)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x2a, (buffer == null) ? string.Empty : this.Maps(buffer, 0x1e, false)))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Opens a non-fiscal receipt with command 0x26. Success is recognised by a reply of
        /// exactly four characters, read as a four-digit decimal count, so "0125" gives 125. opens
        /// may be null, in which case the count is discarded. Any other reply gives error 8 when
        /// bit 0 of the third status byte is set, else 10, instead of the 30/0x1f pair used
        /// elsewhere.
        /// </summary>
        public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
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
                    opens.All = ((((this._Parser[0] - '0') * 0x3e8) + ((this._Parser[1] - '0') * 100)) + ((this._Parser[2] - '0') * 10)) + (this._Parser[3] - '0');
                }
                return null;
            }
            return new Errors((this._Flags[2] & 1) != 0 ? 8 : 10);
        }

        /// <summary>
        /// Opens a non-fiscal receipt, prints each line of buffer in order, then closes it. The
        /// first failing step returns its error at once, so a failure while printing lines returns
        /// before the close command is sent. A null or empty buffer sends nothing and returns
        /// Errors(0).
        /// </summary>
        public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, System.Collections.Specialized.StringCollection buffer)
        {
            if ((buffer == null) || (buffer.Count == 0))
            {
                return new Errors(0);
            }
            Errors errors;
            if ((errors = this.OpenNonFiscalReceipt(opens)) != null)
            {
                return errors;
            }
            for (int i = 0; i < buffer.Count; i = (int)i + 1)
            {
                if ((errors = this.PrintNonFiscalText(buffer[i])) != null)
                {
                    return errors;
                }
            }
            // Reached only after every line has printed. The close result becomes the method's
            // result.
            return this.CloseNonFiscalReceipt();
        }

        /// <summary>
        /// opens the cash drawer
        /// </summary>
        /// <returns></returns>
        public Errors Drawer()
        {
            Logger.Log.Info("Opening drawer.");

            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }
            // Command 0x6a carries no data; the printer's reply status alone decides success.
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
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
        /// Sets one header or footer line with command 0x2b. The data is the line number as one
        /// digit followed by the text, encoded by Maps and cut to 0x24 (36) characters, so header 3
        /// with "Hello" sends "3Hello". Numbers above 9 are refused with Errors(0), which keeps the
        /// prefix to a single digit.
        /// </summary>
        public Errors Header(uint header, string buffer)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Setting header/footer line {0} to {1}", header, buffer);


            if ((this._Port == IntPtr.Zero) || (header > 9))
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Sends command 0x35 with no data. RegisterPayment uses the same command with a payment
        /// code and an amount.
        /// </summary>
        public Errors RegisterCashPaymentTotal()
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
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
                return new Errors(0x19);
            }
            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// cancels a receipt item: the last one ("VL") or another one ("VF").
        /// </summary>
        /// <param name="last"></param>
        /// <returns></returns>
        public Errors DeleteReceiptItem(bool last)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
            }
            // The two-letter data is the only thing sent, so the command carries no item number.
            if (!this.Writer(0x34, last ? "VL" : "VF"))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        ///  print and close the fiscal receipt
        /// </summary>
        /// <param name="opens"></param>
        /// <returns></returns>
        public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
        {
            Logger.Log.Info("Closing fiscal receipt.");

            if ((this._Port == IntPtr.Zero) || (opens == null))
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
            }
            // Command 0x38 ends the fiscal receipt. opens must be non-null because the reply
            // counts are always written into it.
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            // Characters 0..3 give All and 5..8 give Receipt as decimal digits, with character 4
            // skipped, so a reply beginning "0012,0345" sets 12 and 345. _Parse is not checked
            // here, so the reply must carry at least nine characters.
            opens.All = ((((this._Parser[0] - '0') * 0x3e8) + ((this._Parser[1] - '0') * 100)) + ((this._Parser[2] - '0') * 10)) + (this._Parser[3] - '0');
            opens.Receipt = ((((this._Parser[5] - '0') * 0x3e8) + ((this._Parser[6] - '0') * 100)) + ((this._Parser[7] - '0') * 10)) + (this._Parser[8] - '0');

            return null;
        }

        public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            Logger.Log.Info("Opening fiscal receipt.");

            if ((this._Port == IntPtr.Zero) || ((statistics == null) || ((user == null) || (user.Password == null))))
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }
            // The data is the user's Ptr, a semicolon, the password and ",1", so Ptr 2 with
            // password P gives "2;P,1". The text is sent as is, not through Maps, and the user
            // must have a non-null password.
            if (!this.Writer(0x30, user.Ptr.ToString() + ";" + user.Password + ",1"))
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
            // The flag checker sees the status bytes before the error bit is tested, so its Info
            // message is raised even when the printer rejects the opening.
            MessageReceivedDisplay onMessageReceivedDisplay = _flagCheck.MessageReceived(_Flags, MessageReceivedDisplayType.Info);
            if (onMessageReceivedDisplay != null)
                OnFiscalizationMessageReceived(onMessageReceivedDisplay);

            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            statistics.All = ((((this._Parser[0] - '0') * 0x3e8) + ((this._Parser[1] - '0') * 100)) + ((this._Parser[2] - '0') * 10)) + (this._Parser[3] - '0');
            statistics.Receipt = ((((this._Parser[5] - '0') * 0x3e8) + ((this._Parser[6] - '0') * 100)) + ((this._Parser[7] - '0') * 10)) + (this._Parser[8] - '0');
            return null;
        }

        /// <summary>
        /// registers a payment of the given fiscal payment type
        /// </summary>
        public Errors RegisterPayment(Payment payment, decimal amount)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Registering payment {0}, amount = {1}", payment, amount);


            if ((this._Port == IntPtr.Zero) || (amount <= 0M))
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }
            // The data is the payment's Fiscal value as one character, followed by the amount
            // formatted with two decimal places by the neutral format. Amounts of zero or less are
            // refused with Errors(0) before any exchange.
            if (!this.Writer(0x35, ((char)payment.Fiscal) + amount.ToString("0.00", Albeno.Pos.Formats.Digits.Neutral)))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Sells an item previously set in the printer; if the price differs, the current price is sent along.
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <returns></returns>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Registering receipt item PLU = {0}, price = {1}", tradeItem.Ptr, tradeItem.Price);

            // The printer's stored price is read first. When it differs from tradeItem.Price, "#"
            // plus the current price is appended to the sale command. The lookup's own result is
            // not examined, so if it fails, artFis keeps the price of a newly constructed
            // TradeItem and the comparison is made against that.
            string nuevaLinea = string.Empty;
            TradeItem artFis = new TradeItem();
            this.GetTradeItem(artFis, tradeItem.Ptr);

            Logger.Log.DebugFormat("Trade item has been checked with the printer successfully. Proceeding with registering receipt item.");

            if (artFis.Price != tradeItem.Price)
                nuevaLinea = "#" + tradeItem.Price.ToString(Albeno.Pos.Formats.Digits.Neutral);



            if ((this._Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }
            // Command 58 with "S" and the item number carries no quantity field. Item 12 with an
            // unchanged price sends "S12".
            if (!this.Writer(58, "S" + tradeItem.Ptr.ToString() + nuevaLinea))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }


        /// <summary>
        /// Sells a quantity of an item previously set in the printer; a negative quantity is sent with a leading minus sign.
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Registering receipt item PLU = {0}, price = {1}, quantity = {2}", tradeItem.Ptr, tradeItem.Price, quantity);


            string nuevaLinea = string.Empty;
            TradeItem artFis = new TradeItem();
            this.GetTradeItem(artFis, tradeItem.Ptr);
            Logger.Log.DebugFormat("Trade item has been checked with the printer successfully. Proceeding with registering receipt item.");

            if (artFis.Price != tradeItem.Price)
                nuevaLinea = "#" + tradeItem.Price.ToString(Albeno.Pos.Formats.Digits.Neutral);

            if ((this._Port == IntPtr.Zero) || ((tradeItem == null) || (quantity == 0M)))
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }

            // A negative quantity is sent as its absolute value with a minus after the S. Item 12
            // with quantity -2 gives "S-12*2", and quantity 3 gives "S12*3"; each is followed by
            // the price suffix when one was built. Zero quantity was refused earlier with
            // Errors(0).
            if (quantity < 0M)
            {
                if (!this.Writer(58, "S-" + tradeItem.Ptr.ToString() + "*" + (-quantity).ToString(Albeno.Pos.Formats.Digits.Neutral) + nuevaLinea))
                {
                    return new Errors(0x19);
                }
            }

            else if (!this.Writer(58, "S" + tradeItem.Ptr.ToString() + "*" + quantity.ToString(Albeno.Pos.Formats.Digits.Neutral) + nuevaLinea))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }

            return null;

        }

        /// <summary>
        /// Command 0x4c with "T" returns comma-separated fields. A field 0 starting with '1' means
        /// open, field 1 is the record count, and field 2 is the amount in hundredths, so 2599
        /// becomes 25.99. Field 3, when present, is the tender in hundredths; when absent the
        /// tender is 0. A missing or malformed required field returns 0x19, and an empty reply
        /// returns the status error.
        /// </summary>
        public Errors GetFiscalTransactionState(FiscalTransactionState state)
        {
            Logger.Log.Info("Getting fiscal transaction state.");

            if ((this._Port == IntPtr.Zero) || (state == null))
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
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

                    string reply = new string(this._Parser, 0, (int)this._Parse);
                    string[] fields = reply.Split(new char[] { ',' });

                    state.Open = fields[0][0] == '1';
                    state.Records = int.Parse(fields[1]);
                    state.Amount = decimal.Parse(fields[2], Albeno.Pos.Formats.Digits.Neutral) / 100M;
                    state.Tender = (fields.Length > 3) ? (decimal.Parse(fields[3], Albeno.Pos.Formats.Digits.Neutral) / 100M) : 0M;
                    return null;
                }
                catch
                {
                }
                return new Errors(0x19);
            }
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
        }

        /// <summary>
        /// deletes requested stock by id
        ///  - stock ID (1-65023)
        /// </summary>
        /// <param name="ptr"></param>
        /// <returns></returns>
        public Errors DeleteTradeItem(int ptr)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
            }
            if (!this.Writer(0x6b, "D" + ptr.ToString()))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        public Errors DeleteTradeItemAll()
        {
            return null;
        }

        /// <summary>
        /// Retrieves the information of an item that has been loaded at cash.
        ///  - Item ID (1...65023) 
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <param name="ptr"></param>
        /// <returns></returns>
        public Errors GetTradeItem(TradeItem tradeItem, int ptr)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Getting trade item, ptr = {0}", ptr);

            if ((this._Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x6b, "R" + ptr.ToString()))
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
                // A reply starting with 'F' or 'N' yields error 0x17. CheckTradeItem treats
                // exactly this code as the item being absent and programs the item instead.
                if ((this._Parser[0] == 'F') || (this._Parser[0] == 'N'))
                {
                    return new Errors(0x17);
                }
                try
                {
                    // Fields used: 2, whose first character is the tax-group code; 3, the price,
                    // taken as is rather than in hundredths; and 5, the name converted by Maps. An
                    // empty field 2 or fewer than six fields throws, and the method returns 0x19.
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    tradeItem.Name = this.Maps(fields[5]);
                    tradeItem.Price = decimal.Parse(fields[3], Albeno.Pos.Formats.Digits.Neutral);
                    tradeItem.Tariff = this.Tariffs(fields[2][0]);
                    return null;
                }
                catch
                {
                }
                return new Errors(0x19);
            }
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
        }

        /// <summary>
        /// Sets a new item (or modifies) in the cash register.
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <param name="names"></param>
        /// <returns></returns>
        public Errors SetTradeItem(TradeItem tradeItem, bool names)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Setting new trade item, ptr = {0}, price = {1}, taxGroup = {2}, name = {3}", tradeItem.Ptr, tradeItem.Price, tradeItem.Tariff, tradeItem.Name);


            if ((this._Port == IntPtr.Zero) || ((tradeItem == null) || (tradeItem.Name == null)))
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }
            // The data is 'P' when names is true, else 'p', then the tax-group code from
            // Tariffs(byte), the item number, a comma, the price, a comma and the name. The name
            // is encoded by Maps with commas turned into points and cut to 0x20 (32) characters.
            // For group 1, item 12, price 5 and name "A,B" this is "P", the group-1 code, then
            // "12,5,A.B".
            if (!this.Writer(0x6b, (names ? 'P' : 'p') + this.Tariffs(tradeItem.Tariff).ToString() + tradeItem.Ptr.ToString() + "," + tradeItem.Price.ToString(Albeno.Pos.Formats.Digits.Neutral) + "," + this.Maps(tradeItem.Name, 0x20, true)))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Find unused indexes
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <returns></returns>
        public Errors SetTradeItem(TradeItem tradeItem)
        {
            if ((this._Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }
            if (!this.Writer(0x6b, "F"))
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
                    // The reply has the same layout as in GetTradeItem, with field 1 additionally
                    // read into Ptr as the item number.
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    tradeItem.Ptr = int.Parse(fields[1], Albeno.Pos.Formats.Digits.Neutral);
                    tradeItem.Name = this.Maps(fields[5]);
                    tradeItem.Price = decimal.Parse(fields[3], Albeno.Pos.Formats.Digits.Neutral);
                    tradeItem.Tariff = this.Tariffs(fields[2][0]);
                    return null;
                }
                catch
                {
                }
                return new Errors(0x19);
            }
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
        }

        public Errors SetTradeItem(ref List<Object> records, byte id, string content)
        {
            return null;
        }

        /// <summary>
        /// Checks the prices at the checkout before registering the article, and if different price, set the correct price in the cash register. Sets PLU if it does not already exist.
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <param name="names"></param>
        /// <param name="tariff"></param>
        /// <returns></returns>
        public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Checking trade item, ptr = {0}", tradeItem.Ptr);


            if ((this._Port == IntPtr.Zero) || (tradeItem == null))
            {
                return new Errors(0);
            }
            TradeItem tradeItem2 = new TradeItem();
            // The printer copy is read into a separate TradeItem so that tradeItem keeps the
            // caller's values. On success, a differing tax group is only reported through tariff
            // and not corrected on the printer, while a differing price is sent with
            // UpdateTradeItem. Error 0x17 (item absent) programs the item with SetTradeItem, and
            // any other error is returned unchanged.
            Errors errors = this.GetTradeItem(tradeItem2, tradeItem.Ptr);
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
                return this.UpdateTradeItem(tradeItem, tradeItem.Price);
            }
            if (errors.Ptr == 0x17)
            {
                return this.SetTradeItem(tradeItem, names);
            }
            return errors;
        }

        /// <summary>
        /// Change the price of an existing item.
        /// </summary>
        /// <param name="tradeItem"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Updating trade item, ptr = {0}, price = {1}", tradeItem.Ptr, price);

            if ((this._Port == IntPtr.Zero) || ((tradeItem == null) || (price <= 0M)))
            {
                return new Errors(0);
            }
            for (byte i = 0; i < 6; i = (byte)(i + 1))
            {
                this._Flags[i] = 0;
            }
            // Sends "C", the item number, a comma and the new price, so item 12 at price 7 gives
            // "C12,7". Prices of zero or less were refused above with Errors(0).
            if (!this.Writer(0x6b, "C" + tradeItem.Ptr.ToString() + "," + price.ToString(Albeno.Pos.Formats.Digits.Neutral)))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Returns the item statistics: capacity and count of items in the cash register.
        /// </summary>
        public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
        {
            if ((this._Port == IntPtr.Zero) || (tradeItems == null))
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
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
                    // The first three reply fields are integers stored in Name, Capacity and
                    // Count, in that order. A missing or non-numeric one returns 0x19.
                    string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                    tradeItems.Name = int.Parse(fields[0], Albeno.Pos.Formats.Digits.Neutral);
                    tradeItems.Capacity = int.Parse(fields[1], Albeno.Pos.Formats.Digits.Neutral);
                    tradeItems.Count = int.Parse(fields[2], Albeno.Pos.Formats.Digits.Neutral);
                    return null;
                }
                catch
                {
                }
                return new Errors(0x19);
            }
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
        }

        /// <summary>
        ///  Diagnostic printing 
        /// </summary>
        /// <returns></returns>
        public Errors PrintDiagnosticReport()
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        ///  print trade items report
        /// </summary>
        /// <param name="all"></param>
        /// <returns></returns>
        public Errors PrintTradeItemsReport(bool all)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        ///  print periodical report
        /// </summary>
        /// <param name="start"></param>
        /// <param name="stop"></param>
        /// <returns></returns>
        public Errors PrintPeriodicReport(DateTime start, DateTime stop)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            // A start later than stop is refused with error 40 before any exchange. Equal values
            // are allowed.
            if (start > stop)
            {
                return new Errors(40);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
            }
            // Both dates are sent as six digits in ddMMyy form, separated by a comma, so the time
            // of day is dropped.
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        ///  print X Report
        /// </summary>
        /// <param name="partial"></param>
        /// <returns></returns>
        public Errors PrintXReport(bool partial)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
            }
            // The X report shares command 0x45 with the Z report. Here the data is "1" or "2",
            // while PrintZReport and PrintZReportLogged send "0A".
            if (!this.Writer(0x45, partial ? "1" : "2"))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        ///  print Z Report
        /// </summary>
        /// <returns></returns>
        public Errors PrintZReport()
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
            }
            // Same exchange as the second step of PrintZReportLogged, but none of the reply data
            // is read; only its status is tested.
            if (!this.Writer(0x45, "0A"))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        ///  make connect to port for communication with driver printer
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public Errors Start(Serials.Port port)
        {
            // Opening is attempted only when no port is held. Calling Start on an open port
            // returns error 20 and leaves that port as it is.
            if (!this.Started)
            {
                if ((port == null) || ((port.PortNumber < 1) || ((int)port.PortNumber > SerialPortCommunicatorUtil.ComPortMaxValue)))
                {
                    return new Errors(0);
                }
                // Opens \\.\COMn for reading and writing (0xC0000000), without sharing, with
                // OPEN_EXISTING (3) and FILE_FLAG_OVERLAPPED (0x40000000). The overlapped flag is
                // what lets Read and Write wait on their events with a timeout.
                this._Port = Serials.CreateFile("\\\\.\\COM" + port.PortNumber.ToString(), 0xC0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);
                if (this._Port.ToInt32() != -1)
                {
                    // Both queues are sized 0x400 (1024) bytes. The port is then set to the
                    // configured baud rate, 8 data bits, no parity and one stop bit.
                    Serials.SetupComm(this._Port, 0x400, 0x400);
                    Serials.DCB lpDCB = new Serials.DCB();
                    lpDCB.DCBlength = (uint)Marshal.SizeOf(lpDCB);
                    if (Serials.GetCommState(this._Port, ref lpDCB))
                    {
                        lpDCB.BaudRate = port.BaudRate;
                        lpDCB.Parity = 0;
                        lpDCB.ByteSize = 8;
                        lpDCB.StopBits = 0;
                        // The mask clears a fixed set of DCB flag bits and keeps the rest as
                        // GetCommState returned them.
                        lpDCB.fBitFields &= 0xffffcf83;
                        if (Serials.SetCommState(this._Port, ref lpDCB))
                        {
                            Serials.COMMTIMEOUTS lpCommTimeouts = new Serials.COMMTIMEOUTS();
                            // Read timeouts are 100 ms between bytes and 10000 ms in total. Writes
                            // get 100 ms per byte plus 10000 ms. Read and Write also bound their
                            // own waits at 0x2af8 ms.
                            lpCommTimeouts.ReadIntervalTimeout = 100;
                            lpCommTimeouts.ReadTotalTimeoutConstant = 0x2710;
                            lpCommTimeouts.WriteTotalTimeoutMultiplier = 100;
                            lpCommTimeouts.WriteTotalTimeoutConstant = 0x2710;
                            if (Serials.SetCommTimeouts(this._Port, ref lpCommTimeouts))
                            {
                                return null;
                            }
                        }
                    }
                    // Any failed setup step closes the handle and resets _Port, so Started stays
                    // false and error 20 is returned.
                    Serials.CloseHandle(this._Port);
                }
                this._Port = IntPtr.Zero;
            }
            return new Errors(20);
        }

        /// <summary>
        /// Raises OnMessageReceived with this device as sender. Nothing happens when there are no
        /// subscribers.
        /// </summary>
        protected virtual void OnFiscalizationMessageReceived(MessageReceivedDisplay messageReceivedDisplay)
        {
            if (this.messageReceived != null)
                this.messageReceived(this, messageReceivedDisplay);
        }

        public Errors Status()
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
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
            // Here the status bytes go to the flag checker as Error type, unlike
            // OpenFiscalReceipt. The message is raised before the error bit is tested.
            MessageReceivedDisplay onMessageReceivedDisplay = _flagCheck.MessageReceived(_Flags, MessageReceivedDisplayType.Error);
            if (onMessageReceivedDisplay != null)
                OnFiscalizationMessageReceived(onMessageReceivedDisplay);


            if ((this._Flags[0] & 0x20) != 0)
            {
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Closes the handle only when a port is held, then resets _Port. After that every printer
        /// command returns Errors(0) until Start succeeds again.
        /// </summary>
        public void Stop()
        {
            if (this.Started)
            {
                Serials.CloseHandle(this._Port);
                this._Port = IntPtr.Zero;
            }
        }

        public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
        {          
            return record;
        }
        #endregion

        #region IItem Members



        /// <summary>
        /// Reads the tax table with command 0x53. Field 1 is a string of '1'/'0' flags, one per
        /// group, and fields 2 onward are the rates, one per entry of tariffs.Tariff. With nine
        /// entries, a field 1 of "110000000" marks groups 1 and 2 as used, and fields 2..10 fill
        /// Tariff[0..8]. A reply with too few flags or rates returns 0x19, and entries filled
        /// before the failure keep their new values.
        /// </summary>
        public Errors Tariffs(Tariffs tariffs)
        {
            if ((this._Port == IntPtr.Zero) || (tariffs == null))
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            try
            {
                string[] fields = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
                byte index1 = 0;
                while (index1 < tariffs.Tariff.Length)
                {
                    tariffs.Used[index1] = fields[1][index1] == '1';
                    tariffs.Tariff[index1] = decimal.Parse(fields[(index1 + 2)], Albeno.Pos.Formats.Digits.Neutral);
                    index1 = (byte)(index1 + 1);
                }
                return null;
            }
            catch
            {
            }
            return new Errors(0x19);
        }

        #endregion       

        #region ITime Members

        public Errors SetTime()
        {
            return null;
        }

        /// <summary>
        /// Sends command 60 with "0" when back is true and "1" otherwise. The reply data is not
        /// read, only its status.
        /// </summary>
        public Errors Time(bool back)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
            }
            if (!this.Writer(60, back ? "0" : "1"))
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            return null;
        }

        /// <summary>
        /// Sends command 0x3e and returns the reply text as raw printer codes, without Maps
        /// conversion. An empty reply leaves date unchanged and returns the status error.
        /// </summary>
        public Errors Time(ref string date)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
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
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
        }

        public Errors Time(ref DateTime date)
        {
            if (this._Port == IntPtr.Zero)
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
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
                    // The reply is read by fixed positions: day at 0, month at 3, two-digit year
                    // at 6 (added to 0x7d0, which is 2000), hour at 9 and minute at 12. Seconds at
                    // 15 are read only when the reply is longer than 16 characters, otherwise 0.
                    // The characters between fields are not checked, and a short or non-numeric
                    // reply throws, returning 0x19 with date unchanged.
                    date = new DateTime((0x7d0 + int.Parse(reply.Substring(6, 2))), int.Parse(reply.Substring(3, 2)), int.Parse(reply.Substring(0, 2)), int.Parse(reply.Substring(9, 2)), int.Parse(reply.Substring(12, 2)), (reply.Length > 0x10) ? int.Parse(reply.Substring(15, 2)) : 0);
                    return null;
                }
                catch
                {
                }
                return new Errors(0x19);
            }
            return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
        }

        #endregion

        #region IServer Members

        public Errors CheckServer(string parameter)
        {
            return null;
        }

        public Errors SetOperatorName(string name)
        {
            if ((this._Port == IntPtr.Zero) || (name == null))
            {
                return new Errors(0);
            }
            byte index = 0;
            while (index < 6)
            {
                this._Flags[index] = 0;
                index = (byte)(index + 1);
            }
            // The data is the internal User's Ptr and Password followed by the name, joined with
            // commas. The name is encoded by Maps with commas turned into points and cut to 0x18
            // (24) characters. User.Name later receives the caller's original, unconverted and
            // untruncated text.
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
                return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
            }
            this.User.Name = name;
            return null;
        }

        #endregion

        #region IFiscal Members


        /// <summary>
        /// Both calculations are delegated to the calculator created with the instance; neither
        /// involves a printer exchange.
        /// </summary>
        public decimal CalculateItemAmount(SaleItem item)
        {
            return this.amountCalculator.CalculateAmount(item);
        }

        public decimal CalculateItemPrice(SaleItem item)
        {
            return this.amountCalculator.CalculatePrice(item);
        }

        #endregion

        #region IFiscal Members


        public void EnablePercentualDiscount(bool enable)
        {
        }

        #endregion

        #region IFiscal Members

        /// <summary>
        /// 0xfdff is 65023, the same upper bound the DeleteTradeItem and GetTradeItem summaries
        /// give for item numbers.
        /// </summary>
        public int Capacity
        {
            get { return 0xfdff; }
        }

        #endregion

        #region IFiscal Members

        public event CancelEventHandler LoopEvent
        {
            // Subscription is lock-free. The current delegate is read and a combined copy is
            // built, then CompareExchange installs it only if the field still holds the delegate
            // that was read. Otherwise the loop retries with the newer value, so concurrent
            // subscriptions are not lost.
            add
            {
                CancelEventHandler handler;
                CancelEventHandler current = this.loopEvent;
                do
                {
                    handler = current;
                    CancelEventHandler updated = (CancelEventHandler)Delegate.Combine(handler, value);
                    current = Interlocked.CompareExchange<CancelEventHandler>(ref this.loopEvent, updated, handler);
                }
                while (current != handler);
            }
            // Same retry loop using Delegate.Remove. Removing a handler that is not subscribed
            // leaves the invocation list unchanged.
            remove
            {
                CancelEventHandler handler;
                CancelEventHandler current = this.loopEvent;
                do
                {
                    handler = current;
                    CancelEventHandler updated = (CancelEventHandler)Delegate.Remove(handler, value);
                    current = Interlocked.CompareExchange<CancelEventHandler>(ref this.loopEvent, updated, handler);
                }
                while (current != handler);
            }
        }

        /// <summary>
        /// Invokes every LoopEvent handler with this device as sender. Handlers can report
        /// cancellation through the Cancel property of e.
        /// </summary>
        private void OnLoopEvent(CancelEventArgs e)
        {
            if (this.loopEvent != null)
            {
                this.loopEvent(this, e);
            }
        }

        #endregion

        #region IFiscal Members

        public decimal FaultLimit
        {
            get { return 5M; }
        }

        #endregion

        #region IFiscal Members

        public bool FinishAll
        {
            get { return false; }
        }

        #endregion

        #region IFiscal Members

        public bool FlagBacks
        {
            get { return true; }
        }

        #endregion

        #region IFiscal Members

        public bool FlagCancel
        {
            get { return false; }
        }

        #endregion

        #region IFiscal Members

        public bool FlagDetect
        {
            get { return true; }
        }

        #endregion

        #region IFiscal Members

        public bool FlagDuplicate
        {
            get { return false; }
        }

        #endregion

        #region IFiscal Members

        public bool FlagPaidFault
        {
            get { return true; }
        }

        #endregion

        #region IFiscal Members

        public int FlagPaidReprintDisplay
        {
            get { return 0x177; }
        }

        #endregion

        #region IFiscal Members

        public bool FlagSkipOff
        {
            get { return false; }
        }

        #endregion

        #region IFiscal Members

        public bool FlagTimeAdjust
        {
            get { return true; }
        }

        #endregion

        #region IFiscal Members

        public bool FlagTimeAdjustOne
        {
            get { return true; }
        }

        #endregion

        #region IFiscal Members

        public bool FlagZeroPrint
        {
            get { return true; }
        }

        #endregion

        #region IFiscal Members

        /// <summary>
        /// Bit 0x08 of the sixth status byte from the last accepted reply. After a command that
        /// cleared _Flags and then failed, this reads false.
        /// </summary>
        public bool Fiscalized
        {
            get { return ((this._Flags[5] & 8) != 0); }
        }

        #endregion

        #region IFiscal Members

        /// <summary>
        /// Bit 0x20 of the third status byte from the most recent exchange, so it is false after a
        /// failed exchange.
        /// </summary>
        public bool HasDocument
        {
            get { return ((this._Flags[2] & 0x20) != 0); }
        }

        #endregion

        #region IFiscal Members

        /// <summary>
        /// Bit 0x08 of the third status byte from the most recent exchange, so it is false after a
        /// failed exchange.
        /// </summary>
        public bool HasReceipt
        {
            get { return ((this._Flags[2] & 8) != 0); }
        }

        #endregion

        #region IFiscal Members

        public uint Line1
        {
            get { return 8; }
        }

        #endregion

        #region IFiscal Members

        public uint Line2
        {
            get { return 9; }
        }

        #endregion

        #region IFiscal Members

        public uint LinePtr
        {
            get { return 6; }
        }

        #endregion

        #region IFiscal Members

        public uint LineUser
        {
            get { return 7; }
        }

        #endregion

        #region IFiscal Members

        public bool PaidBorder
        {
            get { return false; }
        }

        #endregion

        #region IFiscal Members

        public int PaidHeader
        {
            get { return 8; }
        }

        #endregion

        #region IFiscal Members

        public bool PaidPartner
        {
            get { return false; }
        }

        #endregion

        #region IFiscal Members

        public bool RaiseLoop
        {
            get { return false; }
        }

        #endregion

        #region IFiscal Members

        public bool RaiseWait
        {
            get { return false; }
        }

        #endregion

        #region IFiscal Members

        /// <summary>
        /// True while a port handle is held. Start sets it only after the whole port setup
        /// succeeds, and Stop clears it.
        /// </summary>
        public bool Started
        {
            get { return (this._Port != IntPtr.Zero); }
        }

        #endregion

        #region IFiscal Members

        public bool StatusOnRecord
        {
            get { return false; }
        }

        #endregion

        #region IFiscal Members

        public int TariffLimit
        {
            get { return 9; }
        }

        #endregion

        #region IFiscal Members

        /// <summary>
        /// Returns the same internal User object each time, so changes made through it affect later
        /// SetOperatorName calls.
        /// </summary>
        public User User
        {
            get { return this._User; }
        }

        #endregion

        #region IFiscal Members

        public bool ChangeablePrice
        {
            get { return true; }
        }

        #endregion

        #region IFiscal Members

        public bool UseDiscount
        {
            get
            {
                return this.useDiscount;
            }
            set
            {
                this.useDiscount = value;
            }
        }

        #endregion

        #region IFiscal Members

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

        #endregion

        #region IFiscal Members

        public event CancelEventHandler WaitChanged
        {
            // Same compare-and-swap subscription loop as LoopEvent, applied to waitChanged.
            add
            {
                CancelEventHandler handler;
                CancelEventHandler current = this.waitChanged;
                do
                {
                    handler = current;
                    CancelEventHandler updated = (CancelEventHandler)Delegate.Combine(handler, value);
                    current = Interlocked.CompareExchange<CancelEventHandler>(ref this.waitChanged, updated, handler);
                }
                while (current != handler);
            }
            remove
            {
                CancelEventHandler handler;
                CancelEventHandler current = this.waitChanged;
                do
                {
                    handler = current;
                    CancelEventHandler updated = (CancelEventHandler)Delegate.Remove(handler, value);
                    current = Interlocked.CompareExchange<CancelEventHandler>(ref this.waitChanged, updated, handler);
                }
                while (current != handler);
            }
        }

        private void OnWaitChanged(CancelEventArgs e)
        {
            if (this.waitChanged != null)
            {
                this.waitChanged(this, e);
            }
        }

        #endregion

        #region IFiscal Members


        /// <summary>
        /// Cashback is allowed for every payment type except Card.
        /// </summary>
        public bool IsCashbackEnabled(PaymentType type)
        {
            if (type == PaymentType.Card)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region IFiscal Members

        public bool RoundTotalOnPayment
        {
            get { return false; }
        }

        #endregion
        #region IFiscal Members

        public bool NotCloseBillInstitutionOnFiscal
        {
            get { return false; }
        }

        #endregion

        #region IFisciPrinters Members

        public bool NoVoidItemOnFiscal
        {
            get { return false; }
        }

        #endregion
        
        #region IFiscal Members

        public bool SetTimeSynchronizeWithPOS
        {
            get { return false; }
        }

        #endregion

        #region IFiscal Members



        public bool FlagNonFiscalReceiptAllowed
        {
            get { return true; }
        }
        #endregion


        #region IFiscal Members

        private IList<string> additionalInfoNonFiscalTextList = new List<string>();
        public IList<string> AdditionalInfoNonFiscalTextList
        {
            get { return additionalInfoNonFiscalTextList; }
            // The setter replaces the list object itself, so code holding the previous list no
            // longer sees what this property returns.
            set { additionalInfoNonFiscalTextList = value; }
        }

        #endregion


        #region IFiscal Members


        public bool OnLineFiscalization
        {
            get { return false; }
        }
        #endregion

        public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            return null;
        }

        public Errors RegisterVoidReceiptItem(Back tradeItem)
        {
            return null;
        }

        #region IFiscal Members


        /// <summary>
        /// Reports the reorder type last chosen by Detects from the printer's serial number.
        /// </summary>
        public override DraftItemCollectionReorderType GetDraftItemCollectionReorderType
        {
            get
            {
                return getDraftItemCollectionReorderType;
            }
        }

        #endregion

        /// <summary>
        /// Prints a prepared sequence of raw commands inside a non-fiscal receipt. A null or empty
        /// list returns success without any exchange. Otherwise it opens the receipt, sends each
        /// entry's IdFirst command with its Content exactly as given (no Maps conversion, only
        /// Writer's size limit), and then closes the receipt. The first failure returns at once, so
        /// the close command is not sent after a failed entry.
        /// </summary>
        public Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters)
        {
            if (fiscalWriters == null) return null;
            if(fiscalWriters.Count == 0) return null;

            Errors errors;
            // OpenNonFiscalReceipt skips storing its receipt count when given null.
            if ((errors = this.OpenNonFiscalReceipt(null)) != null)
            {
                return errors;
            }

            foreach (FiscalWriterHelper fiscalWriter in fiscalWriters)
            {
                if (this._Port == IntPtr.Zero)
                {
                    return new Errors(0);
                }
                int index;
                for (index = 0; index < 6; index++)
                {
                    this._Flags[index] = 0;
                }
                if (!this.Writer(fiscalWriter.IdFirst, fiscalWriter.Content))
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
                    return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
                }
            }

            // Reached only after every entry succeeded. The close result becomes the method's
            // result.
            return this.CloseNonFiscalReceipt();
        }

        #region IFiscal Members


        public event OnMessageReceivedHandler OnMessageReceived
        {
            // Same compare-and-swap subscription loop as LoopEvent, so handlers added concurrently
            // are not lost. OpenFiscalReceipt and Status raise this event when the flag checker
            // returns a message.
            add
            {
                OnMessageReceivedHandler handler;
                OnMessageReceivedHandler current = this.messageReceived;
                do
                {
                    handler = current;
                    OnMessageReceivedHandler updated = (OnMessageReceivedHandler)Delegate.Combine(handler, value);
                    current = Interlocked.CompareExchange<OnMessageReceivedHandler>(ref this.messageReceived, updated, handler);
                }
                while (current != handler);
            }
            remove
            {
                OnMessageReceivedHandler handler;
                OnMessageReceivedHandler current = this.messageReceived;
                do
                {
                    handler = current;
                    OnMessageReceivedHandler updated = (OnMessageReceivedHandler)Delegate.Remove(handler, value);
                    current = Interlocked.CompareExchange<OnMessageReceivedHandler>(ref this.messageReceived, updated, handler);
                }
                while (current != handler);
            }
        }

        #endregion
    }
}

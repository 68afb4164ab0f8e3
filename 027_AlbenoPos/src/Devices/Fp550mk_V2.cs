/*
 * Drives a fiscal printer over a serial line with a framed request and reply protocol, and exposes
 * it through the IFiscal operations of the point of sale. Every operation that talks to the
 * printer first clears the six status bytes in _Flags. It then builds and sends a frame with
 * Writer, which calls Write and the communicator, checks with Reader that a reply arrived, and
 * unpacks the reply with Parser into _Parser, _Parse and _Flags. The reply's data characters are
 * split on commas and converted, and the status bits pick the error that is returned. Buffers, the
 * sequence byte and status bytes are shared instance fields, so commands must run one after
 * another. Start must connect before any command, and text bound for the printer passes through
 * Maps or Maps2 to fit single-byte characters.
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Commons.Binary;
    using Albeno.Commons.Communication;
    using Albeno.Pos;
    using Albeno.Pos.Configuration;
    using Albeno.Pos.SCO;
    using Albeno.Pos.UI;
    using Albeno.Pos.UI.Forms;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO.Ports;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Holds one outgoing frame in _Writer and one reply in _Reader at a time, and the sizes are
    /// tied together: 215 reply bytes minus the 17 framing bytes Parser strips leaves exactly the
    /// 198 data characters _Parser can hold.
    /// </summary>
    internal class Fp550mk_V2 : FiscalBase, IFiscal
    {
        /// <summary>
        /// Number of data characters Parser copied into _Parser from the last accepted reply;
        /// Parser sets it to 0 when a reply fails its frame checks, and callers read only this many
        /// characters.
        /// </summary>
        private uint _Parse;

        /// <summary>
        /// Count of reply bytes Parser treats as the frame, skipping 0x16 bytes and restarting at a
        /// 0x15 byte; the frame markers are located by offsets from this count.
        /// </summary>
        private UInt32 _Read;

        /// <summary>
        /// Item amounts and prices come from this calculator; CalculateItemAmount and
        /// CalculateItemPrice only forward to it.
        /// </summary>
        private readonly IItemAmountCalculator amountCalculator = new AppliedPriceItemAmountCalculator();
        
        private bool useDiscount;

        private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;
        
        /// <summary>
        /// The constructor places this event's handle, and the write event's below, into the
        /// matching OVERLAPPED structure.
        /// </summary>
        private AutoResetEvent _EventRead = new AutoResetEvent(false);

        private AutoResetEvent _EventWrite = new AutoResetEvent(false);

        /// <summary>
        /// Six status bytes copied from the last reply Parser accepted. Bit 0x20 of byte 0 marks a
        /// failed command, bit 0 of byte 2 picks which fiscal memory error is reported, and
        /// Fiscalized, HasDocument and HasReceipt read further bits.
        /// </summary>
        private byte[] _Flags = new byte[6];

        private Serials.OVERLAPPED _OverlappedRead = new Serials.OVERLAPPED();

        private Serials.OVERLAPPED _OverlappedWrite = new Serials.OVERLAPPED();

        /// <summary>
        /// Data characters of the last accepted reply, copied byte by byte from _Reader; only the
        /// first _Parse entries belong to that reply, later positions keep whatever an earlier
        /// reply left there.
        /// </summary>
        private char[] _Parser = new char[198];

        /// <summary>
        /// Reply buffer: replaced by the array the communicator returns, set to null when a timeout
        /// gave no reply, and rebuilt by Parser with the 0x16 bytes removed.
        /// </summary>
        private byte[] _Reader = new byte[215];

        /// <summary>
        /// Sequence byte put in each frame; Writer increments it before use and wraps from 127 to
        /// 32, so starting at 127 makes the first frame carry 32.
        /// </summary>
        private byte _Tag = 127;

        /// <summary>
        /// Operator whose Ptr and Password SetOperatorName sends; the User property returns this
        /// same object.
        /// </summary>
        private User _User = new User(4, String.Empty, "0000");

        /// <summary>
        /// Length of the frame Writer is building: content length plus 10 framing bytes.
        /// </summary>
        private UInt32 _Write;

        /// <summary>
        /// Outgoing frame; Writer allocates a new one for every command, and Parser compares its
        /// byte 3, the command id, with byte 3 of the reply.
        /// </summary>
        public byte[] _Writer = new byte[213];
        
        /// <summary>
        /// Serial link created by Start and dropped by Stop; Started is true only while it and its
        /// SerialPort are both non-null.
        /// </summary>
        private ICommunicator communicator;

        private readonly Int32 _ReadTimeout = 6000;

        private readonly Int32 _WriteTimeout = 6000;

        /// <summary>
        /// Timeout passed to the serial configuration in Start.
        /// </summary>
        private readonly Int32 _Timeout = 6000;

        /// <summary>
        /// Last byte of every frame: Writer writes it, Parser requires it as the last counted reply
        /// byte, and Start registers it as the communicator's message delimiter.
        /// </summary>
        private byte _Delimiter = 0x03;

        /// <summary>
        /// A 0x15 byte in a reply makes Parser restart its byte count at zero.
        /// </summary>
        private byte _DelimiterNAK = 0x15;

        /// <summary>
        /// 0x16 bytes are skipped when Parser counts and removed when it rebuilds _Reader, so they
        /// never shift the marker positions.
        /// </summary>
        private byte _DelimiterSYN = 0x16;

        /// <summary>
        /// Value returned by PaperWidth.
        /// </summary>
        private int paperwidth = 35;

        /// <summary>
        /// Extra text printed with a payment: RegisterPayment reads entries 0 and 2 only. Replaced
        /// through AdditionalInfoNonFiscalTextList, which accepts null.
        /// </summary>
        private IList<string> additionalInfoNonFiscalTextList = new List<string>();

        /// <summary>
        /// Only links the OVERLAPPED structures to their events; no port is opened until Start.
        /// </summary>
        public Fp550mk_V2()
        {
            _OverlappedRead.hEvent = _EventRead.Handle;
            _OverlappedWrite.hEvent = _EventWrite.Handle;
        }

        #region Reports

        /// <summary>
        /// Reads the nine tax group rates with command 97. It then sends command 69 with "1", the
        /// same id 0x45 and argument PrintZReport sends, and fills result with the report number,
        /// total and per-group amounts from that reply. Returns null on success, otherwise an
        /// Errors value for the first step that failed.
        /// </summary>
        public Errors PrintZReportLogged(ReportZResultFiscal result)
        {
            // Each command checks Started first, so nothing is sent before Start has connected.
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flega.
             */
            Int32 i;
            // Clearing the status bytes means a reply that fails Parser leaves them zero instead
            // of carrying the previous command's status into the checks and into Fiscalized,
            // HasDocument and HasReceipt.
            for (i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * Preuzimamo tekuce vreme.
             */
            DateTime date = DateTime.Now;
            // Time replaces date with the printer clock when its reply parses; otherwise date
            // keeps the PC time taken on the line before. The returned Errors value is dropped.
            Time(ref date);
            // One entry per tax group, created from the rate reply and later updated with amounts
            // from the report reply.
            ReportFiscalTaxRatesCollection reportFiscalTaxRatesCollection = new ReportFiscalTaxRatesCollection();
            string id = String.Empty;

            result.FiscalDateTime = date;
            /*
             * Inicijalizujemo flega.
             */
            for (int j = 0; j < 6; _Flags[j++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(97, id)) return new Errors(iErrors.ErrorTransmitting);
            // Reader fails only when the communicator gave no reply; Parser fails when the frame
            // markers or the echoed command id do not match the request.
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) == 0)
            {
                // Only the _Parse characters of the reply are split, and nine fields are
                // expected. Fewer fields throw an exception, and nothing catches it in this
                // method.
                String[] split = new String(_Parser, 0, (int)_Parse).Split(',');
                // Field 0 becomes group 1 and field 8 group 9; that group number is the key
                // UpdateValue and GetReportFiscalTaxRatesByPtr use further down.
                reportFiscalTaxRatesCollection.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(split[0]), 1));
                reportFiscalTaxRatesCollection.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(split[1]), 2));
                reportFiscalTaxRatesCollection.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(split[2]), 3));
                reportFiscalTaxRatesCollection.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(split[3]), 4));
                reportFiscalTaxRatesCollection.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(split[4]), 5));
                reportFiscalTaxRatesCollection.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(split[5]), 6));
                reportFiscalTaxRatesCollection.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(split[6]), 7));
                reportFiscalTaxRatesCollection.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(split[7]), 8));
                reportFiscalTaxRatesCollection.Add(new ReportFiscalTaxRates(0, Converter.Convert2Decimal(split[8]), 9));

            }
            else
            {
                // The error bit is set: bit 0 of status byte 2 selects
                // FiscalMemoryNotFRMOrCorrupted, otherwise FiscalMemoryProgramFlashError. The same
                // expression decides the error throughout this class.
                return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
            }
            /*
             * Inicijalizujemo flega.
             */
            for (int j = 0; j < 6; _Flags[j++] = 0) ;
            /*
             * Zatvaramo fiskalni izvestaj i azuriramo flege.
             */
            if (!Writer(69, "1"))
            {
                return new Errors(iErrors.ErrorTransmitting);
            }
            if (!Reader())
            {
                return new Errors(iErrors.ErrorReading);
            }
            if (!Parser())
            {
                return new Errors(iErrors.ErrorTransmitting);
            }
            // The report reply is read in order: field 0 report number, field 1 total, fields 2 to
            // 10 the amounts of groups 1 to 9.
            if ((_Flags[0] & 0x20) == 0)
            {
                /*
                 * Preuzimamo broj izvestaja i ukupan promet. 
                 */
                String[] split2 = new String(_Parser, 0, (int)_Parse).Split(',');
                result.ReportNumber = Converter.Convert2Int(split2[0]);
                // Amounts arrive as whole hundredths: a field "123456" becomes 1234.56.
                result.Total = Decimal.Divide(Converter.Convert2Long(split2[1]), 100.0m);
                // A reply with fewer than 11 fields throws inside this block. Groups updated
                // before the failure keep their new values, but every TotalTaxRate assignment is
                // skipped and the method still returns null. A bad report number or total above is
                // outside the try and propagates.
                try
                {
                    reportFiscalTaxRatesCollection.UpdateValue(1, Decimal.Divide(Converter.Convert2Long(split2[2]), 100.0m));
                    reportFiscalTaxRatesCollection.UpdateValue(2, Decimal.Divide(Converter.Convert2Long(split2[3]), 100.0m));
                    reportFiscalTaxRatesCollection.UpdateValue(3, Decimal.Divide(Converter.Convert2Long(split2[4]), 100.0m));
                    reportFiscalTaxRatesCollection.UpdateValue(4, Decimal.Divide(Converter.Convert2Long(split2[5]), 100.0m));
                    reportFiscalTaxRatesCollection.UpdateValue(5, Decimal.Divide(Converter.Convert2Long(split2[6]), 100.0m));
                    reportFiscalTaxRatesCollection.UpdateValue(6, Decimal.Divide(Converter.Convert2Long(split2[7]), 100.0m));
                    reportFiscalTaxRatesCollection.UpdateValue(7, Decimal.Divide(Converter.Convert2Long(split2[8]), 100.0m));
                    reportFiscalTaxRatesCollection.UpdateValue(8, Decimal.Divide(Converter.Convert2Long(split2[9]), 100.0m));
                    reportFiscalTaxRatesCollection.UpdateValue(9, Decimal.Divide(Converter.Convert2Long(split2[10]), 100.0m));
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
                // Null means the report was read.
                return null;
            }
            // Reached when the report command's own error bit is set.
            return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
        }

        /// <summary>
        /// Asks with command 68 how much report space is left and stores field 0 of the reply in
        /// ReportsFreeSpace; returns null on success and the fiscal memory error when the error bit
        /// is set.
        /// </summary>
        public Errors RemainingZReport(ReportZResultFiscal result)
        {
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flega.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(68, String.Empty)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) == 0)
            {
                /*
                 * Izvlacim preostali prostor za izvestaje.
                 */
                String[] split = new String(_Parser, 0, (int)_Parse).Split(',');
                result.ReportsFreeSpace = Converter.Convert2Int(split[0]);
                return null;
            }
            /*
             * Provera gresaka.
             */
            return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
        }

        #endregion Reports

        #region Common

        /// <summary>
        /// Converts printer characters to Unicode. Printable ASCII 0x20 to 0x7E passes unchanged,
        /// and 0xC0 to 0xD8 and 0xE0 to 0xE8 move up by 0x350, so 0xC0 becomes 0x0410 and 0xE8
        /// becomes 0x0438. The switch handles single codes, and everything else, control characters
        /// included, becomes '?'. Null or empty input gives an empty string.
        /// </summary>
        protected String Maps(String buffer)
        {
            String output = String.Empty;

            if (buffer != null)
                if (buffer.Length > 0)
                {
                    Int32 c = 0;
                    foreach (Char ch in buffer)
                    {
                        c = ch;
                        if (c >= 0x0020 && c < 0x007F)
                            output += ch;
                        else if ((c >= 0x00C0 && c < 0x00D9) || (c >= 0x00E0 && c < 0x00E9))
                            output += (Char)(c + 0x0350);
                        else
                            switch (c)
                            {
                                case 0x00DC:
                                    output += '\u0106'; /* Ć*/
                                    break;
                                case 0x00FC:
                                    output += '\u0107'; /* ć*/
                                    break;
                                case 0x00DA:
                                    output += '\u0110'; /* Đ*/
                                    break;
                                case 0x00FA:
                                    output += '\u0111'; /* đ*/
                                    break;
                                case 0x00DD:
                                    output += '\u010C'; /* Č*/
                                    break;
                                case 0x00FD:
                                    output += '\u010D'; /* č*/
                                    break;
                                case 0x00DE:
                                    output += '\u0160'; /* Š*/
                                    break;
                                case 0x00FE:
                                    output += '\u0161'; /* š*/
                                    break;
                                case 0x00DB:
                                    output += '\u017D'; /* Ž*/
                                    break;
                                case 0x00FB:
                                    output += '\u017E'; /* ž*/
                                    break;
                                case 0x0080:
                                    output += '\u0402'; /* Ђ*/
                                    break;
                                case 0x00A3:
                                    output += '\u0408'; /* Ј*/
                                    break;
                                case 0x008A:
                                    output += '\u0409'; /* Љ*/
                                    break;
                                case 0x008C:
                                    output += '\u040A'; /* Њ*/
                                    break;
                                case 0x008E:
                                    output += '\u040B'; /* Ћ*/
                                    break;
                                case 0x008F:
                                    output += '\u040F'; /* Џ*/
                                    break;
                                case 0x0081:
                                    output += '\u0403'; /* Ѓ*/
                                    break;
                                case 0x008D:
                                    output += '\u040C'; /* Ќ*/
                                    break;
                                case 0x00BD:
                                    output += '\u0405'; /* Ѕ*/
                                    break;
                                case 0x0090:
                                    output += '\u0452'; /* ђ*/
                                    break;
                                case 0x00BC:
                                    output += '\u0458'; /* ј*/
                                    break;
                                case 0x009A:
                                    output += '\u0459'; /* љ*/
                                    break;
                                case 0x009C:
                                    output += '\u045A'; /* њ*/
                                    break;
                                case 0x009E:
                                    output += '\u045B'; /* ћ*/
                                    break;
                                case 0x009F:
                                    output += '\u045F'; /* џ*/
                                    break;
                                default:
                                    output += '?';
                                    break;
                            }
                    }
                }

            return output;
        }
        /// <summary>
        /// Reverse of Maps(String): Unicode to printer characters. 0x0410 to 0x0428 and 0x0430 to
        /// 0x0448 move down by 0x350, so 0x0410 becomes 0xC0. Printable ASCII stays, the switch
        /// maps single letters, and the rest become '?'. A positive length truncates, so length 20
        /// on a 25-character name keeps the first 20; zero or less keeps everything. Null gives an
        /// empty string.
        /// </summary>
        protected String Maps(String buffer, int length, bool point)
        {
            String output = String.Empty;

            if (buffer != null)
            {
                // With point set, commas become dots, so the result holds no commas; that matters
                // where content is comma-separated, as in SetOperatorName. The swap never changes
                // the length.
                if (point) { buffer = buffer.Replace(",", "."); }
                if (buffer.Length>0)
                {
                    Int32 c = 0;
                    foreach (Char ch in buffer)
                    {
                        c = ch;
                        if (c >= 0x0020 && c < 0x007F)
                            output += ch;
                        else if ((c >= 0x0410 && c < 0x0429) || (c >= 0x0430 && c < 0x0449))
                            output += (char)(c - 0x0350);
                        else
                            switch (c)
                            {
                                case 0x0106:
                                    output += '\u00DC'; /* Ć*/
                                    break;
                                case 0x0107:
                                    output += '\u00FC'; /* ć*/
                                    break;
                                case 0x0110:
                                    output += '\u00DA'; /* Đ*/
                                    break;
                                case 0x0111:
                                    output += '\u00FA'; /* đ*/
                                    break;
                                case 0x010C:
                                    output += '\u00DD'; /* Č*/
                                    break;
                                case 0x010D:
                                    output += '\u00FD'; /* č*/
                                    break;
                                case 0x0160:
                                    output += '\u00DE'; /* Š*/
                                    break;
                                case 0x0161:
                                    output += '\u00FE'; /* š*/
                                    break;
                                case 0x017D:
                                    output += '\u00DB'; /* Ž*/
                                    break;
                                case 0x017E:
                                    output += '\u00FB'; /* ž*/
                                    break;
                                case 0x0402:
                                    output += '\u0080'; /* Ђ*/
                                    break;
                                case 0x0408:
                                    output += '\u00A3'; /* Ј*/
                                    break;
                                case 0x0409:
                                    output += '\u008A'; /* Љ*/
                                    break;
                                case 0x040A:
                                    output += '\u008C'; /* Њ*/
                                    break;
                                case 0x040B:
                                    output += '\u008E'; /* Ћ*/
                                    break;
                                case 0x040F:
                                    output += '\u008F'; /* Џ*/
                                    break;
                                case 0x0403:
                                    output += '\u0081'; /* Ѓ*/
                                    break;
                                case 0x040C:
                                    output += '\u008D'; /* Ќ*/
                                    break;
                                case 0x0405:
                                    output += '\u00BD'; /* Ѕ*/
                                    break;
                                case 0x0452:
                                    output += '\u0090'; /* ђ*/
                                    break;
                                case 0x0458:
                                    output += '\u00BC'; /* ј*/
                                    break;
                                case 0x0459:
                                    output += '\u009A'; /* љ*/
                                    break;
                                case 0x045A:
                                    output += '\u009C'; /* њ*/
                                    break;
                                case 0x045B:
                                    output += '\u009E'; /* ћ*/
                                    break;
                                case 0x045F:
                                    output += '\u009F'; /* џ*/
                                    break;
                                default:
                                    output += '?';
                                    break;
                            }
                    }
                        // Each input character yields exactly one output character, so cutting the
                        // mapped text at length equals cutting the input at length.
                        if ((length > 0) && (output.Length > length)) output = output.Substring(0, length);
                    
                }
            }
            return output;
        }

        /// <summary>
        /// Same mapping as Maps(buffer, length, false), except the Latin letters with diacritics in
        /// the switch become plain ASCII letters: 0x0106 becomes 'C' and 0x017E becomes 'z'. Commas
        /// are kept. Display calls it with a 40-character limit.
        /// </summary>
        protected String Maps2(String buffer, int length)
        {
            String output = String.Empty;

            if (buffer != null)
                if (buffer.Length > 0)
                {
                    Int32 c = 0;
                    foreach (Char ch in buffer)
                    {
                        c = ch;
                        if (c>=0x0020 && c<0x007F)
                            output += ch;
                        else if ((c >= 0x0410 && c < 0x0429) || (c >= 0x0430 && c < 0x0449))
                            output += (Char)(c - 0x0350);
                        else
                            switch (c)
                            {
                                case 0x0106:
                                    output += '\x43'; /* Ć*/
                                    break;
                                case 0x0107:
                                    output += '\x63'; /* ć*/
                                    break;
                                case 0x0110:
                                    output += '\x44'; /* Đ*/
                                    break;
                                case 0x0111:
                                    output += '\x64'; /* đ*/
                                    break;
                                case 0x010C:
                                    output += '\x43'; /* Č*/
                                    break;
                                case 0x010D:
                                    output += '\x63'; /* č*/
                                    break;
                                case 0x0160:
                                    output += '\x53'; /* Š*/
                                    break;
                                case 0x0161:
                                    output += '\x73'; /* š*/
                                    break;
                                case 0x017D:
                                    output += '\x5A'; /* Ž*/
                                    break;
                                case 0x017E:
                                    output += '\x7A'; /* ž*/
                                    break;
                                case 0x0402:
                                    output += '\u0080'; /* Ђ*/
                                    break;
                                case 0x0408:
                                    output += '\u00A3'; /* Ј*/
                                    break;
                                case 0x0409:
                                    output += '\u008A'; /* Љ*/
                                    break;
                                case 0x040A:
                                    output += '\u008C'; /* Њ*/
                                    break;
                                case 0x040B:
                                    output += '\u008E'; /* Ћ*/
                                    break;
                                case 0x040F:
                                    output += '\u008F'; /* Џ*/
                                    break;
                                case 0x0403:
                                    output += '\u0081'; /* Ѓ*/
                                    break;
                                case 0x040C:
                                    output += '\u008D'; /* Ќ*/
                                    break;
                                case 0x0405:
                                    output += '\u00BD'; /* Ѕ*/
                                    break;
                                case 0x0452:
                                    output += '\u0090'; /* ђ*/
                                    break;
                                case 0x0458:
                                    output += '\u00BC'; /* ј*/
                                    break;
                                case 0x0459:
                                    output += '\u009A'; /* љ*/
                                    break;
                                case 0x045A:
                                    output += '\u009C'; /* њ*/
                                    break;
                                case 0x045B:
                                    output += '\u009E'; /* ћ*/
                                    break;
                                case 0x045F:
                                    output += '\u009F'; /* џ*/
                                    break;
                                default:
                                    output += '?';
                                    break;
                            }
                    }
                    if ((length > 0) && (output.Length > length)) output = output.Substring(0, length);
                }
            return output;
        }

        /// <summary>
        /// Checks the reply in _Reader and unpacks it. The expected frame is 0x01, length,
        /// sequence, command id, n data bytes, 0x04, six status bytes, 0x05, four check bytes and
        /// 0x03, n + 17 bytes in all. On success it sets _Flags, _Parser and _Parse and returns
        /// true. On failure _Parse is 0 and _Flags and _Parser keep their old content.
        /// </summary>
        protected Boolean Parser()
        {
            _Read = 0;

            if (_Read < 215)
            {
                // Every byte except 0x16 counts, and a 0x15 byte sets the count back to zero, so
                // _Read is the length of the frame the checks below assume.
                foreach (Byte b in _Reader)
                {
                    if (b == _Delimiter)
                        _Read++;
                    else if (b == _DelimiterNAK)
                        _Read = 0;
                    else if (b != _DelimiterSYN)
                        _Read++;
                }
            }

            // The reply is rebuilt without 0x16 bytes, so indexes computed from _Read line up with
            // the bytes that were counted.
            Byte[] temporary = new Byte[215];
            Int32 i = 0;

            foreach (Byte b in _Reader)
                if (b != _DelimiterSYN)
                    temporary[i++] = b;

            _Reader = temporary;
            _Parse = 0;

            // Requires at least 17 counted bytes, start byte 0x01, the request's command id echoed
            // at index 3, and the 0x04, 0x05 and 0x03 markers at their offsets from the end. With
            // 23 bytes, n is 6: data sits at 4 to 9, 0x04 at 10, status at 11 to 16, 0x05 at 17
            // and 0x03 at 22.
            if (_Read > 16 && _Reader[0] == 0x01 && _Reader[3] == _Writer[3] && _Reader[_Read - 13] == 0x04 && _Reader[_Read - 6] == 0x05 && _Reader[_Read - 1] == 0x03)
            {
                // The status bytes sit between the 0x04 and 0x05 markers.
                Array.Copy(_Reader, _Read - 12, _Flags, 0, 6);
                _Parse = _Read - 17;

                // A frame with no data leaves _Parser untouched, and _Parse stays 0.
                if (_Parse > 0)
                    Array.Copy(_Reader, 4, _Parser, 0, _Parse);
                if (Logger.Log.IsDebugEnabled)
                    Logger.Log.DebugFormat("Printer flags: {0}", ByteArrayHexFormatter.Format(_Flags));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends _Writer and stores the reply in _Reader. When the communicator returns null,
        /// _Reader stays null and Reader reports the missing reply.
        /// </summary>
        protected Boolean Write()
        {
            // Replaced at once by the communicator's reply; a CommunicationTimeout sets it to null
            // so that Reader reports ErrorReading.
            _Reader = new Byte[215];

            bool retry = false;
            do
            {
                try
                {
                    // Exceptions other than CommunicationTimeout propagate to the caller of
                    // Writer.
                    _Reader = communicator.Send(_Writer);
                }
                catch (CommunicationTimeout)
                {
                    _Reader = null;
                }

                if (_Reader == null)
                    retry = false;
                else
                    retry = false;
            }
            while (retry);

            // Always true here; a missing reply is detected afterwards by Reader.
            return true;
        }

        /// <summary>
        /// Builds a request frame for command id with the given content and sends it. The layout is
        /// 0x01, length byte, sequence, id, content bytes, 0x05, four check characters and 0x03,
        /// content length + 10 bytes. Content of 204 characters or more makes _Write reach 214, so
        /// false comes back without sending, and callers report ErrorTransmitting.
        /// </summary>
        protected Boolean Writer(Byte id, String content)
        {
            _Writer = new Byte[213];

            // Content must not be null; every caller in this class passes at least String.Empty.
            char[] ch = content.ToCharArray();
            _Write = (UInt32)(0x0A + ch.Length);

            if (_Write < 214)
            {
                /*
                 * Tag se palji u opsegu od 32 do 127.
                 */
                if (++_Tag > 127)
                    _Tag = 32;

                // The length byte is content length + 4 + 0x20: for content "1", _Write is 11 and
                // the byte is 37 (0x25).
                Byte b = (Byte)(_Write - 0x06 + 0x20);
                // The check sum starts from the length, sequence and id bytes plus the 0x05 end
                // marker; the loop below adds each content byte.
                UInt32 x = b + (UInt32)_Tag + id + 0x05;

                _Writer[0] = 0x01; /* PREAMBULA */
                _Writer[1] = b; /* DUZINA PODATAKA */
                _Writer[2] = _Tag; /* TAG */
                _Writer[3] = id; /* IDENTIFIKATOR */

                /*
                 * PODACI
                 */
                for (Int32 i = 0; i < ch.Length; i++)
                {
                    // The cast keeps only the low 8 bits of each character. Maps and Maps2 output
                    // only characters up to 0xFF, so text passed through them survives unchanged.
                    b = (Byte)ch[i];
                    _Writer[i + 4] = b;
                    x += b;
                }

                // With n content bytes this is index n + 4, directly after the content.
                _Writer[_Write - 0x06] = 0x05; /* KRAJ PODATAKA */

                /*
                 * CRC16
                 */
                char[] crc16 = (x.ToString("X4")).ToCharArray();
                for (Int32 i = 0; i < 4; i++)
                {
                    char c = crc16[i];
                    b = (Byte)c;
                    // Letters A to F drop by 7, so each digit is written as 0x30 plus its value: a
                    // sum of 0x01A3 goes out as 0x30, 0x31, 0x3A, 0x33.
                    if (Char.IsLetter(c))
                        b -= 7;
                    _Writer[_Write - 5 + i] = b;
                }

                // End byte 0x03, the same delimiter Start registers with the communicator.
                _Writer[_Write - 1] = 0x03;

                return Write();
            }
            return false;
            
        }

        /// <summary>
        /// Reports whether the last Write received a reply. When none came, it puts an empty
        /// 215-byte buffer back, so later code that touches _Reader does not meet null.
        /// </summary>
        protected Boolean Reader()
        {
            if (_Reader == null)
            {
                _Reader = new Byte[215];

                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns a tax group character back into its group number 1 to 9; any other character gives
        /// 0. It inverts Tariffs(Byte), so Tariffs(Tariffs((Byte)5)) returns 5.
        /// </summary>
        protected Byte Tariffs(char tariff)
        {
            switch ((Int32)tariff)
            {
                case 0xC0:
                    return 1;
                case 0xC1:
                    return 2;
                case 0xC2:
                    return 3;
                case 0xC3:
                    return 4;
                case 0xC5:
                    return 5;
                case 0xC6:
                    return 6;
                case 0xC8:
                    return 7;
                case 0xA3:
                    return 8;
                case 0xCA:
                    return 9;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Gives the tax group character placed after the fiscal label in item lines for groups 1
        /// to 9; any other number gives '\0', which Writer sends as a zero byte.
        /// </summary>
        protected Char Tariffs(Byte tariff)
        {
            switch (tariff)
            {
                case 0x01:
                    return '\u00C0';
                case 0x02:
                    return '\u00C1';
                case 0x03:
                    return '\u00C2';
                case 0x04:
                    return '\u00C3';
                case 0x05:
                    return '\u00C5';
                case 0x06:
                    return '\u00C6';
                case 0x07:
                    return '\u00C8';
                case 0x08:
                    return '\u00A3';
                case 0x09:
                    return '\u00CA';
                default:
                    return '\x0000';
            }
        }
    
        #endregion Common

        #region Input/Output

        public string ReceiptNoLabeler()
        {
            return "";
        }

        /// <summary>
        /// Cancelling is always refused with ErrorExplyciteNotImplemented; FlagCancel reports
        /// false.
        /// </summary>
        public Errors Cancel()
        {
            return new Errors(INCorrectImplementations.ErrorExplyciteNotImplemented);
        }

        /// <summary>
        /// Identifies the printer in two steps: command 99 yields the owner text, then command 90
        /// the version and serial number. Returns null only when Fiscals.Version accepts the
        /// version against 1.01 and "MK". Otherwise it returns
        /// FiscalPrinterSoftwareVersionNotCompatible, or ErrorTransmitting when a field is missing
        /// or too short.
        /// </summary>
        public Errors Detects(Detects detects)
        {
            if (!Started || detects == null) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(99, String.Empty)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if (_Parse > 9)
            {
                // Only the first ten characters are kept, converted from printer characters by
                // Maps.
                detects.Owner = Maps(new String(_Parser, 0, 10));
                /*
                 * Inicijalizujemo flege.
                 */
                for (int i = 0; i < 6; _Flags[i++] = 0) ;
                /*
                 * Pozivamo funkciju za verziju programa.
                 */
                if (!Writer(90, String.Empty)) return new Errors(iErrors.ErrorTransmitting);
                if (!Reader()) return new Errors(iErrors.ErrorReading);
                if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
                if (_Parse > 0)
                {
                    try
                    {
                        String id = new String(_Parser, 0, (int)_Parse);
                        String[] split = id.Split(',');
                        // Field 1 must have at least six characters; Substring throws otherwise
                        // and the catch turns that into ErrorTransmitting.
                        detects.Version = split[1].Substring(0, 6);
                        /*
                         * Serijski broj stampaca.
                         */
                        detects.Serial = Maps(split[5]);
                        return (Fiscals.Version(detects.Version, 1.01m, "MK")) ? null : new Errors(iErrors.FiscalPrinterSoftwareVersionNotCompatible);
                    }
                    catch
                    {

                    }

                    return new Errors(iErrors.ErrorTransmitting);
                }
            }

            return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
        }

        #region CASH_RECEIVE
        /// <summary>
        /// Sends command 70 with amount as content, or with no content when amount is 0. Fields 1
        /// to 3 of the reply, in hundredths, become Status, In and Out, so "150000" gives 1500. The
        /// status bytes are not checked. A reply with fewer than four fields or a non-numeric field
        /// gives ErrorTransmitting.
        /// </summary>
        public Errors Deposit(Albeno.Pos.Devices.Deposit deposit, decimal amount)
        {
            if (!Started || deposit == null) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(70, amount == 0 ? String.Empty : amount.ToString(Albeno.Pos.Formats.Digits.Neutral))) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);

            try
            {
                String id = new String(_Parser, 0, (int)_Parse);
                String[] split = id.Split(',');
                /*
                 * Ukupno u kasi.
                 */
                deposit.Status = Decimal.Divide(Decimal.Parse(split[1], Albeno.Pos.Formats.Digits.Neutral), 100.0m);
                /*
                 * Ukupno ulaz.
                 */
                deposit.In = Decimal.Divide(Decimal.Parse(split[2], Albeno.Pos.Formats.Digits.Neutral), 100.0m);
                /*
                 * Ukupno izlaz.
                 */
                deposit.Out = Decimal.Divide(Decimal.Parse(split[3], Albeno.Pos.Formats.Digits.Neutral), 100.0m);
                return null;
            }
            catch
            {

            }

            return new Errors(iErrors.ErrorTransmitting);
        }
        #endregion

        #region Displays
        /// <summary>
        /// Clears the display with command 33, then shows buffer with command 100 after Maps2 cuts
        /// it to 40 characters. Only the second reply's status bytes are checked.
        /// </summary>
        public Errors Display(String buffer)
        {
            if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Displaying text {0}", buffer);

            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            Logger.Log.Debug("Clearing display.");

            if (!Writer(33, String.Empty)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            Logger.Log.Debug("Showing text.");

            // A null buffer maps to an empty string, so command 100 then goes out with no content.
            if (!Writer(100, Maps2(buffer, 40))) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
            
            return null;
        }
        #endregion

        #region Non fiscal
        /// <summary>
        /// Sends command 45. Any reply Parser accepts counts as success; the status bytes are not
        /// checked.
        /// </summary>
        public Errors CutPaper()
        {
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(45, String.Empty)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);

            return null;
        }

        /// <summary>
        /// Sends nothing and returns null, as do the three non-fiscal methods that follow.
        /// </summary>
        public Errors CloseNonFiscalReceipt()
        {
            return null;
        }

        public Errors PrintNonFiscalText(String buffer)
        {
            return null;
        }

        public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
        {
            return null;
        }

        public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, System.Collections.Specialized.StringCollection buffer)
        {
            return null;
        }

        #endregion Non fiscal

        /// <summary>
        /// Sends command 106 and fails only on transport errors or the status error bit.
        /// </summary>
        public Errors Drawer()
        {
            Logger.Log.Info("Opening drawer.");

            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(106, String.Empty)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);

            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);

            return null;
        }

        /// <summary>
        /// Returns null without sending anything, as does Finish.
        /// </summary>
        public Errors Duplicate()
        {
            return null;
        }

        public Errors Finish(ArrayList finish)
        {
            return null;
        }

        #region CHANGE_ITEM
        public Errors Header(uint header, String buffer)
        {
            if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Setting header/footer line {0} to {1}", header, buffer);

            if (!Started || header > 9) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);

            for (int i = 0; i < 6; _Flags[i++] = 0) ;

            // Point is false here, so commas in the line are kept.
            if (!Writer(0x2B, header + (buffer == null ? String.Empty : Maps(buffer, 30, false)))) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
            
            return null;
        }
        #endregion

        #region TOTAL
        /// <summary>
        /// Sends command 0x35 with no content; RegisterPayment uses the same id with a payment line
        /// as content.
        /// </summary>
        public Errors RegisterCashPaymentTotal()
        {
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(0x35, string.Empty)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
            return null;
        }
        #endregion

        #region ITEM
        /// <summary>
        /// Removing an item from an open fiscal receipt is always refused.
        /// </summary>
        public Errors DeleteReceiptItem(bool last)
        {
            return new Errors(INCorrectImplementations.ChangingItemOnFiscalNotPossible);
        }
        #endregion

        #region CLOSE_RECEIPT
        /// <summary>
        /// Ends the receipt with command 0x38 (0x56 for a void receipt) and reads the receipt
        /// counters.
        /// </summary>
        public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
        {
            Logger.Log.Info(opens.VoidReceipt ? "Closing fiscal receipt [void]." : "Closing fiscal receipt.");

            if (!Started || opens == null) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer((opens.VoidReceipt ? (Byte)0x56 : (Byte)0x38), String.Empty)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0)
                return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
            /*
             * Upisujemo u racun broj racuna.
             */
            opens.All = ((_Parser[0] - 0x30) * 1000) + ((_Parser[1] - 0x30) * 100) + ((_Parser[2] - 0x30) * 10) + (_Parser[3] - 0x30);
            // Together with the line above, this reads two four-digit counters from fixed
            // positions: characters 0 to 3 give All, 5 to 8 give Receipt, and position 4 is
            // skipped as a separator. A reply "0012,0345" gives All 12 and Receipt 345. Positions
            // at or past _Parse hold characters from an earlier reply.
            opens.Receipt = ((_Parser[5] - 0x30) * 1000) + ((_Parser[6] - 0x30) * 100) + ((_Parser[7] - 0x30) * 10) + (_Parser[8] - 0x30);

            return null;
        }
        #endregion

        #region OPEN_RECEIPT
        /// <summary>
        /// Opens a sale receipt with command 0x30, sending operator number, password and "1"
        /// separated by commas, and stores the two receipt counters from the reply. Void receipts
        /// return null at once; OpenVoidFiscalReceipt opens those.
        /// </summary>
        public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            if (statistics.VoidReceipt) return null;

            Logger.Log.Info(statistics.VoidReceipt ? "Opening fiscal receipt [void]." : "Opening fiscal receipt.");

            if (!Started || statistics == null || user == null || user.Password == null) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(statistics.VoidReceipt ? (Byte)0x55 : (Byte)0x30, user.Ptr + "," + user.Password + ",1")) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0)
                return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
            /*
             * Upisujem u racun broj racuna.
             */
            statistics.All = ((_Parser[0] - 0x30) * 1000) + ((_Parser[1] - 0x30) * 100) + ((_Parser[2] - 0x30) * 10) + (_Parser[3] - 0x30);
            // Same fixed-position counter layout as in CloseFiscalReceipt.
            statistics.Receipt = ((_Parser[5] - 0x30) * 1000) + ((_Parser[6] - 0x30) * 100) + ((_Parser[7] - 0x30) * 10) + (_Parser[8] - 0x30);

            return null;
        }
        #endregion

        #region PAYMENTS
        /// <summary>
        /// Sends a payment with command 0x35: optional text lines, a tab, the payment type
        /// character, a sign and the amount. Zero or negative amounts are refused before anything
        /// is sent, with ConnectionNotSetupOrDisconnected. The status error bit gives the usual
        /// fiscal memory error.
        /// </summary>
        public Errors RegisterPayment(Payment payment, decimal amount)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Registering payment {0}, amount = {1}", payment.Fiscal, amount);

            if (!Started || amount <= 0) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i] = 0, i++) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            string dis = "";
            char s = '\n';
            string dis2 = "";
            char s2 = '\t';
            // The cast gives the character whose code equals PaymentType's underlying value, after
            // Cheque has been turned into Credit.
            char pam = (char)LocalModelConverter(payment.Fiscal);
            /*
             * Provera predznaka plana
             */
            string pred_p = (amount >= 0) ? "+" : "-";

            string i_cas = amount.ToString(Albeno.Pos.Formats.Digits.Neutral);
            string temp;
            // With additional text present, entries 0 and 2 are used, entry 2 only when the list
            // has it. Each is cut to 30 characters with commas turned into dots.
            if (additionalInfoNonFiscalTextList != null && additionalInfoNonFiscalTextList.Count > 0)
            {               
                temp = additionalInfoNonFiscalTextList[0];
                dis = Maps(temp, 30, true);
                temp = additionalInfoNonFiscalTextList.Count > 2 ? additionalInfoNonFiscalTextList[2] : null;
                dis2 =Maps(temp, 30, true);
            }
            // Layout: first text, then a newline and the second text only when that is non-empty,
            // then tab, type character, sign and amount. With no additional text the content
            // starts directly with the tab.
            string buffer = string.Format(dis + (dis2 == string.Empty ? "" : s + dis2) + s2 + pam + pred_p + i_cas);
                        
            if (!Writer(0x35, buffer)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0)
                return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);

            return null;
        }

        /// <summary>
        /// Cheque payments are sent as Credit; every other type is sent unchanged.
        /// </summary>
        private PaymentType LocalModelConverter(PaymentType input)
        {
            if (input == PaymentType.Cheque) return PaymentType.Credit;
            return input;
        }
        #endregion

        #region ITEM
        
        /// <summary>
        /// Sells one unit of tradeItem at tradeItem.Price with command 0x34. The item line is
        /// IdItem, a newline, the trimmed name mapped to 20 characters with commas as dots, a tab,
        /// ItemTagFiscal, the tax group character, '+', the price and "*1".
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
        {
            if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Registering receipt item PLU = {0}, price = {1}", tradeItem.Ptr, tradeItem.Price);

            string d = "+";
            // Quantity is always 1 in this overload.
            decimal k = 1;

            if (!Started || tradeItem == null) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i] = 0, i++) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            String name = tradeItem.IdItem + '\n' + Maps(tradeItem.Name.TrimEnd(), 20, true);
            char tab = '\t';
            String label = tradeItem.ItemTagFiscal;
            // Tariff numbers outside 1 to 9 give '\0' from Tariffs(Byte).
            char porez = Tariffs(tradeItem.Tariff);
            String iz = tradeItem.Price.ToString(Albeno.Pos.Formats.Digits.Neutral);
            String kol = "*" + k.ToString(Albeno.Pos.Formats.Digits.Neutral);

            String buffer = string.Format(name + tab + label + porez + d + iz + kol);

            if (!Writer(0x34, buffer)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);

            return null;
        }

        /// <summary>
        /// Builds the same item line as the three-argument overload, with quantity in place of 1.
        /// The name is not trimmed here, so trailing spaces count against its 20 characters.
        /// Negative quantities return null without sending anything.
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
        {
            if (quantity < 0) return null;

            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Registering receipt item PLU = {0}, price = {1}", tradeItem.Ptr, tradeItem.Price);

            TradeItem itemFromDevice = new TradeItem();
            this.GetTradeItem(itemFromDevice, tradeItem.Ptr);
            Logger.Log.DebugFormat("Trade item has been checked with the printer successfully. Proceeding with registering receipt item.");
            
            string d = "+";

            if (!Started || tradeItem == null) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i] = 0, i++) ;
            /*
             * -----------------------------------------------------------------------------------------
             */

            String name = tradeItem.IdItem+ '\n' + Maps(tradeItem.Name, 20, true);
            char tab = '\t';
            String label = tradeItem.ItemTagFiscal;
            char porez = Tariffs(tradeItem.Tariff);
            String iz = tradeItem.Price.ToString(Albeno.Pos.Formats.Digits.Neutral);
            String kol = "*" + quantity.ToString(Albeno.Pos.Formats.Digits.Neutral);

            String buffer = string.Format(name + tab + label + porez + d + iz + kol);

            if (!Writer(0x34, buffer)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);

            return null;
        }
        #endregion

        /// <summary>
        /// Queries with command 0x4C and "T". The reply fields are an open flag, where '1' means
        /// open, the record count, the amount in hundredths and, when present, the tender in
        /// hundredths, which is 0 otherwise. An empty reply gives the fiscal memory error and a
        /// malformed one ErrorTransmitting. The status bytes are not checked.
        /// </summary>
        public Errors GetFiscalTransactionState(FiscalTransactionState state)
        {
            Logger.Log.Info("Getting fiscal transaction state.");

            if (!Started || state == null) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(0x4C, "T")) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if (_Parse > 0)
            {
                try
                {
                    String id = new String(_Parser, 0, (int)_Parse);
                    String[] split = id.Split(',');
                    // An empty field 0 makes the index throw, and the catch returns
                    // ErrorTransmitting.
                    state.Open = (split[0][0] == '1');
                    state.Records = int.Parse(split[1]);
                    state.Amount = Decimal.Divide(Decimal.Parse(split[2], Albeno.Pos.Formats.Digits.Neutral), 100.0m);

                    state.Tender = (split.Length > 3) ? Decimal.Divide(Decimal.Parse(split[3], Albeno.Pos.Formats.Digits.Neutral), 100.0m) : 0;
                    return null;
                }
                catch
                {

                }
                return new Errors(iErrors.ErrorTransmitting);
            }
            return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
        }

        /// <summary>
        /// Sends nothing and returns null, as do DeleteTradeItemAll, GetTradeItem, the three
        /// SetTradeItem overloads and UpdateTradeItem.
        /// </summary>
        public Errors DeleteTradeItem(Int32 ptr)
        {
            return null;
        }

        public Errors DeleteTradeItemAll()
        {
            return null;
        }

        public Errors GetTradeItem(TradeItem tradeItem, Int32 ptr)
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

        public Errors SetTradeItem(ref List<Object> records, Byte id, String content)
        {
            return null;
        }

        /// <summary>
        /// Compares tradeItem with what GetTradeItem reads back. A different tariff is passed out
        /// through the ref argument, which stays unchanged when they match. An equal price ends
        /// with null and a different one goes to UpdateTradeItem. ItemNotProgramed leads to
        /// SetTradeItem, and any other error is returned as is.
        /// </summary>
        public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Checking trade item, ptr = {0}", tradeItem.Ptr);

            if (!Started || tradeItem == null) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);

            TradeItem read = new TradeItem();
            Errors error = GetTradeItem(read, tradeItem.Ptr);

            if (error == null)
            {
                if (tradeItem.Tariff != read.Tariff)
                    tariff = read.Tariff;
                if (tradeItem.Price == read.Price) return null;
                /*
                 * UPDATE PRICE.
                 */
                return UpdateTradeItem(tradeItem, tradeItem.Price);
            }
            /* Add item */
            else if (error.Ptr == iErrors.ItemNotProgramed)
                return SetTradeItem(tradeItem, names);

            return error;
        }

        public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
        {
            return null;
        }

        /// <summary>
        /// Sends command 0x6B with "I"; fields 0 to 2 of the reply become Name, Capacity and Count
        /// as integers. The status bytes are not checked. An empty reply gives the fiscal memory
        /// error and a malformed one ErrorTransmitting.
        /// </summary>
        public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
        {
            if (!Started || tradeItems == null) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(0x6B, "I")) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if (_Parse > 0)
            {
                try
                {
                    String id = new String(_Parser, 0, (int)_Parse);
                    String[] split = id.Split(',');
                    tradeItems.Name = int.Parse(split[0], Albeno.Pos.Formats.Digits.Neutral);
                    tradeItems.Capacity = int.Parse(split[1], Albeno.Pos.Formats.Digits.Neutral);
                    tradeItems.Count = int.Parse(split[2], Albeno.Pos.Formats.Digits.Neutral);
                    return null;
                }
                catch
                {

                }
                return new Errors(iErrors.ErrorTransmitting);
            }
            return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
        }

        /// <summary>
        /// Sends command 0x47 with no content and fails only on transport errors or the status
        /// error bit.
        /// </summary>
        public Errors PrintDiagnosticReport()
        {
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(0x47, String.Empty)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);

            return null;
        }

        /// <summary>
        /// Sends command 0x6F with "1" when all is set and "0" otherwise.
        /// </summary>
        public Errors PrintTradeItemsReport(Boolean all)
        {
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(0x6F, all ? "1" : "0")) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);

            return null;
        }

        /// <summary>
        /// Prints a report from start to stop with command 0x4F. Each date goes out as six digits,
        /// day, month and two-digit year, and the two are joined by a comma, so times of day are
        /// ignored. A start later than stop is refused before sending; equal values are accepted.
        /// </summary>
        public Errors PrintPeriodicReport(DateTime start, DateTime stop)
        {
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Testiramo da datum pocetka ne bi bio veci od datuma zavrsetka.
             */
            if (start > stop) return new Errors(iErrors.FiscalPrinterStatisticalPeriodProgramFailed);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(0x4F, start.ToString("ddMMyy") + ',' + stop.ToString("ddMMyy"))) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);

            return null;
        }

        /// <summary>
        /// X report using command 0x45. The flag is "2" when partial is set and "3" otherwise.
        /// </summary>
        public Errors PrintXReport(Boolean partial)
        {
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(0x45, partial ? "2" : "3")) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);

            return null;
        }

        /// <summary>
        /// Z report using command 0x45 "1". It reads no figures back, unlike PrintZReportLogged.
        /// </summary>
        public Errors PrintZReport()
        {
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            /*
             Zatvaramo fiskalni izvestaj.
             */
            if (!Writer(0x45, "1")) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);

            return null;
        }

        /// <summary>
        /// Opens COMn at the port's baud rate with 8 data bits, no parity and one stop bit. A null
        /// port, or a port number below 1 or above ComPortMaxValue, is refused. Calling it while
        /// already connected returns FiscalPrinterAlreadyConnected.
        /// </summary>
        public Errors Start(Serials.Port port)
        {
            if (!Started)
            {
                if (port == null || port.PortNumber < 1 || port.PortNumber > SerialPortCommunicatorUtil.ComPortMaxValue)
                    return new Errors(iErrors.ConnectionNotSetupOrDisconnected);

                ISerialPortConfiguration configuration = new SerialPortConfiguration();
                configuration.BaudRate = (int)port.BaudRate;
                configuration.Name = string.Format("COM{0}", port.PortNumber);
                configuration.Parity = Parity.None;
                configuration.DataBits = 8;
                configuration.StopBits = StopBits.One;
                configuration.Timeout = _Timeout;
                

                IBinaryMessageBuilder messageBuilder = new BinaryMessageBuilder();
                // Registers 0x03, the frame end byte, as the delimiter of incoming messages.
                Byte[] startBytes = { _Delimiter };
                messageBuilder.AddDelimiter(startBytes);

                communicator = new CommunicatorFactory().Create(configuration, messageBuilder);

                try
                {
                    communicator.Connect();
                }
                catch (CommunicationException)
                {
                    // Only a CommunicationException is caught; the communicator is then dropped so
                    // that Started stays false and Start can be tried again.
                    communicator.Disconnect();
                    communicator = null;
                    return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
                }

                return null;
            }
            return new Errors(iErrors.FiscalPrinterAlreadyConnected);
        }

        /// <summary>
        /// Sends command 0x4A. After it succeeds, Fiscalized, HasDocument and HasReceipt reflect
        /// the status bytes of this reply.
        /// </summary>
        public Errors Status()
        {
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(0x4A, String.Empty)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);

            return null;
        }

        /// <summary>
        /// Does nothing when not started; otherwise it disconnects and drops the communicator, so
        /// Started turns false and every command refuses until Start runs again.
        /// </summary>
        public void Stop()
        {
            if (Started)
            {
                communicator.Disconnect();
                communicator = null;
            }
        }

        #endregion Input/Output

        
        #region Menu

        /// <summary>
        /// Returns tradeItemFiscal unchanged.
        /// </summary>
        public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
        {
            /*If tariffs on device are different from tariffs in the system. We will use the one on device*/
          return tradeItemFiscal; 
            
        }

        /// <summary>
        /// Reads the tax table with command 0x53. Field 3 holds one flag character per group, where
        /// '1' (0x31) marks the group as used, and field i + 4 holds the rate of entry i. A failure
        /// with one group leaves that entry as it was while the other groups still fill. Null comes
        /// back once the reply has been split.
        /// </summary>
        public Errors Tariffs(Tariffs tariffs)
        {
            if (!Started || tariffs == null) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i] = 0, i++) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(0x53, String.Empty)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
            /*
             * Preuzimamo stopu poreza za svaku poreZnu grupu.
             */
            try
            {
                String id = new String(_Parser, 0, (int)_Parse);
                String[] split = id.Split(',');

                // The loop runs over the length of the caller's array, not the number of fields in
                // the reply.
                for (int i = 0; i < tariffs.Tariff.Length; i++)
                {
                    try
                    {
                        // When field 3 is shorter than the array, indexing throws for the later
                        // entries and the inner catch skips them.
                        tariffs.Used[i] = (split[3][i] == 0x31);
                        // Rates start at field 4: entry 0 reads field 4 and entry 1 reads field 5.
                        tariffs.Tariff[i] = Decimal.Parse(split[i + 4], Albeno.Pos.Formats.Digits.Neutral);
                    }
                    catch
                    {

                    }
                }
                return null;
            }
            catch
            {

            }

            return new Errors(iErrors.ErrorTransmitting);
        }

        /// <summary>
        /// Sets the printer clock to the PC time with command 0x3D, as two-digit day, month and
        /// year plus hours, minutes and seconds, then reads the clock back with 0x3E. A readable
        /// reply comes back as an Errors message with text 761 and the device time, not as null.
        /// Null comes only when that reply is empty, any exception becomes ErrorTransmitting, and
        /// status bytes are not checked.
        /// </summary>
        public Errors SetTime()
        {
            try
            {
                if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
                /*
                 * Inicijalizujemo flege.
                 */
                for (int i = 0; i < 6; _Flags[i++] = 0) ;

                DateTime systemDate = DateTime.Now;
                String systemDateString = systemDate.ToString("dd-MM-yy HH:mm:ss");

                if (!Writer(0x3D, systemDateString)) 
                    return new Errors(iErrors.ErrorTransmitting);
                if (!Reader()) 
                    return new Errors(iErrors.ErrorReading);
                if (!Parser()) 
                    return new Errors(iErrors.ErrorTransmitting);
                if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
                /*
                 * Inicijalizujemo flege.
                 */
                for (int i = 0; i < 6; _Flags[i++] = 0) ;
                /*
                 * Preuzimamo vreme.
                 */
                if (!Writer(0x3E, String.Empty)) 
                    return new Errors(iErrors.ErrorTransmitting);
                if (!Reader()) 
                    return new Errors(iErrors.ErrorReading);
                if (!Parser()) 
                    return new Errors(iErrors.ErrorTransmitting);

                if (_Parse > 0)
                {
                    String id = new String(_Parser, 0, (Int32)_Parse);
                    // Reply positions: day 0 to 1, month 3 to 4, year 6 to 7 added to 2000, hour 9
                    // to 10, minute 12 to 13, and seconds 15 to 16 only when the reply is longer
                    // than 16 characters.
                    DateTime devDate = new DateTime(2000 + int.Parse(id.Substring(6, 2)), int.Parse(id.Substring(3, 2)), int.Parse(id.Substring(0, 2)), int.Parse(id.Substring(9, 2)), int.Parse(id.Substring(12, 2)), id.Length > 16 ? int.Parse(id.Substring(15, 2)) : 0);
                    return new Errors(Strings.List[761] + ": " + devDate.ToString());
                }

                return null;
            }
            catch
            {
                return new Errors(iErrors.ErrorTransmitting);
            }
        }

        /// <summary>
        /// Sends command 0x3C with "0" when back is true and "1" otherwise, and fails only on
        /// transport errors or the status error bit.
        /// </summary>
        public Errors Time(Boolean back)
        {
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer((Byte)0x3C, back ? "0" : "1")) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);

            return null;
        }

        /// <summary>
        /// Returns the raw reply text of command 0x3E in date; an empty reply leaves date unchanged
        /// and returns the fiscal memory error.
        /// </summary>
        public Errors Time(ref String date)
        {
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(0x3E, String.Empty)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if (_Parse > 0)
            {
                date = new String(_Parser, 0, (int)_Parse);
                return null;
            }
            return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
        }

        /// <summary>
        /// Reads the printer clock with 0x3E and compares it to the minute with the PC clock. date
        /// receives the printer time before the comparison, so it is set even when a mismatch is
        /// reported. A mismatch returns an Errors message built from texts 760, 761 and 762 with
        /// both times, and a reply that does not parse gives ErrorTransmitting.
        /// </summary>
        public Errors Time(ref DateTime date)
        {
            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(0x3E, String.Empty)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if (_Parse > 0)
            {
                try
                {
                    String id = new String(_Parser, 0, (int)_Parse);
                    date = new DateTime(2000 + int.Parse(id.Substring(6, 2)), int.Parse(id.Substring(3, 2)), int.Parse(id.Substring(0, 2)), int.Parse(id.Substring(9, 2)), int.Parse(id.Substring(12, 2)), 0);
                    DateTime current = DateTime.Now;
                    // Formatting and parsing again drops the seconds: a PC time of 14:08:30
                    // becomes 14:08:00 and matches a printer reply of 14:08.
                    String id2 = current.ToString("dd-MM-yy HH:mm");
                    current = new DateTime(2000 + int.Parse(id2.Substring(6, 2)), int.Parse(id2.Substring(3, 2)), int.Parse(id2.Substring(0, 2)), int.Parse(id2.Substring(9, 2)), int.Parse(id2.Substring(12, 2)), 0);
                    if (date != current)
                        return new Errors(Strings.List[760] + "\n" + Strings.List[761] + ": " + date.ToString() + "\n" + Strings.List[762] + ": " + current.ToString());
                    return null;
                }
                catch
                {
                    return new Errors(iErrors.ErrorTransmitting);
                }
            }
            return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
        }

        public Errors CheckServer(string parameter)
        {
            return null;
        }

        /// <summary>
        /// Sends command 0x66 with three comma-separated fields: _User's number, its password, and
        /// the new name mapped to at most 24 characters with commas turned into dots. A null name
        /// is refused before sending.
        /// </summary>
        public Errors SetOperatorName(string name)
        {
            if (!Started || name == null) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;

            if (!Writer(0x66, String.Format("{0},{1},{2}", _User.Ptr, _User.Password, Maps(name, 24, true)))) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
            // The caller's text is stored as given, not the mapped and shortened form sent to the
            // printer; User is the same object as _User.
            User.Name = name;

            return null;
        }

        #endregion Menu

        #region Parameters
        public decimal CalculateItemAmount(SaleItem item)
        {
            return this.amountCalculator.CalculateAmount(item);
        }

        public decimal CalculateItemPrice(SaleItem item)
        {
            return this.amountCalculator.CalculatePrice(item);
        }

        /// <summary>
        /// Has no effect; percentage discounts are not switched here.
        /// </summary>
        public void EnablePercentualDiscount(bool enable) { }

        #region LoopEvent

        public event CancelEventHandler LoopEvent;

        /// <summary>
        /// Raises LoopEvent only when a handler is attached; OnWaitChanged below does the same for
        /// WaitChanged.
        /// </summary>
        protected void OnLoopEvent(CancelEventArgs e)
        {
            if (LoopEvent != null)
                LoopEvent(this, e);
        }

        public event CancelEventHandler WaitChanged;

        protected void OnWaitChanged(CancelEventArgs e)
        {
            if (WaitChanged != null)
                WaitChanged(this, e);
        }
        #endregion

        /// <summary>
        /// From here to User the properties return fixed values, except Fiscalized, HasDocument,
        /// HasReceipt and Started, which read current state, and User, which returns _User.
        /// </summary>
        public Int32 Capacity
        {
            get { return 65023; }
        }

        public Decimal FaultLimit
        {
            get { return 5; }
        }

        public Boolean FinishAll
        {
            get { return false; }
        }

        public Boolean FlagBacks
        {
            get { return true; }
        }

        public Boolean FlagCancel
        {
            get { return false; }
        }

        public Boolean FlagDetect
        {
            get { return true; }
        }

        public Boolean FlagDuplicate
        {
            get { return false; }
        }

        public Boolean FlagPaidFault
        {
            get { return true; }
        }

        public int FlagPaidReprintDisplay
        {
            get { return 375; }
        }

        public Boolean FlagSkipOff
        {
            get { return false; }
        }

        public Boolean FlagTimeAdjust
        {
            get { return false; }
        }

        public Boolean FlagTimeAdjustOne
        {
            get { return false; }
        }

        public Boolean FlagZeroPrint
        {
            get { return true; }
        }

        /// <summary>
        /// Bit 0x08 of status byte 5 from the last reply Parser accepted; reads false after any
        /// command whose reply failed, because the bytes are cleared before each command.
        /// </summary>
        public Boolean Fiscalized
        {
            get { return (_Flags[5] & 0x08) != 0; }
        }

        /// <summary>
        /// Bit 0x20 of status byte 2; HasReceipt below reads bit 0x08 of the same byte, and both
        /// depend on the last accepted reply like Fiscalized.
        /// </summary>
        public Boolean HasDocument
        {
            get { return (_Flags[2] & 0x20) != 0; }
        }

        public Boolean HasReceipt
        {
            get { return (_Flags[2] & 0x08) != 0; }
        }

        public UInt32 Line1
        {
            get { return 6; }
        }

        public UInt32 Line2
        {
            get { return 9; }
        }

        public UInt32 LinePtr
        {
            get { return 5; }
        }

        public UInt32 LineUser
        {
            get { return 7; }
        }

        public Boolean PaidBorder
        {
            get { return false; }
        }

        public Int32 PaidHeader
        {
            get { return 8; }
        }

        public Boolean PaidPartner
        {
            get { return false; }
        }

        public Boolean RaiseLoop
        {
            get { return false; }
        }

        public Boolean RaiseWait
        {
            get { return false; }
        }

        /// <summary>
        /// True only while Start's communicator exists and has a serial port.
        /// </summary>
        public Boolean Started
        {
            get
            {
                return communicator != null && communicator.SerialPort != null;
            }
        }

        public Boolean StatusOnRecord
        {
            get { return false; }
        }

        public Int32 TariffLimit
        {
            get { return 9; }
        }

        public User User
        {
            get { return _User; }
        }
        #endregion

        public bool ChangeablePrice { get { return true; } }

        public bool UseDiscount
        {
            get
            { return useDiscount; }
            set
            { useDiscount = value; }
        }
        
        public FiscalItemDiscountDisplay FiscalItemDiscountDisplay
        {
            get
            { return fiscalItemDiscountDisplay; }
            set
            { fiscalItemDiscountDisplay = value; }
        }

        
        /// <summary>
        /// Returns false only for Card payments.
        /// </summary>
        public bool IsCashbackEnabled(PaymentType type)
        {
            if (type == PaymentType.Card) return false;
            return true;
        }

        public bool RoundTotalOnPayment { get { return true; } }

        public bool NotCloseBillInstitutionOnFiscal { get { return true; } }

        public bool NoVoidItemOnFiscal { get { return true; } }

        public override int PaperWidth
        {
            get
            {
                return paperwidth;
            }
        }

        public bool SetTimeSynchronizeWithPOS
        {
            get { return true; }
        }

        public bool FlagNonFiscalReceiptAllowed { get { return false; } }

        /// <summary>
        /// Replaces the list RegisterPayment reads; null is allowed and means no extra lines are
        /// sent.
        /// </summary>
        public IList<String> AdditionalInfoNonFiscalTextList
        {
            set { additionalInfoNonFiscalTextList = value; }
            get { return additionalInfoNonFiscalTextList; }
        }

        public bool OnLineFiscalization { get { return false; } }

        public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            Header(5, Strings.List[54]);
            Header(7, "");
            Header(6, "");
            Logger.Log.Info("Opening fiscal receipt [void].");

            if (!Started || statistics == null || user == null || user.Password == null) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i++] = 0) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (!Writer(0x55, user.Ptr + "," + user.Password + ",1")) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);
            /*
             * Testiramo da li se radi o gresci u protokolu ili stanju stampaca.
             */
            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);
            /*
             * Upisujem u racun broj racuna.
             */
            statistics.All = ((_Parser[0] - 0x30) * 1000) + ((_Parser[1] - 0x30) * 100) + ((_Parser[2] - 0x30) * 10) + (_Parser[3] - 0x30);
            // Same fixed-position counter layout as in CloseFiscalReceipt.
            statistics.Receipt = ((_Parser[5] - 0x30) * 1000) + ((_Parser[6] - 0x30) * 100) + ((_Parser[7] - 0x30) * 10) + (_Parser[8] - 0x30);

            return null;
        }

        /// <summary>
        /// Registers a returned item on a void receipt with command 0x34. Unlike the sale
        /// overloads, the identifier is joined to the name with a space instead of a newline, and
        /// PriceOff and Count are sent as price and quantity. The tax group comes from
        /// TariffFiscal.
        /// </summary>
        public Errors RegisterVoidReceiptItem(Back tradeItem)
        {
            char tab = '\t';
            String buffer = String.Empty;
            String label = tradeItem.ItemTagFiscal;
            String d = "+";

            if (!Started) return new Errors(iErrors.ConnectionNotSetupOrDisconnected);
            /*
             * Inicijalizujemo flege.
             */
            for (int i = 0; i < 6; _Flags[i] = 0, i++) ;
            /*
             * -----------------------------------------------------------------------------------------
             */
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Registering receipt on backs (VOID) item id = {0}, price = {1}", tradeItem.Ptr, tradeItem.PriceOff);

            String name;
            // An identifier longer than 8 characters is cut to its first 8, so "1234567890"
            // becomes "12345678"; the name is trimmed and mapped to 20 characters with commas as
            // dots.
            name = (tradeItem.IdItem.Length > 8 ? tradeItem.IdItem.Substring(0, 8) : tradeItem.IdItem) + ' ' + Maps(tradeItem.Name.TrimEnd(), 20, true);
            
            char porez = Tariffs((byte)tradeItem.TariffFiscal);
            String iz = tradeItem.PriceOff.ToString(Albeno.Pos.Formats.Digits.Neutral);
            String kol = "*" + tradeItem.Count.ToString(Albeno.Pos.Formats.Digits.Neutral);

            buffer = string.Format(name + tab + label + porez + d + iz + kol);
            if (!Writer(0x34, buffer)) return new Errors(iErrors.ErrorTransmitting);
            if (!Reader()) return new Errors(iErrors.ErrorReading);
            if (!Parser()) return new Errors(iErrors.ErrorTransmitting);

            if ((_Flags[0] & 0x20) != 0) return new Errors(((_Flags[2] & 1) != 0) ? iErrors.FiscalMemoryNotFRMOrCorrupted : iErrors.FiscalMemoryProgramFlashError);

            return null;
        }

        public event OnMessageReceivedHandler OnMessageReceived;

        /// <summary>
        /// Sends nothing and returns null.
        /// </summary>
        public Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters)
        {
            return null;
        }
    }
}

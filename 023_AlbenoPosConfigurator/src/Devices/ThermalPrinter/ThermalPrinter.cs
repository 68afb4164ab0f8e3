/*
 * Drives a receipt printer through the IFiscal interface by building byte buffers and sending each
 * as one raw document to the printer named by the configured path. Start must succeed first: it
 * loads company data through Host and fills the headers, tax rates and formatter culture that
 * reports and Tariffs read later. A non-fiscal receipt runs as Document(opens), then
 * Document(string) for each line, then Document(), and StateManager checks every step before the
 * shared builder is touched. X and Z reports get their items from Host and are built and printed
 * in one call. Most other members return false or null, and a null Errors means success.
 */
namespace Albeno.Pos.Configurator.Devices.ThermalPrinter {
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Net.Sockets;

    using Albeno.Pos.Configuration;
    using Albeno.Pos.Configurator.Hosts;
    using Albeno.Pos.Configurator.UI;
    using Albeno.Devices.Printers.RawPrinterUtility;

    #endregion

    internal class ThermalPrinter : IFiscal {
        #region Member Variables

        private readonly IPosConfiguration posConfiguration;
        private readonly Albeno.Pos.Configurator.Hosts.Host host;
        private readonly string printerName;
        private readonly StateManager stateManager;
        private readonly IByteSequences sequences;
        private readonly IReceiptFormatter receiptFormatter;
        private readonly IFormatter formatter;

        private readonly IEncodingConverter converter;

        /// <summary>
        /// Built once in the constructor and passed to every header, footer and report so the
        /// formatter can switch between the regular and title print modes.
        /// </summary>
        private readonly byte[] regularMode;
        private readonly byte[] titleMode;

        private Headers headers;
        private IDictionary<int, TaxRate> taxRates;
        /// <summary>
        /// Shared by the receipt methods and PrintReport. Document(opens) and PrintReport each
        /// replace it with a new builder, and Document() sets it to null once the receipt has been
        /// printed.
        /// </summary>
        private IByteArrayBuilder builder;
        private CultureInfo culture;

        /// <summary>
        /// Set only when Start completes; Stop leaves it unchanged.
        /// </summary>
        private bool started;

        private readonly User user;

        #endregion

        #region Events

        public event CancelEventHandler LoopEvent;
        public event CancelEventHandler WaitChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// The cast of posConfiguration.Printer throws InvalidCastException when the configured
        /// printer is not an IThermalPrinterConfiguration. Each printer creates its own Host.
        /// </summary>
        public ThermalPrinter(IPosConfiguration posConfiguration, StateManager stateManager,
                IByteSequences sequences, IReceiptFormatter receiptFormatter, IFormatter formatter) {
            this.posConfiguration = posConfiguration;
            host = new Host(posConfiguration);
            this.stateManager = stateManager;
            this.sequences = sequences;
            this.receiptFormatter = receiptFormatter;
            this.formatter = formatter;
            printerName = ((IThermalPrinterConfiguration)posConfiguration.Printer).Path;
            converter = new AsciiConverter();
            user = new User(1, "user", "1111");

            regularMode = GetPrintMode(0);
            titleMode = GetPrintMode(40);
        }

        #endregion

        #region Auxiliary Methods

        private string Convert(string input) {
            return converter.Convert(input);
        }

        /// <summary>
        /// The result is the PrintMode prefix followed by one mode byte; with Tm88ByteSequences,
        /// mode 40 yields {27, 33, 40}. The cast keeps only the low byte of the mode.
        /// </summary>
        private byte[] GetPrintMode(int mode) {
            IByteArrayBuilder builder = new ByteArrayBuilder();

            builder.Append(sequences.PrintMode);
            builder.Append((byte)mode);

            return builder.ToArray();
        }

        /// <summary>
        /// Appends to the current builder, so a builder must already exist: three empty lines from
        /// the formatter, then the cut sequence.
        /// </summary>
        private void AppendPaperCut() {
            builder.Append(formatter.EmptyLines(3));
            builder.Append(sequences.PaperCut);
        }

        #endregion

        #region IFiscal Members (ThermalPrinter)

        /// <summary>
        /// The status flags are all constant false, so callers never see this printer as
        /// fiscalized, busy or in error.
        /// </summary>
        public bool Bit3 {
            get { return false; }
        }

        public bool Detect {
            get { return false; }
        }

        public bool Error {
            get { return false; }
        }

        public bool ErrorModule {
            get { return false; }
        }

        public bool Fiscalized {
            get { return false; }
        }

        public bool HasDocument {
            get { return false; }
        }

        public bool HasReceipt {
            get { return false; }
        }

        public bool Started {
            get { return started; }
        }

        public User User {
            get { return user; }
        }

        public bool NoSetup {
            get { return false; }
        }

        /// <summary>
        /// These members do nothing and report success by returning null.
        /// </summary>
        public Errors SetBytes(byte[] bytes) {
            return null;
        }

        public Errors SetTime() {
            return null;
        }

        public Errors Time(ref DateTime date) {
            return null;
        }

        /// <summary>
        /// Fills the serial, owner and version with a dash, because this printer has no such data.
        /// </summary>
        public Errors Detects(Fiscals.Detects detects) {
            detects.Serial = "-";
            detects.Owner = "-";
            detects.Version = "-";

            return null;
        }

        /// <summary>
        /// Closes the receipt. If the state check fails, it returns error 31 and changes nothing.
        /// Otherwise any built receipt gets the footer and paper cut and is printed, and the state
        /// moves to Closed even if printing failed; the print error is still returned.
        /// </summary>
        public Errors Document() {
            if (!stateManager.ValidateTransition(ReceiptStateType.Closed))
                return new Errors(31);

            Errors errors = null;

            if (builder != null) {
                EndOfNonFiscalReceipt eofr = new EndOfNonFiscalReceipt(Convert(Strings.List[234]), DateTime.Now, titleMode, regularMode);

                builder.Append(receiptFormatter.FormatEndOfNonFiscalReceipt(eofr));
                AppendPaperCut();

                errors = PrintDocument(builder.ToArray());

                // Setting the builder to null ends the receipt, so a later Document() without a
                // new opening prints nothing.
                builder = null;
            }

            stateManager.Transition(ReceiptStateType.Closed);

            return errors;
        }

        /// <summary>
        /// Needs the builder created by Document(opens); if the builder is null, the Append call
        /// throws.
        /// </summary>
        public Errors Document(string buffer) {
            if (!stateManager.ValidateTransition(ReceiptStateType.PrintingNonFiscal))
                return new Errors(31);

            builder.Append(formatter.FormatLine(Convert(buffer)));

            stateManager.Transition(ReceiptStateType.PrintingNonFiscal);
            return null;
        }

        /// <summary>
        /// Starts a fresh builder holding only the receipt header. Any bytes from an earlier
        /// unfinished receipt are dropped.
        /// </summary>
        public Errors Document(Fiscals.Opens opens) {
            if (!stateManager.ValidateTransition(ReceiptStateType.OpenedNonFiscal))
                return new Errors(31);

            NonFiscalReceiptHeader header = new NonFiscalReceiptHeader(Convert(Strings.List[234]), titleMode, regularMode);

            builder = new ByteArrayBuilder();
            builder.Append(receiptFormatter.FormatNonFiscalReceiptHeader(header));

            stateManager.Transition(ReceiptStateType.OpenedNonFiscal);
            return null;
        }

        /// <summary>
        /// Runs the whole open, lines, close sequence and stops at the first error. If a line
        /// fails, the receipt stays open and Document() is not called.
        /// </summary>
        public Errors Document(Fiscals.Opens opens, StringCollection buffer) {
            Errors errors = Document(opens);

            if (errors != null)
                return errors;

            foreach (string line in buffer)
                if ((errors = Document(line)) != null)
                    return errors;

            return Document();
        }

        public Errors Record(int start, int end) {
            return null;
        }

        public Errors Record(int ptr) {
            return null;
        }

        public Errors Record(Fiscals.Record record) {
            return null;
        }

        public Errors Record(Fiscals.Record record, bool names) {
            return null;
        }

        public Errors Record(Fiscals.Records records) {
            return null;
        }

        public Errors Record(ref List<object> records, byte id, string content) {
            return null;
        }

        public Errors Report(bool all) {
            return null;
        }

        /// <summary>
        /// Host fills the report items. A Host error is returned before anything is built or
        /// printed.
        /// </summary>
        public Errors ReportX(bool partial) {
            Report report = new Report(Convert(Strings.List[233]), DateTime.Now, Convert(Strings.List[231]), Convert(Strings.List[232]), titleMode, regularMode);
            Errors errors = host.GetXReport(report);

            if (errors != null)
                return errors;

            return PrintReport(report);
        }

        public Errors ReportZ() {
            Report report = new Report(Convert(Strings.List[230]), DateTime.Now, Convert(Strings.List[231]), Convert(Strings.List[232]), titleMode, regularMode);
            Errors errors = host.GetZReport(report);

            if (errors != null)
                return errors;
            else
                return PrintReport(report);
        }

        /// <summary>
        /// Returns error 235 and prints nothing when Host gave no items. The headers come from
        /// Start.
        /// </summary>
        private Errors PrintReport(Report report) {
            if (report.Items.Count == 0)
                return new Errors(235);

            builder = new ByteArrayBuilder();
            builder.Append(receiptFormatter.FormatReport(headers, report));
            AppendPaperCut();

            return PrintDocument(builder.ToArray());
        }

        /// <summary>
        /// If Host fails, its error is returned and the headers, tax rates, culture and started
        /// flag keep their previous values.
        /// </summary>
        public Errors Start(Serials.Port port) {
            CompanyData company = new CompanyData();
            Errors errors = host.GetCompanyData(posConfiguration.PosNumber, company);

            if (errors != null)
                return errors;

            InitializeHeaders(company);
            InitializeTaxRates(company.TaxRates);
            
            // CultureInfo throws for an unknown Lcid, and that exception does not pass through the
            // Host error path.
            culture = new CultureInfo(company.Lcid);
            receiptFormatter.Culture = culture;

            started = true;

            return null;
        }

        private void InitializeHeaders(CompanyData company) {
            headers = new Headers();
            headers.Line0 = Convert(company.Name);
            headers.Line1 = Convert(company.Address);
            headers.Line2 = Convert(company.City);
            headers.Line3 = Convert(company.DepartmentName);
            headers.Line4 = Convert(company.DepartmentAddress);
            headers.Line5 = Convert(company.DepartmentCity);
        }

        /// <summary>
        /// Converts each TaxRate name in place, so the objects in the company's list change too.
        /// Dictionary.Add throws when two rates share a code.
        /// </summary>
        private void InitializeTaxRates(IEnumerable<TaxRate> rates) {
            taxRates = new Dictionary<int, TaxRate>();

            foreach (TaxRate taxRate in rates) {
                taxRate.Name = Convert(taxRate.Name);
                taxRates.Add(taxRate.Code, taxRate);
            }
        }

        public Errors Status() {
            return null;
        }

        public void Stop() {
        }

        /// <summary>
        /// Rate code k fills slot k - 1; for example, code 1 goes to index 0. Code 0, or a code
        /// beyond the array length, throws. Before Start, taxRates is null.
        /// </summary>
        public Errors Tariffs(Fiscals.Tariffs tariffs) {
            foreach (KeyValuePair<int, TaxRate> kvp in taxRates) {
                tariffs.Used[kvp.Key - 1] = true;
                tariffs.Tariff[kvp.Key - 1] = kvp.Value.Rate;
            }

            return null;
        }

        /// <summary>
        /// Only RawPrinterException is logged and turned into error 25; any other exception reaches
        /// the caller.
        /// </summary>
        private Errors PrintDocument(byte[] bytes) {
            try {
                PosPrinterNative.EpPrintRawDocument(printerName, bytes);
            }
            catch (RawPrinterException ex) {
                Logger.Log.Error("Generic thermal printer error", ex);
                return new Errors(25);
            }

            return null;
        }

        #endregion
    }
}

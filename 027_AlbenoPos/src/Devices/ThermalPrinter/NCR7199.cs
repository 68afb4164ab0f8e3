/*
 * Drives a thermal printer as a fiscal device by sending it raw bytes. Each receipt, report,
 * deposit slip or text document is built up in the shared builder field and sent as one print job
 * by PrintDocument. A StateManager enforces the order of receipt calls (open, items, payments,
 * close): each receipt step first checks its transition and returns Errors(31) if it is refused.
 * FiscalReceiptManager keeps the running items and payments, and IOnLineFiscalize sends receipts
 * and deposits and adds the data it returns to the printout. Start must run before any receipt or
 * report, because it loads the headers, tax rates, culture and tax calculator that they use.
 */
namespace Albeno.Pos.Devices.ThermalPrinter
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Globalization;
	using System.Text;
	using System.Threading;
	using Albeno.Displays.Ocd.Client;
	using Albeno.Pos.Configuration;
	using Albeno.Pos.Devices;
	using Albeno.Pos.Hosts;
	using Albeno.Pos.SCO;
	using static Albeno.Pos.Devices.Serials;
	using Albeno.Pos.UI;
	using Albeno.Pos.UI.Forms;

	/// <summary>
	/// Implements IFiscal over a raw printer queue. Most reads, programming and time operations of
	/// the interface are no-ops here: they return null or a fixed error.
	/// </summary>
	internal class NCR7199 : FiscalBase, IFiscal, IOnMessageReceivedInform
	{


        /// <summary>
        /// Prefix written into debug log entries for fiscal and deposit steps, so those entries can
        /// be filtered together.
        /// </summary>
        private const string logTag = "[ThermalPrinter - OnLineFiscalization]";
		/// <summary>
		/// Banner printed on the replacement slip when SendReceipt reports an error whose Ptr is
		/// -101.
		/// </summary>
		private const string TAG_RACUN_ZA_STORNIRANJE = "== RACUN ZA STORNIRANJE ==";
		/// <summary>
		/// Line appended to a deposit slip when SendDeposit returned an error that did not ask for
		/// a reset.
		/// </summary>
		private const string MSG_SLANJE_DEPOZITA_ERROR = "SLANJE DEPOZITA PREMA PU NEUSPESNO";
		/// <summary>
		/// This line and the next are printed together on the replacement slip when the fiscal send
		/// error has Ptr -201.
		/// </summary>
		private const string MSG_RACUN_STORNIRAN_U_BAZI = "== RACUN STORNIRAN U BAZI ==";
		private const string MSG_STAVKE_UKLONJENE_IZ_LISTE = "== STAVKE UKLONJENE IZ LISTE ==";
		/// <summary>
		/// Printed centred inside the asterisk banner that OpenVoidFiscalReceipt adds to a void
		/// receipt.
		/// </summary>
		private const string MSG_STORNO = "POVRACAJ  ROBE";
		
        #region private fields

        private readonly IPosConfiguration posConfiguration;
        private readonly Albeno.Pos.Hosts.Host host;
        private readonly StateManager stateManager;
        private readonly IByteSequences sequences;
        private readonly IReceiptFormatter receiptFormatter;
        private readonly IFormatter formatter;
        private readonly IDisplay display;
        /// <summary>
        /// Printer queue name taken from the thermal printer configuration. Status and
        /// PrintDocument both address the printer by this name.
        /// </summary>
        private readonly string printerName;
        /// <summary>
        /// Company and operator header lines. The object is created in Start, so Header,
        /// OpenFiscalReceipt and the report methods depend on Start having run first.
        /// </summary>
        private Headers headers;

        private readonly FiscalReceiptManager fiscalReceiptManager;

        /// <summary>
        /// Tax rates keyed by their code, filled in Start. Calculate, GetCopyOnTradeItem and
        /// Tariffs all read from it.
        /// </summary>
        private IDictionary<int, TaxRate> taxRates;

        /// <summary>
        /// Bytes of the document currently being built. It is null between documents. The open
        /// methods create a new one, and the close, cancel and print paths set it back to null
        /// after sending.
        /// </summary>
        private IByteArrayBuilder builder;
        /// <summary>
        /// Computes the tax breakdown printed in the pre-payment block. It is created in Start from
        /// the loaded tax rates.
        /// </summary>
        private ReceiptTaxRatesCalculator calculator;
        private CultureInfo culture;
        private bool started;
        private readonly User user;
        /// <summary>
        /// When this is false, items are never printed in the discount format, whatever their
        /// prices are.
        /// </summary>
        private bool useDiscount;
        /// <summary>
        /// The backing fields of the events below. RaiseLoop and RaiseWait return false, and this
        /// class never invokes these fields.
        /// </summary>
        private CancelEventHandler loopEvent;
		private CancelEventHandler waitChangedEvent;
        private readonly IEncodingConverter converter;
        /// <summary>
        /// Print-mode byte sequences built once in the constructor: one with mode byte 0 and one
        /// with mode byte 40. The receipt formatters switch between them for headings and normal
        /// text.
        /// </summary>
        private readonly byte[] regularMode;
        private readonly byte[] titleMode;
        private readonly IItemAmountCalculator amountCalculator = new AppliedPriceItemAmountCalculator();
        private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;
        private IList<string> additionalInfoNonFiscalTextList = new List<string>();
		private	IOnLineFiscalize fiscalize;
		private bool display2Printer;
        /// <summary>
        /// Character width used for the asterisk rule lines and passed to the footer text builder.
        /// PaperWidth also exposes it.
        /// </summary>
        private int paperwidth = 42;
        /// <summary>
        /// Set only by OpenVoidFiscalReceipt and cleared by every OpenFiscalReceipt. While it is
        /// set, payment lines are not printed and the closing footer is formatted as a void.
        /// </summary>
        private bool voidedReceipt;
        /// <summary>
        /// Copied from the company settings at construction. It is passed to the tax calculator
        /// when the pre-payment block is built.
        /// </summary>
        private bool useSubsetTaxRatex;

        #endregion

        #region constructor
        /// <summary>
        /// The add and remove accessors use a lock-free retry loop. Each pass builds a new delegate
        /// from a snapshot of the field. Interlocked.CompareExchange stores it only if the field
        /// still holds that snapshot. If another thread changed the field in between, the loop
        /// repeats with the newer value, so no handler is lost.
        /// </summary>
        public event CancelEventHandler LoopEvent
        {
            add
            {
                CancelEventHandler original;
                CancelEventHandler loopEvent = this.loopEvent;
                do
                {
                    original = loopEvent;
                    CancelEventHandler updated = (CancelEventHandler) Delegate.Combine(original, value);
                    loopEvent = Interlocked.CompareExchange(ref this.loopEvent, updated, original);
                }
                while (loopEvent != original);
            }
            remove
            {
                CancelEventHandler original;
                CancelEventHandler loopEvent = this.loopEvent;
                do
                {
                    original = loopEvent;
                    CancelEventHandler updated = (CancelEventHandler) Delegate.Remove(original, value);
                    loopEvent = Interlocked.CompareExchange(ref this.loopEvent, updated, original);
                }
                while (loopEvent != original);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap retry pattern as LoopEvent, applied to the
        /// waitChangedEvent field.
        /// </summary>
        public event CancelEventHandler WaitChanged
        {
            add
            {
                CancelEventHandler original;
                CancelEventHandler waitChangedEvent = this.waitChangedEvent;
                do
                {
                    original = waitChangedEvent;
                    CancelEventHandler updated = (CancelEventHandler) Delegate.Combine(original, value);
                    waitChangedEvent = Interlocked.CompareExchange(ref this.waitChangedEvent, updated, original);
                }
                while (waitChangedEvent != original);
            }
            remove
            {
                CancelEventHandler original;
                CancelEventHandler waitChangedEvent = this.waitChangedEvent;
                do
                {
                    original = waitChangedEvent;
                    CancelEventHandler updated = (CancelEventHandler) Delegate.Remove(original, value);
                    waitChangedEvent = Interlocked.CompareExchange(ref this.waitChangedEvent, updated, original);
                }
                while (waitChangedEvent != original);
            }
        }

        private OnMessageReceivedHandler OnMessageReceivedEvent;

        /// <summary>
        /// Event handler when fiscalization device sends info about progress during fiscalization
        /// </summary>
        public event OnMessageReceivedHandler OnMessageReceived
        {
            // Same compare-and-swap loop as the other events, so subscribers can be added from
            // several threads without locking.
            add
            {
                var onMessageReceivedEvent = OnMessageReceivedEvent;
                OnMessageReceivedHandler eventHandler;
                do
                {
                    eventHandler = onMessageReceivedEvent;
                    OnMessageReceivedHandler combinedHandler = (OnMessageReceivedHandler)Delegate.Combine(eventHandler, value);
                    onMessageReceivedEvent = Interlocked.CompareExchange(ref OnMessageReceivedEvent, combinedHandler, eventHandler);
                }
                while (onMessageReceivedEvent != eventHandler);
            }
            remove
            {
                var onMessageReceivedEvent = OnMessageReceivedEvent;
                OnMessageReceivedHandler eventHandler;
                do
                {
                    eventHandler = onMessageReceivedEvent;
                    OnMessageReceivedHandler updatedEventHandler = (OnMessageReceivedHandler)Delegate.Remove(eventHandler, value);
                    onMessageReceivedEvent = Interlocked.CompareExchange(ref OnMessageReceivedEvent, updatedEventHandler, eventHandler);
                }
                while (onMessageReceivedEvent != eventHandler);
            }
        }


        /// <summary>
        /// Calls the subscribers synchronously on the caller's thread. It does nothing when no
        /// subscriber is attached.
        /// </summary>
        protected virtual void OnFiscalizationMessageReceived(MessageReceivedDisplay messageReceivedDisplay)
        {
            if (OnMessageReceivedEvent != null)
                OnMessageReceivedEvent(this, messageReceivedDisplay);
        }

        /// <summary>
        /// Only stores dependencies and prepares fixed values. Anything that needs company data
        /// (headers, tax rates, culture) waits for Start.
        /// </summary>
        public NCR7199(
			IPosConfiguration posConfiguration,
			Albeno.Pos.Hosts.Host host,
            StateManager stateManager,
            IByteSequences sequences,
            IReceiptFormatter receiptFormatter,
            IFormatter formatter,
            IDisplay display,
			IOnLineFiscalize fiscalize,
			bool display2Printer)
        {
            this.posConfiguration = posConfiguration;
            this.host = host;
            this.stateManager = stateManager;
            this.sequences = sequences;
            this.receiptFormatter = receiptFormatter;
            this.formatter = formatter;
			this.display = display;
			
			// The printer configuration is cast to IThermalPrinterConfiguration, so any other
			// configuration type throws InvalidCastException here.
			printerName = ((IThermalPrinterConfiguration)posConfiguration.Printer).Path;
            this.converter = new AsciiConverter();
            this.fiscalReceiptManager = new FiscalReceiptManager(this.converter);
            this.user = new User(1, "user", "1111");
            // Reading GetCompany here means the host must already have its company loaded when the
            // printer object is constructed.
            this.useSubsetTaxRatex = this.host.GetCompany.UseSubsetTaxRatex;
            this.regularMode = this.GetPrintMode(0);
            this.titleMode = this.GetPrintMode(40);
            this.fiscalize = fiscalize;
			this.display2Printer = display2Printer;
		}
        #endregion

        /// <summary>
        /// Every text sent to the printer goes through the AsciiConverter, so the bytes match what
        /// the printer expects.
        /// </summary>
        private string Convert(string input)
        {
            return converter.Convert(input);
        }

        /// <summary>
        /// Builds the printer's print-mode command followed by one mode byte. For example, mode 0
        /// gives PrintMode bytes + 0x00.
        /// </summary>
        private byte[] GetPrintMode(byte mode)
        {
            IByteArrayBuilder builder = new ByteArrayBuilder();
            builder.Append(sequences.PrintMode);
            builder.Append(mode);
            return builder.ToArray();
        }

        public string ReceiptNoLabeler()
        {
            return string.Empty;
        }

        /// <summary>
        /// Finishes the document in progress as a void. The footer, three blank lines and a paper
        /// cut are added to whatever has been built so far.
        /// </summary>
        public Errors Cancel()
        {
            // If no document is open, Cancel still prints a void footer on its own.
            if (builder == null)
            {
                builder = new ByteArrayBuilder();
            }

            EndVoid footer = new EndVoid(Convert(Strings.List[539]), DateTime.Now, titleMode, regularMode);
			builder.Append(receiptFormatter.FormatVoid(footer));
            builder.Append(formatter.EmptyLines(3));
            builder.Append(sequences.PaperCut);

            // The state moves to Closed before printing. The receipt counts as closed even when
            // PrintDocument then fails.
            stateManager.Transition(ReceiptStateType.Closed);
			
			Errors errors = this.PrintDocument(builder.ToArray());
			if (errors != null)
				Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1}", "On Cancel / PrintDocument ERROR #ReceiptStateType.Closedt# ==> error", errors.Message));

			// Clears the buffer whether or not printing succeeded, so the next document starts
			// empty.
			builder = null;

			return errors;
        }

        public Errors Detects(Detects detects)
        {
            return null;
        }

        /// <summary>
        /// Shows at most 40 converted characters. If no customer display exists, the text can go to
        /// the printer instead, but only when display2Printer is set. Otherwise nothing happens.
        /// </summary>
        public Errors Display(string buffer)
        {
            buffer = Convert(buffer);

			if (display == null)
			{
				// Sends three separate print jobs: a three-byte control sequence ending in 0x02,
				// the text padded with spaces to exactly 40 characters, and then the same sequence
				// ending in 0x01.
				if (display2Printer)
				{
					if (buffer.Length > 40)
						buffer = buffer.Substring(0, 40);
					
					IByteArrayBuilder builder = new ByteArrayBuilder();
					
					builder = new ByteArrayBuilder();
					builder.Append(0x1B);
					builder.Append(0x3D);
					builder.Append(0x02);
					PrintDocument(builder.ToArray());
					
					builder = new ByteArrayBuilder();
					if (40 - buffer.Length > 0)
						buffer += new string(' ', 40 - buffer.Length);
					builder.Append(buffer);
					PrintDocument(builder.ToArray());
					
					builder = new ByteArrayBuilder();
					builder.Append(0x1B);
					builder.Append(0x3D);
					builder.Append(0x01);
					PrintDocument(builder.ToArray());
				}
				return null;
			}

			if (buffer.Length > 40)
				buffer = buffer.Substring(0, 40);


			display.Clear();
			display.ShowLine(1, buffer.Substring(0, Math.Min(20, buffer.Length)));
			display.ShowLine(2, buffer.Length > 20 ? buffer.Substring(20, buffer.Length - 20) : string.Empty);
		
			return null;
        }

        public Errors CutPaper()
        {
            return this.PrintDocument(sequences.PaperCut);
        }

        /// <summary>
        /// Adds three blank lines and then the cut command, so the last printed line is fed past
        /// the cutter.
        /// </summary>
        private void AppendPaperCut()
        {
            this.builder.Append(this.formatter.EmptyLines(3));
            this.builder.Append(this.sequences.PaperCut);
        }

        /// <summary>
        /// Closes the non-fiscal document. The state moves to Closed first, and the buffer is
        /// printed only if one exists. When footer is false, the closing text block is left out,
        /// but the paper cut is still added.
        /// </summary>
        private Errors CloseNonFiscalReceipt(bool footer)
        {
            if (!stateManager.ValidateTransition(ReceiptStateType.Closed))
            {
                return new Errors(31);
            }
            stateManager.Transition(ReceiptStateType.Closed);
            Errors errors = null;
            if (builder != null)
            {
                if (footer)
                {
                    EndOfNonFiscalReceipt receiptFooter = new EndOfNonFiscalReceipt(Convert(Strings.List[532]), DateTime.Now, titleMode, regularMode);
                    builder.Append(receiptFormatter.FormatEndOfNonFiscalReceipt(receiptFooter));
                }
                AppendPaperCut();
                errors = PrintDocument(builder.ToArray());
                builder = null;
            }

			if (errors != null)
				Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1}", "On CloseNonFiscalReceipt / PrintDocument ERROR #ReceiptStateType.Closedt# ==> error", errors.Message));
			
			return errors;
        }

        public Errors CloseNonFiscalReceipt()
        {
            return CloseNonFiscalReceipt(true);
        }

        /// <summary>
        /// Adds one converted line to the buffer opened by OpenNonFiscalReceipt. Nothing is printed
        /// until the document is closed.
        /// </summary>
        public Errors PrintNonFiscalText(string buffer)
        {
            if (!stateManager.ValidateTransition(ReceiptStateType.PrintingNonFiscal))
            {
                return new Errors(31);
            }
            builder.Append(formatter.FormatLine(Convert(buffer)));

            stateManager.Transition(ReceiptStateType.PrintingNonFiscal);

            return null;
        }

        /// <summary>
        /// Starts a new buffer that holds only the non-fiscal header. Any earlier unsent bytes in
        /// builder are dropped.
        /// </summary>
        public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
        {
            if (!stateManager.ValidateTransition(ReceiptStateType.OpenedNonFiscal))
            {
                return new Errors(31);
            }

            NonFiscalReceiptHeader nonFiscalBill = new NonFiscalReceiptHeader(Convert(Strings.List[532]), titleMode, regularMode);
            builder = new ByteArrayBuilder();
            builder.Append(receiptFormatter.FormatNonFiscalReceiptHeader(nonFiscalBill));
            
			stateManager.Transition(ReceiptStateType.OpenedNonFiscal);

            return null;
        }

		/// <summary>
		/// Opens, fills and closes a non-fiscal document in one call. A null buffer prints nothing
		/// and returns null. If a line is refused, the error is returned at once and the document
		/// is not closed.
		/// </summary>
		public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
		{
			if (buffer == null)
			{
				OnLogger.OnDebugLog("PrintNonFiscalReceipt returns NULL. StringCollection buffer parameter has NULL value");
				return null;
			}

            Errors errors;
            if ((errors = OpenNonFiscalReceipt(opens)) != null)
            {
                return errors;
            }

            foreach (string text in buffer)
            {
                if ((errors = PrintNonFiscalText(text)) != null)
                {
					return errors;
                }
            }
			// When opens.Tag is 901, the document is closed without the standard footer. A null
			// opens, or any other tag, gets the footer.
			if (opens != null && opens.Tag == 901)
			{
				return CloseNonFiscalReceipt(false);
			}
			else
			{
				return CloseNonFiscalReceipt();
			}
        }

        public Errors Drawer()
        {
            return PrintDocument(sequences.OpenDrawer);
        }

        /// <summary>
        /// Reprints the host's last bill as a copy receipt. The same open, items, payments and
        /// close path as a sale is used, so the state checks apply. The receipt number is shown in
        /// the header as "[tariff-number]".
        /// </summary>
        public Errors Duplicate()
        {
            FiscalReceipt receipt = new FiscalReceipt();
            int tariff; long number;
            Errors errors = host.GetLastBill(receipt, out tariff, out number);
            if (errors != null)
            {
                return errors;
            }
            errors = Header(LinePtr, string.Format("[{0}-{1}]", tariff, number));
            if (errors != null)
            {
                return errors;
            }
            // Header only acts on 6u, which is LinePtr. These calls with LineUser (7) and Line1
            // (8) therefore return null and change nothing.
            errors = Header(LineUser, string.Empty);
            if (errors != null)
            {
                return errors;
            }
            errors = Header(Line1, string.Empty);
            if (errors != null)
            {
                return errors;
            }
            errors = SetOperatorName(host.User.Name);
            if (errors != null)
            {
                return errors;
            }
            ReceiptsStatistics statistics = new ReceiptsStatistics();
            statistics.ReceiptCreated = receipt.DatumZatvaranjaRacuna;
            // Setting ReceiptIsCopy makes OpenFiscalReceipt print the copy banner. The closing
            // footer and the receipt counter also get the copy flag.
            statistics.ReceiptIsCopy = true;
            errors = OpenFiscalReceipt(statistics, user, this.host.PosNumber);
            if (errors != null)
            {
                return errors;
            }
            foreach (FiscalReceiptItem item in receipt.Items)
            {
                // Items are re-registered at their stored price with an extra discount of 0,
                // because any fixed discount is already carried in the TradeItem.
                errors = RegisterReceiptItem(new TradeItem(0, Convert(item.Name), item.Price,
                                                           item.OriginalPrice, (byte)item.TaxRateCode, Convert(item.Name), item.FixedPriceDiscount, "", "", item.MeasurementUnit, ""), item.Quantity, item.Price, 0);
                if (errors != null)
                {
                    return errors;
                }
            }
            foreach (FiscalReceiptPayment payment in receipt.Payments)
            {
                errors = RegisterPayment(payment.GetPayment, payment.Amount);
                if (errors != null)
                {
					Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1}", "On duplicate receipt ERROR #RegisterPayment# ==> error", errors.Message));
					return errors;
                }
            }

			// The stored fiscal identifiers and QR code URL are given to the receipt manager
			// before closing, so the copy carries the original values.
			fiscalReceiptManager.SetAnalitics(receipt.JIKR, receipt.QRCODE_URL, receipt.IKOF);

            errors = CloseFiscalReceipt(statistics);
            if (errors != null)
            {
                return errors;
            }
            return null;
        }

        public Errors Finish(ArrayList finish)
        {
            return null;
        }

        public Errors Header(uint header, string buffer)
        {
            switch (header)
            {
                case 6u:
                    headers.Line9 = Convert("Kasir: " + this.host.User.Name);
                    headers.Line10 = Convert("Op.Code:[" + this.host.User.PuOperatorCode + "]");
                    headers.Line11 = Convert("Kasa: " + this.host.PosNumber.ToString());
                    headers.Line12 = Convert("ENU:[" + this.host.User.Point.PUTcrCode + "]");
                    headers.Line8 = Convert(buffer);
                    break;
            }
            return null;
        }

        /// <summary>
        /// A receipt counts as open in any state other than Closed, including the non-fiscal
        /// states. Records, amount and tender are filled only when it is open.
        /// </summary>
        public Errors GetFiscalTransactionState(FiscalTransactionState state)
        {
            state.Open = (this.stateManager.State != ReceiptStateType.Closed);
            if (state.Open)
            {
                state.Records = this.fiscalReceiptManager.ItemsCount();
                state.Amount = this.fiscalReceiptManager.GetTotal();
                state.Tender = this.fiscalReceiptManager.GetTotalPayments();
            }
            return null;
        }

        public Errors DeleteReceiptItem(bool last)
        {
            return null;
        }

        /// <summary>
        /// Resets the void flag before checking the state, so a refused open still clears it. It
        /// then starts a new buffer with an optional copy banner and the headers, and opens the
        /// receipt manager.
        /// </summary>
        public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
			voidedReceipt = false;
			
			if (!stateManager.ValidateTransition(ReceiptStateType.OpenedFiscal))
			{
				return new Errors(31);
			}

			Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1}", logTag, "OpenFiscalReceipt"));
			builder = new ByteArrayBuilder();

			if (statistics.ReceiptIsCopy)
			{
				builder.Append(this.formatter.FormatFullLine('='));
				builder.Append(this.formatter.AlignCenter("K O P I J A"));
				builder.Append(this.formatter.EmptyLines(1));
			}
			
			builder.Append(this.receiptFormatter.FormatHeaders(this.headers));
			// FiscalMneVatExcludedFlag is built from the statistics, so the receipt manager is
			// opened with settings from this sale's ReceiptsStatistics.
			this.fiscalReceiptManager.Open(new FiscalMneVatExcludedFlag(statistics));
			this.stateManager.Transition(ReceiptStateType.OpenedFiscal);
            return null;
        }

        /// <summary>
        /// Records one item with the given quantity and discount, then prints it. For a void line,
        /// quantity is negative.
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
        {
            if (!stateManager.ValidateTransition(ReceiptStateType.ItemsRegistration))
            {
                return new Errors(31);
            }

            // The amounts are calculated from the item before its texts are converted. The
            // converted names are what gets printed.
            fiscalReceiptManager.Calculate(tradeItem, quantity, off, taxRates);
            tradeItem.Name = Convert(tradeItem.Name);
            tradeItem.Jme = Convert(tradeItem.Jme);
            tradeItem.NameItemScreenDisplay = Convert(tradeItem.NameItemScreenDisplay);

            // The discount layout is used only when discounts are enabled, the item is not marked
            // UsePriceAlways, and it has a discount. For example, Price 9, OriginalPrice 10 and
            // DiscountPercent 0 gives true. Price equal to OriginalPrice with 0% gives false.
            bool newFormatFlag = useDiscount && !(tradeItem.UsePriceAlways) && (tradeItem.DiscountPercent > 0 || tradeItem.OriginalPrice != tradeItem.Price);
            TradeItem tradeItemCopy = fiscalReceiptManager.GetCopyOnTradeItem(tradeItem, quantity, newFormatFlag, taxRates);
            this.builder.Append(this.receiptFormatter.FormatReceiptItemDiscount(tradeItemCopy, quantity, newFormatFlag, this.fiscalItemDiscountDisplay));

			Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1}", logTag, "RegisterReceiptItem"));
            stateManager.Transition(ReceiptStateType.ItemsRegistration);

            return null;
        }

        /// <summary>
        /// Same as the overload above with the quantity fixed at 1. Here the debug log is written
        /// after the state transition rather than before it.
        /// </summary>
        public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
        {
            if (!stateManager.ValidateTransition(ReceiptStateType.ItemsRegistration))
            {
                return new Errors(31);
            }
            this.fiscalReceiptManager.Calculate(tradeItem, 1m, off, this.taxRates);
            tradeItem.Name = this.Convert(tradeItem.Name);
            tradeItem.Jme = this.Convert(tradeItem.Jme);
            tradeItem.NameItemScreenDisplay = this.Convert(tradeItem.NameItemScreenDisplay);
            bool newFormatFlag = this.useDiscount && !(tradeItem.UsePriceAlways) && (tradeItem.DiscountPercent > 0 || tradeItem.OriginalPrice != tradeItem.Price);
            TradeItem tradeItemCopy = this.fiscalReceiptManager.GetCopyOnTradeItem(tradeItem, 1m, newFormatFlag, this.taxRates);
            this.builder.Append(this.receiptFormatter.FormatReceiptItemDiscount(tradeItemCopy, 1m, newFormatFlag, this.fiscalItemDiscountDisplay));
            this.stateManager.Transition(ReceiptStateType.ItemsRegistration);

			Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1}", logTag, "RegisterReceiptItem"));
			return null;
        }

        /// <summary>
        /// Records one payment. Payment Id 652 is returned at once: nothing is printed, recorded or
        /// moved to a new state.
        /// </summary>
        public Errors RegisterPayment(Payment payment, decimal amount)
        {
            if (payment.Id == 652)
			{
                return null;
            }
            if (!stateManager.ValidateTransition(ReceiptStateType.PaymentsRegistration))
            {
                return new Errors(31);
            }

            // The first payment after the items prints a block with the receipt total and the tax
            // breakdown from calculator. Later payments skip it because the state is already
            // PaymentsRegistration.
            if (stateManager.State == ReceiptStateType.ItemsRegistration)
            {
                PrePayments prePayments = new PrePayments(Convert(Strings.List[535]), fiscalReceiptManager.GetTotal(), calculator.Calculate(fiscalReceiptManager.GetFiscalReceipt(false), useSubsetTaxRatex));
                IFormatPrePayments prePaymentsFormatter = fiscalReceiptManager.FormatPrePaymentsFactory(formatter, culture);
                builder.Append(prePaymentsFormatter.FormatPrePayments(prePayments));
            }

            var receiptPayment = new FiscalReceiptPayment(payment, amount);
            // On a void receipt, payments are still recorded in the manager so the totals stay
            // correct, but no payment line is printed.
            if (!voidedReceipt)
            {
                builder.Append(receiptFormatter.FormatPayment(receiptPayment, this));
            }

            fiscalReceiptManager.AddReceiptPayment(receiptPayment);
            stateManager.Transition(ReceiptStateType.PaymentsRegistration);

			Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1}", logTag, "RegisterPayment"));
            return null;
        }

        /// <summary>
        /// Sends a cash deposit or withdrawal and prints a slip showing the cash balance after it.
        /// Positive amounts go in and negative amounts come out.
        /// </summary>
        public Errors Deposit(Albeno.Pos.Devices.Deposit deposit, decimal amount)
        {
            CheckStatusCash cashInRegister = new CheckStatusCash();
            Errors errors = host.GetCashInRegister(cashInRegister);

            // At final deposit, the cash is cleared from the figures. Current cash is taken out of
            // the register balance only when the sector has no end-of-session deposit setting.
            if (deposit.IsInitialDeposit == OnLineDepositType.InitialDepositFinalize)
            {
                if (host.User.Point.Sector.EDepositOnEndSession == null)
                    cashInRegister.StanjeKase -= cashInRegister.Gotovina;
                cashInRegister.Gotovina = 0;
            }
            // For example, amount 100 with Gotovina 0 and StanjeDepozit 50 resets StanjeKase to 0,
            // so the slip shows a status of 100.
            if (amount > 0 && cashInRegister.Gotovina == 0 && cashInRegister.StanjeDepozit > 0)
            {
                cashInRegister.StanjeKase = 0;
            }
            decimal cashBalance = cashInRegister.StanjeKase;
            // With ForceDepositFinalize, the starting balance becomes -amount, so the printed
            // status cashBalance + amount is exactly 0.
            if (deposit.IsInitialDeposit == OnLineDepositType.ForceDepositFinalize)
            {
                cashBalance = -amount;
            }
            // The error from GetCashInRegister is only checked after the local adjustments above.
            // Nothing is sent when it failed.
            if (errors != null)
            {
				Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1}", logTag, "Deposit+error = " + errors.Message));
				return errors;
            }

			Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1},{2}",
												logTag,
												"[Send Depozit]",
												"[amount = " + amount + "]"
												));

			errors = fiscalize.SendDeposit(amount, (deposit.IsInitialDeposit == OnLineDepositType.InitialDepositTrue));

			if (errors != null)
			{
				Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1}",
												logTag,
												"[error = " + errors.Message + "]"
												));

				// Only an error with Reset set stops here. Any other send error still prints the
				// slip, with MSG_SLANJE_DEPOZITA_ERROR appended.
				if (errors.Reset)
				{
					return errors;
				}
			}


            // A zero amount, or SendDepositWithoutSlip, skips printing. In that case the returned
            // value is the send result. Otherwise it is the print result.
            if (amount != 0 && deposit.IsInitialDeposit != OnLineDepositType.SendDepositWithoutSlip)
            {
                DepositPersentHelper depositPercentHelper = new DepositPersentHelper(host);
                Deposit depositToPrint = new Deposit(amount, cashBalance + amount, depositPercentHelper.LX_DEPOSIT_IN, depositPercentHelper.LX_DEPOSIT_STATUS, DateTime.Now);

                // For withdrawals, the slip shows the positive value with the OUT label. For
                // example, amount -50 with cashBalance 200 prints 50 out and status 150.
                if (amount < 0)
                {
                    depositToPrint = new Deposit(-amount, cashBalance + amount, depositPercentHelper.LX_DEPOSIT_OUT, depositPercentHelper.LX_DEPOSIT_STATUS, DateTime.Now);
                }
                builder = new ByteArrayBuilder();
                builder.Append(receiptFormatter.FormatHeadersHeader(headers));

                builder.Append(receiptFormatter.FormatDeposit(depositToPrint, host.User.Name));
				if (errors != null)
					builder.Append(MSG_SLANJE_DEPOZITA_ERROR);

                AppendPaperCut();
                errors = PrintDocument(builder.ToArray());
            }

			// The status reported back to the caller deducts StanjeDepozit only for a zero amount
			// when there is no end-of-session deposit setting.
			deposit.Status = cashInRegister.StanjeKase - (amount == 0 && host.User.Point.Sector.EDepositOnEndSession == null ? cashInRegister.StanjeDepozit : 0);
            deposit.CashOnly = cashInRegister.Gotovina;

            return errors;
        }




        /// <summary>
        /// Pays the rest of the total in cash using the sector's cash payment id. For example,
        /// total 30.00 with 20.00 already paid registers 10.00. A fully paid receipt registers 0.
        /// </summary>
        public Errors RegisterCashPaymentTotal()
        {
            Errors errors = RegisterPayment(
                                new Payment(host.User.Point.Sector.Cashs.Id,
                                            fiscalReceiptManager.GetTotal() -
                                            fiscalReceiptManager.GetTotalPayments(), PaymentType.Cash),
                                fiscalReceiptManager.GetTotal() - fiscalReceiptManager.GetTotalPayments());
			if (errors != null)
				Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1}", "On RegisterCashPaymentTotal method ERROR #RegisterPayment# ==> error", errors.Message));

			return errors;
        }

        /// <summary>
        /// Closes the sale. The receipt is sent through IOnLineFiscalize, the footer and fiscal
        /// data are added, and the result is printed. On success, the total and the change are
        /// shown on the display.
        /// </summary>
        public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
        {
            if (!stateManager.ValidateTransition(ReceiptStateType.Closed))
            {
                return new Errors(31);
            }

            decimal payments = fiscalReceiptManager.GetTotalPayments();
            decimal total = fiscalReceiptManager.GetTotal();

			FiscalReceipt fiscalReceipt = fiscalReceiptManager.GetFiscalReceipt(true);

			// The send error is stored on opens.ERROR rather than returned, so the caller sees it
			// there. Printing continues either way.
			opens.ERROR = fiscalize.SendReceipt(fiscalReceipt, opens);

			// The footer is given payments - total as the change. For example, 20.00 paid on a
			// 12.50 total gives 7.50.
			EndOfFiscalReceipt footer = new EndOfFiscalReceipt(Convert(Strings.List[524]), payments, Convert(Strings.List[893]), payments - total, opens.ReceiptCreated, user);
            builder.Append(this.receiptFormatter.FormatEndOfFiscalReceipt(footer, this.voidedReceipt));

			IGenerateFiscalizationReceiptId generateFiscalizationReceiptId = new GenerateReceiptIdMne(host.GetCompany.PUBusinessUnitCode, host.User.Point.PUTcrCode);
            IEndOfReceiptFooter endOfReceiptFooter = new EndOfReceiptFooter(fiscalReceiptManager.ItemsCount(), headers.Line8, generateFiscalizationReceiptId, opens.ReceiptIsCopy == false);
            // The item count and internal number rows are printed only when they have content. The
            // fiscal number line always follows.
            if (endOfReceiptFooter.ItemsCount > 0)
            {
                this.builder.Append(this.formatter.AlignLeftLeftColumn("BROJ ARTIKALA"));
                this.builder.Append(this.formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0}", new object[] { endOfReceiptFooter.ItemsCount })));
                this.builder.Append(this.formatter.EmptyLines(1));
            }
            if (!string.IsNullOrEmpty(endOfReceiptFooter.InternalPosNumber))
            {
                this.builder.Append(this.formatter.AlignLeftLeftColumn("INT.BR.RACUNA"));
                this.builder.Append(this.formatter.AlignRightRightColumn(endOfReceiptFooter.InternalPosNumber));
                this.builder.Append(this.formatter.EmptyLines(1));
            }
            this.builder.Append("FISK.BR.RACUNA ");
            this.builder.Append(this.formatter.EmptyLines(1));
            this.builder.Append(this.formatter.AlignCenter(endOfReceiptFooter.FiscalPosNumber));
            this.builder.Append(this.formatter.EmptyLines(1));
            this.builder.Append(this.formatter.FormatFullLine('-'));
            
			// IOnLineFiscalize writes the IKOF, JIKR and QR code into the buffer itself, using the
			// same formatter so the line widths match.
			fiscalize.AppendData(this.builder, OnLineFiscalizeAppendDataType.IKOF, this.formatter);
			this.builder.Append(this.formatter.EmptyLines(1));
			fiscalize.AppendData(this.builder, OnLineFiscalizeAppendDataType.JIKR, this.formatter);
			this.builder.Append(this.formatter.EmptyLines(1));
			this.builder.Append(this.formatter.EmptyLines(1));
            
			fiscalize.AppendData(this.builder, OnLineFiscalizeAppendDataType.QRCode, this.formatter);			
		
			this.builder.Append(this.formatter.EmptyLines(1));
            this.builder.Append(this.formatter.AlignCenter("REKLAMACIJA VAZI SAMO UZ PRILOZEN RACUN"));

            IEndOfReceiptFooterText endOfReceiptFooterText = new EndOfReceiptFooterTaxFree().Create(new EndOfReceiptFooterTextParamWrapper(opens.PartnerInfoOnDocument), formatter, paperwidth);
            StringCollection customText = endOfReceiptFooterText.CustomText();
            foreach (string line in customText)
            {
                this.builder.Append(line);
            }

			// On a send error, everything built so far is discarded and a new buffer is started.
			// Ptr -101 and -201 each print headers and a marker block. Any other Ptr value
			// produces a slip that holds only blank lines and a cut.
			if (opens.ERROR != null)
			{
				this.builder = new ByteArrayBuilder();

				if (opens.ERROR.Ptr == -101)
				{
					this.builder.Append(this.receiptFormatter.FormatHeaders(this.headers));
					this.builder.Append(this.formatter.EmptyLines(1));
					this.builder.Append(new string('*', paperwidth));
					this.builder.Append(this.formatter.AlignCenter(TAG_RACUN_ZA_STORNIRANJE));
					this.builder.Append(this.formatter.EmptyLines(1));
					this.builder.Append(this.formatter.AlignLeftLeftColumn("GUID ID:"));
					this.builder.Append(this.formatter.EmptyLines(1));
					this.builder.Append(this.formatter.AlignRightRightColumn(opens.PK_GUID_RECEIPT.ToString()));
					this.builder.Append(this.formatter.EmptyLines(1));
				}

				if (opens.ERROR.Ptr == -201)
				{
					this.builder.Append(this.receiptFormatter.FormatHeaders(this.headers));
					this.builder.Append(this.formatter.EmptyLines(1));
					this.builder.Append(new string('*', paperwidth));
					this.builder.Append(this.formatter.AlignCenter(MSG_RACUN_STORNIRAN_U_BAZI));
					this.builder.Append(this.formatter.EmptyLines(1));
					this.builder.Append(this.formatter.AlignCenter(MSG_STAVKE_UKLONJENE_IZ_LISTE));
					this.builder.Append(this.formatter.EmptyLines(1));
				}
			}
			else
			{
				// On success, the receipt counter is advanced with the copy flag. A result of 0 or
				// less returns its error before the Closed transition and before anything is
				// printed.
				int value = OnLineFiscalizationReceiptCounter.Set(opens.ReceiptIsCopy);

				if (value <= 0)
				{
					return OnLineFiscalizationReceiptCounter.ErrorsResult(0);
				}
			}

            // The receipt is marked closed before printing, so a print failure below still leaves
            // it closed.
            this.stateManager.Transition(ReceiptStateType.Closed);
            
			this.AppendPaperCut();

			Errors errors = this.PrintDocument(this.builder.ToArray());
			this.builder = null;

			if (errors != null)
			{
				Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1}", "On CloseFiscalReceipt / PrintDocument ERROR #ReceiptStateType.Closedt# ==> error", errors.Message));
				return errors;
			}
			else
			{
				// A separate 10/20-column formatter lays out the total and the change for the two
				// 20-character display lines.
				IFormatter formatter = new Formatter(10, 20);

				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(formatter.AlignLeftLeftColumn(Strings.List[535]));
				stringBuilder.Append(formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", new object[] { total })));
				stringBuilder.Append(formatter.AlignLeftLeftColumn(Strings.List[893].ToUpper()));
				stringBuilder.Append(formatter.AlignRightRightColumn(string.Format(culture, "{0:#,##0.00}", new object[] { payments - total })));

				// The receipt manager is cleared only after a successful print. A print error
				// returns before this line.
				this.fiscalReceiptManager.Close();

				Albeno.Pos.Logger.Log.Debug(string.Format("{0},{1}", logTag, "CloseFiscalReceipt"));

				errors = Display(stringBuilder.ToString());
				return errors;
			}
		}



        public Errors DeleteTradeItem(int ptr)
        {
            return null;
        }

        public Errors DeleteTradeItemAll()
        {
            return null;
        }

        public Errors GetTradeItem(TradeItem tradeItem, int ptr)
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

        public Errors SetTradeItem(ref List<object> records, byte id, string content)
        {
            return null;
        }

        public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
        {
            return null;
        }

        public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
        {
            return null;
        }

        public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
        {
            return null;
        }

        public Errors PrintDiagnosticReport()
        {
            return null;
        }

        public Errors PrintTradeItemsReport(bool all)
        {
            return null;
        }

        /// <summary>
        /// Ignores the result object and prints the same Z report as PrintZReport.
        /// </summary>
        public Errors PrintZReportLogged(ReportZResultFiscal result)
        {
            return this.PrintZReport();
        }

        public Errors RemainingZReport(ReportZResultFiscal result)
        {
            return null;
        }

		/// <summary>
		/// Prints any report built by the host. A report with no items returns Errors(540) and
		/// prints nothing.
		/// </summary>
		private Errors PrintReport(Report report)
		{
			if (report.Items.Count == 0)
				return new Errors(540);

			this.builder = new ByteArrayBuilder();
			this.builder.Append(this.receiptFormatter.FormatReport(this.headers, report));
			this.AppendPaperCut();
			return this.PrintDocument(this.builder.ToArray());
		}

		public Errors PrintPeriodicReport(DateTime start, DateTime stop)

		{
			Report report = new Report(Convert(Strings.List[542]), DateTime.Now, Convert(Strings.List[534]), Convert(Strings.List[535]), titleMode, regularMode);
			report.Period = new Period(start, stop);

			Errors errors = host.GetPeriodicReport(report, start, stop);
			if (errors != null)
			{
				return errors;
			}

			return PrintReport(report);
		}

		public Errors PrintXReport(bool partial)
		{
			Report report = new Report(Convert(Strings.List[541]), DateTime.Now, Convert(Strings.List[534]), Convert(Strings.List[535]), titleMode, regularMode);
			Errors errors = host.GetXReport(report);
			if (errors != null)
			{
				return errors;
			}
			return PrintReport(report);
		}

		public Errors PrintZReport()
		{
			Report report = new Report(Convert(Strings.List[533]), DateTime.Now, Convert(Strings.List[534]), Convert(Strings.List[535]), titleMode, regularMode);
			Errors errors = host.GetZReport(report);
			if (errors != null)
			{
				return errors;
			}
			return PrintReport(report);
		}

		/// <summary>
		/// Loads company data for the configured POS number, then builds the headers, tax rates,
		/// culture and tax calculator. A host error returns before any of these are set, and
		/// Started stays false.
		/// </summary>
		public Errors Start(Port port)
		{
			CompanyData company = new CompanyData();
			Errors errors = host.GetCompanyData(posConfiguration.PosNumber, company);
			if (errors != null)
			{
				return errors;
			}
			InitializeHeaders(company);
			InitializeTaxRates(company.TaxRates);
			// The company's Lcid sets number formatting for the receipt formatter, and for the
			// totals and counts printed in this class.
			culture = new CultureInfo(company.Lcid);
			receiptFormatter.Culture = culture;

			calculator = new ReceiptTaxRatesCalculator(taxRates.Values, new GetTaxAmountFiscalizationOnLine());
			started = true;
			return null;
		}

        private void InitializeHeaders(CompanyData company)
        {
            headers = new Headers();
            headers.Line0 = Convert(company.Name);
            headers.Line1 = Convert(company.Address);
            headers.Line2 = Convert(company.City);
            headers.Line3 = Convert(company.TaxID);
            headers.Line4 = Convert(company.DepartmentName);
            headers.Line5 = Convert(company.DepartmentAddress);
            headers.Line6 = Convert(company.DepartmentCity);
            headers.Line7 = Convert("[" + company.PUBusinessUnitCode + "]");
        }

        /// <summary>
        /// Converts each rate name for printing and indexes the rates by code. A duplicate code
        /// makes Dictionary.Add throw.
        /// </summary>
        private void InitializeTaxRates(IEnumerable<TaxRate> rates)
        {
            taxRates = new Dictionary<int, TaxRate>();
            foreach (TaxRate rate in rates)
            {
                rate.Name = Convert(rate.Name);
                taxRates.Add(rate.Code, rate);
            }
        }

		/// <summary>
		/// Only checks that the printer queue can be opened by name. A false result or a
		/// RawPrinterException becomes an error naming the printer. Other exceptions are not
		/// caught.
		/// </summary>
		public Errors Status()
		{
			string errorString = "Greška prilikom inicijalizacije štampača.";
			string helpString = "Proverite konfiguraciju";

			try
			{
				IntPtr hPrinter = new IntPtr(0);
				var result = Albeno.Devices.Printers.RawPrinterUtility.PosPrinterNative.OpenPrinter(printerName, out hPrinter, IntPtr.Zero);
				if (result == false)
				{
					Albeno.Pos.Logger.Log.Error(string.Format("{0},{1}", errorString, helpString));
					return new Errors(string.Format("{0}{1}{2}{3}", errorString, helpString, Environment.NewLine, printerName));
				}

				return null;
			}
			catch (Albeno.Devices.Printers.RawPrinterUtility.RawPrinterException ex)
			{
				Albeno.Pos.Logger.Log.Error(string.Format("{0},{1}", errorString, helpString), ex);
				return new Errors(string.Format("{0}{1}{2}", errorString, Environment.NewLine, helpString));
			}
		}

        public void Stop()
        {
            started = false;
        }

        public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
        {
            return record;
        }

        /// <summary>
        /// Tax rate code N fills slot N-1, so codes are treated as starting at 1. For example, code
        /// 3 sets Used[2] and Tariff[2]. The codes must fit the size of the tariffs arrays.
        /// </summary>
        public Errors Tariffs(Tariffs tariffs)
        {
            foreach (var keyValuePair in taxRates)
            {
                tariffs.Used[keyValuePair.Key - 1] = true;
                tariffs.Tariff[keyValuePair.Key - 1] = keyValuePair.Value.Rate;
            }
            return null;
        }

        public Errors SetTime()
        {
            return null;
        }

        /// <summary>
        /// All three Time overloads return Errors(222) without contacting the printer.
        /// </summary>
        public Errors Time(bool back)
        {
            return new Errors(222);
        }

        public Errors Time(ref string date)
        {
            return new Errors(222);
        }

        public Errors Time(ref DateTime date)
        {
            return new Errors(222);
        }

        public Errors CheckServer(string parameter)
        {
            return null;
        }

        /// <summary>
        /// Changes the name on the shared User object, which is then used in the closing footer of
        /// later receipts.
        /// </summary>
        public Errors SetOperatorName(string name)
        {
            user.Name = Convert(name);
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

        /// <summary>
        /// Sends the bytes to the printer queue as one raw job. A RawPrinterException is logged and
        /// becomes Errors(25). Any other exception reaches the caller.
        /// </summary>
        private Errors PrintDocument(byte[] bytes)
        {            
            try
            {
				Albeno.Devices.Printers.RawPrinterUtility.PosPrinterNative.EpPrintRawDocument(printerName, bytes);
            }
            catch (Albeno.Devices.Printers.RawPrinterUtility.RawPrinterException exception)
            {
                Albeno.Pos.Logger.Log.Error("Generic thermal printer error", exception);
                return new Errors(25);
            }

            return null;
        }

        public int Capacity
        {
            get
            {
                return 500000;
            }
        }

        public decimal FaultLimit
        {
            get
            {
                return 5m;
            }
        }

        public bool FinishAll
        {
            get
            {
                return true;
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
                return false;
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
                return 0;
            }
        }

        public bool FlagSkipOff
        {
            get
            {
                return true;
            }
        }

        public bool FlagTimeAdjust
        {
            get
            {
                return false;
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

        public bool Fiscalized
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// True while a non-fiscal document is open or being filled.
        /// </summary>
        public bool HasDocument
        {
            get
            {
                return this.stateManager.State == ReceiptStateType.OpenedNonFiscal ||
					   this.stateManager.State == ReceiptStateType.PrintingNonFiscal;
            }
        }

        /// <summary>
        /// True from opening a fiscal receipt until it is closed.
        /// </summary>
        public bool HasReceipt
        {
            get
            {
                return this.stateManager.State == ReceiptStateType.OpenedFiscal ||
                       this.stateManager.State == ReceiptStateType.ItemsRegistration || 
                       this.stateManager.State == ReceiptStateType.PaymentsRegistration;
            }
        }

        /// <summary>
        /// These numbers are the header ids passed to Header. Only LinePtr (6) has any effect
        /// there.
        /// </summary>
        public uint Line1
        {
            get
            {
                return 8u;
            }
        }

        public uint Line2
        {
            get
            {
                return 9u;
            }
        }

        public uint LinePtr
        {
            get
            {
                return 6u;
            }
        }

        public uint LineUser
        {
            get
            {
                return 7u;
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

        public bool Started
        {
            get
            {
                return this.started;
            }
        }

        public bool StatusOnRecord
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Tariffs fills the slot at each rate code minus 1, so with a limit of 9 the codes in use
        /// are expected to be 1–9.
        /// </summary>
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
                return this.user;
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
                return this.useDiscount;
            }
            set
            {
                this.useDiscount = value;
            }
        }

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
                return true;
            }
        }

        public bool NoVoidItemOnFiscal
        {
            get
            {
                return true;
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
                return this.additionalInfoNonFiscalTextList;
            }
            set
            {
                this.additionalInfoNonFiscalTextList = value;
            }
        }

        public bool OnLineFiscalization
        {
            get { return true; }
        }


        /// <summary>
        /// Opens a normal fiscal receipt first, which clears voidedReceipt, and only then sets the
        /// void flag and prints the asterisk banner. If the open is refused, the flag stays false.
        /// </summary>
        public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
        {
            Errors errors = OpenFiscalReceipt(statistics, user, ptr);
            if (errors != null)
            {
                return errors;
            }
            voidedReceipt = true;
            builder.Append(new string('*', paperwidth));
            builder.Append(formatter.EmptyLines(1));
            // Seventeen spaces of indent place the label inside the banner, which is 42 characters
            // wide.
            builder.Append(new string(' ', 17) + MSG_STORNO);
            builder.Append(formatter.EmptyLines(1));
            builder.Append(new string('*', paperwidth));
            builder.Append(formatter.EmptyLines(1));
            return null;
        }


        /// <summary>
        /// Registers a returned item with its count negated. For example, Count 2 is registered as
        /// quantity -2 at PriceOff, with no extra discount.
        /// </summary>
        public Errors RegisterVoidReceiptItem(Back tradeItem)
        {
            return RegisterReceiptItem(new TradeItem(0, Convert(tradeItem.Name), tradeItem.PriceOff,
                                                     tradeItem.Price, (byte) tradeItem.TariffFiscal,
                                                     Convert(tradeItem.Name), tradeItem.PriceOff,
                                                     Convert(tradeItem.ItemTagFiscal), Convert(tradeItem.IdItem),
                                                     tradeItem.Jme, tradeItem.EanCode),
                                       -tradeItem.Count, tradeItem.PriceOff, 0m);
        }

        /// <summary>
        /// Prints only the first writer entry: its Ids bytes, a one-byte length, then the content
        /// as ASCII. An empty list throws.
        /// </summary>
        public Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters)
        {
            Errors errors;
            if ((errors = OpenNonFiscalReceipt(null)) != null)
            {
                return errors;
            }
            string content = fiscalWriters[0].Content;
            builder.Append(fiscalWriters[0].Ids);
            // The byte cast keeps only the low 8 bits of the length. For example, 300 characters
            // are sent as a length of 44.
            builder.Append((byte) content.Length);
            builder.Append(Encoding.ASCII.GetBytes(content));
            return CloseNonFiscalReceipt();
        }

        public override int PaperWidth
        {
            get { return paperwidth; }
        }
	}
}

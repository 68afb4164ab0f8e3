using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
	/// <summary>
	/// Test class.
	/// </summary>
	internal class Fp000 : FiscalBase, IFiscal
	{
		#region Fields

		private readonly IItemAmountCalculator amountCalculator = new AppliedPriceItemAmountCalculator();
		private bool useDiscount = false;
		private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;
		private IList<string> additionalInfoNonFiscalTextList = new List<string>();
		private CancelEventHandler loopEventHandler;
		private CancelEventHandler waitChangedHandler;
		#endregion

		#region Methods

		/// <summary>
		/// Label starting from a receipt no.
		/// </summary>
		/// <returns>The label.</returns>
		public string ReceiptNoLabeler()
		{
			return string.Empty;
		}

		/// <summary>
		/// Cancel the current operation.
		/// </summary>
		/// <returns>The error state(s).</returns>
		public Errors Cancel()
		{
			// Every operation here returns null to mean the device reported no error state.
			// Callers that test for null treat each call as a success.
			return null;
		}

		/// <summary>
		/// Print a report.
		/// </summary>
		/// <param name="result"></param>
		/// <returns>The error state(s).</returns>
		public Errors PrintZReportLogged(ReportZResultFiscal result)
		{
			// The result argument is not filled in. Both the logged and the plain Z report reduce
			// to PrintZReport, which returns null.
			return PrintZReport();
		}

		/// <summary>
		/// How many days left until a Z report.
		/// </summary>
		/// <param name="result"></param>
		/// <returns>The error state(s).</returns>
		public Errors RemainingZReport(ReportZResultFiscal result)
		{
			return null;
		}

		/// <summary>
		/// Detect a device.
		/// </summary>
		/// <param name="detects"></param>
		/// <returns>The error state(s).</returns>
		public Errors Detects(Detects detects)
		{
			return null;
		}

		/// <summary>
		/// Deposit.
		/// </summary>
		/// <param name="deposit"></param>
		/// <param name="amount"></param>
		/// <returns>The error state(s).</returns>
		public Errors Deposit(Deposit deposit, decimal amount)
		{
			// All three deposit figures are set to the same stock value of 100000. The amount
			// argument is ignored, so callers always see identical in, out and status values.
			deposit.In = deposit.Out = deposit.Status = 100000m;

			return null;
		}

		/// <summary>
		/// Display something.
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns>The error state(s).</returns>
		public Errors Display(string buffer)
		{
			return null;
		}

		/// <summary>
		/// Cut paper.
		/// </summary>
		/// <returns>The error state(s).</returns>
		public Errors CutPaper()
		{
			return null;
		}

		/// <summary>
		/// Close a non fiscal receipt.
		/// </summary>
		/// <returns>The error state(s).</returns>
		public Errors CloseNonFiscalReceipt()
		{
			return null;
		}

		/// <summary>
		/// Print a non fiscal text.
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns>The error state(s).</returns>
		public Errors PrintNonFiscalText(string buffer)
		{
			return null;
		}

		/// <summary>
		/// Open a non fiscal receipt.
		/// </summary>
		/// <param name="opens"></param>
		/// <returns>The error state(s).</returns>
		public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
		{
			return null;
		}

		/// <summary>
		/// Print a non fiscal receipt.
		/// </summary>
		/// <param name="opens"></param>
		/// <param name="buffer"></param>
		/// <returns>Returns Error.</returns>
		public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
		{
			return null;
		}

		/// <summary>
		/// Open the drawer.
		/// </summary>
		/// <returns>The error state(s).</returns>
		public Errors Drawer()
		{
			return null;
		}

		/// <summary>
		/// Print duplicate bills.
		/// </summary>
		/// <returns>The error state(s).</returns>
		public Errors Duplicate()
		{
			return null;
		}

		/// <summary>
		/// Finish.
		/// </summary>
		/// <param name="finish"></param>
		/// <returns>The error state(s).</returns>
		public Errors Finish(ArrayList finish)
		{
			return null;
		}

		/// <summary>
		/// Header.
		/// </summary>
		/// <param name="header"></param>
		/// <param name="buffer"></param>
		/// <returns>The error state(s).</returns>
		public Errors Header(uint header, string buffer)
		{
			return null;
		}

		/// <summary>
		/// Registers the cash payment total type.
		/// </summary>
		/// <returns>Errors.</returns>
		public Errors RegisterCashPaymentTotal()
		{
			return null;
		}

		/// <summary>
		/// Delete a receipt item.
		/// </summary>
		/// <param name="last"></param>
		/// <returns>The error state(s).</returns>
		public Errors DeleteReceiptItem(bool last)
		{
			return null;
		}

		/// <summary>
		/// Close a receipt.
		/// </summary>
		/// <param name="opens"></param>
		/// <returns>The error state(s).</returns>
		public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
		{
			return null;
		}

		/// <summary>
		/// Open a fiscal receipt.
		/// </summary>
		/// <param name="statistics"></param>
		/// <param name="user"></param>
		/// <param name="ptr"></param>
		/// <returns>The error state(s).</returns>
		public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
		{
			return null;
		}

		/// <summary>
		/// Pay a bill.
		/// </summary>
		/// <param name="payment"></param>
		/// <param name="amount"></param>
		/// <returns>The error state(s).</returns>
		public Errors RegisterPayment(Payment payment, decimal amount)
		{
			return null;
		}

		/// <summary>
		/// Register an item.
		/// </summary>
		/// <param name="tradeItem"></param>
		/// <param name="price"></param>
		/// <param name="off"></param>
		/// <returns>The error state(s).</returns>
		public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
		{
			return null;
		}

		/// <summary>
		/// Register an item.
		/// </summary>
		/// <param name="tradeItem"></param>
		/// <param name="quantity"></param>
		/// <param name="price"></param>
		/// <param name="off"></param>
		/// <returns>The error state(s).</returns>
		public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
		{
			return null;
		}

		/// <summary>
		/// Get the staus of the current receipt.
		/// </summary>
		/// <param name="state"></param>
		/// <returns>The error state(s).</returns>
		public Errors GetFiscalTransactionState(FiscalTransactionState state)
		{
			return null;
		}

		/// <summary>
		/// Delete an item from a receipt.
		/// </summary>
		/// <param name="ptr"></param>
		/// <returns>Returns Errors Type.</returns>
		public Errors DeleteTradeItem(int ptr)
		{
			return null;
		}

		/// <summary>
		/// Delete all item from a receipt.
		/// </summary>
		/// <returns>The error state(s).</returns>
		public Errors DeleteTradeItemAll()
		{
			return null;
		}

		/// <summary>
		/// Get an item from records.
		/// </summary>
		/// <param name="tradeItem"></param>
		/// <param name="ptr"></param>
		/// <returns>The error state(s).</returns>
		public Errors GetTradeItem(TradeItem tradeItem, int ptr)
		{
			// Only Tariff is filled in, always with 4. The ptr argument is ignored, so every
			// lookup returns the same tariff.
			tradeItem.Tariff = 4;

			return null;
		}

		/// <summary>
		/// Set up an item before registering.
		/// </summary>
		/// <param name="tradeItem"></param>
		/// <param name="names"></param>
		/// <returns>The error state(s).</returns>
		public Errors SetTradeItem(TradeItem tradeItem, bool names)
		{
			return null;
		}

		/// <summary>
		/// Set up an item before registering.
		/// </summary>
		/// <param name="tradeItem"></param>
		/// <returns>The error state(s).</returns>
		public Errors SetTradeItem(TradeItem tradeItem)
		{
			return null;
		}

		/// <summary>
		/// Set up an item before registration.
		/// </summary>
		/// <param name="records"></param>
		/// <param name="id"></param>
		/// <param name="content"></param>
		/// <returns>The error state(s).</returns>
		public Errors SetTradeItem(ref List<object> records, byte id, string content)
		{
			return null;
		}

		/// <summary>
		/// Check and adjust the item to state, tariff.
		/// </summary>
		/// <param name="tradeItem"></param>
		/// <param name="names"></param>
		/// <param name="tariff"></param>
		/// <returns>The error state(s).</returns>
		public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
		{
			return null;
		}

		/// <summary>
		/// Update an item.
		/// </summary>
		/// <param name="tradeItem"></param>
		/// <param name="price"></param>
		/// <returns>The error state(s).</returns>
		public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
		{
			return null;
		}

		/// <summary>
		/// Items count.
		/// </summary>
		/// <param name="tradeItems"></param>
		/// <returns>The error state(s).</returns>
		public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
		{
			// int.MaxValue capacity together with a count of 0 means a caller's free-space check
			// never fails.
			tradeItems.Capacity = int.MaxValue;
			tradeItems.Count = 0;
			// Name is given a fixed 32.
			tradeItems.Name = 32;

			return null;
		}

		/// <summary>
		/// Print diagnostic.
		/// </summary>
		/// <returns>The error state(s).</returns>
		public Errors PrintDiagnosticReport()
		{
			return null;
		}

		/// <summary>
		/// Print articles.
		/// </summary>
		/// <param name="all"></param>
		/// <returns>The error state(s).</returns>
		public Errors PrintTradeItemsReport(bool all)
		{
			return null;
		}

		/// <summary>
		/// Print periodic report in dates.
		/// </summary>
		/// <param name="start"></param>
		/// <param name="stop"></param>
		/// <returns>The error state(s).</returns>
		public Errors PrintPeriodicReport(DateTime start, DateTime stop)
		{
			return null;
		}

		/// <summary>
		/// Print daily report.
		/// </summary>
		/// <param name="partial"></param>
		/// <returns>The error state(s).</returns>
		public Errors PrintXReport(bool partial)
		{
			return null;
		}

		/// <summary>
		/// Print end of day report.
		/// </summary>
		/// <returns>The error state(s).</returns>
		public Errors PrintZReport()
		{
			return null;
		}

		/// <summary>
		/// Start communication on port.
		/// </summary>
		/// <param name="port"></param>
		/// <returns>The error state(s).</returns>
		public Errors Start(Serials.Port port)
		{
			return null;
		}

		/// <summary>
		/// Get current status.
		/// </summary>
		/// <returns>The error state(s).</returns>
		public Errors Status()
		{
			return null;
		}

		/// <summary>
		/// Stop communications.
		/// </summary>
		public void Stop()
		{
		}

		/// <summary>
		/// Set tradeItem for data or programmable non scan items.
		/// </summary>
		/// <param name="record"></param>
		/// <param name="tradeItemFiscal"></param>
		/// <returns>Returns trade item.</returns>
		public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
		{
			// Returns the first argument unchanged and ignores tradeItemFiscal.
			return record;
		}

		/// <summary>
		/// Read tariffs.
		/// </summary>
		/// <param name="tariffs"></param>
		/// <returns>The error state(s).</returns>
		public Errors Tariffs(Tariffs tariffs)
		{
			// Marks every slot in the array the caller supplies as used. The loop follows
			// tariffs.Used.Length and not TariffLimit, so the number of slots set depends on how
			// the caller sized the array.
			for (int index = 0; index < tariffs.Used.Length; index++)
			{
				tariffs.Used[index] = true;
			}

			return null;
		}

		/// <summary>
		/// Set the machine time to now.
		/// </summary>
		/// <returns>The error state(s).</returns>
		public Errors SetTime()
		{
			return null;
		}

		/// <summary>
		/// Get the machine time.
		/// </summary>
		/// <param name="back"></param>
		/// <returns>The error state(s).</returns>
		public Errors Time(bool back)
		{
			return null;
		}

		/// <summary>
		/// Get the machine time as an string.
		/// </summary>
		/// <param name="date"></param>
		/// <returns>The error state(s).</returns>
		public Errors Time(ref string date)
		{
			// The two-digit year and the day-first order in this format are what callers parsing
			// the string will receive. Changing the pattern changes what they must parse.
			date = DateTime.Now.ToString("dd-MM-yy HH:mm:ss");

			return null;
		}

		/// <summary>
		/// Gets the machine time as a DateTime.
		/// </summary>
		/// <param name="date"></param>
		/// <returns>The error state(s).</returns>
		public Errors Time(ref DateTime date)
		{
			// Returns local time from the host clock, not UTC.
			date = DateTime.Now;

			return null;
		}

		/// <summary>
		/// Check the server.
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns>The error state(s).</returns>
		public Errors CheckServer(string parameter)
		{
			return null;
		}

		/// <summary>
		/// Sets the operator name.
		/// </summary>
		/// <param name="name"></param>
		/// <returns>The error state(s).</returns>
		public Errors SetOperatorName(string name)
		{
			return null;
		}

		/// <summary>
		/// Calculates the item amount.
		/// </summary>
		/// <returns>The price fo the item.</returns>
		public decimal CalculateItemAmount(SaleItem item)
		{
			// Amount and price are the only non-stub calculations. Both go through the
			// applied-price calculator, so their results match whatever that calculator produces
			// for a real device.
			return this.amountCalculator.CalculateAmount(item);
		}

		/// <summary>
		/// Calculates the item price.
		/// </summary>
		/// <param name="item"></param>
		/// <returns>The price fo the item.</returns>
		public decimal CalculateItemPrice(SaleItem item)
		{
			return this.amountCalculator.CalculatePrice(item);
		}

		/// <summary>
		/// Enable Percentual Discount Key
		/// </summary>
		/// <param name="enable"></param>
		public void EnablePercentualDiscount(bool enable)
		{
		}

		private void OnLoopEvent(CancelEventArgs e)
		{
			// The field can be null when nothing is subscribed. Calling it without this check
			// would throw NullReferenceException.
			if (loopEventHandler != null)
			{
				loopEventHandler(this, e);
			}
		}

		private void OnWaitChanged(CancelEventArgs e)
		{
			// Null while no handler is subscribed, so the check is required before invoking.
			if (waitChangedHandler != null)
			{
				waitChangedHandler(this, e);
			}
		}

		/// <summary>
		/// The add and remove accessors are written by hand so that subscribing and unsubscribing
		/// from several threads cannot drop a handler. Any change to one accessor should be matched
		/// in the other and in WaitChanged.
		/// </summary>
		public event CancelEventHandler LoopEvent
		{
			add
			{
				CancelEventHandler _eventHandler;
				CancelEventHandler _receiveHandler = loopEventHandler;

				// The loop runs until the compare-exchange shows no other thread changed the field
				// between the read and the swap. Delegate.Combine builds a new delegate and leaves
				// the old one untouched, so each retry starts again from the freshly read value.
				do
				{
					_eventHandler = _receiveHandler;
					CancelEventHandler _handler = (CancelEventHandler)Delegate.Combine(_eventHandler, value);

					// Swaps in the new delegate only if the field still holds the value this pass
					// read; otherwise the loop retries with the handler another thread stored. No
					// lock is needed, and no concurrent subscription is lost.
					_receiveHandler = System.Threading.Interlocked.CompareExchange(ref loopEventHandler, _handler, _eventHandler);
				} while (_receiveHandler != _eventHandler);
			}

			remove
			{
				CancelEventHandler _eventHandler;
				CancelEventHandler _receiveHandler = loopEventHandler;

				do
				{
					_eventHandler = _receiveHandler;
					CancelEventHandler _handler = (CancelEventHandler)Delegate.Remove(_eventHandler, value);

					// Same compare-and-retry as in the add accessor. Delegate.Remove returns null
					// once the last handler is gone, which leaves the field null again.
					_receiveHandler = System.Threading.Interlocked.CompareExchange(ref loopEventHandler, _handler, _eventHandler);
				} while (_receiveHandler != _eventHandler);
			}
		}

		/// <summary>
		/// Uses the same lock-free compare-and-retry pattern as LoopEvent, here on
		/// waitChangedHandler.
		/// </summary>
		public event CancelEventHandler WaitChanged
		{
			add
			{
				CancelEventHandler _eventHandler;
				CancelEventHandler _receiveHandler = waitChangedHandler;

				do
				{
					_eventHandler = _receiveHandler;
					CancelEventHandler _handler = (CancelEventHandler)Delegate.Combine(_eventHandler, value);

					_receiveHandler = System.Threading.Interlocked.CompareExchange(ref waitChangedHandler, _handler, _eventHandler);
				} while (_receiveHandler != _eventHandler);
			}

			remove
			{
				CancelEventHandler _eventHandler;
				CancelEventHandler _receiveHandler = waitChangedHandler;

				do
				{
					_eventHandler = _receiveHandler;
					CancelEventHandler _handler = (CancelEventHandler)Delegate.Remove(_eventHandler, value);

					_receiveHandler = System.Threading.Interlocked.CompareExchange(ref waitChangedHandler, _handler, _eventHandler);
				} while (_receiveHandler != _eventHandler);
			}
		}
		#endregion

		#region Properties

		public int Capacity
		{
			get
			{
				// Fixed stock limit that is reported to callers as the device capacity.
				return 65023;
			}
		}

		public decimal FaultLimit
		{
			get
			{
				// decimal.MaxValue means no amount can ever reach the fault limit.
				return decimal.MaxValue;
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
				return false;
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
				return false;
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

		public bool FlagSkipBefore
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
				// Reports the device as fiscalized and, in Started below, as already started, even
				// though Start does nothing. Callers that check these flags proceed straight to
				// sales.
				return true;
			}
		}

		public bool HasDocument
		{
			get
			{
				return false;
			}
		}

		public bool HasReceipt
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Line1, Line2, LinePtr and LineUser return the fixed values 8, 9, 6 and 7.
		/// </summary>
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
				return true;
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
				// TariffLimit is fixed at 9 and is independent of the array length used in
				// Tariffs.
				return 9;
			}
		}

		public User User
		{
			get
			{
				// Null here, so callers reading User must handle a missing user.
				return null;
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
				// UseDiscount and FiscalItemDiscountDisplay are the only settings that keep what a
				// caller assigns. UseDiscount starts false and the display starts null.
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
			// Cashback is reported as enabled for every payment type.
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

		#region [ IZFiscal ]

		public bool SetTimeSynchronizeWithPOS
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region [ ISmart ]

		public bool FlagNonFiscalReceiptAllowed
		{
			get
			{
				return false;
			}
		}

		public IList<string> AdditionalInfoNonFiscalTextList
		{
			get
			{
				// Starts as an empty list. The setter accepts any value, including null, which
				// then comes back from the getter.
				return this.additionalInfoNonFiscalTextList;
			}
			set
			{
				this.additionalInfoNonFiscalTextList = value;
			}
		}

		#endregion

		#region [ IOnLineFiscalization ]

		public bool OnLineFiscalization
		{
			get
			{
				return false;
			}
		}

		#endregion
		#endregion

		#region [ IVoidFiscal ]

		public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
		{
			return null;
		}

		public Errors RegisterVoidReceiptItem(Back tradeItem)
		{
			return null;
		}

		#endregion

		#region [ FiscalWriterHelper ]

		public Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters)
		{
			return null;
		}

		#endregion

		public event OnMessageReceivedHandler OnMessageReceived;
	}
}

/*
 * Contract for a fiscal device, where nearly every operation returns an Errors value and read-only
 * properties expose the device's capability and state flags. The operations cover the receipt
 * cycle (open, register items and payments, close, with a void variant), non-fiscal receipts,
 * trade item programming, reports, time handling and the device's own Start, Status and Stop.
 * Three events let callers observe loop, wait and message activity. The interface declares these
 * members but does not itself enforce any call order.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Fiscal.Common.FiscalServiceCG;
    using Albeno.Pos.Devices.ThermalPrinter;
    using Albeno.Pos.UI.Forms;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Collections.Specialized;

    internal interface IFiscal {

        /// <summary>
        /// LoopEvent and WaitChanged use CancelEventHandler, so subscribers receive CancelEventArgs
        /// and may set Cancel; what happens then is decided by whoever raises the event.
        /// </summary>
        event CancelEventHandler LoopEvent;

        event CancelEventHandler WaitChanged;

        /// <summary>
        /// Uses the same delegate as IOnMessageReceivedInform's event, but IFiscal does not extend
        /// that interface.
        /// </summary>
        event OnMessageReceivedHandler OnMessageReceived;

        Errors Cancel();

        Errors Detects(Detects detects);

        Errors Deposit(Deposit deposit, decimal amount);

        Errors Display(string buffer);
        Errors CutPaper();

        Errors CloseNonFiscalReceipt();
        Errors PrintNonFiscalText(string buffer);
        Errors OpenNonFiscalReceipt(ReceiptsStatistics opens);
        Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer);

        Errors Drawer();

        Errors Duplicate();

        Errors Finish(ArrayList finish);
        Errors Header(uint header, string buffer);
        Errors GetFiscalTransactionState(FiscalTransactionState state);

        Errors DeleteReceiptItem(bool last);
        /// <summary>
        /// OpenVoidFiscalReceipt takes the same parameters; RegisterVoidReceiptItem then takes a
        /// Back rather than a TradeItem.
        /// </summary>
        Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr);
        Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off);
        /// <summary>
        /// Overload without quantity; the other overload puts quantity between the item and the
        /// price.
        /// </summary>
        Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off);
        Errors RegisterPayment(Payment payment, decimal amount);
        Errors RegisterCashPaymentTotal();
        Errors CloseFiscalReceipt(ReceiptsStatistics opens);

        Errors DeleteTradeItem(int ptr);
        Errors DeleteTradeItemAll();
        Errors GetTradeItem(TradeItem tradeItem, int ptr);
        Errors SetTradeItem(TradeItem tradeItem, bool names);
        Errors SetTradeItem(TradeItem tradeItem);
        /// <summary>
        /// records is passed by ref, so the implementation may replace the caller's list, not only
        /// change its contents.
        /// </summary>
        Errors SetTradeItem(ref List<object> records, byte id, string content);
        /// <summary>
        /// tariff is ref, so a value the check computes is written back into the caller's variable.
        /// </summary>
        Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff);

        Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems);
        /// <summary>
        /// Returns a TradeItem built from record and tradeItemFiscal, not an Errors status.
        /// </summary>
        TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal);

        Errors PrintDiagnosticReport();
        Errors PrintTradeItemsReport(bool all);
        Errors PrintPeriodicReport(DateTime start, DateTime stop);
        Errors PrintXReport(bool partial);
        Errors PrintZReportLogged(ReportZResultFiscal result);
        Errors RemainingZReport(ReportZResultFiscal result);
        Errors PrintZReport();

        Errors Start(Serials.Port port);
        Errors Status();
        /// <summary>
        /// Stop returns nothing, unlike Start, so shutdown problems cannot come back as Errors.
        /// </summary>
        void Stop();
        Errors Tariffs(Tariffs tariffs);

        Errors Time(bool back);
        /// <summary>
        /// The ref overloads let the device write a date back into the caller's string or DateTime;
        /// Time(bool) has no such output.
        /// </summary>
        Errors Time(ref string date);
        Errors Time(ref DateTime date);
        Errors SetTime();
        Errors CheckServer(string parameter);
        string ReceiptNoLabeler();
        Errors SetOperatorName(string name);
        /// <summary>
        /// CalculateItemAmount and CalculateItemPrice return decimals directly and carry no Errors
        /// status.
        /// </summary>
        decimal CalculateItemAmount(SaleItem item);
        decimal CalculateItemPrice(SaleItem item);
        Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters);

        Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr);
        Errors RegisterVoidReceiptItem(Back tradeItem);


        /// <summary>
        /// The properties from here on are read-only, except FiscalItemDiscountDisplay, UseDiscount
        /// and AdditionalInfoNonFiscalTextList, which callers can set.
        /// </summary>
        int Capacity { get; }
        decimal FaultLimit { get; }
        bool FinishAll { get; }
        bool FlagBacks { get; }
        bool FlagCancel { get; }
        bool FlagDetect { get; }
        bool FlagDuplicate { get; }
        bool FlagPaidFault { get; }
        int FlagPaidReprintDisplay { get; }
        bool FlagSkipOff { get; }
        bool FlagTimeAdjust { get; }
        bool FlagTimeAdjustOne { get; }
        bool FlagZeroPrint { get; }
        bool Fiscalized { get; }
        bool HasDocument { get; }
        bool HasReceipt { get; }
        uint Line1 { get; }
        uint Line2 { get; }
        uint LinePtr { get; }
        uint LineUser { get; }
        bool PaidBorder { get; }
        int PaidHeader { get; }
        bool PaidPartner { get; }
        bool RaiseLoop { get; }
        bool RaiseWait { get; }
        bool Started { get; }
        bool StatusOnRecord { get; }
        int TariffLimit { get; }
        User User { get; }

        FiscalItemDiscountDisplay FiscalItemDiscountDisplay { get; set; }
        bool ChangeablePrice { get; }
        bool UseDiscount { get; set; }

        /// <summary>
        /// Da li fiskalni uređaj podržava Cash Back
        /// </summary>
        /// <param name="type">Tip placanja</param>
        /// <returns>T - podržava Cash Back, F - ne podržava Cash Back</returns>
        bool IsCashbackEnabled(PaymentType type);
        bool RoundTotalOnPayment { get; }
        bool NotCloseBillInstitutionOnFiscal { get; }
        bool NoVoidItemOnFiscal { get; }
        bool SetTimeSynchronizeWithPOS { get; }

        bool FlagNonFiscalReceiptAllowed { get; }
        IList<string> AdditionalInfoNonFiscalTextList { get; set; }

        bool OnLineFiscalization { get; }
    }
}

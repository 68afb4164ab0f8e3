/*
 * Closes a Kpos2 box as a fiscal receipt, closes the current bill against an internal card, and
 * handles several checks and prints that go with closing. CloseBillKpos2 writes the printer
 * header, opens the receipt and adds items, then drafts header, item, payment and change rows
 * through cnMSDE and reflect or bonus rows through cnKpos2. Both transactions are committed only
 * after the printer closes the receipt. Card activates a card result, modifies and drafts the
 * receipt, applies the CardOff percentage, checks the card's limits, collects any leftover through
 * Paids, reserves the amount, and calls CloseBill. Cover, Detect and the print helpers are
 * independent checks and outputs used around bill closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Albeno.Pos.Barcode;
using Albeno.Pos.CardsServer;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.Printers.Slips;
using Albeno.Pos.Discounts;
using Albeno.Pos.Fiscal.Commands;
using Albeno.Pos.Fiscal.FP2K;
using Albeno.Pos.Fiscal.OB150;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.Hosts.Data;
using Albeno.Pos.Hubie.Client.Com.Constants;
using Albeno.Pos.Hubie.Constants;
using Albeno.Pos.Kpos2;
using Albeno.Pos.NSI;
using Albeno.Pos.Reports.Exceptions;
using Albeno.Pos.SCO;
using Albeno.Pos.SEF.Constants;
using Albeno.Pos.SEF.Models;
using Albeno.Pos.Silent;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms.CashPayment;
using Albeno.Pos.UI.Forms.Communicator;
using Albeno.Pos.UI.Forms.Controls;
using Albeno.Pos.UI.Forms.Correction;
using Albeno.Pos.UI.Forms.EJournal;
using Albeno.Pos.UI.Forms.LoyaltyCards;
using Albeno.Pos.UI.Forms.MLP.Constants;
using Albeno.Pos.UI.Forms.Networks;
using Albeno.Pos.UI.Forms.Offline.ProformaInvoice;
using Albeno.Pos.UI.Forms.Safe;
using Albeno.Pos.UI.Forms.Scales;
using Albeno.Pos.UI.Forms.Trade;
using Albeno.Pos.UI.Forms.ValueBill;
using Albeno.Pos.UI.UserProfiles.UpsInformations;
using Albeno.Pos.UtilityBillPrint;
using Albeno.Pos.Verifications;
using Albeno.Pos.Verifications.Results;
using Albeno.Pos.Work;
using Albeno.Pos.WS;
using Control = System.Windows.Forms.Control;

namespace Albeno.Pos.UI.Forms
{
    partial class Master
    {
        /// <summary>
        /// Closes bill.
        /// </summary>
        public void CloseBillKpos2(Kpos2.Box box, PaymentCollection payments, StringCollection tags)
        {
            // Holds the result of the last fiscal call assigned to it. It is non-null when the
            // method falls through to the final message, which happens only when a header, item
            // check, operator name or receipt opening step fails.
            Errors errors;
            // Keeps the message of the first exception raised after the receipt opens. The outer
            // catch does not overwrite it, so an error from the database block wins over one from
            // the rollback.
            string error = null;

            // Cash is moved to the end before the payments are both drafted and sent to the
            // printer, so the two see the same order.
            PaymentSorter.ReorderCashAtLastPosition(payments);

            // Computed once: it goes into the printer header now and replaces tags[2] on the
            // non-fiscal copy later.
            var formattedPoint = GetFormattedPoint();
            if ((errors = fiscal.Header(fiscal.LinePtr, formattedPoint)) == null)
            {
                if ((errors = fiscal.Header(fiscal.LineUser, string.Empty)) == null)
                {
                    // Line1 is blank when box.Off is zero. Otherwise it is the label followed by
                    // the amount; the + binds before the conditional, so the label is joined to
                    // the number, for example label plus "12.50".
                    fiscal.Header(
                        fiscal.Line1,
                        box.Off == 0 ? string.Empty : Strings.List[284]
                        + box.Off.ToString("N2", Digits.LocalFull));
                    // Line2 shows at most one discount. Off1 is shown if it is positive; otherwise
                    // Off2 is shown if it is positive; otherwise the line is cleared so text from
                    // a previous receipt is not left. Example: Off1 = 0 and Off2 = 5 gives label
                    // 286 plus "5.00".
                    if (box.Off1 > 0)
                    {
                        fiscal.Header(
                            fiscal.Line2,
                            Strings.List[285]
                            + box.Off1.ToString("N2", Digits.LocalFull));
                    }
                    else if (box.Off2 > 0)
                    {
                        fiscal.Header(
                            fiscal.Line2,
                            Strings.List[286]
                            + box.Off2.ToString("N2", Digits.LocalFull));
                    }
                    else
                    {
                        fiscal.Header(fiscal.Line2, string.Empty);
                    }

                    // Recalculate Tariffs.
                    int tariff;
                    // Each record is validated by the printer. A positive tariff it reports is
                    // subtracted from the matching item by passing the negated value.
                    foreach (TradeItem tradeItem in box.Records)
                    {
                        // The tariff is passed by ref, so it is reset for every record; without
                        // the reset, a value from an earlier record would be applied to this one.
                        tariff = 0;
                        if ((errors = fiscal.CheckTradeItem(tradeItem, false, ref tariff)) != null)
                        {
                            // The first failing record stops the loop with errors set, so the
                            // receipt is never opened and the final message shows that error.
                            break;
                        }

                        if (tariff > 0)
                        {
                            box.Items.Tariff(tradeItem.Ptr, -tariff);
                        }
                    }

                    if (errors == null)
                    {
                        // The operator name is sent only after every record has passed the check.
                        errors = fiscal.SetOperatorName(host.User.Name);
                        if (errors == null)
                        {
                            var statistics = new ReceiptsStatistics();
                            // Opening the receipt fills statistics. The box is numbered one past
                            // the receipt count it reports.
                            if ((errors = fiscal.OpenFiscalReceipt(statistics, fiscal.User, host.PosNumber)) == null)
                            {
                                // box.Fiscal is then used as the receipt number for the MSDE
                                // header draft.
                                box.Fiscal = statistics.Receipt + 1;

                                // Items
                                long guidHeader = 0;
                                try
                                {
                                    // Items are added before any database connection is opened. A
                                    // false return throws to the outer catch, which only logs the
                                    // error and records its message.
                                    foreach (Kpos2.Box.Item fiscalItem in box.Items)
                                    {
                                        if (!AddReceiptItem(
                                            fiscalItem.Fiscal,
                                            fiscalItem.Count,
                                            fiscalItem.Price,
                                            fiscalItem.Off))
                                        {
                                            throw new Exception("FP-Item() Failed.");
                                        }
                                    }

                                    // Declared outside the inner try so its catch can roll back
                                    // and close whichever connection and transaction were actually
                                    // created.
                                    SqlConnection cnMSDE = null, cnKpos2 = null;
                                    SqlTransaction trMSDE = null, trKpos2 = null;
                                    try
                                    {
                                        // Databases.
                                        cnMSDE = new SqlConnection(host.ConnectionString);
                                        cnMSDE.Open();
                                        trMSDE = cnMSDE.BeginTransaction();
                                        var cdMSDE = new SqlCommand(string.Empty, cnMSDE, trMSDE)
                                            {
                                                CommandType = CommandType.StoredProcedure,
                                                CommandTimeout = 60
                                            };

                                        cnKpos2 = new SqlConnection(host.Kpos2.Point);
                                        cnKpos2.Open();
                                        trKpos2 = cnKpos2.BeginTransaction();
                                        var cdKpos2 = new SqlCommand(string.Empty, cnKpos2, trKpos2)
                                            {
                                                CommandType = CommandType.StoredProcedure,
                                                CommandTimeout = 60
                                            };

                                        // One timestamp is shared by the header, payment and
                                        // change rows so they carry the same time.
                                        var time = DateTime.Now;

                                        // Draft receipt header.
                                        host.Draft2(
                                            cdMSDE,
                                            host.User.Point.Receipt,
                                            box.Fiscal,
                                            box.Items[0].Date,
                                            time,
                                            box.Items.Total,
                                            ref guidHeader);
                                        // The header is linked to a target only when TargetMSDE is
                                        // positive.
                                        if (box.TargetMSDE > 0)
                                        {
                                            host.ReflectKpos2(cdMSDE, guidHeader, box.TargetMSDE);
                                        }

                                        // Draft receipt items.
                                        for (var i = 0; i < box.Items.Count; i++)
                                        {
                                            // Item rows are numbered from 1 in box order. Item
                                            // tags are appended to the caller's collection when
                                            // both the collection and the tag exist.
                                            Kpos2.Box.Item item = box.Items[i];
                                            host.Draft2(cdMSDE, guidHeader, i + 1, item);
                                            if (tags != null && item.Tag != null)
                                            {
                                                tags.Add(item.Tag);
                                            }
                                        }

                                        // Draft receipt payment.
                                        for (var i = 0; i < payments.Count; i++)
                                        {
                                            // Payment rows follow the order left by
                                            // ReorderCashAtLastPosition.
                                            Payment payment = payments[i];
                                            host.Draft2(cdMSDE, guidHeader, time, payment);
                                        }

                                        // Draft receipt change.
                                        var change = box.Items.Total - payments.Total;
                                        // Change is items total minus payments total, so
                                        // overpayment gives a negative value. Example: total 95
                                        // and payments 100 give -5, which is drafted. Zero or
                                        // positive values draft no change row.
                                        if (change < 0)
                                        {
                                            host.Draft2(cdMSDE, guidHeader, time, change);
                                        }

                                        // Reflect.
                                        if (box.Reflects.Ptr1 == 0 || box.Reflects.Ptr2 == 0)
                                        {
                                            // Reflect runs when either reflect pointer is zero.
                                            // Target runs only when both pointers are set and a
                                            // target exists; otherwise neither runs.
                                            host.Kpos2.Reflect(
                                                cdKpos2,
                                                box.Reflects,
                                                host.User.Point.Sector.Unit.Ptr,
                                                host.User.Ptr);
                                        }
                                        else if (box.Target != null)
                                        {
                                            host.Kpos2.Target(
                                                cdKpos2,
                                                host.User.Point.Sector.Unit.Ptr,
                                                box.Target.Ptr,
                                                host.User.Point.Sector.Ptr);
                                        }

                                        // Bonus.
                                        if (box.Bonus)
                                        {
                                            // The bonus row is tied to the drafted header and to
                                            // the card of the current receipt, so the card must be
                                            // loaded whenever box.Bonus is set.
                                            host.Kpos2.Bonus(
                                                cdKpos2,
                                                host.User.Point.Sector.Unit.Ptr,
                                                host.User.Point.Sector.Ptr,
                                                host.PosNumber,
                                                guidHeader,
                                                box.Off2,
                                                box.Bonus0,
                                                box.Bonus1,
                                                receiptsMaster.Receipt.Kpos2.Card.Ptr);
                                        }

                                        // FP Payment.
                                        foreach (Payment payment in payments)
                                        {
                                            // Each payment is sent to the printer with its full
                                            // total, in the same order as the drafts.
                                            AddReceiptPayment(payment, payment.Total);
                                        }

                                        var currentState = new FiscalTransactionState();
                                        // Fills currentState with the amount and tender that the
                                        // reprint display below relies on.
                                        DraftFault(fiscal.FaultLimit, ref currentState);

                                        // The database transactions are committed only when the
                                        // printer reports Ok. A failed close throws, so the inner
                                        // catch rolls back both drafts.
                                        if (ReceiptClose(statistics, null) == Errors.Ok)
                                        {
                                            trMSDE.Commit();
                                            trKpos2.Commit();

                                            cnMSDE.Close();
                                            cnKpos2.Close();

                                            // The receipt counter advances only after both
                                            // commits, so a failed close keeps the same receipt
                                            // number.
                                            host.User.Point.Receipt++;
                                            ResetControls();
                                            Refresh();

                                            // Reprint paid.
                                            if (host.Reprint && fiscal.FlagPaidReprintDisplay > 0)
                                            {
                                                // Builds four 10-character columns: label, amount,
                                                // label, change. Change is tender minus amount; for
                                                // example, amount 95.00 and tender 100.00 show 5.00.
                                                // The second label is the string that follows the
                                                // configured one.
                                                fiscal.Display(
                                                    string.Format(
                                                        "{0,-10}{1,10}{2,-10}{3,10}",
                                                        Strings.List[fiscal.FlagPaidReprintDisplay],
                                                        currentState.Amount.ToString("N2", Digits.LocalFull),
                                                        Strings.List[fiscal.FlagPaidReprintDisplay + 1],
                                                        (currentState.Tender - currentState.Amount).ToString(
                                                            "N2",
                                                            Digits.LocalFull)));

                                                secondaryDisplay.Display(
                                                    string.Empty,
                                                    string.Empty,
                                                    string.Empty,
                                                    string.Empty,
                                                    string.Empty,
                                                    string.Empty,
                                                    string.Empty);
                                            }

                                            // Print on non-fiscal receipt.
                                            if (tags != null)
                                            {
                                                // Overwrites positions 2 and 3 and inserts at 19, so
                                                // the collection must already have at least 19
                                                // entries or StringCollection throws.
                                                tags[2] = formattedPoint;
                                                tags[3] = host.User.Name;

                                                // The column heading is inserted first, then the
                                                // separator at the same index, which pushes the
                                                // heading down so the separator comes before it.
                                                // Another separator closes the list.
                                                tags.Insert(
                                                    19,
                                                    string.Format(
                                                        "{0,-10}{1,10}{2,10}",
                                                        Strings.List[288],
                                                        Strings.List[289],
                                                        Strings.List[290]));

                                                tags.Insert(19, Strings.List[185]);
                                                tags.Add(Strings.List[185]);

                                                // Header lines are cleared so the point and user
                                                // text are not repeated on the non-fiscal print.
                                                fiscal.Header(fiscal.LinePtr, string.Empty);
                                                fiscal.Header(fiscal.LineUser, string.Empty);

                                                // A failed non-fiscal print calls SkipDocument but
                                                // does not undo the already committed receipt.
                                                if (fiscal.PrintNonFiscalReceipt(statistics, tags) != null)
                                                {
                                                    SkipDocument();
                                                }
                                            }

                                            // Success leaves without any message; only failure
                                            // paths reach the code below.
                                            return;
                                        }
                                        else
                                        {
                                            throw new Exception("FP-Close() Failed.");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any failure after the connections start, including a
                                        // failed printer close, lands here.
                                        error = ex.Message;

                                        Logger.Log.Error("Albeno.Pos.UI.Forms.Master.Box()\n", ex);

                                        if (cnMSDE != null)
                                        {
                                            if (trMSDE != null)
                                            {
                                                trMSDE.Rollback();
                                            }

                                            cnMSDE.Close();
                                        }

                                        if (cnKpos2 != null)
                                        {
                                            if (trKpos2 != null)
                                            {
                                                trKpos2.Rollback();
                                            }

                                            cnKpos2.Close();
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The outer catch handles item failures and exceptions thrown
                                    // by the rollback or close calls; it keeps an earlier inner
                                    // message if one exists.
                                    if (error == null)
                                    {
                                        error = ex.Message;
                                    }

                                    Logger.Log.Error("Albeno.Pos.UI.Forms.Master.Box()\n", ex);
                                }

                                // Skip decides both the second message line and whether the form
                                // stays open. When skip is false, the form is closed after the
                                // message.
                                var skip = Skip();
                                var rs = 273;
                                if (skip)
                                {
                                    rs = 272;
                                }

                                // Falls back to a generic string when no exception message was
                                // captured.
                                var e = Strings.List[164];
                                if (error != null)
                                {
                                    e = error;
                                }

                                Message.Show(
                                    this,
                                    Strings.List[0],
                                    Strings.List[271] + "\n" + Strings.List[rs],
                                    e);
                                if (!skip)
                                {
                                    Close();
                                }

                                return;
                            }
                        }
                    }
                }
            }

            // Reached only when a step before the fiscal receipt opens has failed, so errors is
            // non-null here.
            Message.Show(
                this,
                Strings.List[0],
                Strings.List[271] + "\n" + Strings.List[272],
                errors.Message);
        }

        /// <summary>
        /// Returns false when no card server result is pending. Otherwise it runs the manual card
        /// flow with an empty card id and alter string.
        /// </summary>
        private bool Card()
        {
            if (cardsServerResult == null)
            {
                return false;
            }

            Card(Guid.Empty, string.Empty, true);
            return true;
        }

        /// <summary>
        /// Activates the card and closes the current bill against it. Once ModifyReceipt has run,
        /// every exit resets unusedBarcodesChecked and reverses the receipt modifications; exits
        /// before that point leave the receipt untouched.
        /// </summary>
        private void Card(Guid cardId, string alter, bool manual)
        {
            var cardsResultFacade = new CardsResultFacade(cardsServerResult);
            ICardsResultFacade cardsResultManager = cardsResultFacade.Create(this, host, cardId, alter, manual);
            CardsServerActivation cardsServerActivation = cardsResultManager.CardActivate();
            // Any result other than Ok leaves cardsServerResult as it was and exits without a
            // message.
            if (cardsServerActivation != CardsServerActivation.Ok)
            {
                return;
            }

            // The pending result is replaced by the manager's result. The facade's report builder
            // is copied onto it because later steps read TransactionReport from this object.
            cardsServerResult = cardsResultManager.CardsResult();
            cardsServerResult.TransactionReport = cardsResultFacade.TansactionReport;
            var errors = cardsServerResult.CarderGet;
            // Captured now for the payment tag, the transaction report and Reserve.
            var transactionsPtr = cardsServerResult.Guid;
            Refresh();
            if (errors != null)
            {
                if (Logger.Log.IsWarnEnabled)
                {
                    Logger.Log.WarnFormat("Error has been detected while attempting to get card. Error: {0}", errors);
                }

                // Clearing the result makes Card() return false until a new result arrives.
                cardsServerResult = null;
                Message.Show(this, Strings.List[0], Strings.List[175], errors + "\nKARTICA NIJE PRIJAVLJENA");
                return;
            }

            MessageAlertDisplay.MessageAlertDisplayCarderInfo(
                this,
                cardsServerResult.CardsServer,
                host.User.Point.Sector.Unit.Name);

            // The card data used from here on comes from host.Carder, not from cardsServerResult.
            Albeno.Pos.CardsServer.Card card = host.Carder.Card;
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Card server has returned card {0}.", card.Ptr);
            }

            // Internal loyalty data is copied only when no receipt modifier is active. LoyaltyPtr
            // is set to the same card on each pass, and only the discount type and pointer are
            // copied.
            if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.Internal && !receiptModifiersManager.IsActive)
            {
                if (loyaltyCardValidator != null)
                {
                    foreach (LoyaltyDiscount discount in cardsServerResult.LoyaltyDiscounts.DiscountList)
                    {
                        loyaltyCardValidator.LoyaltyDiscounts.LoyaltyPtr =
                            host.Carder.Card.Ptr.ToString();
                        loyaltyCardValidator.LoyaltyDiscounts.DiscountList.Add(
                            new LoyaltyDiscount
                            {
                                DiscountType = discount.DiscountType,
                                PtrDiscount = discount.PtrDiscount
                            });
                    }
                }

                RegisterLoyaltyCardId(card.Ptr.ToString(CultureInfo.InvariantCulture), 427);
            }

            // A sector lock stops the flow before the receipt is modified, so nothing needs
            // reversing.
            if (card.SectorLock)
            {
                Logger.Log.Warn("Cards are disabled for the sector.");
                Message.Show(this, Strings.List[2], Strings.List[175], Strings.List[292]);
                return;
            }

            // Any positive result from BannedItemsLoyaltyCheck stops the flow silently.
            if (BannedItemsLoyaltyCheck(card.Ptr) > 0)
            {
                return;
            }

            // A zero total stops here, before coupons or modifiers are applied.
            if (receiptsMaster.Receipt.Total == 0m)
            {
                return;
            }

            // The coupon selector is told to activate discount coupons only when the static item
            // equals 2.
            BarcodeBillDiscountSelectfactory
                .Create(
                    receiptModifiersManager,
                    receiptsMaster.Receipt.BarcodeCoupons,
                    host.User.Point.StaticItems.GetInteger(StaticItemType.EnableDiscountCouponActivation) == 2)
                .Select(this);
            // From here on, every early return must call ReverseReceipt to undo this.
            receiptModifiersManager.ModifyReceipt(BillClosingType.Normal, receiptsMaster.Receipt);

            Logger.Log.Debug("Creating draft.");
            Draft draft = receiptsMaster.Draft();

            // The draft must take the same modifiers; a failure is shown and undone.
            Errors err = ModifyDraft(draft, BillClosingType.Normal);

            if (err != null)
            {
                Message.Show(
                    this,
                    Strings.List[0],
                    Strings.List[894],
                    err.Message);
                unusedBarcodesChecked = false;
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                return;
            }

            if (!CheckUnusedBarcodes(draft))
            {
                unusedBarcodesChecked = false;
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                return;
            }

            var internalCardDiscountManager = new InternalCardDiscountManager();
            // Applies the tiered percentage from CardOff. The flag passed is true only when
            // DiscountType is 1. TotalBefore is then used for Set2 and for the Receipts pooler.
            internalCardDiscountManager.Apply(draft, CardOff(card), card.DiscountType == 1, card.Ptr);

            decimal bigTotal = receiptsMaster.Receipt.BigTotal;
            // Set1 is the receipt big total, Set2 the total before the card discount, Set3 the
            // drafted items total; Set4 and Set5 are cleared.
            host.Carder.Set1 = bigTotal;
            host.Carder.Set2 = internalCardDiscountManager.TotalBefore;
            host.Carder.Set3 = draft.Items.Total;
            host.Carder.Set4 = 0;
            host.Carder.Set5 = 0;

            // Pooler values outside these three cases leave Turnover as it was.
            switch (card.Pooler)
            {
                case Poolers.Bigs:
                    host.Carder.Turnover = bigTotal;
                    break;

                case Poolers.Paids:
                    host.Carder.Turnover = draft.Items.Total;
                    break;

                case Poolers.Receipts:
                    host.Carder.Turnover = internalCardDiscountManager.TotalBefore;
                    break;
            }

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("host.Carder.Set1 = {0}", host.Carder.Set1);
                Logger.Log.DebugFormat("host.Carder.Set2 = {0}", host.Carder.Set2);
                Logger.Log.DebugFormat("host.Carder.Set3 = {0}", host.Carder.Set3);
                Logger.Log.DebugFormat("host.Carder.Set4 = {0}", host.Carder.Set4);
                Logger.Log.DebugFormat("host.Carder.Set5 = {0}", host.Carder.Set5);
                Logger.Log.DebugFormat(
                    "host.Carder.Turnover has been set to {0} because card.Pooler was {1}.",
                    host.Carder.Turnover, card.Pooler);
            }

            // Period check. Example: turnover 900 plus bill 150 is 1050, which exceeds a limit of
            // 1000, so the bill is refused.
            if (card.Turnover + draft.Items.Total > card.TurnoverLimit)
            {
                if (Logger.Log.IsWarnEnabled)
                {
                    Logger.Log.WarnFormat("Transaction exceeds periodic limit.");
                }

                Message.Show(this, Strings.List[2], Strings.List[175], Strings.List[176]);
                unusedBarcodesChecked = false;
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                return;
            }

            // Without the right to add payments, the card alone must cover the whole drafted
            // total.
            if (!card.AllowedAdditionalPayments && draft.Items.Total > card.AvailableAmount)
            {
                if (Logger.Log.IsWarnEnabled)
                {
                    Logger.Log.WarnFormat(
                        "Amount on card is less than bill, and the user doesn't have right to add cash payment.");
                }

                Message.Show(this, Strings.List[2], Strings.List[175], Strings.List[177]);
                unusedBarcodesChecked = false;
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                return;
            }

            // Credit is the smallest of bill, available amount and transaction limit, then capped
            // by the room left in the day. Example: bill 300, available 250, transaction limit
            // 200, daily turnover 450, daily limit 500 gives 250, then 200, then 500 - 450 = 50.
            decimal creditLimit = Math.Min(draft.Items.Total, card.AvailableAmount);
            creditLimit = Math.Min(creditLimit, card.TransactionLimit);
            if (card.DailyTurnover + creditLimit > card.DailyLimit)
            {
                creditLimit = card.DailyLimit - card.DailyTurnover;
            }

            // A daily turnover already above the daily limit would make the credit negative, so it
            // is clipped to 0.
            if (creditLimit < 0)
            {
                creditLimit = 0;
            }

            // The part left for other payments; here it is only written to the debug log.
            var payments = draft.Items.Total - creditLimit;

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat(
                    "Displaying card information with total {0}, amount to pay {1}, paid {2}",
                    receiptsMaster.Receipt.Total,
                    draft.Items.Total,
                    payments);
            }

            // The dialog gets the totals before and after the card discount, and a flag that is
            // true only when returned goods exist with a positive amount.
            CardPaymentParameters cardPaymentParameters = Albeno.Pos.UI.Forms.Card.Show(
                this,
                card,
                internalCardDiscountManager.TotalBefore,
                draft.Items.Total,
                backsReturnedGoods.ReturnedGoods != null && backsReturnedGoods.ReturnedGoods.Amount > 0);

            if (!cardPaymentParameters.Proceed)
            {
                unusedBarcodesChecked = false;
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                return;
            }

            // A positive leftover must be paid another way. The printer deposit is checked first,
            // and its result is handed to Paids.
            if (cardPaymentParameters.Leftover > 0)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat(
                        "Available card amount is not enough to pay the whole bill. The difference is {0}.",
                        cardPaymentParameters.Leftover);
                }

                var deposit = new Deposit();
                Errors depositErrors = fiscal.Deposit(deposit, 0);
                if (depositErrors == null)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat(
                            "Deposit check succeeded. Available amount is {0}. Displaying payment form.",
                            deposit.Status);
                    }

                    // Both displays show the count of items that are not deleted and the leftover
                    // amount.
                    fiscal.Display(
                        string.Format(
                            "{0}{1,-10}{2,10}",
                            Strings.List[118],
                            (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted)
                                .ToString(Digits.Local),
                            cardPaymentParameters.Leftover.ToString("N2", Digits.LocalFull)));
                    secondaryDisplay.Display(
                        Strings.List[822].ToUpper() + ": "
                        + (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(
                            Digits.Local),
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        cardPaymentParameters.Leftover.ToString("N2", Digits.LocalFull),
                        string.Empty);
                    var paids = new Paids(
                        host,
                        posTerminal,
                        fiscal,
                        cardPaymentParameters.Leftover,
                        deposit,
                        fiscal.PaidBorder,
                        fiscal.PaidHeader,
                        receiptModifiersManager.IsActive,
                        GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(draft, host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)),
                        backsReturnedGoods,
                        new PaymentImplemeterFactory().Create(host.User.Point.Sector.PaymentTaxFree, draft, partnerProxy));
                    // Input is routed to the payment dialog and the QR reader is enabled only
                    // while the dialog is open. Both are restored right after ShowDialog; if they
                    // were not, scans would keep going to the closed dialog.
                    buffer = paids;
                    SetReaderQR(true);
                    paids.Start(null);
                    paids.ShowDialog(this);
                    buffer = this;
                    SetReaderQR(false);
                    // Returned goods changed in the dialog are carried into the draft.
                    backsReturnedGoods = paids.ReturnedGoods;
                    draft.BacksReturnedGoods = backsReturnedGoods;

                    // A null result means the leftover was not paid, so the displays are cleared
                    // and the card close is abandoned.
                    if ((draft.Payments = paids.Result) == null)
                    {
                        Logger.Log.Warn(
                            "Bill cannot be closed using card without additional payments. Aborting closing bill using card operation.");
                        fiscal.Display(new string(' ', 40));
                        secondaryDisplay.Display(
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            string.Empty);
                        unusedBarcodesChecked = false;
                        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                        return;
                    }

                    // EFT slips for the extra payments are printed before the bill itself is
                    // closed.
                    EftPaymentPrintSlip.Print(draft.Payments, fiscal, 2);
                }
                else
                {
                    // Without a successful deposit check, the leftover cannot be collected, so the
                    // flow is reversed.
                    if (Logger.Log.IsErrorEnabled)
                    {
                        Logger.Log.ErrorFormat("Deposit check has failed. Error message is {0}.", depositErrors.Message);
                    }

                    unusedBarcodesChecked = false;
                    receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                    Message.Show(
                        this,
                        Strings.List[0],
                        Strings.List[32],
                        depositErrors.Message);
                    return;
                }
            }

            Refresh();
            // The wait window is closed on both the reserve failure path and after CloseBill.
            Wait wait = Wait.Show(Strings.List[178]);

            // The card transaction report is added to the draft's documents when the builder
            // returns one.
            var transactionReport = cardsServerResult.TransactionReport.TransactionReport(
                card, transactionsPtr, cardPaymentParameters, internalCardDiscountManager);
            if (transactionReport != null)
            {
                draft.Documents.Add(transactionReport);
            }

            // When there was no leftover, no payments exist yet, so an empty collection is created
            // for the card payment.
            if (draft.Payments == null)
            {
                draft.Payments = new PaymentCollection();
            }

            // The card payment is Limit plus Payments and is added only when that sum is positive.
            // It is placed first, ahead of any payments collected by Paids. Its two tags hold the
            // card id and the transaction guid in upper case.
            if (cardPaymentParameters.Limit + cardPaymentParameters.Payments > 0)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat(
                        "Adding card payment amount {0} to the bill.",
                        cardPaymentParameters.Limit + cardPaymentParameters.Payments);
                }

                var payment = new Payment(
                    host.User.Point.Sector.UserCards.Id,
                    cardPaymentParameters.Limit + cardPaymentParameters.Payments,
                    host.User.Point.Sector.UserCards.Fiscal);
                payment.Partner = card.Ptr;
                var tag0 = new Payment.Tag(host.User.Point.Sector.UserCards.Tags[0]);
                var tag1 = new Payment.Tag(host.User.Point.Sector.UserCards.Tags[1]);
                tag0.Buffer = cardId.ToString().ToUpper();
                tag1.Buffer = transactionsPtr.ToString().ToUpper();
                payment.Tags = new Payment.TagCollection(null);
                payment.Tags.Add(tag0);
                payment.Tags.Add(tag1);
                draft.Payments.AddFirst(payment);

                // The cashier's copy is built from the transaction report and added when not null.
                StringCollection cashierTransactionReport =
                    cardsServerResult.TransactionReport.CashierTransactionReport(
                    transactionReport,
                    card,
                    cardPaymentParameters);
                if (cashierTransactionReport != null)
                {
                    draft.Documents.Add(cashierTransactionReport);
                }
            }

            // The card amount is reserved on the card server against the current receipt number
            // before the bill is closed. A failure undoes the receipt modifications and closes
            // nothing.
            errors = host.Carder.Reserve(
                transactionsPtr,
                cardPaymentParameters.Limit + cardPaymentParameters.Payments,
                cardPaymentParameters.Payments,
                host.User.Point.Receipt);

            if (errors != null)
            {
                wait.Close();
                Message.Show(this, Strings.List[0], Strings.List[174], errors);
                unusedBarcodesChecked = false;
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                return;
            }

            // Voucher issue is asked before closing, so a voucher can still affect the draft.
            AskForLoyaltyVoucherIssue(draft);

            Errors bill = null;
            var drastic = false;
            Logger.Log.Debug("Closing bill.");
            draft.PartnerInfoOnDocument = new PartnerInfoOnCards().Create(fiscal, card, draft.Payments);
            draft.GiftFree = FreeGift();
            // Status 0 means success. Negative values mark severe failures; drastic and bill are
            // filled through ref.
            var status = CloseBill(draft, true, true, ref drastic, ref bill);

            wait.Close();

            if (status == 0)
            {
                // On success, the draft is handed to OnDraft and the loyalty transaction is
                // recorded with the paid and big totals.
                OnDraft(draft);
                if (loyaltyCardValidator != null)
                {
                    loyaltyCardValidator.SetTransaction(
                        draft,
                        ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse,
                        draft.Items.Total,
                        receiptsMaster.Receipt.BigTotal);
                }

                Logger.Log.Debug("Closing bill using card has been completed successfully.");
                ResetControls();
            }
            else
            {
                // When RefundOnError returns false, both the message and the cards display tag ask
                // for the internal card to be presented again.
                var refundOnError = host.Carder.RefundOnError(host, draft.GuidHeaderReceipt);
                Message.Show(
                    this,
                    Strings.List[0],
                    Strings.List[87],
                    Strings.List[status < 0 ? -status : status]
                    + (bill != null ? "\n" + bill.Message : string.Empty)
                    + (refundOnError ? string.Empty : Environment.NewLine + "PONOVITE PRIJAVU INTERNE KARTICE !!!"));

                if (!refundOnError)
                {
                    shortcutsMaster.DisplayTag(
                        DisplayTagType.Cards,
                        "PONOVITE PRIJAVU INTERNE KARTICE !!!");
                }

                // A negative status logs the draft. Status 349 offers a permit to reset the
                // controls.
                if (status < 0)
                {
                    Logs(draft, "ptr-06");
                }

                if (status == 349 && Permit.Show(this, Strings.List[340], Strings.List[341]))
                {
                    ResetControls();
                }

                // A drastic failure resets the draft. Otherwise a negative status exits the
                // application.
                if (drastic)
                {
                    OnDraftReset();
                }
                else if (status < 0)
                {
                    Application.Exit();
                }
            }

            // Runs after both outcomes, so modifications are reversed even after a successful
            // close.
            unusedBarcodesChecked = false;
            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
            Refresh();
        }

        /// <summary>
        /// Returns the card discount as a percentage of the big total, rounded to 6 places. Tiers
        /// are walked in array order; the part of this receipt's turnover above each tier's Pool
        /// gets that tier's Off percent. Example: turnover 800, big total 400, tiers (1000, 10%)
        /// then (500, 5%): 200 at 10% gives 20 and 200 at 5% gives 10. The total of 30 over 400
        /// gives 7.5. A null card or no tiers gives 0.
        /// </summary>
        private decimal CardOff(Albeno.Pos.CardsServer.Card card)
        {
            var bigTotal = receiptsMaster.Receipt.BigTotal;
            var cardOff = 0m;
            if (card != null && card.PoolOffs != null && card.PoolOffs.Length > 0)
            {
                var totalToDisount = bigTotal;
                var totalLeftToDisount = totalToDisount;
                var turnoverToDate = card.Turnover + bigTotal;

                for (var i = 0; i < card.PoolOffs.Length; i++)
                {
                    // The second condition stops once the amounts taken have brought
                    // turnoverToDate down to the card's prior turnover. A zero or negative big
                    // total never passes it, so the division below is never reached with zero.
                    if (turnoverToDate > card.PoolOffs[i].Pool && turnoverToDate > card.Turnover)
                    {
                        var amount = Math.Min(turnoverToDate - card.PoolOffs[i].Pool, totalLeftToDisount);
                        cardOff += amount * (card.PoolOffs[i].Off / 100.0m);
                        turnoverToDate -= amount;
                        totalLeftToDisount -= amount;
                    }
                }

                if (bigTotal > 0)
                {
                    cardOff = decimal.Round(cardOff / bigTotal * 100, 6);
                }
            }

            return cardOff;
        }

        /// <summary>
        /// Checks that packaging records on the receipt are covered by the items that reference
        /// them. Cover counts are summed per cover pointer as record count times cover count; for
        /// example, two records of count 3 with cover count 2 give 12. Each packaging record then
        /// uses up its count from the entry whose key equals its own Ptr.
        /// </summary>
        private bool Cover()
        {
            var success = true;

            var dictionary = new SortedList();
            foreach (ReceiptRecord receiptRecord in receiptsMaster.Receipt.Records)
            {
                if (receiptRecord.Cover != null)
                {
                    if (dictionary.Contains(receiptRecord.Cover.Ptr))
                    {
                        ((Receipt.Cover)dictionary[receiptRecord.Cover.Ptr]).Count +=
                            receiptRecord.Count * receiptRecord.Cover.Count;
                    }
                    else
                    {
                        dictionary.Add(
                            receiptRecord.Cover.Ptr,
                            new Receipt.Cover(receiptRecord.Cover.Ptr, receiptRecord.Count * receiptRecord.Cover.Count));
                    }
                }
            }

            foreach (ReceiptRecord receiptRecord in receiptsMaster.Receipt.Records)
            {
                // Only records with flag bit 1 set, bit 16 clear and a positive count are checked.
                if ((receiptRecord.Flags & 1) == 1
                    && (receiptRecord.Flags & 16) == 0
                    && receiptRecord.Count > 0)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat(
                            "Checking packaging for record {0}",
                            receiptRecord.Ptr);
                    }

                    if (dictionary.Contains(receiptRecord.Ptr))
                    {
                        var cover = (Receipt.Cover)dictionary[receiptRecord.Ptr];
                        cover.Count -= receiptRecord.Count;
                        // Coverage is used up cumulatively. With 12 available, a record of 10
                        // passes, and a later record of 5 brings the count to -3 and fails.
                        if (cover.Count >= 0)
                        {
                            continue;
                        }
                    }

                    // A missing entry or a negative remainder fails the check. The message names
                    // that record's item, and the loop stops at the first failure.
                    Logger.Log.Warn("Packaging check failed.");
                    success = false;
                    Message.Show(
                        this,
                        Strings.List[2],
                        Strings.List[232],
                        receiptRecord.Fiscal.NameItemScreenDisplay);
                    break;
                }
            }

            dictionary.Clear();

            // On failure, packages are removed from the receipt.
            if (!success)
            {
                RemovePackages();
            }

            return success;
        }

        /// <summary>
        /// Returns null when detection is off or when the printer serial equals the fp.serial
        /// setting. It returns the printer error if the Detects call fails, and a new Errors(29) on
        /// a mismatch.
        /// </summary>
        private Errors Detect()
        {
            Errors errors = null;
            if (fiscal.FlagDetect)
            {
                var detects = new Detects();
                if ((errors = fiscal.Detects(detects)) == null)
                {
                    if (!detects.Serial.Equals(Setup.Get("fp.serial", "xxxxx")))
                    {
                        return new Errors(29);
                    }

                    return null;
                }
            }

            return errors;
        }

        /// <summary>
        /// Joins the printer's receipt label with the POS number and the point's current receipt
        /// number; for example, POS 3 and receipt 41 give "[3-41]" after the label.
        /// </summary>
        private string GetFormattedPoint()
        {
            return fiscal.ReceiptNoLabeler() + string.Format("[{0}-{1}]", host.PosNumber, host.User.Point.Receipt);
        }

        /// <summary>
        /// Logs all documents first, then prints each non-empty one. It adds the unit, sector and
        /// point names and a separator at the top, and a separator, the point text and the user at
        /// the bottom. The passed collections are changed in place.
        /// </summary>
        private void PrintReports(IList<StringCollection> documents)
        {
            if (documents != null && documents.Count > 0)
            {
                // Uses the point's receipt counter minus one; for example, POS 3 with counter 42
                // gives "[3-41]".
                string formattedPoint = "[" + host.PosNumber + "-" + ((host.User.Point.Receipt) - 1) + "]";
                logOnPos.ActionLogStringCollection(
                    documents,
                    50,
                    ILogOnPosType.MLP_RECEIPT_NONFISCAL_INFO);
                foreach (var stringCollection in documents)
                {
                    if (stringCollection.Count > 0)
                    {
                        stringCollection.Insert(0, host.User.Point.Sector.Unit.Name);
                        stringCollection.Insert(1, host.User.Point.Sector.Name);
                        stringCollection.Insert(2, host.User.Point.Name);
                        stringCollection.Insert(3, Strings.List[185]);
                        stringCollection.Add(Strings.List[185]);
                        stringCollection.Add(formattedPoint);
                        stringCollection.Add(host.User.Name);

                        // Only a TmSrb printer gets a timestamp line in dd.MM.yyyy HH:mm:ss
                        // format.
                        if (fiscal is TmSrb)
                        {
                            stringCollection.Add(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                        }

                        Logger.Log.Debug("Creating non-fiscal document at the fiscal printer.");
                        // The first failed print calls SkipDocument and stops, so the remaining
                        // documents are not printed.
                        if (fiscal.PrintNonFiscalReceipt(null, stringCollection) != null)
                        {
                            Logger.Log.Warn("Error has been detected while creating non-fiscal document.");
                            SkipDocument();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prints one non-fiscal slip with the total applied discount. Nothing is printed when
        /// there is no discount object or its total is zero.
        /// </summary>
        private void PrintReportsCummulativeDiscount(Draft draft, string currencyDisplayShortName)
        {
            if (draft.TotalAppliedDiscount == null)
            {
                return;
            }

            if (draft.TotalAppliedDiscount.Total == 0)
            {
                return;
            }

            var report = new StringCollection();
            var formattedPoint = "[" + host.PosNumber + "-" + ((host.User.Point.Receipt) - 1) + "]";
            // The inserts go to consecutive indexes from 0, so they build the slip top to bottom:
            // names, separator, blank, title, amount line, blank, separator, point and user.
            report.Insert(0, host.User.Point.Sector.Unit.Name);
            report.Insert(1, host.User.Point.Sector.Name);
            report.Insert(2, host.User.Point.Name);
            report.Insert(3, Strings.List[185]);
            report.Insert(4, string.Empty);
            report.Insert(5, Strings.List[440]);
            // String 441 is used as the format, with the amount in N2 as argument 0 and the
            // currency short name as argument 1.
            report.Insert(
                6,
                string.Format(
                    Strings.List[441],
                    draft.TotalAppliedDiscount.Total.ToString("N2", Digits.LocalFull),
                    currencyDisplayShortName));
            report.Insert(7, string.Empty);

            report.Insert(8, Strings.List[185]);
            report.Insert(9, formattedPoint);
            report.Insert(10, host.User.Name);
            Logger.Log.Debug(
                "Creating non-fiscal document /cummulative discount #ref StatItem 4058/ at the fiscal printer.");
            // Unlike PrintReports, a failure here is only logged and SkipDocument is not called.
            if (fiscal.PrintNonFiscalReceipt(null, report) != null)
            {
                Logger.Log.Warn(
                    "Error has been detected while creating non-fiscal document./cummulative discount #ref StatItem 4058/");
            }
        }

        /// <summary>
        /// Shows the change alert unless this is an SCO configuration or the timer setting is
        /// negative; a zero setting still shows it.
        /// </summary>
        private void DisplayChange(decimal totalAmount, decimal totalTender)
        {
            int labelDisplayDuration = host.User.Point.StaticItems.GetInteger(
                StaticItemType.DisplayChangeLabelTimer);

            if (Albeno.Pos.SCO.Configuration.JE_SCO || labelDisplayDuration < 0)
            {
                return;
            }

            // Change is tender minus amount; for example, tender 100 and amount 95 pass 5 to the
            // alert.
            var change = totalTender - totalAmount;
            InitializeComponentAlert(change, labelDisplayDuration);
        }
    }
}

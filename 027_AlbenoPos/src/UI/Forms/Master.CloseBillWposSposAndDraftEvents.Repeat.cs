/*
 * Closes bills for the Master form and handles the steps that follow a sale. It saves non-fiscal
 * and institution documents to the server and prints WPOS and SPOS baskets on the fiscal printer,
 * reporting each outcome as an integer code. Code 0 means success. A positive code is a
 * Strings.List message index, and a negative code is the severe form of the same message. Both
 * gratis paths share bit 1 of host.User.Flags as a "server already asked" marker, and OnDraft
 * clears that bit once a bill is done. Other helpers read loyalty cards, dump a draft to XML,
 * retry a failing fiscal printer and run the printer check at startup.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Albeno.Common.Validator;
using Albeno.EsirLib.Hosts;
using Albeno.Pos;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.CummulativeDiscount;
using Albeno.Pos.CustomerDisplay;
using Albeno.Pos.Database;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Exceptions;
using Albeno.Pos.Fiscal.Intelectum;
using Albeno.Pos.Fiscal.Validation;
using Albeno.Pos.Hosts;
using Albeno.Pos.Kds;
using Albeno.Pos.Kpos2;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.Multitender;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.Integracija.CallCenter;
using Albeno.Pos.Security;
using Albeno.Pos.Serbia.Fiscal;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Json.Serialization;
using Albeno.DbManagement;
using Message = Albeno.Pos.Message;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension,
        IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        /// <summary>
        /// Saves the basket at ptr to the server under documentTypeCode, using the given stored
        /// procedure and receipt link. Returns 0 when host.Server.Basket returns null, otherwise 85
        /// after logging the server's error code.
        /// </summary>
        private int CloseBillDocumentNonFiscal(Draft draft, int ptr, string documentTypeCode, string storedProcedure,
            IWposDocument2ReceiptLink documentLink)
        {
            Logger.Log.Debug("Enterning method [CloseBillDocumentNonFiscal].");
            Logger.Log.Debug(String.Format("On host.DraftBasket...ptr={0}, documentTypeCode={1}, storedProcedure={2}, documentLink={3}",ptr, documentTypeCode, storedProcedure, documentLink));

            // A null result means the server stored the document; a non-null Errors carries its
            // failure code in Ptr, which is only logged here.
            var errors = host.Server.Basket(ptr, documentTypeCode, storedProcedure, documentLink);
            if (errors != null)
            {
                if (Logger.Log.IsWarnEnabled)
                {
                    Logger.Log.WarnFormat(
                       "Persisting bill has failed. Error code was {0}. [{1}].", errors.Ptr,
                       "CloseBillDocumentNonFiscal");
                }
                // 85 is also the code CloseBillWpos and CloseBillSpos return when a header, item
                // check, operator or open-receipt step fails.
                return 85;
            }
            return 0;
        }

        /// <summary>
        /// Creates a server document (draft) from the basket with no fiscal receipt. It is tagged
        /// with the current unit, sector, language, year, user and guidReceipt. A null basket
        /// counts as success and returns 0. A server error returns 149 and skips printing;
        /// otherwise the document is handed to PrintViaWinService.
        /// </summary>
        private int CloseBillInstitutionNoFiscal(Basket basket, string documentTypeCode, System.Guid guidReceipt)
        {
            if (basket == null)
            {
                return 0;
            }

            Errors errors = null;
            Logger.Log.Debug("Creating Document (draft) - no receipt, no fiscal.");
            errors = host.Server.Basket(basket, documentTypeCode, (int) host.User.Point.Sector.Unit.Ptr,
                (int) host.User.Point.Sector.Ptr, host.User.Point.Sector.Unit.Lang, host.User.Point.Sector.Unit.Year,
                host.User.Ptr, guidReceipt, string.Empty);
            if (errors != null)
            {
                if (Logger.Log.IsWarnEnabled)
                {
                    Logger.Log.WarnFormat("Creating Document (draft) has failed. {0}", errors.Message);
                }
                return 149;
            }

            // Printing comes only after the document is stored; PrintViaWinService needs a
            // positive basket.DropServer and only logs the parameters otherwise.
            PrintViaWinService(basket);
            return 0;
        }

        /// <summary>
        /// Asks a Windows print service to print the stored document. This runs only when online
        /// fiscalization is off and the static item EnableDocumentPrintingViaWindowsService is "1"
        /// (print at once) or "2" (ask the operator first). Any other value does nothing.
        /// </summary>
        private void PrintViaWinService(Basket basket)
        {
            // This if has no braces, so it governs the whole setting check and block below: with
            // online fiscalization on, nothing in this method runs.
            if (!this.fiscal.OnLineFiscalization)
            if (host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "1" ||
                host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
            {
                int portNumber = 0;
                try
                {
                    // Any exception while reading or converting the configured port falls back to
                    // 5165; for example a port of "abc" gives 5165.
                    portNumber = Convert.ToInt32(posConfiguration.Winservice.Port);
                }
                catch (Exception)
                {
                    portNumber = 5165;
                }

                string hostIp = string.Empty;
                try
                {
                    // If reading the host ip throws, the operator sees message 580, hostIp stays
                    // empty and the print block below is skipped.
                    hostIp = posConfiguration.Winservice.Iphost;
                }
                catch (Exception)
                {
                    hostIp = string.Empty;
                    Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], textInputStart.Location);
                    Logger.Log.Debug("Windows Service configuration is not valid /check Host ip parameter/");
                }

                // Printing needs a host ip, a server connection and a positive document id in
                // DropServer; if any is missing, only the ip and id are logged.
                if (hostIp.Length > 0 && host.Server != null && basket.DropServer > 0)
                {
                    ThreeStateResultType stateResult;

                    // Mode "2" asks the operator with message 577. Declining maps to Cancel, so
                    // nothing is printed and no message is shown. Mode "1" goes straight to Ok.
                    if (host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) ==
                        "2")
                        if (Permit.Show(this, Strings.List[577], ""))
                            stateResult = ThreeStateResultType.Ok;
                        else
                            stateResult = ThreeStateResultType.Cancel;
                    else
                        stateResult = ThreeStateResultType.Ok;

                    bool resultOk = (stateResult == ThreeStateResultType.Ok);
                    bool result = false;

                    if (resultOk)
                    {
                        // The service call gets the configured host ip, the stored document id,
                        // the current user ptr and the resolved port; true means it reported
                        // success.
                        result = PrinterServer.TaskV3Header(posConfiguration.Winservice.Iphost, basket.DropServer,
                            host.User.Ptr, portNumber);

                        if (result)
                        {
                            // On success a Notificator with messages 2 and 578 is shown and
                            // brought to front; on failure the operator gets message 583 instead.
                            ntfy = new Notificator();
                            ntfy.TextZaglavlje = Strings.List[2];
                            ntfy.TextPoruka = Strings.List[578];
                            ntfy.KolikoMiliSekundiPrikazDialoga = 2750;
                            ntfy.Show();
                            ntfy.BringToFront();
                            Logger.Log.Debug("Successfully printed document via Windows Service");
                        }
                        else
                        {
                            Logger.Log.Debug("Printing document via Windows Service failed!");
                            Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[583],
                                textInputStart.Location);
                        }
                    }
                }
                else
                {
                    Logger.Log.DebugFormat("Printing via Windows Service failed! parameters>> ip:{0}, document id>>{1}",
                        hostIp, basket.DropServer);
                }
            }
        }

        /// <summary>
        /// Prints a fiscal receipt for a WPOS basket and stores its draft. The steps are: cash
        /// moved last, drawer, SkipDocument, three header lines, item reorder and check, operator
        /// name, open receipt, items, host.Draft, payments, optional fault payment, close, then
        /// display and reports. It returns 0 on success and 85 when a step up to opening the
        /// receipt fails. Item, persist or close failures give 86 or -86, chosen by Skip(), and
        /// fiscalization or skip-off failures give 349 or -348. reset becomes true when the persist
        /// error asks for it.
        /// </summary>
        private int CloseBillWpos(Draft draft, BasketWpos basket, ref bool reset)
        {
            // Moves cash payments to the end of draft.Payments before any header or payment is
            // sent.
            PaymentSorter.ReorderCashAtLastPosition(draft.Payments);
            Errors errors;
            string point = GetFormattedPoint();
            fiscal.Drawer();
            SkipDocument();
            // Each step runs only when the previous one returned null, so the first failing Errors
            // drops through every nested block to the final return 85.
            errors = fiscal.Header(fiscal.LinePtr, point);
            if (errors == null)
            {
                errors = fiscal.Header(fiscal.LineUser, string.Empty);
                if (errors == null)
                {
                        errors = fiscal.Header(fiscal.Line1, host.User.Point.Sector.PromoL1 == null ? string.Empty : PromoL1(draft));
                        if (errors == null)
                        {
                            // Items are reordered for this fiscal device and each is checked; the
                            // loop stops at the first error. A positive tariffCount is passed
                            // negated to draft.Items.Tariff for that item ptr; for example a count
                            // of 2 calls Tariff(ptr, -2).
                            DraftItemSorterFactory.Reorder(draft.Items, fiscal);
                            foreach (DraftItem draftItem in draft.Items)
                            {
                                Albeno.Pos.Devices.TradeItem tradeItem = draftItem.Fiscal;
                                int tariffCount = 0;
                                errors = this.fiscal.CheckTradeItem(tradeItem, false, ref tariffCount);
                                if (errors != null)
                                    break;
                                if (tariffCount > 0)
                                    draft.Items.Tariff(tradeItem.Ptr, -tariffCount);
                            }
                        }
                        if (errors == null)
                        {
                            errors = fiscal.SetOperatorName(host.User.Name);
                            if (errors == null)
                            {
                                ReceiptsStatistics receiptsStatistics = new ReceiptsStatistics();
                                // Under online fiscalization the cash account's fiscal parameter
                                // travels into OpenFiscalReceipt through the statistics object;
                                // CloseBillSpos does not set it.
                                if (flagCashAccount.FlagCashAccount == FlagCashAccountType.OnLineFiscalization)
                                {
                                receiptsStatistics.ReceiptFiscalParameter = flagCashAccount.FiscalParameter;
                                }
                                errors = fiscal.OpenFiscalReceipt(receiptsStatistics, fiscal.User, host.PosNumber);
                                if (errors == null)
                                {
                                    // draft.Fiscal takes the receipt number reported by the opened
                                    // receipt plus one; for example Receipt 1041 gives 1042.
                                    draft.Fiscal = receiptsStatistics.Receipt + 1;
                                    foreach (DraftItem draftItem in draft.Items)
                                    {
                                        // Any item the printer rejects ends the bill at once.
                                        // Skip() chooses the sign: 86 when it returns true, -86
                                        // otherwise.
                                        if (!AddReceiptItem(draftItem.Fiscal, draftItem.Count, draftItem.Price,
                                            draftItem.Off))
                                        {
                                            return Skip() ? 86 : -86;
                                        }
                                    }
                                    // The draft is stored on the host before any payment reaches
                                    // the printer. A failure returns 86 or -86 and sets reset when
                                    // the error's Reset flag is on.
                                    errors = host.Draft(draft, basket);
                                    if (errors != null)
                                    {
                                        if (errors.Reset)
                                            reset = true;
                                        if (!Skip())
                                            return -86;
                                        else
                                            return 86;
                                    }
                                    else
                                    {

                                // shouldDrop stays true only while AddReceiptPayment has accepted
                                // no payment. A failed close then drops the draft from the host;
                                // once any payment is accepted, the draft is kept.
                                bool shouldDrop = true;
                                if (draft.Payments != null)
                                {
                                    // Payments are grouped by fiscal type, taking returned goods
                                    // into account, before they are registered; CloseBillSpos
                                    // registers them ungrouped.
                                    PaymentSorter.PaymentCollectionGroupedFiscalType(draft.Payments, backsReturnedGoods);
                                    foreach (Payment payment in draft.Payments)
                                    {
                                        if (AddReceiptPayment(payment, payment.Total))
                                        {
                                            shouldDrop = false;
                                        }
                                    }
                                }

                                FiscalTransactionState state = new FiscalTransactionState();
                                // ReceiptFault fills state, whose Amount and Tender feed the
                                // reprint display below; without FlagPaidFault, state keeps the
                                // values it was constructed with.
                                if (fiscal.FlagPaidFault)
                                {
                                    ReceiptFault(fiscal.FaultLimit, ref state);
                                }
                                int result;
                                ReceiptCloseResultType type;
                                // If the close fails, isNotOkFiscalize returns 349 and keeps the
                                // draft. With FlagSkipOff the draft is dropped in both cases: a
                                // receipt tagged 348 returns -348 and anything else 349. Otherwise
                                // the draft is dropped only when no payment was accepted, and the
                                // result is 86 or -86 by Skip().
                                if ((type = ReceiptClose(receiptsStatistics, draft)) != ReceiptCloseResultType.Ok)
                                {
                                    if (type == ReceiptCloseResultType.isNotOkFiscalize)
                                    {   
                                        return 349;
                                    }
                                    else if (fiscal.FlagSkipOff)
                                    {
                                        if (receiptsStatistics.Tag == 348)
                                        {
                                            host.DraftDrop(draft.Ptr);
                                            return -348;
                                        }
                                        else
                                        {
                                            host.DraftDrop(draft.Ptr);
                                            return 349;
                                        }
                                    }
                                    if (shouldDrop)
                                    {
                                        host.DraftDrop(draft.Ptr);
                                    }
                                    if (!Skip())
                                    {
                                        result = -86;
                                    }
                                    else
                                    {
                                        result = 86;
                                    }
                                }
                                else
                                {
                                    // On a reprint with a positive FlagPaidReprintDisplay, that
                                    // index gives the amount label and the next index gives the
                                    // change label. For example an amount of 12.50 with 20.00
                                    // tendered shows 12.50 and 7.50.
                                    if (host.Reprint && (fiscal.FlagPaidReprintDisplay > 0))
                                    {
                                        // The amount fills the first line
                                        // and the change, tender minus amount, fills the second;
                                        // each half is 20 characters wide.
                                        fiscal.Display(string.Format("{0,-10}{1,10}{2,-10}{3,10}", new object[]
                                        {Strings.List[fiscal.FlagPaidReprintDisplay],
                                            state.Amount.ToString("N2", Formats.Digits.LocalFull),
                                            Strings.List[fiscal.FlagPaidReprintDisplay + 1], (state.Tender - state.Amount).ToString("N2", Formats.Digits.LocalFull)}));
                                        // All seven fields of the secondary display are cleared
                                        // once the totals are on the fiscal display.
                                        secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                                    }

                                    // Documents[0] must exist. When it has lines, two heading
                                    // lines (messages 115 and 185) and a blank line go before them
                                    // and a blank line goes after, so three lines become seven. An
                                    // empty first document is printed as it is.
                                    if (draft.Documents[0].Count > 0)
                                    {
                                        draft.Documents[0].Insert(0, Strings.List[115]);
                                        draft.Documents[0].Insert(1, Strings.List[185]);
                                        draft.Documents[0].Insert(2, string.Empty);
                                        draft.Documents[0].Add(string.Empty);
                                    }

                                    PrintReports(draft.Documents);
                                    // The cumulative discount report prints after the other
                                    // reports, only when its static item is on, with the unit's
                                    // short currency name.
                                    if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReportCummulativeDiscount))
                                    {
                                        PrintReportsCummulativeDiscount(draft, host.User.Point.Sector.Unit.CurrencyDisplayShortName);
                                    }
                                    result = 0;
                                }
                                return result;
                                    }
                                }
                            }
                        }
                    }
                }
            

            // Reached only when a header line, item check, operator name or receipt opening
            // returned an error.
            return 85;
        }

        /// <summary>
        /// Prints a fiscal receipt for an SPOS basket in the same order, with the same return
        /// codes, as CloseBillWpos. It differs in two ways: no online fiscal parameter is passed
        /// when the receipt opens, and payments are registered without grouping by fiscal type.
        /// </summary>
        private int CloseBillSpos(Draft draft, BasketSpos basket, ref bool reset)
        {
            PaymentSorter.ReorderCashAtLastPosition(draft.Payments);
            Errors errors;
            string point = GetFormattedPoint();
            fiscal.Drawer();
            SkipDocument();
            errors = fiscal.Header(fiscal.LinePtr, point);
            if (errors == null)
            {
                errors = fiscal.Header(fiscal.LineUser, string.Empty);
                if (errors == null)
                {
                        errors = fiscal.Header(fiscal.Line1,
                            host.User.Point.Sector.PromoL1 == null ? string.Empty : PromoL1(draft));
                        if (errors == null)
                        {
                            DraftItemSorterFactory.Reorder(draft.Items, fiscal);
                            foreach (DraftItem draftItem in draft.Items)
                            {
                                int tariffCount = 0;
                                Albeno.Pos.Devices.TradeItem tradeItem = draftItem.Fiscal;
                                errors = this.fiscal.CheckTradeItem(tradeItem, false, ref tariffCount);
                                if (errors != null)
                                    break;
                                if (tariffCount > 0)
                                    draft.Items.Tariff(tradeItem.Ptr, -tariffCount);
                            }
                        }
                        if (errors == null)
                        {
                            errors = fiscal.SetOperatorName(host.User.Name);
                            if (errors == null)
                            {
                                ReceiptsStatistics receiptsStatistics = new ReceiptsStatistics();
                                // Unlike the WPOS flow, no FiscalParameter is put on the
                                // statistics before the receipt opens.
                                errors = fiscal.OpenFiscalReceipt(receiptsStatistics, fiscal.User, host.PosNumber);
                                if (errors == null)
                                {
                                    // The stored fiscal number is the reported receipt plus one,
                                    // as in CloseBillWpos.
                                    draft.Fiscal = receiptsStatistics.Receipt + 1;
                                    foreach (DraftItem draftItem in draft.Items)
                                    {
                                        if (!AddReceiptItem(draftItem.Fiscal, draftItem.Count, draftItem.Price,
                                            draftItem.Off))
                                        {
                                            return Skip() ? 86 : -86;
                                        }
                                    }
                                    errors = host.Draft(draft, basket);
                                    if (errors != null)
                                    {
                                        if (errors.Reset)
                                            reset = true;
                                        if (!Skip())
                                            return -86;
                                        else
                                            return 86;
                                    }
                                    else
                                    {

                                        bool shouldDrop = true;
                                        if (draft.Payments != null)
                                        {
                                            // Payments go to the printer in their current order,
                                            // cash last after the earlier reorder, with no
                                            // grouping by fiscal type.
                                            foreach (Payment payment in draft.Payments)
                                            {
                                                if (AddReceiptPayment(payment, payment.Total))
                                                {
                                                    shouldDrop = false;
                                                }
                                            }
                                        }

                                        FiscalTransactionState state = new FiscalTransactionState();
                                        if (fiscal.FlagPaidFault)
                                        {
                                            ReceiptFault(fiscal.FaultLimit, ref state);
                                        }
                                        int result;
                                        ReceiptCloseResultType type;
                                        // The close outcomes map to codes, and drop the draft,
                                        // exactly as in CloseBillWpos.
                                        if ((type = ReceiptClose(receiptsStatistics, draft)) != ReceiptCloseResultType.Ok)
                                        {
                                            if (type == ReceiptCloseResultType.isNotOkFiscalize)
                                            {
                                                return 349;
                                            }
                                            else if (fiscal.FlagSkipOff)
                                            {
                                                if (receiptsStatistics.Tag == 348)
                                                {
                                                    host.DraftDrop(draft.Ptr);
                                                    return -348;
                                                }
                                                else
                                                {
                                                    host.DraftDrop(draft.Ptr);
                                                    return 349;
                                                }
                                            }
                                            if (shouldDrop)
                                            {
                                                host.DraftDrop(draft.Ptr);
                                            }
                                            if (!Skip())
                                            {
                                                result = -86;
                                            }
                                            else
                                            {
                                                result = 86;
                                            }
                                        }
                                        else
                                        {
                                            if (host.Reprint && (fiscal.FlagPaidReprintDisplay > 0))
                                            {
                                                fiscal.Display(string.Format("{0,-10}{1,10}{2,-10}{3,10}", new object[]
                                                {Strings.List[fiscal.FlagPaidReprintDisplay],
                                            state.Amount.ToString("N2", Formats.Digits.LocalFull),
                                            Strings.List[fiscal.FlagPaidReprintDisplay + 1], (state.Tender - state.Amount).ToString("N2", Formats.Digits.LocalFull)}));
                                                secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                                            }

                                            if (draft.Documents[0].Count > 0)
                                            {
                                                draft.Documents[0].Insert(0, Strings.List[115]);
                                                draft.Documents[0].Insert(1, Strings.List[185]);
                                                draft.Documents[0].Insert(2, string.Empty);
                                                draft.Documents[0].Add(string.Empty);
                                            }

                                            PrintReports(draft.Documents);
                                            if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReportCummulativeDiscount))
                                            {
                                                PrintReportsCummulativeDiscount(draft, host.User.Point.Sector.Unit.CurrencyDisplayShortName);
                                            }
                                            result = 0;
                                        }
                                        return result;
                                    }
                                }
                            }
                        }
                    }
                }


            // Reached when any step before item registration returned an error.
            return 85;
        }

        /// <summary>
        /// Covers a payment shortfall with cash. It reads the transaction state; if Amount exceeds
        /// Tender, the gap is registered as cash on the sector's cash id. A gap above limit returns
        /// error 322 instead. For example amount 100 and tender 95 with limit 10 registers 5 and
        /// sets Tender to 100, while limit 3 returns 322. Returns null on success or the first
        /// device error.
        /// </summary>
        private Errors DraftFault(decimal limit, ref FiscalTransactionState state)
        {
            Errors errors;
            if ((errors = fiscal.GetFiscalTransactionState(state)) != null)
                return errors;
            decimal amount = state.Amount - state.Tender;
            if (amount > 0.0M)
            {
                if (amount > limit)
                    return new Errors(322);
                if ((errors =
                    fiscal.RegisterPayment(new Payment(host.User.Point.Sector.Cashs.Id, amount, PaymentType.Cash),
                        amount)) != null)
                    return errors;
                // state is passed by ref, so the caller sees the tender raised to cover the gap.
                state.Tender += amount;
            }
            else if (!fiscal.FlagCancel && state.Amount == 0.0M && (errors = fiscal.RegisterCashPaymentTotal()) != null)
                return errors;
            return null;
        }

        /// <summary>
        /// Asks the server whether the current receipt total earns a gift. This applies only with
        /// host.Gratis on, a server present, not self-checkout, GratisReceiptAsRegularWithGift
        /// equal to 2 and bit 1 of the user flags clear. When granted it shows the gratis form in
        /// gift mode (false) and returns true, but, unlike Gratis, it closes no bill.
        /// </summary>
        private bool FreeGift()
        {
            if (host.Gratis && host.Server != null && !SCO.Configuration.JE_SCO &&
                host.User.Point.StaticItems.GetInteger(StaticItemType.GratisReceiptAsRegularWithGift) == 2 &&
                (host.User.Flags & 1) != 1)
            {
                Wait wait = Wait.Show(Strings.List[200]);
                decimal total = receiptsMaster.Receipt.Total;
                bool granted = host.Server.Gratis((int) host.User.Point.Sector.Unit.Ptr, total);
                // Bit 1 is set whatever the answer, so the server is not asked again until OnDraft
                // clears the bit after the next bill.
                host.User.Flags |= (byte) 1;
                wait.Close();
                if (granted)
                {
                    int gratisCount = 0;
                    if (host.User.Point.Sector.GratisHost != null)
                        gratisCount = new GratisService(host, false).GratisShow();
                    Albeno.Pos.UI.Forms.Gratis.Show(this, total, gratisCount, false);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks the server whether the current receipt is gratis when the setting is not 2;
        /// host.Gratis is not required. When granted it builds a draft from the receipt with a
        /// single gratis payment and a printed slip, lets the modifier adjust the draft and closes
        /// it through CloseBill. Returns true whenever the server grants it, even if closing fails;
        /// false means no grant or the check was skipped.
        /// </summary>
        private bool Gratis()
        {
            if (host.Server != null && !SCO.Configuration.JE_SCO &&
                host.User.Point.StaticItems.GetInteger(StaticItemType.GratisReceiptAsRegularWithGift) != 2 &&
                (host.User.Flags & 1) != 1)
            {
                Wait wait = Wait.Show(Strings.List[200]);
                decimal total = receiptsMaster.Receipt.Total;
                bool granted = host.Server.Gratis((int) host.User.Point.Sector.Unit.Ptr, total);
                host.User.Flags |= (byte) 1;
                wait.Close();
                if (granted)
                {
                    int gratisCount = 0;
                    if (host.User.Point.Sector.GratisHost != null)
                        gratisCount = new GratisService(host, true).GratisShow();
                    Albeno.Pos.UI.Forms.Gratis.Show(this, total, gratisCount, true);
                    Draft draft = receiptsMaster.Draft();
                    draft.Gratis = true;
                    // Any payments on the draft are replaced: the full receipt total goes to the
                    // sector's gratis payment id with its fiscal type.
                    draft.Payments = new PaymentCollection();
                    draft.Payments.Add(new Payment(host.User.Point.Sector.Gratis.Id, total,
                        host.User.Point.Sector.Gratis.Fiscal));
                    StringCollection stringCollection = new StringCollection();
                    stringCollection.Add(Strings.List[199].ToUpper());
                    stringCollection.Add(Strings.List[193]);
                    stringCollection.Add(Strings.List[185]);
                    stringCollection.Add(string.Empty);
                    // The total line is 30 characters: message 188 left-aligned in 15 and the
                    // total right-aligned in 15.
                    stringCollection.Add(string.Format("{0,-15}{1,15}", (object) Strings.List[188],
                        (object) total.ToString("N2", Formats.Digits.LocalFull)));
                    stringCollection.Add(string.Empty);
                    draft.Documents.Add(stringCollection);
                    Errors errors = null;
                    bool reset = false;
                    // The modifier is chosen from the fiscal device and the same static item
                    // value, and may change the draft before it is closed.
                    IGratisReceiptModifier gratisReceiptModifier = GratisReceiptModifierFactory.Create(fiscal,
                        host.User.Point.StaticItems.GetInteger(StaticItemType.GratisReceiptAsRegularWithGift));
                    gratisReceiptModifier.OnDraftModified(draft);
                    int result = CloseBill(draft, true, false, ref reset, ref errors);
                    if (result == 0)
                    {
                        OnDraft(draft);
                        ResetControls();
                    }
                    else
                    {
                        // The message is indexed by the absolute code, so 86 and -86 show the same
                        // text. A negative code writes the XML log marked "ptr-07". For 349 the
                        // operator can confirm a control reset. A reset request goes to
                        // OnDraftReset; otherwise a negative code closes the form.
                        Message.Show(this, Strings.List[0], Strings.List[87],
                            Strings.List[result < 0 ? -result : result]);
                        if (result < 0)
                            Logs(draft, "ptr-07");
                        if (result == 349 && Permit.Show(this, Strings.List[340], Strings.List[341]))
                            ResetControls();
                        if (reset)
                            OnDraftReset();
                        else if (result < 0)
                            Close();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads a loyalty card through the KposCard dialog. Returns 0 when the dialog is not
        /// confirmed and 1 when the card is found and attached to the receipt's Kpos2 context,
        /// which is created if missing. Returns -1 when the lookup throws, after closing the wait
        /// window and showing the exception message.
        /// </summary>
        private int KposCard()
        {
            KposCard kposCard = new KposCard();
            Wait wait;
            int result;
            if (DialogResult.OK == kposCard.ShowDialog(this))
            {
                // Repaints the form after the dialog closes, before the wait window appears over
                // it.
                Refresh();
                wait = Wait.Show(Strings.List[244]);
                try
                {
                    Card card = host.Kpos2.Card(host.User.Point.Sector.Unit.Ptr, kposCard.Track);
                    if (receiptsMaster.Receipt.Kpos2 == null)
                        receiptsMaster.Receipt.Kpos2 = new Context();
                    receiptsMaster.Receipt.Kpos2.Card = card;
                    wait.Close();
                    result = 1;
                }
                catch (Exception ex)
                {
                    wait.Close();
                    Message.Show(this, Strings.List[0], Strings.List[163], ex.Message);
                    result = -1;
                }
            }
            else
                return 0;
            return result;
        }

        /// <summary>
        /// Writes the draft as an XML file in a Logs folder under the application base directory,
        /// named by the current time to the second. Every exception is swallowed, so a failed log
        /// never interrupts the caller.
        /// </summary>
        private void Logs(Draft draft, string buffer)
        {
            try
            {
                string str = AppDomain.CurrentDomain.BaseDirectory + "\\Logs";
                if (!Directory.Exists(str))
                {
                    Directory.CreateDirectory(str);
                }
                XmlTextWriter xmlTextWriter = new XmlTextWriter(
                    string.Concat(new object[]
                    {
                        str,
                        "\\",
                        DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"),
                        ".xml"
                    }), Encoding.UTF8);
                xmlTextWriter.WriteStartDocument(true);
                xmlTextWriter.WriteStartElement("receipt");
                // The receipt id is the POS number and the point's receipt counter minus one; for
                // example POS 3 with counter 1042 gives "3-1041".
                xmlTextWriter.WriteAttributeString("id",
                    host.PosNumber.ToString(CultureInfo.InvariantCulture) + "-" +
                    (host.User.Point.Receipt - 1L).ToString(CultureInfo.InvariantCulture));
                xmlTextWriter.WriteAttributeString("user", host.User.Name);
                xmlTextWriter.WriteAttributeString("session", host.User.Session.Id.ToString());
                xmlTextWriter.WriteAttributeString("printer", Setup.Get("fp.serial", "xxxxx"));
                // The buffer marker is written as text inside the receipt element, before the
                // items and payments.
                if (buffer != null)
                    xmlTextWriter.WriteString(buffer);
                if (draft.Items.Count > 0)
                {
                    xmlTextWriter.WriteStartElement("items");
                    foreach (DraftItem draftItem in draft.Items)
                    {
                        xmlTextWriter.WriteStartElement("item");
                        xmlTextWriter.WriteAttributeString("ptr",
                            draftItem.Ptr.ToString(CultureInfo.InvariantCulture));
                        xmlTextWriter.WriteAttributeString("plu",
                            draftItem.Fiscal.Ptr.ToString(CultureInfo.InvariantCulture));
                        xmlTextWriter.WriteAttributeString("name", draftItem.Fiscal.Name);
                        xmlTextWriter.WriteAttributeString("tax",
                            draftItem.Fiscal.Tariff.ToString(CultureInfo.InvariantCulture));
                        xmlTextWriter.WriteAttributeString("taxptr",
                            draftItem.Tariff.ToString(CultureInfo.InvariantCulture));
                        xmlTextWriter.WriteAttributeString("eanptr",
                            draftItem.Ean.ToString(CultureInfo.InvariantCulture));
                        xmlTextWriter.WriteAttributeString("count",
                            draftItem.Count.ToString(Formats.Digits.NeutralFull));
                        xmlTextWriter.WriteAttributeString("price",
                            draftItem.Price.ToString(Formats.Digits.NeutralFull));
                        xmlTextWriter.WriteAttributeString("off",
                            draftItem.Off.ToString(Formats.Digits.NeutralFull));
                        xmlTextWriter.WriteAttributeString("priceoff",
                            draftItem.Fiscal.Price.ToString(Formats.Digits.NeutralFull));
                        xmlTextWriter.WriteAttributeString("created", draftItem.Date.ToString("yyyy-MM-dd-HH-mm-ss"));
                        // Storage time and user ptr are written only for items that carry a
                        // positive user.
                        if (draftItem.User > 0)
                        {
                            xmlTextWriter.WriteAttributeString("stored",
                                draftItem.DateUser.ToString("yyyy-MM-dd-HH-mm-ss"));
                            xmlTextWriter.WriteAttributeString("userptr",
                                draftItem.User.ToString(CultureInfo.InvariantCulture));
                        }
                        xmlTextWriter.WriteAttributeString("flags",
                            draftItem.Flags.ToString(CultureInfo.InvariantCulture));
                        xmlTextWriter.WriteEndElement();
                    }
                    xmlTextWriter.WriteEndElement();
                }
                // Each payment gets id, printer flag, optional name and partner, total and any
                // tags; a tag's buffer becomes its text content.
                if (draft.Payments.Count > 0)
                {
                    xmlTextWriter.WriteStartElement("paids");
                    foreach (Payment payment in draft.Payments)
                    {
                        xmlTextWriter.WriteStartElement("paid");
                        xmlTextWriter.WriteAttributeString("id",
                            payment.Id.ToString(CultureInfo.InvariantCulture));
                        xmlTextWriter.WriteAttributeString("printer", payment.Fiscal.ToString().ToLower());
                        if (payment.Name != null)
                            xmlTextWriter.WriteAttributeString("name", payment.Name);
                        if (payment.Partner > 0)
                            xmlTextWriter.WriteAttributeString("partnerptr",
                                payment.Partner.ToString(CultureInfo.InvariantCulture));
                        xmlTextWriter.WriteAttributeString("total",
                            payment.Total.ToString(Formats.Digits.NeutralFull));
                        if (payment.Tags != null && payment.Tags.Count > 0)
                        {
                            xmlTextWriter.WriteStartElement("tags");
                            foreach (Payment.Tag tag in payment.Tags)
                            {
                                xmlTextWriter.WriteStartElement("tag");
                                xmlTextWriter.WriteAttributeString("tagptr",
                                    tag.Ptr.Ptr.ToString(CultureInfo.InvariantCulture));
                                if (tag.Ptr.Name != null)
                                    xmlTextWriter.WriteAttributeString("name", tag.Ptr.Name);
                                if (tag.Buffer != null)
                                    xmlTextWriter.WriteString(tag.Buffer);
                                xmlTextWriter.WriteEndElement();
                            }
                            xmlTextWriter.WriteEndElement();
                        }
                        xmlTextWriter.WriteEndElement();
                    }
                    xmlTextWriter.WriteEndElement();
                }
                // Closes the receipt element and document, then flushes and closes the writer so
                // the file is complete on disk.
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
                xmlTextWriter.Flush();
                xmlTextWriter.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Retries a failing fiscal printer until it recovers or the operator gives up, and returns
        /// false at once when FlagDetect is off. Each round shows Strings.List[ptr]. Declining it
        /// and then confirming message 820 recovers the receipt through Host.ReceiptRecover and
        /// returns false. Declining both prompts simply retries. Otherwise Status and then Detect
        /// are checked: both null returns true, and any error's Ptr becomes the next prompt.
        /// </summary>
        private bool Loop(int ptr)
        {
            if (!fiscal.FlagDetect)
                return false;
            while (true)
            {
                if (!Permit.Show(this, Strings.List[ptr], Strings.List[84]) && Permit.Show(this, Strings.List[820], Strings.List[821]))
                {
                    Albeno.Pos.Hosts.Host.ReceiptRecover(host.User.Point.Receipt, "", string.Empty,
                            string.Empty, 0, 27, host.ConnectionString, -1);
                    return false;
                }
                Refresh();
                var errors = fiscal.Status();
                if (errors == null)
                {
                    errors = Detect();
                    if (errors == null)
                        break;
                }
                ptr = errors.Ptr;
            }
            return true;
        }

        /// <summary>
        /// Runs the steps after a bill closes. For a non-null draft it sends API requests,
        /// generates the V receipt and clears the gratis marker bit. When payments total more than
        /// zero, it prints the coupon slip if coupons were earned, runs the fiscal writer and
        /// prints the ProfitApp slip. Finally, when shutdownAfterPayment is set, it offers to end
        /// the session and closes the form whatever the answer.
        /// </summary>
        private void OnDraft(Draft draft)
        {
            if (draft != null)
            {
                OnDraftApiRequestCommander onDraftApiRequestCommander = new OnDraftApiRequestCommander(host, fiscal);
                onDraftApiRequestCommander.Executor(draft, this);

                IVReceiptGenerator vReceiptDataGenerator = new VReceiptGeneratorFactory().Generator(loyaltyCardValidator, VReceiptConfiguration, fiscal, serverEsir);
                vReceiptDataGenerator.Generate(draft, host);

                // And-ing with -2 clears only bit 1, so FreeGift and Gratis ask the server again
                // on the next receipt.
                host.User.Flags &= -2;
                if (draft.Payments != null && draft.Payments.Total > 0.0M)
                {
                    int totalCoupons = draft.TotalCoupons;
                    if (totalCoupons > 0)
                    {
                        // Each coupon line is the name left-aligned in 24 characters and the
                        // quantity right-aligned in 6, followed by a blank line and a total line
                        // in the same layout.
                        IList<StringCollection> list = new List<StringCollection>();
                        list.Add(new StringCollection());
                        foreach (CouponsDisplayItem couponsDisplayItem in draft.CouponsDisplayItems)
                            list[0].Add(string.Format("{0,-24}{1,6}",
                                new object[] {couponsDisplayItem.Name, couponsDisplayItem.Quantity}));
                        list[0].Add(string.Empty);
                        list[0].Add(string.Format("{0,-24}{1,6}",
                            new object[] {(object) "Ukupno kupona", (object) totalCoupons}));
                        Albeno.Pos.UI.Forms.Coupon.Show(this, totalCoupons, draft.CouponsDisplayItems);
                        PrintReports(list);
                    }
                    fiscalWriterManager.Execute();
                    PrintReports(new ProfitAppSlipManager(draft).GenerateSlip());
                }
            }
            if (!shutdownAfterPayment)
                return;
            if (Permit.Show(this, Strings.List[408], Strings.List[407], textInputStart.Location))
                EndSession();
            Close();
        }

        /// <summary>
        /// Tells the operator a restart is needed and requests a Windows reboot; message 213 is
        /// shown only when Reboot returns false.
        /// </summary>
        private void OnDraftReset()
        {
            Message.Show(this, Strings.List[2], Strings.List[211], Strings.List[212]);
            if (Agents.Windows.Reboot())
                return;
            Message.Show(this, Strings.List[2], Strings.List[213]);
        }

        /// <summary>
        /// Checks the fiscal printer at startup behind a wait window, hooking loop and wait events
        /// only when the device raises them. A Status of null or error 30 continues: tariffs are
        /// loaded and the fiscal state is detected. Any exception is logged and becomes error 25.
        /// Returns true only when no error remains, otherwise shows its message.
        /// </summary>
        private bool OnFiscal()
        {
            Errors errors;
            Wait wait = Wait.Show(Strings.List[21]);
            if (fiscal.RaiseLoop)
                fiscal.LoopEvent += Fiscal_LoopEvent;
            if (fiscal.RaiseWait)
                fiscal.WaitChanged += Fiscal_WaitChanged;
            try
            {
                errors = fiscal.Status();
                if (errors == null || errors.Ptr == 30)
                {
                    SkipStart();
                    // Traced in order: a tariff error is kept. Without fp.fiscoff set to 1 and an
                    // unfiscalized device, the result is error 26. A failed Detect keeps its
                    // error, and a successful Detect followed by SkipStart returning false gives
                    // error 24. The earlier SkipStart result is ignored.
                    if ((errors = fiscal.Tariffs(tariffs)) == null && (errors = (Setup.Get("fp.fiscoff", 0) == 1 || fiscal.Fiscalized ? Detect() : new Errors(26))) == null && !SkipStart())
                        errors = new Errors(24);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Fatal("Albeno.Pos.UI.Forms.Master.OnStartFiscal()", ex);
                errors = new Errors(25);
            }
            wait.Close();
            if (errors != null)
                Message.Show(this, Strings.List[0], Strings.List[18], errors.Message);
            return errors == null;
        }
    }
}

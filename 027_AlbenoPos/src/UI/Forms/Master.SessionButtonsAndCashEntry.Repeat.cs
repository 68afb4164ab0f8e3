/*
 * Handles the cashier-screen actions of the POS master form: reports, a temporary local mode,
 * voiding a receipt, item search, ending a session and entering a cash payment, plus a few device
 * and list events. Most handlers first check a rights level or the receipt state, then show modal
 * dialogs and update state they share: buffer, Ptr, additional buttons and the receipt draft. Cash
 * entry builds a Draft from receiptsMaster, applies modifiers through ModifyDraft, checks payment
 * limits and hands the draft to CloseBill. EndSession runs deposit, fiscal, printing and terminal
 * steps in a fixed order and clears host.User last. The local button sets the "pos.temporaryLocal"
 * setup flag, and EndSession reads it and then clears it.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Ixnenor.Cs300.Core;
    using Albeno.Devices.Displays.Ocd.Client;
    using Albeno.Fiscal.Common;
    using Albeno.Licensing.Provider;
    using Albeno.Pos;
    using Albeno.Pos.Configuration;
    using Albeno.Pos.CustomerDisplay;
    using Albeno.Pos.Database;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Devices.Terminals.ChipCard;
    using Albeno.Pos.Devices.WeighingScale;
    using Albeno.Pos.Discounts;
    using Albeno.Pos.Emoney.Coupons;
    using Albeno.Pos.Exceptions;
    using Albeno.Pos.Formats;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.Kpos2;
    using Albeno.Pos.LoyaltyWeb;
    using Albeno.Pos.Printing;
    using Albeno.Pos.PromoMessages;
    using Albeno.Pos.SCO;
    using Albeno.Pos.Specials;
    using Albeno.Pos.UI.EventArgs;
    using Albeno.Pos.UI.Printing.Printers;
    using Albeno.Pos.UI.Statistics;
    using Albeno.Pos.UI.Synchronization;
    using Albeno.StartLife;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Globalization;
    using System.Web;
    using System.Windows.Forms;

    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        private void buttonLpfrInfo_Clicked(object sender, System.EventArgs e)
        {
            // The using block disposes the info dialog as soon as its modal display returns.
            using (LpfrInfo l = new LpfrInfo())
            {
                l.ShowDialog(this);
            }
        }

        private void buttonReports_Clicked(object sender, System.EventArgs e)
        {
            // Rights returns a level rather than a yes/no answer. Only a positive level opens
            // reports, and that same level is passed to the Reports form.
            int r = Rights(12, Strings.List[53]);
            if (r > 0)
            {
                var f = new Forms.Reports(host, fiscal, agentIp, r, company.DepartmentId, posConfiguration.Printer.Name, fiscalsWrapper);
                // While the reports dialog is open, buffer refers to it. It is set back to this
                // form once ShowDialog returns, so buffer never keeps pointing at a closed dialog.
                buffer = f;
                f.ShowDialog(this);
                buffer = this;
            }
        }

        private void buttonLocal_Clicked(object sender, System.EventArgs e)
        {
            // A user on break is refused before any rights prompt is shown.
            if (Host.UserOnBreak || Rights(24, Strings.List[451]) <= 0)
            {
                return;
            }
            // The calculator model comes from a static item, so the expected password and whether
            // a dialog is shown depend on that setting.
            ILocalPasswordCalculator usedPasswordGenerator = LocalPasswordCalculatorFactory.Create(host.StaticItems.GetInteger(StaticItemType.LocalPasswordCalculatorModel));
            TextDialog d = new TextDialog(Strings.List[450], Strings.List[449])
            {
                Keyboard = KeyboardType.Alphanumeric,
                Password = true
            };
            if (usedPasswordGenerator.UseDialog)
            {
                d.ShowDialog(this);
                if (d.DialogResult != DialogResult.OK)
                {
                    return;
                }
            }
            // The entered text is compared with the value the calculator produces at this moment.
            // Only an exact match switches the button off and stores the local flag.
            if (d.DialogText == usedPasswordGenerator.Calculate())
            {
                buttonLocal.Enabled = false;
                // The stored flag lives outside this form. EndSession checks it, closes the
                // sessions that host.Finish reports, and then sets it back to 0 and re-enables
                // this button.
                Setup.Set("pos.temporaryLocal", 1);
                Message.Show(this, Strings.List[2], Strings.List[451], Strings.List[452], textInputStart.Location);
            }
            else
            {
                Message.Show(this, Strings.List[0], Strings.List[451], Strings.List[453], textInputStart.Location);
            }
        }

        public void buttonReset_Clicked(object sender, System.EventArgs e)
        {
            // In self-scan or Mscan mode the receipt cannot be voided here; a notice naming the
            // active scan mode is shown instead.
            if (receiptsMaster.IsSelfScan == ReceiptHandlerType.SelfScan || receiptsMaster.IsSelfScan == ReceiptHandlerType.Mscan)
            {
                string scanType = receiptsMaster.IsSelfScan == ReceiptHandlerType.SelfScan ? "SELF Sken" : "Sken za tren";
                Message.Show(this, Strings.List[2], "Nalazite se u " + scanType + " modu.", "Ukoliko želite da stornirate račun, odustanite od " + scanType + "-a.", textInputStart.Location);
                return;
            }
            // When more lines are live than are free, clearing needs a confirmation plus rights
            // check 18 and goes only through ResetControls. The rights-4 branch below is skipped
            // in that case.
            if (receiptsMaster.AddsLive > receiptsMaster.AddsFree)
            {
                if (Permit.Show(this, Strings.List[82], Strings.List[236]) && RightsUser(18, Strings.List[194]) > 0)
                {
                    logOnPos.ActionLog("[INFO] [RESET DUGME - UKLANJANJE ARTIKALA... MAXED]", 23, ILogOnPosType.MLP_ITEM_VOID_ALL);
                    ResetControls();
                }
            }
            else
            {
                int r;
                if ((r = RightsUser(4, Strings.List[54])) > 0)
                {
                    // Every item's coupon is deactivated before the Kpos2 confirmation is asked,
                    // whatever the answer to that confirmation.
                    foreach (ReceiptItem item in receiptsMaster.Receipt.Items)
                    {
                        OnDeactivateCoupon(item.Fiscal.BarKod, item.ItemStatusType);
                    }

                    try
                    {
                        // A receipt with a Kpos2 stick is released on the Kpos2 service, using the
                        // unit, user, language, stick target and POS number, and then the controls
                        // are reset. Any other receipt is reset by receiptsMaster with the user's
                        // rights level.
                        if (receiptsMaster.Receipt.Kpos2 != null &&
                            receiptsMaster.Receipt.Kpos2.Stick != null)
                        {
                            if (Permit.Show(this, Strings.List[367], Strings.List[236]))
                            {
                                host.Kpos2.Release(host.User.Point.Sector.Unit.Ptr,
                                                   host.User.Ptr,
                                                   host.User.Point.Sector.Unit.Lang,
                                                   receiptsMaster.Receipt.Kpos2.Stick.Target.Ptr,
                                                   host.PosNumber);
                                ResetControls();
                            }
                        }
                        else
                        {
                            logOnPos.ActionLog("[INFO] [RESET DUGME - UKLANJANJE ARTIKALA]", 23, ILogOnPosType.MLP_ITEM_VOID_ALL);
                            receiptsMaster.Reset(r);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A failed release or reset only shows the exception text. The draft
                        // replacement after this block still runs.
                        Message.Show(this, Strings.List[0], Strings.List[329], ex.Message);
                    }
                }
            }
            // This runs on every path that gets past the scan-mode check, including refused rights
            // and declined confirmations, so the preview always goes back to an empty draft.
            receiptsMaster.SetDraft(new Draft(), loyaltyCardValidator, host, 0);
        }

        public void buttonSearch1_Clicked(object sender, System.EventArgs e)
        {
            if (receiptsMaster.Adds)
            {
                // The search right is checked only when the point setting requires it; a level of
                // zero or less refuses.
                if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableSearchItemByRights) &&
                    RightsUser(31, Strings.List[66]) <= 0)
                {
                    return;
                }

                Search s = new Search(host, true);
                s.ShowDialog(this);
                if (s.Result != null)
                {
                    // The first item found on a Kpos2-enabled host needs a card step. A negative
                    // KposCard result stops the handler before anything is recorded.
                    if (host.Kpos2 != null && receiptsMaster.Receipt.Kpos2 == null)
                    {
                        if (KposCard() < 0)
                        {
                            return;
                        }
                        // The null test is repeated after KposCard. A new context is created, and
                        // the card button changed, only if the receipt still has none.
                        if (receiptsMaster.Receipt.Kpos2 == null)
                        {
                            receiptsMaster.Receipt.Kpos2 = new Kpos2.Context();

                            Refresh();

                            buttonsController.GetButton(AdditionalButtonType.KposCard).Ptr = 239;
                        }

                        buttonsController.GetButton(AdditionalButtonType.KposImport).Enabled = true;                        
                    }

                    // In weight-multiply mode the item goes through RecordWeightMultiplyUsed and
                    // the preview is not rebuilt here. Otherwise it is recorded with quantity 1
                    // and the preview is rebuilt.
                    if (promptMaster.WeightMultiplyUsed)
                    {
                        RecordWeightMultiplyUsed(1, s.Result.Ptr, null);
                    }
                    else
                    {
                        Record(1, s.Result.Ptr, (string) null);
                        ReceiptDraftBuilder(BillClosingType.NormalPreview);
                    }

                    // The start-of-bill promo message is triggered for every item found, not only
                    // the first one on the receipt.
                    OnInitializeBillPromoMessage(PromoMessageOnScreenType.BeginningOfBill);
                }
            }
            else
            {
                Message.Show(this, Strings.List[2], Strings.List[74], Strings.List[139]);
            }
        }

        public void buttonSearch2_Clicked(object sender, System.EventArgs e)
        {
            // Unlike the first search, this search is refused outright in weight-multiply mode
            // (text 386), and it never checks the search right.
            if (!promptMaster.WeightMultiplyUsed)
            {
                if (receiptsMaster.Adds)
                {
                    Search s = new Search(host, false);
                    s.ShowDialog(this);
                    if (s.Result != null)
                    {
                        // This is the same Kpos2 card and context step as in
                        // buttonSearch1_Clicked, done before the item is recorded.
                        if (host.Kpos2 != null && receiptsMaster.Receipt.Kpos2 == null)
                        {
                            if (KposCard() < 0)
                            {
                                return;
                            }

                            if (receiptsMaster.Receipt.Kpos2 == null)
                            {
                                receiptsMaster.Receipt.Kpos2 = new Kpos2.Context();

                                Refresh();

                                buttonsController.GetButton(AdditionalButtonType.KposCard).Ptr = 239;
                            }

                            buttonsController.GetButton(AdditionalButtonType.KposImport).Enabled = true;                            
                        }

                        Record(1, s.Result.Ptr, (string) null);
                        ReceiptDraftBuilder(BillClosingType.NormalPreview);
                        OnInitializeBillPromoMessage(PromoMessageOnScreenType.BeginningOfBill);
                    }
                }
                else
                {
                    Message.Show(this, Strings.List[2], Strings.List[74], Strings.List[139]);
                }
            }
            else
            {
                Message.Show(this, Strings.List[2], Strings.List[74], Strings.List[386]);
            }
        }

        public void buttonSessoff_Clicked(object sender, System.EventArgs e)
        {
            // Session close is offered only with an empty receipt and no held receipts; otherwise
            // the click does nothing.
            if (receiptsMaster.Receipt.Items.Count == 0 && receiptsMaster.Holds == 0)
            {
                ISessionOffReports sessionOffReports = SessionOffReportsFactory.Create(fiscal, host);

                Errors ex;
                // An X-report error is shown but does not stop the close; the confirmation below
                // is still asked.
                if ((ex = sessionOffReports.OnXReport()) != null)
                {
                    Message.Show(this, Strings.List[0], Strings.List[64], ex.Message);
                }

                if (Permit.Show(this, Strings.List[110], sessionOffReports.MessageInfo + host.User.Name))
                {
                    EndSession();
                }
            }
        }

        private void EndSession()
        {
            Errors e;

            // Deposits on specials are recorded and the slip is printed before the error is
            // checked. An error then stops the whole session close.
            IDepositOnSpecialsInsert insDepositOnSpecialsData = new DepositOnSpecialsGift(host);
            e = host.SetDepositOnSpecials(insDepositOnSpecialsData);
            insDepositOnSpecialsData.PrintSlip(fiscal);
            if (e != null)
            {
                Message.Show(this, Strings.List[0], Strings.List[951], e.Message);
                return;
            }

            ICheckDepozitFiscalizationOnLine checkDepozitFiscalizationOnLine =
                OnEndSessionFactory.Create(host, fiscal);

            // The end-session check can stop the close on its own; it receives this form to show
            // its own prompts.
            if (!checkDepozitFiscalizationOnLine.Validate(this))
            {
                return;
            }

            bool fiscalizationOnLine = fiscal.OnLineFiscalization;

            #region depositBack
            // The automatic deposit-out runs only when the setting is non-zero and fiscalization
            // is not online.
            if (host.User.Point.StaticItems.GetInteger(StaticItemType.EnableAutomaticDepozitOutOnSessionOff) != 0 && !fiscalizationOnLine)
            {
                string message = Strings.List[724] + "\n\n{0}\n\n" + Strings.List[723];
                Albeno.Pos.Hosts.Deposit backFromDepositType = null;
                // The first sector deposit type marked Back is used. If there is none, the whole
                // deposit-out step is skipped.
                foreach (Albeno.Pos.Hosts.Deposit depositType in host.User.Point.Sector.Deposits)
                {
                    if (depositType.Back)
                    {
                        backFromDepositType = depositType;
                        break;
                    }
                }
                if (backFromDepositType != null)
                {
                    var dep = new Albeno.Pos.Devices.Deposit();
                    // The device is called with an amount of 0, and dep.Status is then read as the
                    // amount the device currently holds.
                    if ((e = fiscal.Deposit(dep, 0)) == null)
                    {
                        decimal fiscalRemaind = dep.Status;
                        decimal ortherRemaind = 0;
                        decimal deposit = 0;
                        decimal prevRemaind = 0;

                        host.GetDepositInOut(out ortherRemaind, out deposit, out prevRemaind, host.User.Ptr);
                        // The server-side remainder must be positive and no larger than the device
                        // amount. For example, 80.00 against 120.00 goes ahead, while 150.00
                        // against 120.00 skips the withdrawal.
                        if (ortherRemaind > 0 && ortherRemaind <= fiscalRemaind)
                        {
                            ThreeStateResultType threeStateResult;
                            // A setting of 1 only shows an alert and counts as Ok. Any other
                            // non-zero value asks a three-state question.
                            if (host.User.Point.StaticItems.GetInteger(StaticItemType.EnableAutomaticDepozitOutOnSessionOff) == 1)
                            {
                                MessageAlert.Show(this, string.Format(message, ortherRemaind.ToString("N2", Digits.LocalFull)), Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28));
                                threeStateResult = ThreeStateResultType.Ok;
                            }
                            else
                            {
                                Permit parmit = new Permit(Strings.List[723], Strings.List[724] + "\n" + ortherRemaind.ToString("N2", Digits.LocalFull), true);
                                parmit.StartPosition = FormStartPosition.CenterScreen;
                                parmit.ShowDialog(this);
                                threeStateResult = parmit.Result;
                            }

                            // Every result other than Yes, including the Ok from the alert,
                            // withdraws the amount. It is negated first, so 80.00 is sent to the
                            // device as -80.00.
                            if (threeStateResult != ThreeStateResultType.Yes)
                            {
                                ortherRemaind = -ortherRemaind;
                                dep = new Albeno.Pos.Devices.Deposit();

                                if ((e = fiscal.Deposit(dep, ortherRemaind)) == null)
                                {
                                    // The server record is written only after the device has
                                    // accepted the withdrawal.
                                    e = host.SetDeposit(backFromDepositType.Id, ortherRemaind, host.User.Ptr);
                                    if (e != null)
                                    {
                                        // On a failed server record the amount is put back
                                        // into the fiscal device, and the message shown
                                        // depends on whether that second call succeeds (text 113)
                                        // or fails (text 114).
                                        Message.Show(this, Strings.List[0], Strings.List[83], Strings.List[(e = fiscal.Deposit(dep, -ortherRemaind)) == null ? 113 : 114]);
                                    }
                                }
                                else
                                {
                                    Message.Show(this, Strings.List[0], Strings.List[32], e.Message);
                                }                                
                            }
                        }
                    }
                    else
                    {
                        // A failed status read is shown, but the session close goes on.
                        Message.Show(this, Strings.List[0], Strings.List[32], e.Message);                        
                    }                                        
                }                
            }
            #endregion

            // With the session-off check enabled, a positive remaining amount needs confirmation,
            // and declining stops the close. A failed check also stops it.
            if (host.User.Point.SessoffCheck)
            {
                decimal remaining = 0;
                if ((e = host.SessoffCheck(ref remaining)) == null)
                {
                    if (remaining > 0 && !Permit.Show(this, Strings.List[399], remaining.ToString("N2", Digits.LocalFull)))
                    {
                        return;
                    }
                }
                else
                {
                    Message.Show(this, Strings.List[0], Strings.List[400], e.Message);
                    return;
                }
            }

            // Everything after this point, including printing, clearing the flag and logging off
            // the terminal, happens only if the server accepted the session close.
            if ((e = host.Sessoff(host.User.Session.Ptr)) == null)
            {
                bool hostEnd = true;
                // With a server configured, an on-demand request is made under a wait window. If
                // it fails, a notice is shown and hostEnd is cleared, which leaves one line out of
                // the detailed slip.
                if (host.Server != null)
                {
                    Wait w1 = Wait.Show(Strings.List[107]);
                    
                    IRequestOnDemand reqOnDemand = new RequestOnDemandFactory().Create(host, agentIp);
                    bool requestOk = reqOnDemand.Request();
                    if (!requestOk)
                    {
                        w1.Hide();
                        Message.Show(this, Strings.List[2], Strings.List[106], Strings.List[108]);
                        hostEnd = false;
                    }
                    w1.Close();
                }

                // Any close type other than None opens the drawer and skips a document. Only
                // Detailed also prints the session slip.
                if (posConfiguration.SessionClose != SessionCloseType.None)
                {
                    fiscal.Drawer();
                    SkipDocument();
                    if (posConfiguration.SessionClose == SessionCloseType.Detailed)
                    {
                        StringCollection s = new StringCollection();
                        s.Add(host.User.Point.Sector.Unit.Name);
                        s.Add(host.User.Point.Sector.Name);
                        s.Add(host.User.Point.Name);
                        s.Add(Strings.List[185]);
                        s.Add(Strings.List[52].ToUpper());
                        s.Add(Strings.List[185]);
                        // The two Substring calls need the id text to be at least 36 characters
                        // long; it is printed as a 30-character line and a 6-character line.
                        string id = host.User.Session.Id.ToString().ToUpper();
                        s.Add(id.Substring(0, 30));
                        s.Add(id.Substring(30, 6));
                        s.Add(string.Empty);
                        if (hostEnd)
                        {
                            s.Add(Strings.List[202]);
                        }
                        s.Add(System.DateTime.Now.ToString("dd.MM.yyyy-HH:mm"));
                        s.Add(Strings.List[185]);
                        s.Add("[" + host.PosNumber.ToString(CultureInfo.InvariantCulture) + "]");
                        s.Add(host.User.Name);
                        // An extra document skip happens only when printing returns a non-null
                        // result.
                        if (fiscal.PrintNonFiscalReceipt(null, s) != null)
                        {
                            SkipDocument();
                        }
                    }
                }

                // The instant-payment transaction recap is printed only when it has lines.
                StringCollection transactionRecap = host.TransactionRecapOnSessOff(host.User.Session.Ptr,
                                                                                   host.User.Point.
                                                                                       InstantPaymentPosTransactionId, fiscal);
                if (transactionRecap.Count > 0)
                {
                    if (fiscal.PrintNonFiscalReceipt(null, transactionRecap) != null)
                    {
                        SkipDocument();
                    }
                }

                // In temporary local mode, host.Finish is asked for sessions from 1 January 1800
                // onward, and each session it returns is closed with Sessoff in turn.
                if (Setup.Get("pos.temporaryLocal", 0) == 1)
                {
                    Wait w = Wait.Show(Strings.List[488]);

                    Finish f = new Finish();

                    if (host.Finish(f, new System.DateTime(1800, 1, 1)) == null)
                    {
                        foreach (Finish.Session session in f.Sessions)
                        {
                            host.Sessoff(session.Ptr);
                        }
                    }

                    w.Close();
                }

                // The flag is cleared and the local button re-enabled after every successful
                // session close, whether or not local mode was on.
                Setup.Set("pos.temporaryLocal", 0);
                buttonLocal.Enabled = true;
                digitsStart.OnDelete();
                Ptr = 0;
                fiscal.Display(Strings.List[117]);
                secondaryDisplay.Display(Strings.List[117], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                groupsMaster.List = null;
                IdleManagerContext.Current.Stop();
                pageStart.BringToFront();
                // The user's groups are cleared and the terminal steps, one of which receives
                // host, run before host.User is set to null as the last step.
                host.User.Groups.Clear();
                EftLogoff();
                EftCloseDay();
                host.User = null;
            }
            else
            {
                Message.Show(this, Strings.List[2], Strings.List[0], e.Message);
            }
        }

        private void EftLogoff()
        {
            if (posTerminal != null)
            {
                Refresh();
                // A user on break gets an empty wait text, but the terminal logout still happens.
                Wait w = Wait.Show(Host.UserOnBreak ? string.Empty : Strings.List[470], textInputStart.Location);
                posTerminal.Logout();
                w.Close();
            }
        }

        private void EftCloseDay()
        {
            // Closing the day on the terminal is skipped entirely for a user on break.
            if (posTerminal != null && !Host.UserOnBreak)
            {
                Refresh();
                Wait w = Wait.Show(Strings.List[502], textInputStart.Location);
                try
                {
                    PosTerminalOnCloseDayFactory fact = new PosTerminalOnCloseDayFactory();
                    IPosTerminalOnCloseDay onCloseDay =
                        fact.Create(posTerminal, posConfiguration.Eft, this, fiscal, host);

                    onCloseDay.CloseDay();
                }
                catch (Albeno.Pos.Devices.PosTerminalException ex)
                {
                    Logger.Log.Warn(@"PosTerminalException has been caught and ignored while trying to close day on the POS terminal.", ex);
                    Message.Show(this, Strings.List[2], Strings.List[0], Strings.List[503], textInputStart.Location);
                }
                catch (PosExceptionSql ex)
                {
                    Logger.Log.Warn(@"SqlException has been caught and ignored while trying to log close day in database.", ex);
                    Message.Show(this, Strings.List[2], Strings.List[0], ex.Message, textInputStart.Location);
                }

                w.Close();
            }
        }

        public void buttonWpos_Clicked(object sender, System.EventArgs e)
        {
            // A host with Spos configured uses the Spos flow; any other host uses Wpos.
            if (host.Spos != null)
            {
                Spos();
            }
            else
            {
                Wpos();
            }
        }

        /// <summary>
        /// Returns null when the modifiers were applied and the creation time stamped. A
        /// ScoBenefitPaymentException becomes an Errors with Ptr 207; any other exception reaches
        /// the caller.
        /// </summary>
        private Errors ModifyDraft(Draft draft, BillClosingType billClosing)
        {
            try
            {
                Logger.Log.Debug("Calling receipt modifiers manager to apply discounts.");

                receiptModifiersManager.ModifyDraft(billClosing,
                                                    draft); ;
                // The creation time is set after the modifiers have run on the draft.
                draft.SetDateTimeReceiptCreated(loyaltyCardValidator);

                return null;
            }
            catch (ScoBenefitPaymentException ex)
            {
                OnLogger.OnDebugLog(ex.Message, ex);
                return new Errors(ex.Message)
                           {
                               Ptr = 207
                           };
            }
        }

        private void cashMaster_EditsEnter(object sender, System.EventArgs e)
        {
            // A cash entry is handled only when the receipt total is positive; otherwise it is
            // ignored.
            if (receiptsMaster.Receipt.Total > 0)
            {
                decimal pay = cashMaster.Total;
                // The entered amount must pass the fiscal device's paid-header check before any
                // draft is built.
                if (!Paids.PaidHeader(pay, fiscal.PaidHeader))
                {
                    Message.Show(this, Strings.List[0], Strings.List[331], null);
                    return;
                }

                Draft draft = receiptsMaster.Draft();

                // When cash depends on loyalty, an inactive modifiers manager blocks the payment.
                if (host.User.Point.Sector.Cashs.LoyaltyConditioned && !receiptModifiersManager.IsActive)
                {
                    Message.Show(this, Strings.List[0], Strings.List[518], Strings.List[517]);
                    return;
                }

                // Any existing payments are replaced by one cash payment for the full entered
                // amount.
                draft.Payments = new PaymentCollection();
                draft.Payments.Add(new Payment(
                    host.User.Point.Sector.Cashs.Id,
                    cashMaster.Total,
                    PaymentType.Cash));

                Errors errCheck = ModifyDraft(draft, BillClosingType.Normal);
                if (errCheck != null)
                {
                    Message.Show(this, Strings.List[0], Strings.List[894], errCheck.Message);
                    return;
                }

                var pm = host.User.Point.Sector.PaymentMethods[host.User.Point.Sector.Cashs.Id];
                IPaymentMethodBackLimitControl pmCtrl = new PaymentMethodBackLimitControl(pm);

                // The limit check compares the entered amount with the item total after
                // ModifyDraft has run, so discounts are already included.
                if (pmCtrl.Failed(pay, draft.Items.Total))
                {
                    var msg = pmCtrl.Msg;
                    var msgHeader = pmCtrl.MsgHeader;
                    Message.Show(this, Strings.List[2], msgHeader, msg);
                    return;
                }

                logOnPos.ActionLog("[INFO] [UNETA GOTOVINA/PRIMLJENI NOVAC]", 32, ILogOnPosType.MLP_CASH_AMOUNT_IN);
                // Coupon messages and voucher entry happen before the bill is closed, so issued
                // vouchers travel with the draft into CloseBill.
                AskForLoyaltyVoucherIssue(draft);

                Errors e = null;
                bool reset = false;

                draft.GiftFree = FreeGift();

                // CloseBill returns 0 on success. Any other value is a text index whose sign
                // carries meaning: -350 shows text 350, logs the draft and, unless reset is set,
                // closes the form.
                int err = CloseBill(draft, true, false, ref reset, ref e);
                if (err == 0)
                {
                    OnDraft(draft);
                    OnSetTransaction(draft);
                    ResetControls();
                }
                else
                {
                    Message.Show(this,
                                 Strings.List[0],
                                 Strings.List[87],
                                 Strings.List[err < 0 ? -err : err] + (e != null ? "\n" + e.Message : string.Empty));

                    if (err < 0)
                    {
                        Logs(draft, "ptr-05");
                    }

                    // Code 349 adds a second confirmation, which can reset the controls.
                    if (err == 349)
                        if (Permit.Show(this, Strings.List[340], Strings.List[341]))
                        {
                            ResetControls();
                        }
                    // A reset request from CloseBill takes priority over closing the form on a
                    // negative code.
                    if (reset)
                    {
                        OnDraftReset();
                    }
                    else
                    {
                        if (err < 0)
                        {
                            Close();
                        }
                    }
                }
            }
        }

        private void AskForLoyaltyVoucherIssue(Draft draft)
        {
            foreach (string i in draft.ShowCouponMessages)
            {
                // With JE_SCO set, the loop stops before the first message, so no coupon messages
                // are shown.
                if (Albeno.Pos.SCO.Configuration.JE_SCO)
                    break;
                Message.Show(this, Strings.List[489], i, null);
            }

            DisplayMessages(draft.DisplayMessages);

            if (draft.VoucherIssueText != null)
            {
                fiscal.Drawer();

                // The first voucher is always asked for. Further ones follow only while the draft
                // allows multiple vouchers and the cashier confirms.
                for (bool mulIssue = true; mulIssue; mulIssue = draft.MultipleVouchers && Permit.Show(this, Strings.List[429], Strings.List[468]))
                {
                    AddVoucher(draft);
                }
            }
        }

        private void AddVoucher(Draft draft)
        {
            TextDialog d = new TextDialog(Strings.List[430], Strings.List[429])
            {
                Message = draft.VoucherIssueText,
                ShowKeyboard = false,
                Password = true,

                Validator = new LoyaltyVoucherTextValidator(),
                ValidationFailureMessage = new ValidationFailureMessage()
            };

            // Voucher input is limited to 0–28 characters and is checked by
            // LoyaltyVoucherTextValidator; a failed check shows text 422.
            d.SetInputLengthRange(0, 28);

            d.ValidationFailureMessage.Header = Strings.List[2];
            d.ValidationFailureMessage.Message = Strings.List[422];

            // While the voucher dialog is open, buffer refers to it, and it is set back to this
            // form afterwards.
            buffer = d;
            d.ShowDialog(this);
            buffer = this;

            if (d.DialogResult == DialogResult.OK)
            {
                try
                {
                    // The parser is chosen from the entered text itself. A parse error is only
                    // logged and adds no voucher, and a cancelled dialog adds none either.
                    draft.IssuedVouchers.Add(LoyaltyVoucherParserFactory.Create(d.DialogText).Parse(d.DialogText));
                }
                catch (LoyaltyVoucherParserException ex)
                {
                    Logger.Log.Warn("Loyalty voucher parsing error.", ex);
                }
            }
        }

        private void cashMaster_EditsReset(object sender, System.EventArgs e)
        {
            if (receiptsMaster.Receipt.Total > 0)
            {
                // A cancel is logged only when the receipt has a positive total, but the reset
                // below always runs.
                logOnPos.ActionLog("[INFO] [DUGME CANCEL] [C]", 99, ILogOnPosType.MLP_CASH_CANCEL_ON_C);
            }

            Ptr = 1;

            unusedBarcodesChecked = false;
            digitsMaster.Owner = promptMaster;
            groupsMaster.Enabled = shortcutsMaster.Enabled = holderFirst.Enabled = holderSecond.Enabled = true;

            // Receipt modifiers are reversed before point items and coupon discounts are cleared,
            // so the receipt returns to its state before discounts.
            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);

            pointItems = null;
            pointItemsCouponDiscount.Clear();

            if (ILoyaltySuperCardRedeemOffer != null)
            {
                ILoyaltySuperCardRedeemOffer.Deactivate(true);
            }

            ResetBillDiscountChoice();
            RemovePackages();
        }

        private void Fiscal_LoopEvent(object sender, CancelEventArgs e)
        {
            // Only a confirmation sets Cancel to false. Declining leaves Cancel as the device
            // passed it.
            if (Permit.Show(this, Strings.List[333], Strings.List[84]))
            {
                e.Cancel = false;
            }

            Refresh();
        }

        private void Fiscal_WaitChanged(object sender, CancelEventArgs e)
        {
            // Here the Cancel flag is read as "waiting", and it drives whether the wait picture is
            // visible.
            pictureWait.Visible = e.Cancel;
            Refresh();
        }

        private void groupsMaster_CurrentChanged(object sender, System.EventArgs e)
        {
            // A current index of -1 means no group is selected, and the shortcuts list is cleared.
            shortcutsMaster.List = groupsMaster.Current != -1 ? groupsMaster.List[groupsMaster.Current].Shortcuts : null;

            // The prompt is kept while weight-multiply mode is in use, so the pending multiplier
            // is not lost.
            if (!promptMaster.WeightMultiplyUsed)
            {
                promptMaster.OnReset();
            }
        }

        private void groupsMaster_Mastered(object sender, System.EventArgs e)
        {
            shortcutsMaster.Master = false;
        }

        /// <summary>
        /// Returns whether selling may go on under the checkout-scale settings. Without the check
        /// enabled it always returns true.
        /// </summary>
        private bool CheckCheckoutScaleSetup()
        {
            if (host.User.Point.CheckoutScaleCheck)
            {
                if (checkoutScale == null)
                {
                    // A missing scale is an error only when selling without a scale is not
                    // allowed; either way, that setting is the result.
                    string mesageHeader = host.User.Point.CheckoutScaleCheckAllowWithout ? Strings.List[2] : Strings.List[0];
                    Message.Show(this, mesageHeader, Strings.List[408], null, textInputStart.Location);
                    return host.User.Point.CheckoutScaleCheckAllowWithout;
                }
                try
                {
                    checkoutScale.GetLastError();
                }
                catch (Albeno.Ixnenor.Cs300.Core.TimeoutException)
                {
                    // A timeout with selling-without-scale allowed asks the cashier; declining
                    // closes the form and returns false.
                    if (host.User.Point.CheckoutScaleCheckAllowWithout)
                    {
                        if (!Permit.Show(this, Strings.List[408], Strings.List[420], textInputStart.Location))
                        {
                            Close();
                            return false;
                        }

                        return true;
                    }

                    // A timeout without that allowance offers to end the session, and the form
                    // closes whatever the answer.
                    if (Permit.Show(this, Strings.List[408], Strings.List[407], textInputStart.Location))
                    {
                        EndSession();
                    }
                    Close();
                    return false;
                }
                catch (Albeno.Ixnenor.Cs300.Core.ScaleException)
                {
                }
            }

            return true;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Net;

using Albeno.Pos.Devices;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos.Hosts
{
    using Discounts;

    /// <summary>
    /// Sells one gift card per Execute call: checks the code online, takes payment, books deposits,
    /// prints two slips, then marks the card sold.
    /// </summary>
    class VoucherManager : IVoucherManager
    {
        private readonly Master owner;
        private readonly Host host;
        private readonly IPosTerminal posTerminal;
        private readonly IFiscal fiscal;
        private readonly bool isActive;
        private readonly DepositPaymentGift depositCashGift;
        private readonly DepositPaymentGift depositChequeGift;
        private readonly DepositPaymentGift depositCardGift;
        private readonly int paperWidth = 30;

        private IFormatStringPad formatStringPad;

        internal VoucherManager(Master owner, Host host, IPosTerminal posTerminal, IFiscal fiscal, bool isActive)
        {
            this.owner = owner;
            this.host = host;
            this.posTerminal = posTerminal;
            this.fiscal = fiscal;
            this.isActive = isActive;

            // If several gifts share a payment group, the last one in host.DepositPaymentGift
            // wins; a group with no gift stays null and its payment button is disabled.
            foreach (DepositPaymentGift gift in host.DepositPaymentGift)
            {
                if (gift.PaymentGroup == DepositPaymentGroup.Cash)
                    depositCashGift = gift;
                if (gift.PaymentGroup == DepositPaymentGroup.Cheque)
                    depositChequeGift = gift;
                if (gift.PaymentGroup == DepositPaymentGroup.Card)
                    depositCardGift = gift;
            }

            formatStringPad = new FormatStringPad();

        }

        /// <summary>
        /// Per-sale totals by payment group, reset before each booking loop and read when the slip
        /// is printed.
        /// </summary>
        private decimal sumGotovina;
        private decimal sumCekovi;
        private decimal sumKartica;

        /// <summary>
        /// Books one payment as a deposit on the gift matching its fiscal type and adds it to that
        /// group's running total; any other type returns an error and books nothing.
        /// </summary>
        private Errors SetDepositPayments(Payment pays, Payment.Tag tag1)
        {
            if (depositCashGift != null && pays.Fiscal == PaymentType.Cash)
            {
                OnLogger.OnInfoLog(String.Format(@"PaymentType.Cash >> PaymentId: {0}, Total: {1}", depositCashGift.PaymentIn.Id, pays.Total));
                sumGotovina += pays.Total;
                return host.SetDeposit(depositCashGift.PaymentIn.Id, pays.Total, host.User.Ptr, tag1);
            }
            else if (depositChequeGift != null && pays.Fiscal == PaymentType.Cheque)
            {
                OnLogger.OnInfoLog(String.Format(@"PaymentType.Cheque >> PaymentId: {0}, Total: {1}", depositChequeGift.PaymentIn.Id, pays.Total));
                sumCekovi += pays.Total;
                return host.SetDeposit(depositChequeGift.PaymentIn.Id, pays.Total, host.User.Ptr, tag1);
            }
            else if (depositCardGift != null && pays.Fiscal == PaymentType.Card)
            {
                OnLogger.OnInfoLog(String.Format(@"PaymentType.Card >> PaymentId: {0}, Total: {1}", depositCardGift.PaymentIn.Id, pays.Total));
                sumKartica += pays.Total;
                return host.SetDeposit(depositCardGift.PaymentIn.Id, pays.Total, host.User.Ptr, tag1);
            }

            OnLogger.OnDebugLog("Payment type is not defined.");
            return new Errors("Vrsta plaćanja nije definisana.");
        }

        public Errors Execute()
        {
            OnLogger.OnDebugLog("Entering VoucherManager Execute method. TextDialog expects buffer (voucher code)");

            // Accepts a code of 1 to 32 characters; an empty result means the cashier cancelled.
            string _buffer = new TextDialogOnMasterGiftVoucher(owner, "Unos broja gift kartice", "Broj kartice", 1, 32).GetBuffer();

            if (string.IsNullOrEmpty(_buffer))
            {
                OnLogger.OnDebugLog(@"VoucherManager Execute method returned _buffer empty. Gift voucher purchase cancelled.");
                return new Errors("Odustali ste od opcije aktivacije GIFT kartice");
            }

            try
            {
                // First call only reads the card status; the card is not marked sold until every
                // payment is booked and the slips are printed.
                LoyaltyCardHelperUtil.VoucherStatusInfo status = LoyaltyCardHelperUtil.LoyaltyCardHelper.GetSetVoucherInfo(_buffer);

                Errors messageError = MessageDisplay(status, _buffer);

                if (messageError != null)
                    return messageError;

                OnLogger.OnDebugLog(String.Format(@"VoucherStatusInfo result >> SerialNumber:{0}, ValidFrom:{1}, ValidThru:{2}, VoucherStatus:{3}, Amount:{4}",
                    status.SerialNumber, status.ValidFrom, status.ValidThru, status.VoucherStatus, status.Amount));

                // Only an Inactive card can be sold; an active, sold or blocked card stops the
                // sale before any payment is taken.
                if (status.VoucherStatus != LoyaltyCardHelperUtil.VoucherStatusType.Inactive)
                {
                    OnLogger.OnDebugLog(@"VoucherStatus has to be Inactive. Execution aborted.");
                    return new Errors("Status GIFT kartice nije korektan. Prodaja nije moguća.");
                }

                if (status.ValidThru < DateTime.Now)
                {
                    OnLogger.OnDebugLog(@"Voucher has expired. ValidThru = " + status.ValidThru);
                    return new Errors("GIFT kartica je istekla. Prodaja nije moguća.");
                }

                Draft draft = new Draft();
                decimal total = status.Amount; // cijena gift kartice

                // pravim demo fiskalni racun
                Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();
                // The deposit document is created on the fiscal device before the payment window
                // opens, because the window takes it as an argument.
                messageError = fiscal.Deposit(deposit, 0);

                if (messageError != null)
                {
                    OnLogger.OnDebugLog(@"Error on fiscal.Deposit. Execution aborted. [ERROR] ==> " + messageError.Message);
                    return new Errors(messageError.Message);
                }

                // dodajem u draft stavku gift kartice
                Albeno.Pos.Devices.TradeItem item = new Albeno.Pos.Devices.TradeItem(); // apstrakcija
                // The sale has one line with quantity 1 at the card amount, so the draft total
                // equals the card amount.
                DraftItem draftItem = new DraftItem(-1, item, 1, total, 0, 0, 0, 0, DateTime.Now, 0, DateTime.MinValue);
                draft.Items.Add(draftItem);
                draft.Items.Total = total;


                // otvaram prozor sa placanjima
                IPaids paidsFormChina = new PaidsFactory().OnPaids(owner, host, posTerminal, fiscal, draft, deposit,
                    true, fiscal.PaidHeader, isActive, new GeneratePaymentsUserInterfaceNone(), new SetBacksReturnedGoods(),
                    new PaymentImplemeterNull(), ProfitAppRequestType.None);

                // The payment window borrows the owner's input buffer while it is open, and it is
                // handed back to the owner once the dialog closes.
                owner.Buffer = paidsFormChina.Buffer;
                paidsFormChina.Start(null);
                // Only payment groups that have a deposit gift configured are enabled.
                paidsFormChina.PaymentActivator(true, depositCashGift != null, depositChequeGift != null, depositCardGift != null);
                paidsFormChina.OnShortCutKey(Keys.None);
                // The window can only close on a payment list that adds up to the card amount.
                paidsFormChina.PaymentListValidator(new PaymentTotalValidateOnClose(total));
                paidsFormChina.ShowDialog(owner);

                owner.Buffer = owner;
                paidsFormChina.SetCashBacks(draft, owner);

                PaymentCollection payments = paidsFormChina.Result;

                // A null result means the payment window was closed without paying, and control
                // falls through to the cancel message at the end.
                if (payments != null)
                {
                    // Prints the card terminal slip first, before the deposits are booked.
                    EftPaymentPrintSlip.Print(payments, fiscal, 2); // stampam slip o uplati sa kartice ukoliko postoji

                    Payment.Tag tag1 = new Payment.Tag(new PaymentMethod.Tag(827, string.Empty, null)); // Gift kartica -> pogledati mprPaymentType.sql
                    tag1.Buffer = _buffer;

                    // Totals must be reset here because the manager instance and its fields
                    // outlive a single sale.
                    sumGotovina = 0;
                    sumCekovi = 0;
                    sumKartica = 0;

                    foreach (Payment pays in payments)
                    {
                        // A failure here returns straight away, so payments booked earlier in this
                        // loop stay booked and no slip is printed.
                        messageError = SetDepositPayments(pays, tag1);

                        if (messageError != null)
                        {
                            OnLogger.OnDebugLog(@"Error on SetDepositPayments. Execution aborted. [ERROR] ==> " + messageError.Message);
                            return new Errors(messageError.Message);
                        }
                    }

                    // pravim neformatizovan racun gift kartice
                    StringCollection collection = new StringCollection();
                    ReceiptDocumentRowCounter documentRowCounter = new ReceiptDocumentRowCounter();

                    #region PrintVoucher
                    collection.Insert(documentRowCounter.GetRow, formatStringPad.CenterString(host.User.Point.Sector.Unit.Name, paperWidth));
                    collection.Insert(documentRowCounter.GetRow, formatStringPad.CenterString(host.User.Point.Sector.Name, paperWidth));
                    collection.Insert(documentRowCounter.GetRow, formatStringPad.CenterString(host.User.Point.Name, paperWidth));
                    // Rows are inserted at the counter's position and padded to the 30-character
                    // paper width.
                    collection.Insert(documentRowCounter.GetRow, Strings.List[185]);
                    collection.Insert(documentRowCounter.GetRow, ThermalPrinterFormatUtil.BoldFont + formatStringPad.CenterString("GIFT KARTICA", paperWidth));
                    collection.Insert(documentRowCounter.GetRow, formatStringPad.CenterString(_buffer, paperWidth));
                    collection.Insert(documentRowCounter.GetRow, string.Format("{0,-15}{1,15}", "Važi do: ", status.ValidThru.ToString("dd.MM.yyyy")) + ThermalPrinterFormatUtil.ResetFontDefault);
                    collection.Insert(documentRowCounter.GetRow, Strings.List[185]);
                    collection.Insert(documentRowCounter.GetRow, new String(' ', paperWidth));

                    // The total is the sum of the booked deposits, so a payment of an unsupported
                    // type would already have stopped the sale.
                    collection.Insert(documentRowCounter.GetRow, ThermalPrinterFormatUtil.HighFont + string.Format("{0,-13}{1,17}", "ZA PLATITI: ", (sumGotovina + sumCekovi + sumKartica).ToString("N2", Formats.Digits.LocalFull))+ ThermalPrinterFormatUtil.ResetFontDefault);
                    collection.Insert(documentRowCounter.GetRow, new string(' ', paperWidth));

                    if (sumGotovina > 0)
                    {
                        collection.Insert(documentRowCounter.GetRow, ThermalPrinterFormatUtil.BoldFont + string.Format("{0,-10}{1,20}", "GOTOVINA:", sumGotovina.ToString("N2", Formats.Digits.LocalFull)) + ThermalPrinterFormatUtil.ResetFontDefault);
                    }

                    if (sumCekovi > 0)
                    {
                        collection.Insert(documentRowCounter.GetRow, ThermalPrinterFormatUtil.BoldFont + string.Format("{0,-10}{1,20}", "ČEK:", sumCekovi.ToString("N2", Formats.Digits.LocalFull)) + ThermalPrinterFormatUtil.ResetFontDefault);
                    }

                    if (sumKartica > 0)
                    {
                        collection.Insert(documentRowCounter.GetRow, ThermalPrinterFormatUtil.BoldFont + string.Format("{0,-10}{1,20}", "KARTICA:", sumKartica.ToString("N2", Formats.Digits.LocalFull)) + ThermalPrinterFormatUtil.ResetFontDefault);
                    }

                    collection.Insert(documentRowCounter.GetRow, new string('=', paperWidth));
                    collection.Insert(documentRowCounter.GetRow, string.Format("{0,-20}{1,10}", "Datum: " + DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm")));
                    collection.Insert(documentRowCounter.GetRow, formatStringPad.CenterString("NIJE FISKALNI RAČUN", paperWidth));

                    // The same slip is printed twice.
                    fiscal.PrintNonFiscalReceipt(null, collection);
                    fiscal.PrintNonFiscalReceipt(null, collection);
                    #endregion PrintVoucher

                    bool repeat = false;

                    do
                    {
                        // Marks the card Sold with the sector, POS number and user. This runs
                        // after payment is taken, so a failure here leaves a paid but unsold card.
                        status = LoyaltyCardHelperUtil.LoyaltyCardHelper.GetSetVoucherInfo(_buffer, LoyaltyCardHelperUtil.VoucherStatusType.Sold,
                            null, (int)host.User.Point.Sector.Ptr, host.PosNumber, host.User.Ptr);

                        repeat = false;

                        // Every failed attempt prints an error slip with the card code and status
                        // as a paper record of the paid but unsold card.
                        if (!status.IsOK)
                        {
                            collection = new StringCollection();
                            documentRowCounter = new ReceiptDocumentRowCounter();

                            #region PrintErrorTransaction

                            collection.Insert(documentRowCounter.GetRow, formatStringPad.CenterString(host.User.Point.Sector.Unit.Name, paperWidth));
                            collection.Insert(documentRowCounter.GetRow, formatStringPad.CenterString(host.User.Point.Sector.Name, paperWidth));
                            collection.Insert(documentRowCounter.GetRow, formatStringPad.CenterString(host.User.Point.Name, paperWidth));
                            collection.Insert(documentRowCounter.GetRow, Strings.List[185]);
                            collection.Insert(documentRowCounter.GetRow, ThermalPrinterFormatUtil.BoldFont + formatStringPad.CenterString("GIFT KARTICA", paperWidth));
                            collection.Insert(documentRowCounter.GetRow, formatStringPad.CenterString(_buffer, paperWidth) + ThermalPrinterFormatUtil.ResetFontDefault);
                            collection.Insert(documentRowCounter.GetRow, Strings.List[185]);
                            collection.Insert(documentRowCounter.GetRow, new string(' ', paperWidth));
                            messageError = MessageDisplay(status, _buffer);
                            if (messageError != null)
                            {
                                collection.Insert(documentRowCounter.GetRow, messageError.Message);
                            }

                            collection.Insert(documentRowCounter.GetRow, "Status gift kartice: " + status.VoucherStatus);
                            collection.Insert(documentRowCounter.GetRow, new string(' ', paperWidth));
                            collection.Insert(documentRowCounter.GetRow, string.Format("{0,-20}{1,10}", "Datum: " + DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm")));

                            fiscal.PrintNonFiscalReceipt(null, collection);

                            OnLogger.OnDebugLog(@"Error on LoyaltyCardHelper.GetSetVoucherInfo execution. [ERROR] ==> " + status.ErrorMessage);

                            // A retry is offered only on service or database failures; any other
                            // rejection ends the sale at once.
                            if (status.httpStatusCode != HttpStatusCode.OK || status.ResultCode <= -1)
                            {
                                repeat = Permit.Show(owner, @"Servis za izdavanje gift kartica nije dostupan.", @"Da li želite da pokušate ponovo?");
                                OnLogger.OnDebugLog(string.Format(@"status.httpStatusCode: {0}, status.ResultCode: {1}...Error: {2}", status.httpStatusCode, status.ResultCode, status.ErrorMessage));
                            }

                            if (!repeat)
                            {
                                OnLogger.OnDebugLog(@"Leaving gift voucher manager.");
                                // Returns the error for the final failed attempt even though the
                                // payment has already been booked.
                                return MessageDisplay(status, _buffer);
                            }

                            #endregion PrintErrorTransaction
                        }

                    } while (repeat);

                    OnLogger.OnDebugLog(@"Leaving gift voucher manager. Gift voucher issued ok.");
                    return null;
                }
            }
            catch (SilentAcceptorException)
            {
                OnLogger.OnDebugLog(@"Voucher manager, Execute method SilentAcceptorException occured.");
            }
            catch (AcceptorException exception)
            {
                OnLogger.OnErrorLog(@"Voucher manager, Execute method AcceptorException occured.", exception);

                return new Errors(exception.ErrorPtr);
            }

            OnLogger.OnDebugLog(@"Leaving gift voucher manager. [*]");
            return new Errors("Odustali ste od plaćanja gift kartice.");
        }

        /// <summary>
        /// Turns a failed status into a cashier message; returns null when IsOK. Service and
        /// database faults replace the server text, and both can appear together.
        /// </summary>
        private Errors MessageDisplay(LoyaltyCardHelperUtil.VoucherStatusInfo status, string _buffer)
        {
            if (!status.IsOK)
            {
                string _message = string.Empty;

                if (status.httpStatusCode != HttpStatusCode.OK)
                {
                    _message += @"Servis za izdavanje gift kartica nije dostupan. ";
                }

                if (status.ResultCode <= -1)
                {
                    _message += @"Baza podataka nije dostupna. ";
                }

                if (String.IsNullOrEmpty(_message))
                {
                    // defaultna poruka
                    _message = status.ErrorMessage + Environment.NewLine + _buffer;
                }

                OnLogger.OnDebugLog(@"LoyaltyCardHelper.GetSetVoucherInfo returned status, IsOK equals false. ERROR >> " + status.ErrorMessage + " --> [" + _buffer + "]");
                return new Errors(_message);
            }
            else
                return null;
        }

    }
}

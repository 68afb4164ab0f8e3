/*
 * Sells and activates one gift card. It reads the card number from a dialog and asks the loyalty
 * service for the card's status, rejecting cards that are not Inactive or whose validity has
 * passed. It then takes the card's amount through the shared payment dialog and prints two copies
 * of a non-fiscal slip. Next it asks the service to mark the card Active, retrying while the user
 * agrees, and books each payment as a deposit. The deposit gift definitions found in the
 * constructor decide which payment types the dialog enables and which deposit each payment is
 * booked against. The per-type sum fields are reset on every sale before the slip is built.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.LoyaltyWeb;
using LoyaltyCardHelperUtil;
using Payment = Albeno.Pos.Payment;
using PaymentCollection = Albeno.Pos.PaymentCollection;
using Permit = Albeno.Pos.UI.Forms.Permit;
using Strings = Albeno.Pos.UI.Strings;
using ThermalPrinter = Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Hosts
{
    internal class VoucherManagerMne : IVoucherManager{
        private readonly Albeno.Pos.UI.Forms.Master owner;
        private readonly Host host;
        private readonly IPosTerminal posTerminal;
        private readonly IFiscal fiscal;
        private readonly bool isActive;
        /// <summary>
        /// The initializer value is always replaced in the constructor by the fiscal device's own
        /// width, so the fiscal object must be a FiscalBase or the constructor throws.
        /// </summary>
        private readonly int paperWidth = 40;
        private readonly DepositPaymentGift depositCashGift;
        private readonly DepositPaymentGift depositChequeGift;
        private readonly DepositPaymentGift depositCardGift;
        private IFormatStringPad formatStringPad;
        /// <summary>
        /// Running totals per payment type for the current sale; they persist on the instance, so
        /// Execute zeroes them before summing a new result.
        /// </summary>
        private decimal sumGotovina;
        private decimal sumCekovi;
        private decimal sumKartica;

        internal VoucherManagerMne(Albeno.Pos.UI.Forms.Master owner, Host host, IPosTerminal posTerminal, IFiscal fiscal, bool isActive){
            this.owner = owner;
            this.host = host;
            this.posTerminal = posTerminal;
            this.fiscal = fiscal;
            this.isActive = isActive;
            this.paperWidth = ((FiscalBase)fiscal).PaperWidth;

            // Each gift definition is matched to a slot by its payment group; if two share a group
            // the later one wins, and a group with no definition leaves its slot null, which
            // disables that payment type below.
            foreach (DepositPaymentGift giftPayment in host.DepositPaymentGift){
                if (giftPayment.PaymentGroup == DepositPaymentGroup.Cash)
                    this.depositCashGift = giftPayment;
                if (giftPayment.PaymentGroup == DepositPaymentGroup.Cheque)
                    this.depositChequeGift = giftPayment;
                if (giftPayment.PaymentGroup == DepositPaymentGroup.Card)
                    this.depositCardGift = giftPayment;
            }
            this.formatStringPad = new FormatStringPad();
        }

        /// <summary>
        /// Books one payment as a deposit against the gift definition of its type and returns the
        /// host's result, which Execute treats as success when null. Only card deposits forward
        /// tag2; a payment whose type has no configured definition gets a "payment type not
        /// defined" error instead of a deposit.
        /// </summary>
        private Errors SetDepositPayments(Payment pays, Payment.Tag tag1, Payment.Tag tag2){
            if (depositCashGift != null && pays.Fiscal == PaymentType.Cash){
                SCO.OnLogger.OnInfoLog(String.Format("SetDepositPayments ==> PaymentType.Cash >> PaymentId: {0}, Total: {1}", depositCashGift.PaymentIn.Id, pays.Total));
                return host.SetDeposit(depositCashGift.PaymentIn.Id, pays.Total, host.User.Ptr, tag1);
            }

            if (depositChequeGift != null && pays.Fiscal == PaymentType.Cheque){
                SCO.OnLogger.OnInfoLog(String.Format("SetDepositPayments ==> PaymentType.Cheque >> PaymentId: {0}, Total: {1}", depositChequeGift.PaymentIn.Id, pays.Total));
                return host.SetDeposit(depositChequeGift.PaymentIn.Id, pays.Total, host.User.Ptr, tag1);
            }

            if (depositCardGift != null && pays.Fiscal == PaymentType.Card){
                SCO.OnLogger.OnInfoLog(String.Format("SetDepositPayments ==> PaymentType.Card >> PaymentId: {0}, Total: {1}", depositCardGift.PaymentIn.Id, pays.Total));
                return host.SetDeposit(depositCardGift.PaymentIn.Id, pays.Total, host.User.Ptr, tag1, tag2);
            }

            SCO.OnLogger.OnDebugLog("SetDepositPayments ==> Payment type is not defined.");
            return new Errors("Vrsta plaćanja nije definisana.");
        }

        /// <summary>
        /// Adds the payment's total to the sum for its type, only when a gift definition exists for
        /// that type; payments of other types are left out of every sum and so out of the printed
        /// slip.
        /// </summary>
        private void CalculateTotals(Payment pays){
            if (depositCashGift != null && pays.Fiscal == PaymentType.Cash){
                SCO.OnLogger.OnInfoLog(String.Format("CalculateTotals ==> PaymentType.Cash >> PaymentId: {0}, Total: {1}", depositCashGift.PaymentIn.Id, pays.Total));
                this.sumGotovina += pays.Total;                
            }
            if (depositChequeGift != null && pays.Fiscal == PaymentType.Cheque){
                SCO.OnLogger.OnInfoLog(String.Format("CalculateTotals ==> PaymentType.Cheque >> PaymentId: {0}, Total: {1}", depositChequeGift.PaymentIn.Id, pays.Total));
                this.sumCekovi += pays.Total;
            }
            if (depositCardGift != null && pays.Fiscal == PaymentType.Card){
                SCO.OnLogger.OnInfoLog(String.Format("CalculateTotals ==> PaymentType.Card >> PaymentId: {0}, Total: {1}", depositCardGift.PaymentIn.Id, pays.Total));
                this.sumKartica += pays.Total;
            }
        }

        /// <summary>
        /// Returns null when the card was activated and every deposit was written; any other
        /// outcome returns an Errors, including user cancellation at the card prompt or in the
        /// payment dialog.
        /// </summary>
        public Errors Execute() {
            SCO.OnLogger.OnDebugLog("Entering VoucherManager Execute method. TextDialog expects buffer (voucher code)");
            string _buffer = new TextDialogOnMasterGiftVoucher(
                this.owner,
                "Unos broja gift kartice",
                "Broj kartice",
                1, 32).GetBuffer();

            if (String.IsNullOrEmpty(_buffer)){
                SCO.OnLogger.OnDebugLog("VoucherManager Execute method returned _buffer empty. Gift voucher purchase cancelled.");
                return new Errors("Odustali ste od opcije aktivacije GIFT kartice");
            }

            try{
                // The status is passed through MessageDisplay before any field is read, so a
                // failed lookup returns its error text at once.
                VoucherStatusInfo status = LoyaltyCardHelper.GetSetVoucherInfo(_buffer, null);

                Errors error = MessageDisplay(status, _buffer);
                if (error != null)
                    return error;

                SCO.OnLogger.OnDebugLog($"VoucherStatusInfo result >> SerialNumber:{status.SerialNumber}, ValidFrom:{status.ValidFrom}, ValidThru:{status.ValidThru}, VoucherStatus:{status.VoucherStatus}, Amount:{status.Amount}");
                // Only a card still in the Inactive state may be sold; any other status stops the
                // sale before money is taken.
                if (status.VoucherStatus != VoucherStatusType.Inactive ){
                    SCO.OnLogger.OnDebugLog("VoucherStatus has to be Inactive. Execution aborted.");
                    return new Errors("Status GIFT kartice nije korektan. Prodaja nije moguća.");
                }
                // Expiry is checked against the local clock: a card whose ValidThru is earlier
                // than the current moment is refused.
                if (status.ValidThru < DateTime.Now){
                    SCO.OnLogger.OnDebugLog($"Voucher has expired. ValidThru = {status.ValidThru}");
                    return new Errors("GIFT kartica je istekla. Prodaja nije moguća.");
                }

                Draft draft = new Draft();
                Decimal value = status.Amount;

                Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();

                // A fiscal deposit error aborts before the payment dialog opens, so no payment has
                // been collected yet at this point.
                error = fiscal.Deposit(deposit, 0);

                if (error != null){
                    SCO.OnLogger.OnDebugLog("Error on fiscal.Deposit. Execution aborted. [ERROR] ==> " + error.Message);
                    return new Errors(error.Message);
                }


                // A single draft item carrying the card amount, with Items.Total set to the same
                // amount, gives the payment dialog the sum to collect.
                DraftItem item = new DraftItem(-1, new TradeItem(), 1, value, 0.00M, 0, 0, 0L, DateTime.Now, 0, DateTime.MinValue);
                draft.Items.Add(item);
                draft.Items.Total = value;

                Albeno.Pos.ProfitApp.IPaids paids = new Albeno.Pos.ProfitApp.PaidsFactory().OnPaids(owner, host, posTerminal, fiscal, draft, deposit, true, fiscal.PaidHeader, isActive, new Albeno.Pos.SCO.GeneratePaymentsUserInterfaceNone(), new Albeno.Pos.UI.Forms.SetBacksReturnedGoods(), new Albeno.Pos.UI.Forms.PaymentImplemeterNull(), Albeno.Pos.ProfitApp.ProfitAppRequestType.None);
                // The owner's Buffer points at the dialog while it is open and is set back to the
                // owner right after ShowDialog returns; skipping the restore would leave input
                // routed to a closed dialog.
                owner.Buffer = paids.Buffer;
                paids.Start(null);
                // The three flags say which gift definitions exist, so the dialog offers only
                // payment types that SetDepositPayments and CalculateTotals can handle.
                paids.PaymentActivator(true, this.depositCashGift != null, this.depositChequeGift != null, this.depositCardGift != null);
                paids.OnShortCutKey(Keys.None);
                paids.PaymentListValidator(new Albeno.Pos.ProfitApp.PaymentTotalValidateOnClose(value));

                paids.ShowDialog(owner);
                owner.Buffer = owner;

                // Cash-backs are applied to the draft after the dialog closes and before the
                // result is read.
                paids.SetCashBacks(draft, owner);

                PaymentCollection pays = paids.Result;


                // A null result means the payment was not completed; control then falls through to
                // the cancelled-payment error at the end of the method.
                if (pays != null){
                    Albeno.Pos.UI.Forms.EftPaymentPrintSlip.Print(pays, fiscal, 2);

                    // This tag carries the card number and is passed as tag1 with every deposit
                    // written below.
                    Payment.Tag pt1 = new Payment.Tag(new PaymentMethod.Tag(827, string.Empty, null));
                    pt1.Buffer = _buffer;
                    
                    // The sums must be cleared here because the fields survive from any earlier
                    // sale on the same instance.
                    sumGotovina = 0.00M;
                    sumCekovi = 0.00M;
                    sumKartica = 0.00M;
                    foreach (Payment payment in pays){
                        CalculateTotals(payment);
                    }

                    // Each row takes its insertion index from counter.GetRow, so rows appear in
                    // the order they are inserted.
                    StringCollection bufferToPrint = new StringCollection();
                    ReceiptDocumentRowCounter counter;
                    
                    counter = new ReceiptDocumentRowCounter();
                    bufferToPrint.Insert(counter.GetRow, formatStringPad.CenterString(host.User.Point.Sector.Unit.Name, paperWidth));
                    bufferToPrint.Insert(counter.GetRow, formatStringPad.CenterString(host.User.Point.Sector.Name, paperWidth));
                    bufferToPrint.Insert(counter.GetRow, formatStringPad.CenterString(host.User.Point.Name, paperWidth));
                    bufferToPrint.Insert(counter.GetRow, Strings.List[185]);
                    // Bold starts on this row and is reset only at the end of the validity row, so
                    // the title, card number and date all print bold.
                    bufferToPrint.Insert(counter.GetRow, ThermalPrinter.ThermalPrinterFormatUtil.BoldFont + formatStringPad.CenterString("GIFT KARTICA", paperWidth));
                    bufferToPrint.Insert(counter.GetRow, formatStringPad.CenterString(_buffer, paperWidth));
                    // Label left-aligned in 15 columns and date right-aligned in 15, giving a
                    // 30-character row; the dd.MM.yyyy date is 10 characters, so it gets five
                    // spaces of left padding.
                    bufferToPrint.Insert(counter.GetRow, string.Format("{0,-15}{1,15}", "Važi do: ", status.ValidThru.ToString("dd.MM.yyyy")) + ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
                    bufferToPrint.Insert(counter.GetRow, Strings.List[185]);
                    bufferToPrint.Insert(counter.GetRow, new String(' ', paperWidth));
                    // The amount due is the sum of the three type totals, left label in 13 columns
                    // and amount right-aligned in 17, again 30 characters.
                    bufferToPrint.Insert(counter.GetRow, ThermalPrinter.ThermalPrinterFormatUtil.HighFont + string.Format("{0,-13}{1,17}", "ZA PLATITI: ", (this.sumGotovina + this.sumCekovi + this.sumKartica).ToString("N2", Formats.Digits.LocalFull)) + ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
                    bufferToPrint.Insert(counter.GetRow, new String(' ', paperWidth));
                    // Only types with a positive sum get a row, so a card paid fully in cash
                    // prints a single GOTOVINA line.
                    if (this.sumGotovina > 0){
                        bufferToPrint.Insert(counter.GetRow, ThermalPrinter.ThermalPrinterFormatUtil.BoldFont + string.Format("{0,-10}{1,20}", "GOTOVINA:", this.sumGotovina.ToString("N2", Formats.Digits.LocalFull)) + ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
                    }
                    if (this.sumCekovi > 0){
                        bufferToPrint.Insert(counter.GetRow, ThermalPrinter.ThermalPrinterFormatUtil.BoldFont + string.Format("{0,-10}{1,20}", "ČEK:", this.sumCekovi.ToString("N2", Formats.Digits.LocalFull)) + ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
                    }
                    if (this.sumKartica > 0){
                        bufferToPrint.Insert(counter.GetRow, ThermalPrinter.ThermalPrinterFormatUtil.BoldFont + string.Format("{0,-10}{1,20}", "KARTICA:", this.sumKartica.ToString("N2", Formats.Digits.LocalFull)) + ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
                    }
                    bufferToPrint.Insert(counter.GetRow, new String('=', paperWidth));
                    bufferToPrint.Insert(counter.GetRow, string.Format("{0,-20}{1,10}", "Datum: " + DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm")));
                    bufferToPrint.Insert(counter.GetRow, formatStringPad.CenterString("NIJE FISKALNI RAČUN", paperWidth));

                    // Two identical copies are printed from the same row collection before
                    // activation is attempted.
                    fiscal.PrintNonFiscalReceipt(null, bufferToPrint);
                    fiscal.PrintNonFiscalReceipt(null, bufferToPrint);

                    bool retryIssuing;
                    // Activation loop: it runs once, and repeats only while the service failed at
                    // transport or database level and the user asks to retry.
                    do{
                        status = LoyaltyCardHelper.GetSetVoucherInfo(
                            _buffer, 
                            VoucherStatusType.Active, 
                            null, 
                            (int)this.host.User.Point.Sector.Ptr, 
                            this.host.PosNumber, 
                            this.host.User.Ptr);

                        // Reset on each pass so that a successful call, or a failure with no retry
                        // prompt, ends the loop.
                        retryIssuing = false;
                        if (!status.IsOK){
                            // The failure slip is rebuilt on each pass and printed only when the
                            // user gives up.
                            bufferToPrint = new StringCollection();
                            counter = new ReceiptDocumentRowCounter();
                            bufferToPrint.Insert(counter.GetRow, formatStringPad.CenterString(host.User.Point.Sector.Unit.Name, paperWidth));
                            bufferToPrint.Insert(counter.GetRow, formatStringPad.CenterString(host.User.Point.Sector.Name, paperWidth));
                            bufferToPrint.Insert(counter.GetRow, formatStringPad.CenterString(host.User.Point.Name, paperWidth));
                            bufferToPrint.Insert(counter.GetRow, Strings.List[185]);
                            bufferToPrint.Insert(counter.GetRow, ThermalPrinter.ThermalPrinterFormatUtil.BoldFont + formatStringPad.CenterString("GIFT KARTICA", paperWidth));
                            // Here the bold reset closes the card number row, since this slip has
                            // no validity row.
                            bufferToPrint.Insert(counter.GetRow, formatStringPad.CenterString(_buffer, paperWidth) + ThermalPrinter.ThermalPrinterFormatUtil.ResetFontDefault);
                            bufferToPrint.Insert(counter.GetRow, Strings.List[185]);
                            bufferToPrint.Insert(counter.GetRow, new String(' ', paperWidth));

                            // Adds MessageDisplay's text for the current failed status as a row on
                            // the failure slip.
                            error = MessageDisplay(status, _buffer);
                            if (error != null){
                                bufferToPrint.Insert(counter.GetRow, error.Message);
                            }

                            bufferToPrint.Insert(counter.GetRow, "Status gift kartice: " + status.VoucherStatus);
                            bufferToPrint.Insert(counter.GetRow, new String(' ', paperWidth));
                            bufferToPrint.Insert(counter.GetRow, string.Format("{0,-20}{1,10}", "Datum: " + DateTime.Now.ToString("dd.MM.yyyy"), DateTime.Now.ToString("HH:mm")));
                                
                            SCO.OnLogger.OnDebugLog("Error on LoyaltyCardHelper.GetSetVoucherInfo execution. [ERROR] ==> " + status.ErrorMessage);
                            // Same checks as MessageDisplay's first two conditions: a non-OK HTTP
                            // code or a negative result code. Any other failure leaves
                            // retryIssuing false and exits at once without asking.
                            if (status.httpStatusCode != HttpStatusCode.OK || status.ResultCode <= -1){
                                retryIssuing = Permit.Show(owner, "Servis za izdavanje gift kartica nije dostupan.", "Da li želite da pokušate ponovo?");

                                SCO.OnLogger.OnDebugLog($"status.httpStatusCode: {status.httpStatusCode}, status.ResultCode: {status.ResultCode}...Error: {status.ErrorMessage}");
                            }

                            if (!retryIssuing){
                                SCO.OnLogger.OnDebugLog("Leaving gift voucher manager.");

                                fiscal.PrintNonFiscalReceipt(null, bufferToPrint);

                                // Status is not OK here, so MessageDisplay returns an error; the
                                // payment has already been taken, so the message is prefixed with
                                // an instruction to refund the customer.
                                error = MessageDisplay(status, _buffer);
                                if (error != null){
                                    error.Message = "VRATITE NOVAC KUPCU!!!" + Environment.NewLine + error.Message;
                                }
                                return error;
                            }
                        }
                    } while (retryIssuing);

                    // Deposit errors are collected into one message and the loop goes on, so every
                    // payment is still attempted after one fails.
                    String message = String.Empty;
                    SCO.OnLogger.OnDebugLog("Leaving gift voucher manager. Gift voucher issued ok.");
                    foreach (Payment pays2 in pays){
                        Payment.Tag pt2 = null;
                        // A manual bank value is found only when no POS terminal is attached and
                        // the payment is by card.
                        String bankManual = this.GetBankManualPayment(pays2);
                        if (!String.IsNullOrEmpty(bankManual)){
                            pt2 = new Payment.Tag(new PaymentMethod.Tag(826, string.Empty, null));
                            pt2.Buffer = bankManual;
                        }

                        // A bank name from the EFT authorization replaces any manual value, so
                        // card payments with EFT data are tagged with the authorizing bank.
                        if (pays2.Fiscal == PaymentType.Card && pays2.EftTransactionDataReceived != null &&
                            pays2.EftTransactionDataReceived.AuthorizationReponse != null &&
                            !String.IsNullOrEmpty(pays2.EftTransactionDataReceived.AuthorizationReponse.Bank)){
                            pt2 = new Payment.Tag(new PaymentMethod.Tag(826, string.Empty, null));
                            pt2.Buffer = pays2.EftTransactionDataReceived.AuthorizationReponse.Bank;
                        }

                        // pt2 stays null for non-card payments, and only the card branch of
                        // SetDepositPayments forwards it.
                        error = SetDepositPayments(pays2, pt1, pt2);
                        if (error != null){
                            message +=
                                $"Greška upisa u bazu: total={pays2.Total}, payment={pays2.Fiscal}{Environment.NewLine}{error.Message}{Environment.NewLine}";
                            SCO.OnLogger.OnDebugLog("Error on SetDepositPayments. Execution aborted. [ERROR] ==> " + error.Message);
                        }

                        if (pays2.Fiscal == PaymentType.Card && pays2.EftTransactionDataReceived != null) {
                            // EFT transaction data is stored for card payments; a failure here is
                            // only logged and does not change the returned result.
                            Errors err = host.SetEftTransactionDataReceived(pays2.EftTransactionDataReceived, null, 0);
                            if (err != null && Logger.Log.IsErrorEnabled) {
                                Logger.Log.ErrorFormat("Error while executing procedure (OnGiftCardLog)... {0}, for sessionId {1}", err.Message, draft.Ptr);
                            }
                        }
                    }
                    // Null signals full success; otherwise the caller gets every deposit error
                    // joined together.
                    return (String.IsNullOrEmpty(message)) ? null : new Errors(message);
                }
            }
            catch (Discounts.SilentAcceptorException){
                SCO.OnLogger.OnDebugLog("Voucher manager, Execute method SilentAcceptorException occured.");
            }
            catch (Discounts.AcceptorException ex){
                SCO.OnLogger.OnErrorLog("Voucher manager, Execute method AcceptorException occured.", ex);
                // An acceptor exception is turned into an Errors built from its error pointer.
                return new Errors(ex.ErrorPtr);
            }

            SCO.OnLogger.OnDebugLog("Leaving gift voucher manager. [*]");
            // Reached when the payment result was null or a silent acceptor exception was caught.
            return new Errors("Odustali ste od plaćanja gift kartice.");
        }

        /// <summary>
        /// Returns null for an OK status, otherwise an Errors whose text is built from the failure.
        /// A non-OK HTTP code and a result code of -1 together give both "unavailable" lines; with
        /// neither, the text is the service's error message followed by the card number.
        /// </summary>
        private Errors MessageDisplay(VoucherStatusInfo status, String _buffer){
            if (!status.IsOK){
                String message = String.Empty;
                if (status.httpStatusCode != HttpStatusCode.OK){
                    message += "Servis gift kartice nedostupan." + Environment.NewLine;
                }
                if (status.ResultCode <= -1){
                    message += "Baza podataka nedostupna." + Environment.NewLine;
                }
                if (String.IsNullOrEmpty(message))
                    message = status.ErrorMessage + Environment.NewLine + _buffer;

                SCO.OnLogger.OnDebugLog("LoyaltyCardHelper.GetSetVoucherInfo returned status, IsOK equals false. ERROR >> " + status.ErrorMessage + " --> [" + _buffer + "]");
                return new Errors(message);
            }
            return null;
        }

        /// <summary>
        /// Searches the sector's ECR payment methods for one whose Id equals the payment's Id and
        /// returns its ECRmode from the first match; it returns an empty string when a terminal is
        /// present, the payment is not by card, or nothing matches.
        /// </summary>
        private String GetBankManualPayment(Payment pays){
            if (this.posTerminal == null && pays.Fiscal == PaymentType.Card){
                for (Int32 i = 0; i < this.host.User.Point.Sector.PaymentMethodsECR.Count; i++){
                    if (this.host.User.Point.Sector.PaymentMethodsECR[i].Id == pays.Id){
                        return this.host.User.Point.Sector.PaymentMethodsECR[i].ECRmode;
                    }
                }
            }
            return String.Empty;
        }
    }
}

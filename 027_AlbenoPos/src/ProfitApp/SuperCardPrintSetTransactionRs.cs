/*
 * Builds the text lines of a loyalty points slip printed after a card transaction, and returns
 * them as a StringCollection or as null. Print needs a card info response that is present and OK,
 * or it builds nothing. The set-transaction response supplies the per-receipt points, the
 * redemption amount and the collected total. Most slip rows sit in their own try block, so a
 * failing row is logged and left out while the rest still print. Rows outside those blocks fall
 * through to the outer catch, which logs the row markers gathered so far and discards the whole
 * slip. Separator rows are sized by papertWidth, and centring and label/value alignment are left
 * to the injected IFormatLiner.
 */
namespace Albeno.Pos.ProfitApp
{
    using System;
    using System.Collections.Specialized;
    using Albeno.Pos.ApiComponent;
    using Albeno.Pos.Formats;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.LoyaltyWeb;
    using Albeno.Pos.SCO;
    using IxdaTia;

    /// <summary>
    /// Holds everything one slip needs in readonly fields that the internal constructor sets once;
    /// Print reads these fields and never changes them.
    /// </summary>
    public class SuperCardPrintSetTransactionRs : IStringCollectionFormatPrint
    {
        /// <summary>
        /// Character count of one printed row, so separator and blank rows are exactly this long.
        /// The value 45 switches the amount rows to a single-line layout; any other width puts the
        /// label and the amount on separate rows.
        /// </summary>
        private readonly int papertWidth;
        private readonly ILoyaltyCardInfoResponse cardResponce;
        private readonly Host host;
        private readonly string cardNumber;
        private readonly DraftLoyaltyPayment loyaltySuperCardPayment;
        private readonly LoyaltyCardSetTransactionResponse cardSetTransactionResponce;
        /// <summary>
        /// When true, rows 7 and 8 print fixed centred notice text in place of the per-receipt and
        /// collected point figures.
        /// </summary>
        private readonly bool offLineResponse;
        private readonly IFormatLiner formatLiner;

        /// <summary>
        /// Arguments are stored without checks; every null case is handled or logged inside Print.
        /// </summary>
        internal SuperCardPrintSetTransactionRs(int papertWidth, ILoyaltyCardInfoResponse cardResponce, Host host, string cardNumber, DraftLoyaltyPayment loyaltySuperCardPayment, LoyaltyCardSetTransactionResponse cardSetTransactionResponce, bool offLineResponse, IFormatLiner formatLiner)
        {
            this.papertWidth = papertWidth;
            this.cardResponce = cardResponce;
            this.host = host;
            this.cardNumber = cardNumber;
            this.loyaltySuperCardPayment = loyaltySuperCardPayment;
            this.cardSetTransactionResponce = cardSetTransactionResponce;
            this.offLineResponse = offLineResponse;
            this.formatLiner = formatLiner;
        }

        /// <summary>
        /// Prepare for print VelsaRenPaymentSlip (Stanje bodova)
        /// </summary>
        public StringCollection Print()
        {
            StringCollection resultSc = new StringCollection();
            // A missing or not-OK card response returns null rather than an empty collection, so
            // callers must test for null before printing. The same null also comes back when the
            // outer catch fires.
            if (cardResponce == null || (cardResponce != null && cardResponce.IsOK == false))
            {
                OnLogger.OnInfoLog("PrintSetTransactionSuperCard_none. slip will not be printed");
                return null;
            }

            // Trail of row markers such as "1#2#3#", appended just before each row is attempted.
            // It is only written to the log by the outer catch, where it shows the last row
            // reached before the failure.
            string countSlipRows = string.Empty;
            try
            {
                // Slip content
                // LINE 01
                try
                {
                    countSlipRows += "1#";
                    string caption = string.Format("{0}", "VELSAREN - STANJE BODOVA");
                    resultSc.Add(this.formatLiner.Center(caption));
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on Header");
                }

                // LINE 02
                try
                {
                    countSlipRows += "2#";
                    if (!string.IsNullOrEmpty(this.cardNumber))
                    {
                        // GetMaskedNumber is given 4, '*' and VisibeFromRight, and its result is
                        // wrapped in brackets. An empty or null card number prints "[****]" and
                        // adds a log entry.
                        resultSc.Add(this.formatLiner.Center(string.Format("[{0}]", this.cardNumber.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight))));
                    }
                    else
                    {
                        OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error card number empty");
                        resultSc.Add(this.formatLiner.Center(string.Format("[{0}]", "****")));
                    }
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on masked card number");
                }

                // LINE 03
                try
                {
                    countSlipRows += "3#";
                    // new string(char, int) throws for a negative width; the catch below logs it
                    // and the row is simply missing.
                    resultSc.Add(new string('=', this.papertWidth));
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on = (1)");
                }

                // line 04
                try
                {
                    countSlipRows += "4#";
                    // A row of papertWidth spaces gives a full-width blank line.
                    resultSc.Add(new string(' ', this.papertWidth));
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on empty (1)");
                }

                // LINE 05
                try
                {
                    countSlipRows += "5#";
                    string captionTOP = string.Format("{0}", "TEKUĆI OBRAČUNSKI PERIOD");
                    resultSc.Add(this.formatLiner.Center(captionTOP));
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on TEKUĆI OBRAČUNSKI PERIOD");
                }

                // LINE 06
                try
                {
                    countSlipRows += "6#";
                    resultSc.Add(new string('-', this.papertWidth));
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on - (1)");
                }

                // These checks, and the similar ones for AccountSummary below, only write log
                // entries and never stop the flow. Later reads of the same members still throw,
                // and their own try blocks catch them.
                try
                {
                    if (this.cardSetTransactionResponce == null)
                    {
                        OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce is NULL");
                    }
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce is NULL");
                }

                try
                {
                    if (this.cardSetTransactionResponce != null)
                    {
                        if (this.cardSetTransactionResponce.TransactionItems == null)
                        {
                            OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce.TransactionItems is NULL");
                        }
                    }
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce.TransactionItems is NULL");
                }

                // Each value starts at zero and stays zero if its read below throws, so rows built
                // from it print 0 instead of being dropped.
                decimal oldPoints = 0.00M;
                decimal currentPoints = 0.00M;
                decimal saldoPoints = 0.00M;
                decimal amountPaymentRedemption = 0.00M;
                decimal discountPoints = 0.00M;
                decimal earnedPoints = 0.00M;
                decimal resultPointsIfNotActiveMemberShip = 0.00M;

                try
                {
                    // A null response or null TransactionItems throws here. The exception is
                    // logged and every sum stays at zero. A throw part-way through keeps the sums
                    // gathered up to that item.
                    foreach (TelmeTec.TRANSACTION_ITEM_INPUT transactionItemInput in this.cardSetTransactionResponce.TransactionItems)
                    {
                        if (transactionItemInput.transactionItemTypeId == 8) // Discount!!!
                        {
                            discountPoints += transactionItemInput.points;
                        }
                        else // Crediting
                        {
                            earnedPoints += transactionItemInput.points;
                        }

                        // This is assigned, not added, so when several items carry this payment
                        // code the amount of the last one is kept.
                        if (transactionItemInput.paymentMethodCode == "998")
                        {
                            amountPaymentRedemption = transactionItemInput.amount;
                        }

                        if (transactionItemInput.transactionItemTypeId == 9 || transactionItemInput.transactionItemTypeId == 10)
                        {
                            resultPointsIfNotActiveMemberShip += transactionItemInput.amount;
                        }
                    }
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error IxdaTia.TelmeTec.TRANSACTION_ITEM is NULL");
                }

                try
                {
                    if (this.cardResponce != null)
                    {
                        if (this.cardResponce.AccountSummary == null)
                        {
                            OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error this.cardResponce.AccountSummary is NULL");
                        }
                        if (this.cardResponce.AccountSummary != null)
                        {
                            if (this.cardResponce.AccountSummary.points == null)
                            {
                                OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error this.cardResponce.AccountSummary.points is NULL");
                            }
                        }
                        if (this.cardResponce.AccountSummary != null)
                        {
                            if (this.cardResponce.AccountSummary.analytics == null)
                            {
                                OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error this.cardResponce.AccountSummary.analytics is NULL");
                            }
                        }
                        if (this.cardResponce.AccountSummary != null)
                        {
                            if (this.cardResponce.AccountSummary.balance == null)
                            {
                                OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error this.cardResponce.AccountSummary.balance is NULL");
                            }
                        }
                    }
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error check is NULL (100)");
                }

                try
                {
                    // Read from the card info response, whereas oldPoints comes from the
                    // set-transaction response; row 7 prints oldPoints minus this value.
                    currentPoints = this.cardResponce.AccountSummary.points.currentPoints;
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error this.cardResponce.AccountSummary.points.currentPoints is NULL");
                }

                try
                {
                    oldPoints = this.cardSetTransactionResponce.AccountSummary.points.collectedPoints;
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce.AccountSummary.points.collectedPoints is NULL");
                }

                try
                {
                    // Used only for the remaining-points row, and only when no draft payment was
                    // passed in.
                    saldoPoints = this.cardResponce.AccountSummary.balance.amount;
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardResponce.AccountSummary.balance.amount");
                }

                // line 07
                try
                {
                    countSlipRows += "7#";
                    if (this.offLineResponse == true)
                    {
                        resultSc.Add(this.formatLiner.Center("* SERVIS TRENUTNO NEDOSTUPAN *"));
                    }
                    else
                    {
                        // Example: collectedPoints 1250 and currentPoints 1000 print 250. "N0"
                        // rounds to a whole number and is formatted with Digits.Local as the
                        // format provider. If either read failed, its zero enters the subtraction
                        // instead.
                        resultSc.Add(this.formatLiner.FormatLine("Bodovi po računu:", (oldPoints - currentPoints).ToString("N0", Albeno.Pos.Formats.Digits.Local)));
                    }
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error Bodovi po računu");
                }

                // line 08
                try
                {
                    countSlipRows += "8#";
                    // Off-line, this row becomes two centred lines, so the off-line slip is one
                    // line longer than the on-line one.
                    if (this.offLineResponse == true)
                    {
                        resultSc.Add(this.formatLiner.Center("BODOVI BIĆE NAKNADNO UPISANI"));
                        resultSc.Add(this.formatLiner.Center("NA VAŠU KARTICU"));
                    }
                    else
                    {
                        resultSc.Add(this.formatLiner.FormatLine("UKUPNO SAKUPLJENI BODOVI:", oldPoints.ToString("N0", Albeno.Pos.Formats.Digits.Local)));
                    }
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error KUPNO SAKUPLJENI BODOVI:");
                }

                // Line 09
                try
                {
                    countSlipRows += "9#";
                    // The threshold is read through AccountSummary.points without a null check, so
                    // a null link anywhere in that chain skips just this row and logs it.
                    resultSc.Add(this.formatLiner.FormatLine("Prag za nagrađivanje:", this.cardResponce.AccountSummary.points.threshold.ToString("N0", Albeno.Pos.Formats.Digits.Local)));
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error Prag za nagrađivanje:");
                }

                // Line 10
                try
                {
                    countSlipRows += "10#";
                    resultSc.Add(new string(' ', this.papertWidth));
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on SPACE");
                }

                try
                {
                    if (this.cardResponce != null)
                    {
                        if (this.cardResponce.AccountPeriod != null)
                        {
                            DateTime valTest_1 = this.cardResponce.AccountPeriod.validFrom;
                        }
                    }
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardResponce.AccountPeriod.validFrom null exception");
                }

                try
                {
                    if (this.cardResponce != null)
                    {
                        if (this.cardResponce.AccountPeriod != null)
                        {
                            DateTime valTest_2 = this.cardResponce.AccountPeriod.validTo;
                        }
                    }
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardResponce.AccountPeriod.validTo null exception");
                }

                // Line 11-12
                string _fromDateMessage = string.Empty;
                string _toDateMessage = string.Empty;
                // With no AccountPeriod, both date messages stay empty and the empty-string checks
                // below leave both rows out.
                if (this.cardResponce.AccountPeriod != null)
                {
                    try
                    {
                        // ToShortDateString follows the current thread culture, not Digits.Local,
                        // so the date layout can differ from the number formatting.
                        _fromDateMessage = this.formatLiner.FormatLine("Datum početka: ", this.cardResponce.AccountPeriod.validFrom.ToShortDateString());
                    }
                    catch
                    {
                        OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error Datum početka");
                    }

                    try
                    {
                        _toDateMessage = this.formatLiner.FormatLine("Datum završetka: ", this.cardResponce.AccountPeriod.validTo.ToShortDateString());
                    }
                    catch
                    {
                        OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error Datum završetka");
                    }
                }

                // Markers 11# and 12# are recorded even when the date rows are left out, so the
                // trail shows that the step was reached, not that a row was printed.
                countSlipRows += "11#";
                if (_fromDateMessage != string.Empty)
                {
                    resultSc.Add(_fromDateMessage);
                }

                countSlipRows += "12#";
                if (_toDateMessage != string.Empty)
                {
                    resultSc.Add(_toDateMessage);
                }

                // line 13
                try
                {
                    countSlipRows += "13#";
                    resultSc.Add(new string('*', this.papertWidth));
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on asterisk");
                }

                // line 14
                try
                {
                    countSlipRows += "14#";
                    string captionBottom = string.Format("{0}", "PRETHODNI OBRAČUNSKI PERIOD");
                    resultSc.Add(this.formatLiner.Center(captionBottom));
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on PRETHODNI OBRAČUNSKI PERIOD");
                }

                // line 15
                try
                {
                    countSlipRows += "15#";
                    string captionBottom = string.Format("{0}", "BODOVI ZA KORIŠĆENJE");
                    resultSc.Add(this.formatLiner.Center(captionBottom));
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on BODOVI ZA KORIŠĆENJE");
                }

                // line 16
                try
                {
                    countSlipRows += "16#";
                    resultSc.Add(new string('-', this.papertWidth));
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on - (2)");
                }

                // LINE 16.1, 16.2
                try
                {
                    // Printed only when a draft payment with payment info reports a pre-redemption
                    // receipt amount above zero. "N2" keeps two decimals, and the unit's currency
                    // short name follows the amount. A null host chain here is caught and logged,
                    // and the row is skipped.
                    if (this.loyaltySuperCardPayment != null)
                    {
                        if (this.loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo != null)
                        {
                            if (this.loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo.ReceiptAmountBeforeRedemption > 0.00M)
                            {
                                // At width 45 the label and the amount share one row. At any other
                                // width a label-only row is followed by a row that holds only the
                                // right-hand amount.
                                if (this.papertWidth == 45)
                                {
                                    countSlipRows += "16.1#";
                                    resultSc.Add(this.formatLiner.FormatLine(string.Format("Iznos računa pre umanjenja:"), string.Format("{0} {1}", this.loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo.ReceiptAmountBeforeRedemption.ToString("N2", Digits.LocalFull), this.host.User.Point.Sector.Unit.CurrencyDisplayShortName)));
                                }
                                else
                                {
                                    countSlipRows += "16.1#";
                                    resultSc.Add(this.formatLiner.FormatLine(string.Format("Iznos računa pre umanjenja:"), string.Empty));

                                    countSlipRows += "16.2#";
                                    resultSc.Add(this.formatLiner.FormatLine(string.Empty, string.Format("{0} {1}", this.loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo.ReceiptAmountBeforeRedemption.ToString("N2", Digits.LocalFull), this.host.User.Point.Sector.Unit.CurrencyDisplayShortName)));
                                }
                            }
                        }
                    }
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on loyaltySuperCardPayment");
                }

                // LINE 16.1, 16.2
                if (amountPaymentRedemption > 0.00M)
                {
                    // This block has no try of its own, so a null link in the host chain here
                    // sends control to the outer catch and the whole slip becomes null. The amount
                    // is formatted "N0" with Digits.Local, which drops the decimals.
                    if (this.papertWidth == 45)
                    {
                        countSlipRows += "16.1%amountPaymentRedemption%#";
                        resultSc.Add(this.formatLiner.FormatLine("Iskorišćeni bodovi na računu:", string.Format("{0} {1}", amountPaymentRedemption.ToString("N0", Digits.Local), this.host.User.Point.Sector.Unit.CurrencyDisplayShortName)));
                    }
                    else
                    {
                        countSlipRows += "16.1%amountPaymentRedemption%#";
                        resultSc.Add(this.formatLiner.FormatLine("Iskorišćeni bodovi na računu:", string.Empty));

                        countSlipRows += "16.2%amountPaymentRedemption%#";
                        resultSc.Add(this.formatLiner.FormatLine(string.Empty, string.Format("{0} {1}", amountPaymentRedemption.ToString("N0", Digits.Local), this.host.User.Point.Sector.Unit.CurrencyDisplayShortName)));
                    }
                }

                string messageSaldo = string.Empty;
                string messageValidTo = string.Empty;

                // The remaining points and the expiry come from the draft payment when one exists,
                // otherwise from the card response's balance. A failing read prints "0" or the
                // fixed date text instead.
                if (this.loyaltySuperCardPayment != null)
                {
                    try
                    {
                        messageSaldo = this.loyaltySuperCardPayment.Balance.ToString("N0", Digits.LocalFull);
                    }
                    catch
                    {
                        OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on saldo/loyaltySuperCardPayment");
                        messageSaldo = 0.ToString("N0", Digits.LocalFull);
                    }

                    try
                    {
                        messageValidTo = this.loyaltySuperCardPayment.ValidToDate;
                    }
                    catch
                    {
                        OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on loyaltySuperCardPayment.ValidToDate");
                        messageValidTo = "01.01.1900";
                    }
                }
                else
                {
                    try
                    {
                        messageSaldo = saldoPoints.ToString("N0", Digits.LocalFull);
                    }
                    catch
                    {
                        messageSaldo = 0.ToString("N0", Digits.LocalFull);
                        OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on saldo/else/loyaltySuperCardPayment");
                    }

                    try
                    {
                        messageValidTo = this.cardResponce.AccountSummary.balance.validTo.ToShortDateString();
                    }
                    catch
                    {
                        OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on cardResponce.AccountSummary.balance.validTo/else/loyaltySuperCardPayment");
                        messageValidTo = "01.01.1900";
                    }
                }

                // LINE 17
                countSlipRows += "17#";
                // Rows 17 to 19 run outside any inner try, so a failure in the host chain or the
                // formatter here ends the call with null.
                resultSc.Add(this.formatLiner.FormatLine("Preostali bodovi:", string.Format("{0} {1}", messageSaldo, this.host.User.Point.Sector.Unit.CurrencyDisplayShortName)));

                // LINE 18
                countSlipRows += "18#";
                resultSc.Add(this.formatLiner.FormatLine("Iskoristiti do:", messageValidTo));

                // LINE 19
                countSlipRows += "19#";
                // Example: sector Id 12, PosNumber 3 and Receipt 458 give "12-3-457", because the
                // receipt counter is printed minus one.
                string pn = string.Format("{0}-{1}-{2}", this.host.User.Point.Sector.Id.ToString("N0", Digits.Local), this.host.PosNumber.ToString("N0", Digits.Local), (this.host.User.Point.Receipt - 1).ToString("N0", Digits.Local));
                resultSc.Add(this.formatLiner.FormatLine("Rn:", pn));

                string klubPartneraUsteda = string.Empty;
                try
                {
                    if (this.loyaltySuperCardPayment != null)
                    {
                        // An empty string means the two partner-club rows are not printed. It
                        // stays empty when there is no draft payment, when the redeemed bonus is
                        // zero or negative, or when formatting throws.
                        if (this.loyaltySuperCardPayment.AmountBonusPaymentRedeemed > 0)
                        {
                            klubPartneraUsteda = this.loyaltySuperCardPayment.AmountBonusPaymentRedeemed.ToString("N0", Digits.LocalFull);
                        }
                    }
                }
                catch
                {
                    OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error on klubPartneraBenefit");
                    klubPartneraUsteda = string.Empty;
                }

                if (klubPartneraUsteda != string.Empty)
                {
                    // LINE 19.1
                    countSlipRows += "19.1!klubPartneraBenefit!#";
                    resultSc.Add(this.formatLiner.FormatLine(string.Format("#Klub partnera#"), string.Empty));

                    // LINE 19.2
                    countSlipRows += "19.2!klubPartneraBenefit!#";
                    resultSc.Add(this.formatLiner.FormatLine(string.Format("ušteda po računu od:"), klubPartneraUsteda));
                }

                // Slip content
                resultSc.Add(new string('*', this.papertWidth));
            }
            catch (Exception exGeneral)
            {
                // The marker trail is logged first to show the last row attempted. The partial
                // collection is then dropped, so callers get null instead of a half-built slip.
                OnLogger.OnInfoLog("countSlipRows: " + countSlipRows);
                OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error_general: " + exGeneral.Message);
                resultSc = null;
            }

            return resultSc;
        }
    }
}

/*
 * Builds the lines of a shorter loyalty slip that prints fixed informational text in place of
 * point totals and accounting-period dates, and returns a StringCollection or null. Like the
 * per-transaction slip, it requires a present, OK card response. It sums the transaction items for
 * the redemption amount and prints the pre-redemption receipt amount, the receipt number and any
 * partner-club saving. Inner try blocks pass the exception to OnErrorLog and skip only their own
 * row. The header, separators, fixed text lines and receipt number sit outside those blocks, so a
 * failure there reaches the outer catch and the whole slip becomes null.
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

    public class SuperCardPrintSetTransactionRsAnnual : IStringCollectionFormatPrint
    {
        private readonly int papertWidth;
        private readonly ILoyaltyCardInfoResponse cardResponce;
        private readonly Host host;
        private readonly string cardNumber;
        private readonly DraftLoyaltyPayment loyaltySuperCardPayment;
        private readonly LoyaltyCardSetTransactionResponse cardSetTransactionResponce;
        private readonly bool offLineResponse;
        private readonly IFormatLiner formatLiner;
        private readonly PaymentAccountCardInfoManager manager;

        /// <summary>
        /// Takes the same arguments as the per-transaction slip's constructor and stores them
        /// without checks.
        /// </summary>
        internal SuperCardPrintSetTransactionRsAnnual(int papertWidth, ILoyaltyCardInfoResponse cardResponce, Host host, string cardNumber, DraftLoyaltyPayment loyaltySuperCardPayment, LoyaltyCardSetTransactionResponse cardSetTransactionResponce, bool offLineResponse, IFormatLiner formatLiner)
        {
            this.papertWidth = papertWidth;
            this.cardResponce = cardResponce;
            this.host = host;
            this.cardNumber = cardNumber;
            this.loyaltySuperCardPayment = loyaltySuperCardPayment;
            this.cardSetTransactionResponce = cardSetTransactionResponce;
            this.offLineResponse = offLineResponse;
            this.formatLiner = formatLiner;
            this.manager = new PaymentAccountCardInfoManager(cardSetTransactionResponce);
        }

        /// <summary>
        /// Prepare for print VelsaRenPaymentSlip (Stanje bodova)
        /// </summary>
        public StringCollection Print()
        {
            StringCollection resultSc = new StringCollection();
            // A missing or not-OK card response returns null rather than an empty collection, so
            // the caller must check for null before printing.
            if (cardResponce == null || (cardResponce != null && cardResponce.IsOK == false))
            {
                OnLogger.OnInfoLog("PrintSetTransactionSuperCard_none. Slip will not be printed. /cardResponce is null or cardResponce.IsOK = false/");
                return null;
            }

            try
            {
                // Slip content
                // LINE 01
                string caption = string.Format("{0}", "VELSAREN");
                // The header has no try of its own; if the formatter throws here, the outer catch
                // makes the whole call return null.
                resultSc.Add(this.formatLiner.Center(caption));

                // LINE 02
                try
                {
                    if (!string.IsNullOrEmpty(this.cardNumber))
                    {
                        // GetMaskedNumber is given 4, '*' and VisibeFromRight, and the result is
                        // bracketed. An empty or null number prints "[****]", and a throw only
                        // loses this row.
                        resultSc.Add(this.formatLiner.Center(string.Format("[{0}]", this.cardNumber.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight))));
                    }
                    else
                    {
                        OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error card number empty");
                        resultSc.Add(this.formatLiner.Center(string.Format("[{0}]", "****")));
                    }
                }
                catch (Exception ex)
                {
                    OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error on masked card number", ex);
                }

                // LINE 03
                resultSc.Add(new string('=', this.papertWidth));

                try
                {
                    if (this.cardSetTransactionResponce == null)
                    {
                        OnLogger.OnInfoLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce is NULL");
                    }
                }
                catch (Exception ex)
                {
                    OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce is NULL", ex);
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
                catch (Exception ex)
                {
                    OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error cardSetTransactionResponce.TransactionItems is NULL", ex);
                }

                decimal amountPaymentRedemption = 0.00M;
                decimal discountPoints = 0.00M;
                decimal earnedPoints = 0.00M;
                decimal resultPointsIfNotActiveMemberShip = 0.00M;

                try
                {
                    // A null response or null item list throws here and is logged, leaving
                    // amountPaymentRedemption at zero, so the redemption rows further down are not
                    // printed.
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

                        if (transactionItemInput.paymentMethodCode == "998")
                        {
                            // Assigned rather than added, so if several items match this payment
                            // code, the last item's amount is printed.
                            amountPaymentRedemption = transactionItemInput.amount;
                        }

                        if (transactionItemInput.transactionItemTypeId == 9 || transactionItemInput.transactionItemTypeId == 10)
                        {
                            resultPointsIfNotActiveMemberShip += transactionItemInput.amount;
                        }
                    }
                }
                catch (Exception ex)
                {
                    OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error IxdaTia.TelmeTec.TRANSACTION_ITEM is NULL", ex);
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
                catch (Exception ex)
                {
                    OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error check is NULL (100)", ex);
                }

                // line 07
                try
                {
                    // On-line, rows 7 and 8 add nothing. Only an off-line response adds its three
                    // centred notice lines.
                    if (this.offLineResponse == true)
                    {
                        resultSc.Add(this.formatLiner.Center("* SERVIS TRENUTNO NEDOSTUPAN *"));
                    }
                }
                catch (Exception ex)
                {
                    OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error Bodovi po računu", ex);
                }

                // line 08
                try
                {
                    // The two lines here are added one after the other, so if the second Center
                    // call throws, the first line stays in the slip.
                    if (this.offLineResponse == true)
                    {
                        resultSc.Add(this.formatLiner.Center("BODOVI BIĆE NAKNADNO UPISANI"));
                        resultSc.Add(this.formatLiner.Center("NA VAŠU KARTICU"));
                    }
                }
                catch (Exception ex)
                {
                    OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error KUPNO SAKUPLJENI BODOVI:", ex);
                }

                // Line 09
                resultSc.Add(this.formatLiner.Center("Stanje bodova i pojedinacne"));
                resultSc.Add(this.formatLiner.Center("transakcije mogu se proveriti"));
                resultSc.Add(this.formatLiner.Center("putem mobilne aplikacije"));
                resultSc.Add(this.formatLiner.Center("Super Kartice"));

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
                catch (Exception ex)
                {
                    OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error cardResponce.AccountPeriod.validFrom null exception", ex);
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
                catch (Exception ex)
                {
                    OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error cardResponce.AccountPeriod.validTo null exception", ex);
                }

                // LINE 11
                resultSc.Add(new string('-', this.papertWidth));

                // AMOUNT BEFORE CHP 11.1, 11.2
                try
                {
                    // Printed only when a draft payment with payment info has a pre-redemption
                    // receipt amount above zero. The amount is formatted "N2" with
                    // Digits.LocalFull, followed by the unit's currency short name.
                    if (this.loyaltySuperCardPayment != null)
                    {
                        if (this.loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo != null)
                        {
                            if (this.loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo.ReceiptAmountBeforeRedemption > 0.00M)
                            {
                                // At width 45 the label and the amount share one row. At any other
                                // width the amount moves to a second, right-hand-only row.
                                if (this.papertWidth == 45)
                                {
                                    resultSc.Add(this.formatLiner.FormatLine(string.Format("Iznos računa pre umanjenja:"), string.Format("{0} {1}", this.loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo.ReceiptAmountBeforeRedemption.ToString("N2", Digits.LocalFull), this.host.User.Point.Sector.Unit.CurrencyDisplayShortName)));
                                }
                                else
                                {
                                    resultSc.Add(this.formatLiner.FormatLine(string.Format("Iznos računa pre umanjenja:"), string.Empty));
                                    resultSc.Add(this.formatLiner.FormatLine(string.Empty, string.Format("{0} {1}", this.loyaltySuperCardPayment.LoyaltySuperCardPaymentInfo.ReceiptAmountBeforeRedemption.ToString("N2", Digits.LocalFull), this.host.User.Point.Sector.Unit.CurrencyDisplayShortName)));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error on loyaltySuperCardPayment", ex);
                }

                // AMOUNT PAYMENT REDEMPTION 11.1, 11.2
                if (amountPaymentRedemption > 0.00M)
                {
                    // Unlike the per-transaction slip, the amount here keeps two decimals ("N2",
                    // Digits.LocalFull). This block has no try of its own, so a null host chain
                    // nulls the whole slip.
                    if (this.papertWidth == 45)
                    {
                        resultSc.Add(this.formatLiner.FormatLine("Iskorišćeni bodovi na računu:", string.Format("{0} {1}", amountPaymentRedemption.ToString("N2", Digits.LocalFull), this.host.User.Point.Sector.Unit.CurrencyDisplayShortName)));
                    }
                    else
                    {
                        resultSc.Add(this.formatLiner.FormatLine("Iskorišćeni bodovi na računu:", string.Empty));
                        resultSc.Add(this.formatLiner.FormatLine(string.Empty, string.Format("{0} {1}", amountPaymentRedemption.ToString("N2", Digits.LocalFull), this.host.User.Point.Sector.Unit.CurrencyDisplayShortName)));
                    }
                }
                
                // LINE 11.3
                string pn = string.Format("{0}-{1}-{2}", this.host.User.Point.Sector.Id.ToString("N0", Digits.Local), this.host.PosNumber.ToString("N0", Digits.Local), (this.host.User.Point.Receipt - 1).ToString("N0", Digits.Local));
                // Example: sector Id 12, PosNumber 3 and Receipt 458 print "Rn: 12-3-457", with
                // the receipt counter reduced by one. This row also runs outside any inner try.
                resultSc.Add(this.formatLiner.FormatLine("Rn:", pn));

                string klubPartneraUsteda = string.Empty;
                try
                {
                    if (this.loyaltySuperCardPayment != null)
                    {
                        if (this.loyaltySuperCardPayment.AmountBonusPaymentRedeemed > 0)
                        {
                            // Formatted with two decimals here, whereas the per-transaction slip
                            // uses "N0". The value stays empty if there is no draft payment, the
                            // bonus is not above zero, or formatting throws.
                            klubPartneraUsteda = this.loyaltySuperCardPayment.AmountBonusPaymentRedeemed.ToString("N2", Digits.LocalFull);
                        }
                    }
                }
                catch (Exception ex)
                {
                    OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error on klubPartneraBenefit", ex);
                    klubPartneraUsteda = string.Empty;
                }

                // The two partner-club rows are printed together or not at all, depending only on
                // whether the saving text is non-empty.
                if (klubPartneraUsteda != string.Empty)
                {
                    // LINE 19.1
                    resultSc.Add(this.formatLiner.FormatLine(string.Format("#Klub partnera#"), string.Empty));

                    // LINE 19.2
                    resultSc.Add(this.formatLiner.FormatLine(string.Format("ušteda po računu od:"), klubPartneraUsteda));
                }

                // Slip content
                resultSc.Add(new string('*', this.papertWidth));
            }
            catch (Exception ex)
            {
                // This variant keeps no row trail, so only the exception is logged. The partial
                // collection is then dropped and the caller receives null.
                OnLogger.OnErrorLog("PrintSetTransactionSuperCard_error_general: ", ex);
                resultSc = null;
            }

            return resultSc;
        }
    }
}

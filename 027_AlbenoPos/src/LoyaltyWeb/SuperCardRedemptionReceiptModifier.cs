/*
 * Applies a loyalty card's bonus discount and points payment to a receipt draft, and keeps state
 * between calls. CheckLoyaltyCardActive supplies the card validator and the window owner, and
 * ModifyReceipt then arms redemption when the card reports a positive balance. ModifyDraft
 * computes the bonus, shows the payment dialog once, and writes redemption prices, totals and
 * analytics onto the draft. ReverseReceipt and Deactivate reset the state, and ReverseReceipt also
 * cancels a recorded payment. Because the amounts and the recorded payment are kept in fields,
 * later ModifyDraft calls on the same receipt reapply them without asking the customer again.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Discounts;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.SCO;
using log4net;

namespace Albeno.Pos.LoyaltyWeb
{
    internal class SuperCardRedemptionReceiptModifier : IReceiptModifier, IModifierActivator, IModifierLoyaltyCard, IReceiptModifierError
    {


        private readonly Host host;
        private bool active;
        private ILoyaltyCardValidator loyaltyCardValidator;
        private IWin32Window owner;
        /// <summary>
        /// This floor unit is passed to every allocation. The constructor switches it to RSD when
        /// the sale unit's currency short name is RSD; otherwise it stays EUR.
        /// </summary>
        private RedemptionBorderBottom redemptionBorderBottomLineIndex = RedemptionBorderBottom.EUR;

        private readonly IDiscountApplicator applicator;
        private readonly ILoyaltySeriesComparator loyaltyComparator;
        private readonly IManualBillDiscountPerformer manualBillDiscountPerformer;
        private readonly NonFiscalReceiptConfiguration configuration;

        public SuperCardRedemptionReceiptModifier(Host host)
        {
            // Writes a redemption price onto an item; it is created once and reused for both the
            // bonus pass and the cash-back pass.
            applicator = new DiscountApplicatorFactory().Create(ValueApplicationType.RedemptionPrice);

            this.host = host;

            superCardRedemption = false;
            REDEMPTION_AMOUNT = 0;
            REDEMPTION_AMOUNT_BONUS = 0;
            DraftLoyaltyPaymentOnReceiptModify = null;
            paymentRedemptionCounterFlag = false;

            // The name is upper-cased before the comparison, so case does not matter; any other
            // currency keeps the EUR floor.
            if (host.User.Point.Sector.Unit.CurrencyDisplayShortName.ToUpper() == "RSD")
            {
                redemptionBorderBottomLineIndex = RedemptionBorderBottom.RSD;
            }




        }


        #region SuperCards


        /// <summary>
        /// ModifyReceipt sets this when the card has a positive balance, and ModifyDraft does
        /// nothing while it is false.
        /// </summary>
        private bool superCardRedemption;
        /// <summary>
        /// The points amount actually paid, taken from the payment recorded by the dialog.
        /// </summary>
        private decimal REDEMPTION_AMOUNT;
        /// <summary>
        /// The club-percentage bonus, capped by the card's discountAmount balance; it is cleared
        /// when no payment is recorded.
        /// </summary>
        private decimal REDEMPTION_AMOUNT_BONUS;
        /// <summary>
        /// Kept so ReverseReceipt can cancel the payment by its request code, and so later
        /// ModifyDraft calls skip the dialog.
        /// </summary>
        private DraftLoyaltyPayment DraftLoyaltyPaymentOnReceiptModify;
        /// <summary>
        /// Set once the payment step has run for a receipt, so the bonus calculation and the dialog
        /// are not repeated.
        /// </summary>
        private bool paymentRedemptionCounterFlag;

        #endregion

        #region IReceiptModifier

        public DiscountType Discount { get { return DiscountType.SuperCardRedemption; } }

        public void Modify()
        {

        }

        public void Reverse()
        {

        }

        /// <summary>
        /// Does nothing until a validator has been supplied. With an owner window and an OK card
        /// response, it resets the per-receipt state and arms redemption when amount plus
        /// discountAmount is above 0; a missing balance counts as 0. Without an owner or an OK
        /// response, the previous state is left as it is.
        /// </summary>
        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        {
            if (loyaltyCardValidator == null)
            {
                return;
            }

            if (owner != null && this.loyaltyCardValidator.LoyaltyCardInfoResponse != null && this.loyaltyCardValidator.LoyaltyCardInfoResponse.IsOK)
            {
                decimal cardBalance = this.loyaltyCardValidator.LoyaltyCardInfoResponse.AccountSummary.balance != null ? this.loyaltyCardValidator.LoyaltyCardInfoResponse.AccountSummary.balance.amount : 0;
                cardBalance += this.loyaltyCardValidator.LoyaltyCardInfoResponse.AccountSummary.balance != null ? this.loyaltyCardValidator.LoyaltyCardInfoResponse.AccountSummary.balance.discountAmount : 0;



                superCardRedemption = false;
                REDEMPTION_AMOUNT = 0;
                REDEMPTION_AMOUNT_BONUS = 0;
                DraftLoyaltyPaymentOnReceiptModify = null;
                if (cardBalance > 0)
                {
                    superCardRedemption = true;
                }
            }
        }

        public Errors ErrorOccurred { get; private set; }

        /// <summary>
        /// Clears the per-receipt amounts, then cancels the recorded payment when there is one, a
        /// validator exists and the receipt has at least one item. Only in SCO mode does a failed
        /// cancel set ErrorOccurred, and the payment reference is dropped either way.
        /// </summary>
        public void ReverseReceipt(Albeno.Pos.Receipt receipt)
        {
            superCardRedemption = false;
            REDEMPTION_AMOUNT = 0;
            REDEMPTION_AMOUNT_BONUS = 0;
            paymentRedemptionCounterFlag = false;
            ErrorOccurred = null;
            if (DraftLoyaltyPaymentOnReceiptModify != null && loyaltyCardValidator != null && receipt.Items.Count > 0)
            {
                bool scoSuperServiceCancelPayment =
                this.loyaltyCardValidator.CancelPayment(DraftLoyaltyPaymentOnReceiptModify.PaymentRequestCode);
                if (Albeno.Pos.SCO.Configuration.JE_SCO && scoSuperServiceCancelPayment == false)
                {
                    OnLogger.OnDebugLog("ReverseReceipt error/exception has been throw. SERVIS ZA BODOVE NIJE DOSTUPAN, STORNIRAJTE TRANSAKCIJU!!!#MSG207#");
                    ErrorOccurred = new Errors("SERVIS ZA BODOVE NIJE DOSTUPAN, STORNIRAJTE TRANSAKCIJU!!!#MSG207#");
                }
            }
            DraftLoyaltyPaymentOnReceiptModify = null;
        }

        /// <summary>
        /// The order matters. The bonus is applied first, then the eligible total and the maximum
        /// are recomputed on the discounted draft before the payment dialog, then the cash-back
        /// payment is applied and the draft total adjusted. Testers left on items by the bonus pass
        /// make the cash-back allocation start from bonus prices.
        /// </summary>
        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            if (!superCardRedemption)
            {
                return;
            }
            decimal userBalance = 0;
            decimal aPercentageDiscount = 0;
            bool paymentCounterflag = false;
            decimal totalNonProtectedReceiptPriceAmount = SuperCardRedemption.GetTotalNonProtectedPriceReceipt(draft);
            // Unlike ModifyReceipt, this balance counts only the points amount, without
            // discountAmount; it is what caps the cash-back payment.
            decimal cardBalance = this.loyaltyCardValidator.LoyaltyCardInfoResponse.AccountSummary.balance != null ? this.loyaltyCardValidator.LoyaltyCardInfoResponse.AccountSummary.balance.amount : 0;
            decimal maximumRedemptionAllowed = SuperCardRedemption.GetPlacanjeBodovimaMaximumAllowedDrafts(draft, totalNonProtectedReceiptPriceAmount, redemptionBorderBottomLineIndex, RedemptionType.RedemptionCashBack);



            try
            {
                // A missing balance throws here, and the bonus balance is then treated as zero.
                userBalance = this.loyaltyCardValidator.LoyaltyCardInfoResponse.AccountSummary.balance.discountAmount;
            }
            catch
            {
                userBalance = 0;
            }

            ILoyaltyCardSuperClubManager lcClubManager;
            LoyaltyCardClubSifraBenefitPopust loyaltyCardClub;

            try
            {
                // The club returned by the manager supplies the bonus rate and the Id passed to
                // the applicator; any failure falls back to a zero-percent club.
                lcClubManager = new LoyaltyCardSuperClubManager().Create(host, this.loyaltyCardValidator.LoyaltyCardInfoResponse, true);
                loyaltyCardClub = lcClubManager.GetLoyaltyCardClubSortedByPercentage();
                aPercentageDiscount = loyaltyCardClub.DiscountPercentage;
            }
            catch
            {
                loyaltyCardClub = new LoyaltyCardClubSifraBenefitPopust(0, string.Empty, 0);
                aPercentageDiscount = 0;
            }

            // There is nothing to do when both balances are zero or when no part of the eligible
            // total can be redeemed.
            if (cardBalance + userBalance == 0 || maximumRedemptionAllowed == 0)
            {
                return;
            }



            // The bonus is computed only on the first call for a receipt, and only with a positive
            // bonus balance, percentage and eligible total. Example: 250.00 eligible at 4 percent
            // gives 10.00, cut to 6.00 if discountAmount is 6.00.
            if (DraftLoyaltyPaymentOnReceiptModify == null && paymentRedemptionCounterFlag == false && userBalance > 0 && aPercentageDiscount > 0 && totalNonProtectedReceiptPriceAmount > 0)
            {


                REDEMPTION_AMOUNT_BONUS = Math.Round((totalNonProtectedReceiptPriceAmount * (aPercentageDiscount / 100)), RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                if (REDEMPTION_AMOUNT_BONUS > userBalance)
                {
                    REDEMPTION_AMOUNT_BONUS = userBalance;
                }
                paymentCounterflag = true;

            }



            if (REDEMPTION_AMOUNT_BONUS > 0)
            {
                // The allocation results land on the items; the returned remainder is not used
                // here.
                SuperCardRedemption.PlacanjeBodovimaValidator(draft, REDEMPTION_AMOUNT_BONUS, totalNonProtectedReceiptPriceAmount, redemptionBorderBottomLineIndex, RedemptionType.RedemptionBonus);

                foreach (DraftItem ri in draft.Items)
                {
                    if (ri.ForcedDiscountApplied || ri.ProtectedPrice)
                    {
                        continue;
                    }
                    // Items that received an allocation record their prices, totals and discount
                    // ids from before the redemption, and get a bonus DiscountValues entry.
                    if (ri.RedemptionValuesTester != null)
                    {
                        IRedemptionValuesBeforeDiscount redemptionValuesBeforeDiscount = new RedemptionValuesBeforeDiscount(ri.Fiscal.Price, Math.Round((ri.Fiscal.Price * ri.Count), RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero), ri.Off, ri.OriginOff, ri.DiscountId, ri.Fiscal.OriginalPrice, Math.Round(ri.Fiscal.OriginalPrice * ri.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero));
                        ri.RedemptionValuesTester.RedemptionValuesBeforeDiscount = redemptionValuesBeforeDiscount;
                        ri.Fiscal.RedemptionValuesBeforeDiscount = ri.RedemptionValuesTester.RedemptionValuesBeforeDiscount;
                        ri.Fiscal.DiscountBonusRedemptionRoundDifference = ri.DiscountRedemptionRoundDifference;


                        ri.RedemptionValuesAdd(new DiscountValues(ri.Fiscal.Price, ri.RedemptionValuesTester.RedemptionPriceTester, RedemptionType.RedemptionBonus));



                    }
                    // Items without an allocation are passed their own fiscal price, rounded to
                    // the configured decimals.
                    decimal discount = applicator.Apply(ri, (int)DiscountType.SuperCardBonusRedemption, loyaltyCardClub.Id, Math.Round(ri.RedemptionValuesTester != null ? ri.RedemptionValuesTester.RedemptionPriceTester : ri.Fiscal.Price, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero), false);
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Bonus cash back is {0} after calculation.(SuperCardBonusCashBack)", discount);
                    }
                }



            }


            bool scoBonusCashBackException = false;
            // This payment step also runs only once per receipt; later calls reuse the stored
            // REDEMPTION_AMOUNT and REDEMPTION_AMOUNT_BONUS.
            if (DraftLoyaltyPaymentOnReceiptModify == null && paymentRedemptionCounterFlag == false)
            {

                if (paymentCounterflag)
                {
                    // The bonus has already lowered item prices, so the eligible total and the
                    // maximum are taken again from the discounted draft.
                    totalNonProtectedReceiptPriceAmount = SuperCardRedemption.GetTotalNonProtectedPriceReceipt(draft);
                    maximumRedemptionAllowed = SuperCardRedemption.GetPlacanjeBodovimaMaximumAllowedDrafts(draft, totalNonProtectedReceiptPriceAmount, redemptionBorderBottomLineIndex, RedemptionType.RedemptionCashBack);
                }
                else
                {
                    // No bonus was computed in this call, so none is carried into the payment.
                    REDEMPTION_AMOUNT_BONUS = 0;
                }


                if (maximumRedemptionAllowed > 0)
                {
                    OnLogger.OnDebugLog(string.Format("SuperCardRedemptionReceiptModifier.ModifyDraft maximumRedemptionAllowed value: {0}", maximumRedemptionAllowed));
                    if (this.loyaltyCardValidator != null && this.loyaltyCardValidator.LoyaltyCardInfoResponse != null)
                    {
                        // The offer is capped by the card's points amount: a maximum of 30.00 with
                        // 20.00 on the card allows 20.00.
                        this.loyaltyCardValidator.LoyaltyCardInfoResponse.MaximumRedemptionAllowed = maximumRedemptionAllowed > cardBalance ? cardBalance : maximumRedemptionAllowed;
                        OnLogger.OnDebugLog(string.Format("SuperCardRedemptionReceiptModifier.ModifyDraft setting property MaximumRedemptionAllowed: {0}, Checking parameter ScoRedemptionAllowed : {1}",
                            this.loyaltyCardValidator.LoyaltyCardInfoResponse.MaximumRedemptionAllowed, this.loyaltyCardValidator.LoyaltyCardInfoResponse.ScoRedemptionAllowed));
                    }

                    // Builds the dialog text: the bonus percentage, the bonus amount, and the
                    // total after the bonus plus the draft's accumulated round differences.
                    string superCardOfferString = string.Format("Umanjenje računa za {0}%  [={1}]\nIznos sa popustom:  {2}", aPercentageDiscount.ToString("N2", Digits.LocalFull), REDEMPTION_AMOUNT_BONUS.ToString("N2", Digits.LocalFull), (draft.Items.Total - REDEMPTION_AMOUNT_BONUS + draft.DiscountRedemptionRoundDifferenceTotal).ToString("N2", Digits.LocalFull));


                    ISuperCardPayment superCardPayment =
                        SuperCardPaymentFactory.Create(this.host, totalNonProtectedReceiptPriceAmount, this.loyaltyCardValidator.LoyaltyCardInfoResponse, this.loyaltyCardValidator,
                        maximumRedemptionAllowed > cardBalance ? cardBalance : maximumRedemptionAllowed, draft, redemptionBorderBottomLineIndex, REDEMPTION_AMOUNT_BONUS, superCardOfferString);

                    OnLogger.OnDebugLog(string.Format("ISuperCardPayment instance generated, draft.DiscountRedemptionRoundDifferenceTotal: {0}", draft.DiscountRedemptionRoundDifferenceTotal));

                    // The dialog result is used only to detect an abort in SCO mode below.
                    var onPaymentsResult = superCardPayment.OnShows();
                    OnLogger.OnDebugLog(string.Format("OnShows() has been invoked, Evaluating draft.DiscountRedemptionRoundDifferenceTotal: {0}", draft.DiscountRedemptionRoundDifferenceTotal));

                    // Copied after OnShows so the response carries the draft's value as it stands
                    // after the dialog.
                    this.loyaltyCardValidator.LoyaltyCardInfoResponse.DraftDiscountRedemptionRoundDifferenceTotal = draft.DiscountRedemptionRoundDifferenceTotal;

                    DraftLoyaltyPaymentOnReceiptModify = superCardPayment.DraftLoyaltyPayment;
                    try
                    {
                        // A null payment throws here and gives a cash-back of 0.
                        REDEMPTION_AMOUNT = DraftLoyaltyPaymentOnReceiptModify.AmountPaymentRedeemed;
                    }
                    catch
                    {
                        REDEMPTION_AMOUNT = 0;
                    }

                    // Without a recorded payment the bonus is dropped as well, so no bonus
                    // analytics entry is added below.
                    if (DraftLoyaltyPaymentOnReceiptModify == null)
                    {
                        REDEMPTION_AMOUNT_BONUS = 0;
                    }
                    this.loyaltyCardValidator.LoyaltyCardInfoResponse.BonusRedemptionValue = draft.Items.Total - REDEMPTION_AMOUNT_BONUS;
                    try
                    {
                        // In SCO mode, an aborted dialog with no payment is remembered here and
                        // raised as ScoBenefitPaymentException only at the end of ModifyDraft.
                        scoBonusCashBackException = Albeno.Pos.SCO.Configuration.JE_SCO && onPaymentsResult == DialogResult.Abort && DraftLoyaltyPaymentOnReceiptModify == null;
                        OnLogger.OnDebugLog(string.Format("SuperCardRedemptionReceiptModifier.ModifyDraft evaluate scoBonusCashBackException: {0}, onPaymentsResult: {1}, DraftLoyaltyPaymentOnReceiptModify is null: {2}, SCO mode: {3}", scoBonusCashBackException, onPaymentsResult, DraftLoyaltyPaymentOnReceiptModify == null, Albeno.Pos.SCO.Configuration.JE_SCO));
                    }
                    catch (Exception ex)
                    {
                        OnLogger.OnDebugLog(string.Format("SuperCardRedemptionReceiptModifier.ModifyDraft evaluate scoBonusCashBackException exception. scoBonusCashBackException = false"), ex);
                        scoBonusCashBackException = false;
                    }


                }

                // Marks the payment step as done even when the maximum was zero and no dialog was
                // shown.
                paymentRedemptionCounterFlag = true;



            }

            if (REDEMPTION_AMOUNT > 0)
            {
                // A second allocation, run on prices already lowered by the bonus pass wherever
                // testers remain on items.
                SuperCardRedemption.PlacanjeBodovimaValidator(draft, REDEMPTION_AMOUNT, totalNonProtectedReceiptPriceAmount, redemptionBorderBottomLineIndex, RedemptionType.RedemptionCashBack);
                foreach (DraftItem ri in draft.Items)
                {
                    if (ri.ForcedDiscountApplied || ri.ProtectedPrice)
                    {
                        continue;
                    }
                    if (ri.RedemptionValuesTester != null)
                    {
                        IRedemptionValuesBeforeDiscount redemptionValuesBeforeDiscount = new RedemptionValuesBeforeDiscount(ri.Fiscal.Price, Math.Round((ri.Fiscal.Price * ri.Count), RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero), ri.Off, ri.OriginOff, ri.DiscountId, ri.Fiscal.OriginalPrice, Math.Round(ri.Fiscal.OriginalPrice * ri.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero));
                        ri.RedemptionValuesTester.RedemptionValuesBeforeDiscount = redemptionValuesBeforeDiscount;
                        ri.Fiscal.RedemptionValuesBeforeDiscount = ri.RedemptionValuesTester.RedemptionValuesBeforeDiscount;
                        ri.Fiscal.DiscountRedemptionRoundDifference = ri.DiscountRedemptionRoundDifference;


                        ri.RedemptionValuesAdd(new DiscountValues(ri.Fiscal.Price, ri.RedemptionValuesTester.RedemptionPriceTester, RedemptionType.RedemptionCashBack));



                    }
                    // Cash-back entries use discount id 0 instead of the club id.
                    decimal discount = applicator.Apply(ri, (int)DiscountType.SuperCardRedemption, 0, Math.Round(ri.RedemptionValuesTester != null ? ri.RedemptionValuesTester.RedemptionPriceTester : ri.Fiscal.Price, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero), false);
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Redemption is {0} after calculation.(SuperCardRedemption)", discount);
                    }
                }

            }


            // This is null when no payment was recorded, which clears any earlier payment on the
            // draft.
            draft.DraftLoyaltyPayment = DraftLoyaltyPaymentOnReceiptModify;

            decimal amountPaymentSummary = REDEMPTION_AMOUNT + REDEMPTION_AMOUNT_BONUS;


            if (amountPaymentSummary > 0)
            {
                decimal itemsTotalCorection = draft.Items.Total;
                decimal itemsTotal = itemsTotalCorection - amountPaymentSummary;
                // The items total minus both redeemed amounts, plus the accumulated round
                // differences: 100.00 with 5.00 cash-back, 3.00 bonus and 0.00 difference gives
                // 92.00.
                draft.Items.Total = itemsTotal + draft.DiscountRedemptionRoundDifferenceTotal;
                // With four configured decimals, the total is instead rebuilt from the
                // redemption-adjusted item prices and rounded to two decimals.
                if (RoundDecimalsConfiguration.NumberOfDecimals == 4)
                {
                    decimal redemptionDiffrenceSummThirdFourthDecimalPosition = 0.0000M;
                    foreach (DraftItem ri in draft.Items)
                    {
                        redemptionDiffrenceSummThirdFourthDecimalPosition += ri.Fiscal.Price * ri.Count;
                    }
                    draft.Items.Total = Math.Round(redemptionDiffrenceSummThirdFourthDecimalPosition, 2, MidpointRounding.AwayFromZero);
                }



                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Total is changed {0} after super card payment.(SuperCardRedemption) to new value: {1}. Paid by redemption: {2}", itemsTotalCorection, amountPaymentSummary, itemsTotal);
                }
            }
            // Each redeemed amount gets its own analytics entry.
            if (REDEMPTION_AMOUNT > 0)
            {
                draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.SuperCardRedemption, REDEMPTION_AMOUNT, true));
            }
            if (REDEMPTION_AMOUNT_BONUS > 0)
            {
                draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.SuperCardBonusRedemption, REDEMPTION_AMOUNT_BONUS, true));
            }

            // Thrown last, so the draft already holds the bonus, the payment and the new totals
            // when the caller handles it.
            if (scoBonusCashBackException)
            {
                OnLogger.OnDebugLog(string.Format("SuperCardRedemptionReceiptModifier.ModifyDraft ScoBenefitPaymentException has been throw. SERVIS ZA BODOVE NIJE DOSTUPAN, STORNIRAJTE TRANSAKCIJU!!!"));
                throw new ScoBenefitPaymentException("SERVIS ZA BODOVE NIJE DOSTUPAN, STORNIRAJTE TRANSAKCIJU!!!");
            }


        }




        #endregion

        #region IModifierActivator

        /// <summary>
        /// Only sets the active flag; the validator this class uses comes from
        /// CheckLoyaltyCardActive.
        /// </summary>
        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            active = true;
        }

        /// <summary>
        /// Must be called before ModifyReceipt, which returns early without a validator and needs
        /// the owner to arm redemption.
        /// </summary>
        public void CheckLoyaltyCardActive(ILoyaltyCardValidator loyaltyCardValidator, IWin32Window owner)
        {
            this.owner = owner;
            this.loyaltyCardValidator = loyaltyCardValidator;
        }



        /// <summary>
        /// Resets everything, including the validator, so ModifyReceipt does nothing until
        /// CheckLoyaltyCardActive is called again.
        /// </summary>
        public void Deactivate()
        {
            active = false;
            superCardRedemption = false;
            REDEMPTION_AMOUNT = 0;
            REDEMPTION_AMOUNT_BONUS = 0;
            DraftLoyaltyPaymentOnReceiptModify = null;
            paymentRedemptionCounterFlag = false;
            this.loyaltyCardValidator = null;
        }



        public bool IsActive
        {
            get { return active; }
        }

        #endregion




    }
}

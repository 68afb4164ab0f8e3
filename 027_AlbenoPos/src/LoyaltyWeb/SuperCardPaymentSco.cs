/*
 * Carries out a loyalty-card redemption without a form and exposes the result through
 * DraftLoyaltyPayment. OnShows picks the path from the rounded allowed total. Above 0, the amount
 * is validated against the draft by SuperCardRedemption and then reserved; otherwise only the
 * bonus amount is reserved, with 0 points. Both paths end in ReservingPayment, which calls the
 * validator's Payment and stores a new DraftLoyaltyPayment on a valid response. An error yields
 * DialogResult.Abort, success yields OK, and nothing to redeem yields Cancel.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.Formats;
using Albeno.Pos.SCO;

namespace Albeno.Pos.LoyaltyWeb
{
    class SuperCardPaymentSco : ISuperCardPayment
    {
        private readonly decimal total;
        readonly ILoyaltyCardValidator loyaltyCardValidator;
        readonly decimal totalRedemptionAllowed;
        readonly Draft draft;
        readonly RedemptionBorderBottom redemptionBorderBottom;
        readonly decimal redeemBonusAmount;
        private DraftLoyaltyPayment draftLoyaltyPayment;
        /// <summary>
        /// Stays LogOnPosNone until the constructor swaps in the logger from
        /// LogOnPosFactory.CreateMLP; that call is the only use of host.
        /// </summary>
        private ILogOnPos logOnPos = new LogOnPosNone();


        internal SuperCardPaymentSco(Host host, decimal total, ILoyaltyCardValidator loyaltyCardValidator, decimal totalRedemptionAllowed, Draft draft, RedemptionBorderBottom redemptionBorderBottom, decimal redeemBonusAmount)
        {
            this.total = total;
            this.loyaltyCardValidator = loyaltyCardValidator;
            this.draft = draft;
            this.redemptionBorderBottom = redemptionBorderBottom;
            this.redeemBonusAmount = redeemBonusAmount;
            // The rounding happens before OnShows compares the value with 0. For example, 0.004
            // becomes 0.00 and takes the bonus-only path, while 0.005 becomes 0.01 and goes
            // through point redemption.
            this.totalRedemptionAllowed = Decimal.Round(totalRedemptionAllowed, 2, MidpointRounding.AwayFromZero);
            this.logOnPos = new LogOnPosFactory().CreateMLP(host);
        }

        private DialogResult OnRedemption()
        {
            OnLogger.OnDebugLog(String.Format("Entering method OnRedemption having totalRedemptionAllowed value: {0}", totalRedemptionAllowed));
            Errors error = SalePika();
            if (error != null)
            {
                OnLogger.OnDebugLog(String.Format("OnRedemption method resulting with error: {0}, DialogResult: {1}", error.Message, DialogResult.Abort));
                return DialogResult.Abort;
            }
            else
            {
                OnLogger.OnDebugLog(String.Format("OnRedemption method resulting OK. DialogResult: {0}", DialogResult.OK));
                return DialogResult.OK;
            }
        }

        private DialogResult OnRedeemAmount()
        {
            OnLogger.OnDebugLog(String.Format("Entering method OnRedeemAmount having redeemBonusAmount value: {0}", redeemBonusAmount));
            // With no bonus amount, Cancel is returned without calling Payment. Otherwise
            // ReservingPayment(0) requests 0 points and passes redeemBonusAmount through.
            if (redeemBonusAmount > 0)
            {
                Errors error = ReservingPayment(0);
                if (error != null)
                {
                    OnLogger.OnDebugLog(String.Format("OnRedeemAmount method (ReservingPayment) resulting with error: {0}, DialogResult: {1}", error.Message, DialogResult.Abort));
                    return DialogResult.Abort;
                }
                else
                {
                    OnLogger.OnDebugLog(String.Format("OnRedeemAmount method resulting OK."));
                    return DialogResult.OK;
                }
            }
            else
            {
                OnLogger.OnDebugLog(String.Format("Leaving method OnRedeemAmount returning DialogResult: {0}", DialogResult.Cancel));
                return DialogResult.Cancel;
            }
        }

        public DialogResult OnShows()
        {
            OnLogger.OnDebugLog(String.Format("Entering SuperCardPaymentSco OnShows method"));
            switch (this.totalRedemptionAllowed > 0)
            {
                case true:
                    return OnRedemption();
                default:
                    return OnRedeemAmount();
            }
        }

        public DraftLoyaltyPayment DraftLoyaltyPayment
        {
            get { return draftLoyaltyPayment; }
        }

        private Errors SalePika()
        {
            decimal redemAmount = this.totalRedemptionAllowed;
            string textError = "======= PLAĆANJE BODOVIMA - VELSAREN =======\n\n";

            if (redemAmount == 0)
            {
                textError += "NISTE UNELI IZNOS ZA PLAĆANJE";
                return new Errors(textError);
            }
            else
            {
                try
                {                    
                    // The sale total is rounded the same way before the validator sees it; a
                    // non-zero result from the validator rejects the amount.
                    decimal amount = decimal.Round(total, 2, MidpointRounding.AwayFromZero);
                    decimal validateNewbie = SuperCardRedemption.PlacanjeBodovimaValidator(draft, redemAmount, amount, redemptionBorderBottom, RedemptionType.RedemptionCashBack);
                    // Runs before the result is checked, so it runs on both the accepted and the
                    // rejected path; it is skipped only if the validator throws.
                    SuperCardRedemption.AnullDrafterRedemptionObjects(draft);
                    if (validateNewbie != 0)
                    {
                        textError += String.Format("IZNOS KOJI STE UNELI NIJE MOGUĆE ISKORISTITI: {0}\nPREDLOG IZNOSA: {1}", redemAmount.ToString("0.00", Digits.Local), totalRedemptionAllowed.ToString("0.00", Digits.Local));
                        return new Errors(textError);
                    }

                    return ReservingPayment(redemAmount);
                }
                catch (Exception ex)
                {
                    // Any exception from validation or reservation comes back as an Errors
                    // carrying its message, so OnRedemption returns Abort instead of the exception
                    // escaping OnShows.
                    return new Errors(ex.Message);
                }

            }
        }

        private Errors ReservingPayment(decimal amountRedeem)
        {
            // If the validator or its response is null, or Payment returns null, control falls
            // through to return null, which callers treat as success; DraftLoyaltyPayment then
            // stays unset.
            if (loyaltyCardValidator != null && loyaltyCardValidator.LoyaltyCardInfoResponse != null)
            {
                // Start and stop entries use codes 35 and 36, and a stop entry is written for both
                // valid and error responses.
                logOnPos.ActionLog("[START VELSAREN PLACANJE]", 35, ILogOnPosType.MLP_LOYALTY_SERVICE_PAYMENT_START);
                var superCardRedemption = loyaltyCardValidator.Payment(amountRedeem, loyaltyCardValidator.CardNumber, redeemBonusAmount);
                if (superCardRedemption != null)
                {
                    if (superCardRedemption.ERROR.IsValid)
                    {
                        logOnPos.ActionLog("[STOP VELSAREN PLACANJE]", 36, ILogOnPosType.MLP_LOYALTY_SERVICE_PAYMENT_STOP);
                        // Combines the service's redeemed amounts, request code, transaction id,
                        // validity and balance with the requested amount and with totals taken
                        // from this instance and the draft.
                        draftLoyaltyPayment = new DraftLoyaltyPayment(superCardRedemption.AmountPaymentRedeemed, amountRedeem, superCardRedemption.PaymentRequestCode,
                            superCardRedemption.IdTransaction, superCardRedemption.ValidToDate, superCardRedemption.Balance, 
                            new LoyaltySuperCardPaymentInfo(this.totalRedemptionAllowed, this.draft.Items.Total, amountRedeem, this.draft.DiscountRedemptionRoundDifferenceTotal), superCardRedemption.AmountBonusPaymentRedeemed);
                    }
                    else
                    {
                        logOnPos.ActionLog("[STOP VELSAREN PLACANJE - ERROR] ===> " + superCardRedemption.ERROR.Message, 36, ILogOnPosType.MLP_LOYALTY_SERVICE_PAYMENT_STOP);
                        return new Errors(superCardRedemption.ERROR.Message);
                    }
                }
            }
            return null;
        }
    }
}

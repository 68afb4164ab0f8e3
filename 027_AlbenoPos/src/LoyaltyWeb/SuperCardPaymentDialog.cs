/*
 * Runs the form-based loyalty-card redemption for a sale and returns its outcome through the
 * ISuperCardPayment contract. The constructor only stores its nine arguments. OnShows builds a
 * SuperCardPayment form from them, shows it modally, copies the form's DraftLoyaltyPayment once it
 * closes, and returns the form's DialogResult. DraftLoyaltyPayment is therefore null until OnShows
 * has run, and stays null afterwards if the form produced none, as the debug line records.
 */
using System;
using Albeno.Pos.Hosts;
using System.Windows.Forms;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;

namespace Albeno.Pos.LoyaltyWeb
{
    class SuperCardPaymentDialog : ISuperCardPayment
    {
        private readonly Host host;
        private readonly decimal total;
        readonly ILoyaltyCardInfoResponse loyaltyInfoResponce;
        readonly ILoyaltyCardValidator loyaltyCardValidator;
        readonly decimal totalRedemptionAllowed;
        readonly Draft draft;
        readonly RedemptionBorderBottom redemptionBorderBottom;
        readonly decimal redeemBonusAmount;
        readonly string bonusRedemptionText;
        private DraftLoyaltyPayment draftLoyaltyPayment;


        internal SuperCardPaymentDialog(Host host, decimal total, ILoyaltyCardInfoResponse loyaltyInfoResponce, ILoyaltyCardValidator loyaltyCardValidator, decimal totalRedemptionAllowed, Draft draft, RedemptionBorderBottom redemptionBorderBottom, decimal redeemBonusAmount, string bonusRedemptionText)
        {
            this.host = host;
            this.total = total;
            this.loyaltyInfoResponce = loyaltyInfoResponce;
            this.loyaltyCardValidator = loyaltyCardValidator;
            this.totalRedemptionAllowed = totalRedemptionAllowed;
            this.draft = draft;
            this.redemptionBorderBottom = redemptionBorderBottom;
            this.redeemBonusAmount = redeemBonusAmount;
            this.bonusRedemptionText = bonusRedemptionText;
        }

        public DialogResult OnShows()
        {
            var superCardPayment = new SuperCardPayment(host, total, loyaltyInfoResponce, loyaltyCardValidator, totalRedemptionAllowed, draft, redemptionBorderBottom, redeemBonusAmount, bonusRedemptionText);
            superCardPayment.ShowDialog();
            // Read only after ShowDialog returns, so it holds what the form ended with; every call
            // of OnShows builds a new form and replaces the previous value.
            this.draftLoyaltyPayment = superCardPayment.DraftLoyaltyPayment;
            OnLogger.OnDebugLog(String.Format("SuperCardPaymentDialog OnShows method returned DialogResult: {0}, draftLoyaltyPayment is null: {1}",
                    superCardPayment.DialogResult, draftLoyaltyPayment == null));


            return superCardPayment.DialogResult;
        }

        public DraftLoyaltyPayment DraftLoyaltyPayment
        {
            get { return draftLoyaltyPayment; }
        }
    }
}

/*
 * Applies a loyalty card's turnover-based discount to a draft bill. CheckLoyaltyCardActive stores
 * the card validator and window owner. ModifyDraft then reads the card response held by that
 * validator and passes its percentage to an InternalCardDiscountManager. It writes the resulting
 * totals back onto that same response object, so later readers of the validator see them. Activate
 * only raises the active flag, the receipt-level and plain Modify/Reverse methods do nothing, and
 * Deactivate clears the stored validator, so ModifyDraft is inert until CheckLoyaltyCardActive
 * runs again.
 */
using System.Windows.Forms;
using Albeno;
using Albeno.Pos;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;

//Primenjuje loyalty karticu na račun izdatu od strane ProfitAplikacije
namespace Albeno.Pos
{
    internal class GarraNorRedemptionReceiptModifier : IReceiptModifier, IModifierActivator, IModifierLoyaltyCard
    {
        private readonly ILoyaltySeriesComparator loyaltyComparator; 
        private readonly IManualBillDiscountPerformer manualBillDiscountPerformer;
        private readonly NonFiscalReceiptConfiguration configuration;
        private bool active = false;
        private readonly Host host;
        /// <summary>
        /// Set by CheckLoyaltyCardActive and cleared by Deactivate; while null, ModifyDraft returns
        /// without touching the draft.
        /// </summary>
        private ILoyaltyCardValidator loyaltyCardValidator;
        private IWin32Window owner;
        private DraftLoyaltyPayment DraftLoyaltyPaymentOnReceiptModify;


        public GarraNorRedemptionReceiptModifier(Host host)
        {
            this.host = host;
            DraftLoyaltyPaymentOnReceiptModify = null;
        }

        public DiscountType Discount
        {
            get { return DiscountType.Null; }
        }

        public void Modify()
        {
        }

        public void Reverse()
        {
        }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        {
        }

        public void ReverseReceipt(Receipt receipt)
        {
        }


        /// <summary>
        /// Returns early, in this order, when there is no validator, no card response, no
        /// turnover-discount object, or a discount of 0. Only when all four checks pass is the
        /// draft changed.
        /// </summary>
        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            OnLogger.OnDebugLog("GarraNorRedemptionReceiptModifier entering ModifyDraft");

            if (loyaltyCardValidator == null)
            {
                OnLogger.OnDebugLog("GarraNorRedemptionReceiptModifier loyaltyCardValidator equals null. return");
                return;
            }

            if (loyaltyCardValidator.LoyaltyCardInfoResponse == null)
            {
                OnLogger.OnDebugLog("GarraNorRedemptionReceiptModifier loyaltyCardValidator.LoyaltyCardInfoResponse equals null. return");
                return;
            }

            if (loyaltyCardValidator.LoyaltyCardInfoResponse.LoyaltyCardTurnoverDiscounts == null)
            {
                OnLogger.OnDebugLog("GarraNorRedemptionReceiptModifier loyaltyCardValidator.LoyaltyCardInfoResponse.LoyaltyCardTurnoverDiscounts equals null. return");
                return;
            }

            if (loyaltyCardValidator.LoyaltyCardInfoResponse.LoyaltyCardTurnoverDiscounts.Off == 0)
            {
                OnLogger.OnDebugLog("GarraNorRedemptionReceiptModifier loyaltyCardValidator.LoyaltyCardInfoResponse.LoyaltyCardTurnoverDiscounts.Off == 0. return");
                return;
            }

            InternalCardDiscountManager cardDiscountManager = new InternalCardDiscountManager();
            OnLogger.OnDebugLog(string.Format("Generating InternalCardDiscountManager, applying additional loyalty card discount based on turnover"));
            // The percentage comes from Off, the boolean argument is true only when DiscountType
            // equals 1, and the card key Fk_Kartica is passed through unchanged.
            cardDiscountManager.Apply(draft, loyaltyCardValidator.LoyaltyCardInfoResponse.LoyaltyCardTurnoverDiscounts.Off, loyaltyCardValidator.LoyaltyCardInfoResponse.LoyaltyCardTurnoverDiscounts.DiscountType == 1, loyaltyCardValidator.LoyaltyCardInfoResponse.Fk_Kartica);
            loyaltyCardValidator.LoyaltyCardInfoResponse.LoyaltyCardTurnoverDiscounts.TotalBefore = cardDiscountManager.TotalBefore;
            // TotalAfter is the manager's TotalBefore minus AppliedTotal; for example, 1000.00
            // before with 100.00 applied stores 900.00.
            loyaltyCardValidator.LoyaltyCardInfoResponse.LoyaltyCardTurnoverDiscounts.TotalAfter = cardDiscountManager.TotalBefore - cardDiscountManager.AppliedTotal;
        }
        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            active = true;
            
        }
        
        public void CheckLoyaltyCardActive(ILoyaltyCardValidator loyaltyCardValidator, IWin32Window owner)
        {
            this.owner = owner;
            this.loyaltyCardValidator = loyaltyCardValidator;
        }

        /// <summary>
        /// Resets all three pieces of per-card state together, so a following ModifyDraft hits the
        /// null-validator guard and leaves the draft alone.
        /// </summary>
        public void Deactivate()
        {
            active = false;
            DraftLoyaltyPaymentOnReceiptModify = null;
            loyaltyCardValidator = null;
        }

        public bool IsActive
        {
            get { return active; }
        }
    }
}

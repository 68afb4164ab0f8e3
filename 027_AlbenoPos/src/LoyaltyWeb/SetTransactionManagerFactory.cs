/*
 * Chooses how a loyalty card number is sent to the online service for a draft. Sectors with
 * SuperCard loyalty get a manager that forwards the card through the card validator; every other
 * sector gets one that does nothing.
 */
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.LoyaltyWeb
{
    class SetTransactionManagerFactory
    {
        /// <summary>
        /// This is an instance method, so callers need a factory object. The fiscal device, host
        /// and validator are passed through unchanged.
        /// </summary>
        internal ISetTransactionManager CreatorManager(IFiscal fiscal, Host host,ILoyaltyCardValidator cardValidator)
        {
            if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard)
                return new SetTransactionManagerSuperCard(fiscal,host,cardValidator);

            return new SetTransactionManagerNone();
        }
    }

    class SetTransactionManagerSuperCard : ISetTransactionManager
    {
        private IFiscal fiscal;
        private Host host;
        private ILoyaltySuperCardRedeemOffer loyaltySuperCardRedeemOffer;
        private ILoyaltyCardValidator cardValidator;

        internal SetTransactionManagerSuperCard(IFiscal fiscal, Host host, ILoyaltyCardValidator cardValidator)
        {
            this.fiscal = fiscal;
            this.host = host;
            this.cardValidator = cardValidator;
        }

        public void OnSetTransactionCardOnline(Draft draft, string loyalty, Albeno.Pos.UI.Forms.Base owner)
        {            
            if(!string.IsNullOrEmpty(loyalty))
            {
                // The redeem offer is built on first use, and the same offer object serves every
                // later call on this manager.
                if (this.loyaltySuperCardRedeemOffer == null)
                    this.loyaltySuperCardRedeemOffer = LoyaltyRedeemOfferFactory.Create(host.User.Point.Sector.LoyaltyCard, owner, host, this.cardValidator);

                // The owner form is disabled while the transaction is set and the info message is
                // shown, then enabled again. A null or empty card number skips all of this.
                owner.Enabled = false;
                this.cardValidator.SetTransaction(draft, string.Empty, loyalty, 0, this.loyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse, draft.Items.Total,0);
                this.cardValidator.DisplayInfoMessage(owner);
                owner.Enabled = true;
            }            
        }
    }

    class SetTransactionManagerNone : ISetTransactionManager
    {
        public void OnSetTransactionCardOnline(Draft draft, string loyalty, Albeno.Pos.UI.Forms.Base owner)
        {

        }
    }
}

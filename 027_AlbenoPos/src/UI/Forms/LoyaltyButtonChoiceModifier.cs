/*
 * Decides which loyalty options a point of sale offers and lets the cashier pick one. The Host
 * constructor reads the point's UseLoyalty flag, sector card type and ProfitApp payment method. It
 * then adds one card entry from AddLoyalty, plus ProfitApp and LIFE START entries for each host
 * configuration marked Validated. Manage filters that fixed list on each call and opens
 * LoyaltyButtonChoice only when more than one option remains. ButtonVisible and ButtonPtr describe
 * the button that starts this flow.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Albeno.Pos.Hosts;


namespace Albeno.Pos.UI.Forms
{
    internal class LoyaltyButtonChoiceModifier : ILoyaltyButtonChoiceModifier
    {
        private Dictionary<LoyaltyButtonChoiceType, string> listOfChoise;
        private bool profitAppValidated;
        private bool startLifeValidated;
        private bool useLoyalty;
        private PaymentMethod profitAppPaymentMethod;
        private LoyaltyCardType loyaltyCardType;

        /// <summary>
        /// Default value that ButtonPtr returns whenever neither branch in GetButonPtr applies.
        /// </summary>
        private int ptrButton = 421;

        internal LoyaltyButtonChoiceModifier(Host host)
        {
            this.useLoyalty = host.User.Point.UseLoyalty;
            this.profitAppPaymentMethod = host.User.Point.Sector.ProfitApp;
            this.loyaltyCardType = host.User.Point.Sector.LoyaltyCard;
            this.listOfChoise = new Dictionary<LoyaltyButtonChoiceType, string>();

            string loyaltyMessage = this.AddLoyalty();
            if (!string.IsNullOrEmpty(loyaltyMessage))
            {
                this.listOfChoise.Add(LoyaltyButtonChoiceType.Loyalty, loyaltyMessage);
            }

            this.profitAppValidated = host.ConfigurationCollection.GetHostConfiguration(ProfitApp.HostConfigurationType.ProfitApp).Validated;

            if (this.profitAppValidated)
            {
                this.listOfChoise.Add(LoyaltyButtonChoiceType.ProfitAppCashBack, "SAKUPLJANJE BODOVA - PROFITAPP");
                this.listOfChoise.Add(LoyaltyButtonChoiceType.ProfitAppPayment, "PLAĆANJE BODOVIMA - PROFITAPP");
            }



            this.startLifeValidated = host.ConfigurationCollection.GetHostConfiguration(ProfitApp.HostConfigurationType.LifeStart).Validated;

            if (this.startLifeValidated)
            {
                this.listOfChoise.Add(LoyaltyButtonChoiceType.LifeStart, "LIFE START");
            }
        }

        /// <summary>
        /// Offers just the loyalty card entry. Every flag stays false, so ButtonVisible is false
        /// and ButtonPtr returns ptrButton.
        /// </summary>
        internal LoyaltyButtonChoiceModifier() 
        {
            this.listOfChoise = new Dictionary<LoyaltyButtonChoiceType, string>();

            listOfChoise.Add(LoyaltyButtonChoiceType.Loyalty , "LOYALTY KARTICA");                         
        }

        /// <summary>
        /// Returns the label for the single card entry. An empty string means no entry, and the
        /// constructor then adds none.
        /// </summary>
        private string AddLoyalty()
        {
            // SuperCard and GarraNor are offered even when UseLoyalty is off. The internal card is
            // offered only when UseLoyalty is on.
            if ( this.loyaltyCardType == LoyaltyCardType.SuperCard )
            {
                return "VELSAREN";
            }

            if (this.loyaltyCardType == LoyaltyCardType.GarraNor)
            {
                return "LANTARIO KARTICA";
            }

            if (!this.useLoyalty)
            {
                return string.Empty;
            }

            return "INTERNA KARTICA";
        }

        public LoyaltyButtonChoiceType Manage( IWin32Window owner, bool hasTotal)
        {
            Dictionary<LoyaltyButtonChoiceType , string> localListOfChoise = new Dictionary<LoyaltyButtonChoiceType, string>();
            foreach ( KeyValuePair<LoyaltyButtonChoiceType , string> pair in this.listOfChoise )
            {
                // ProfitApp entries pass only when there is a total and the sector has a ProfitApp
                // payment method; every other entry always passes. Example: Loyalty plus both
                // ProfitApp entries with hasTotal false leaves only Loyalty, so Manage returns
                // Loyalty without a dialog.
                if ((hasTotal && this.profitAppPaymentMethod != null) || 
                    (pair.Key != LoyaltyButtonChoiceType.ProfitAppCashBack && pair.Key != LoyaltyButtonChoiceType.ProfitAppPayment))
                {
                    localListOfChoise.Add(pair.Key, pair.Value);
                }
            }


            // With no usable option it returns None without showing anything.
            if ( localListOfChoise.Count == 0 )
            {
                return LoyaltyButtonChoiceType.None;
            }


            if ( localListOfChoise.Count == 1 )
            {
                return localListOfChoise.ElementAt(0).Key;
            }

            LoyaltyButtonChoiceType result;
            // Result is read inside the block, after ShowDialog returns and before using disposes
            // the dialog.
            using ( LoyaltyButtonChoice choice = new LoyaltyButtonChoice( 929 , localListOfChoise ) )
            {
                choice.ShowDialog( owner );
                result = choice.Result;
            }


            return result;
        }
        public bool ButtonVisible => ( this.useLoyalty || this.profitAppValidated || this.startLifeValidated);
        public int ButtonPtr => this.GetButonPtr();
        /// <summary>
        /// A point without UseLoyalty takes its value from the first validated service, ProfitApp
        /// before LIFE START, so both validated gives 920. With UseLoyalty on, ptrButton is
        /// returned whatever the validations are.
        /// </summary>
        private int GetButonPtr()
        {
            if ( !this.useLoyalty )
            {
                if ( this.profitAppValidated )
                {
                    return 920;
                }
                if ( this.startLifeValidated )
                {
                    return 933;
                }
            }

            return ptrButton;
        }

    }
}

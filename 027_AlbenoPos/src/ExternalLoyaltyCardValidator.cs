/*
 * Loyalty card validator whose only real work is reading a card number from a dialog; every other
 * member returns a fixed value, such as true, false, null, an empty string or a new empty object,
 * without further processing.
 */
using Albeno.Pos;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using System;
using System.Windows.Forms;

namespace Albeno.Pos
{
    internal class ExternalLoyaltyCardValidator : ILoyaltyCardValidator
    {
        private readonly Master owner;
        private string cardNumber;

        public ExternalLoyaltyCardValidator(Master owner)
        {
            this.owner = owner;
        }

        public bool Identify()
        {
            CardDialog cardDialog = new CardDialog(Strings.List[559], Strings.List[426]);
            // Buffer points at the dialog only while it is shown, then back to the owner.
            owner.Buffer = cardDialog;
            cardDialog.ShowDialog(owner);
            owner.Buffer = owner;
            // Identify returns true even if the dialog is cancelled; CardNumber then keeps its
            // previous value, null if no number was ever entered, so callers should check
            // CardNumber.
            if (cardDialog.DialogResult == DialogResult.OK)
                cardNumber = cardDialog.DialogText;
            return true;
        }

        /// <summary>
        /// No payment is made; callers get null for any amounts and card number.
        /// </summary>
        public LoyaltySuperCardPayment Payment(decimal amountredemption, string cardno, decimal amountbonusredemption)
        {
            return null;
        }

        public bool CancelPayment(string paymentRequestCode)
        {
            return true;
        }

        public bool SetTransaction(Draft draft, LoyaltyCardRedeemOfferResponse ILoyaltySuperCardRedeemOffer, decimal total, decimal totalBeforeDiscounts)
        {
            return false;
        }

        public bool SetTransaction(Draft draft, string _transactioncode, string cardNumberExternal, int pointsLoyalty, LoyaltyCardRedeemOfferResponse ILoyaltySuperCardRedeemOffer, decimal total, decimal totalBeforeDiscounts)
        {
            return false;
        }

        public bool ReverseTransaction(string transactionCode)
        {
            return true;
        }

        public void DisplayInfoMessage(IWin32Window owner)
        {

        }

        public string MessageGUI
        {
            get { return string.Empty; }
        }

        public LoyaltyCardSetTransactionResponse LoyaltySetTransactionResponse
        {
            get { return null; }
        }

        public ILoyaltyCardInfoResponse LoyaltyCardInfoResponse
        {
            get { return null; }
        }

        public void DeactivateLoyaltyCardResponse()
        {
        }

        public string IdentifyReceiptRecover(IScanInputOnPromptSpecial parser)
        {
            return string.Empty;
        }

        public Boolean ActivateCard()
        {
            return true;
        }

        public string CardNumber
        {
            get { return cardNumber; }
        }


        public ILoyaltyCardDataRetrieve RetrieveData()
        {
            // Returns a fresh NullDataRetrieve on each call rather than card data.
            return new NullDataRetrieve();
        }


        public bool VirtualReceipt(Draft draft, Hosts.Host host, IVReceiptConfiguration vReceiptConfiguration, VReceiptHelper vReceiptHelper)
        {
            return true;
        }


        public LoyaltyDiscounts LoyaltyDiscounts
        {
            // A new empty LoyaltyDiscounts is built on every read, so changes made to one result
            // are not seen through the property later.
            get { return new LoyaltyDiscounts(); }
        }
    }
}

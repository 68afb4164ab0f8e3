/*
 * Contract for the loyalty card workflow. It covers identifying and activating a card, recording a
 * transaction against a draft, taking and cancelling a payment, reversing a transaction and
 * producing a virtual receipt. It also exposes the responses, a GUI message, the card number and
 * the discounts.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;

using Albeno.Pos.Configuration;
using Albeno.Pos.CardsServer;

using Albeno.Pos.Hosts;
using IxdaTia;
using Albeno.SeniorCardAPI;
using Albeno.Pos.UI;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos
{
    internal interface ILoyaltyCardValidator
    {
        Boolean Identify();
        String IdentifyReceiptRecover(IScanInputOnPromptSpecial parser);
        bool ActivateCard();
        /// <summary>
        /// Shorter SetTransaction overload; the other one also passes a transaction code, an
        /// external card number and loyalty points.
        /// </summary>
        Boolean SetTransaction(Draft draft, LoyaltyCardRedeemOfferResponse ILoyaltySuperCardRedeemOffer, Decimal total, Decimal totalBeforeDiscounts);
        /// <summary>
        /// Returns a LoyaltySuperCardPayment for the redemption and bonus redemption amounts;
        /// CancelPayment later refers to a payment by its request code string.
        /// </summary>
        LoyaltySuperCardPayment Payment(decimal amountredemption, String cardno, decimal amountbonusredemption);
        Boolean CancelPayment(String paymentRequestCode);
        Boolean SetTransaction(Draft draft, String _transactioncode, String cardNumberExternal, int pointsLoyalty, LoyaltyCardRedeemOfferResponse ILoyaltySuperCardRedeemOffer, Decimal total, Decimal totalBeforeDiscounts);
        Boolean ReverseTransaction(String transactionCode);
        void DisplayInfoMessage(IWin32Window owner);
        String MessageGUI { get; }
        LoyaltyCardSetTransactionResponse LoyaltySetTransactionResponse { get; }
        ILoyaltyCardInfoResponse LoyaltyCardInfoResponse { get; }
        void DeactivateLoyaltyCardResponse();
        Boolean VirtualReceipt(Draft draft, Host host, IVReceiptConfiguration vReceiptConfiguration, VReceiptHelper vReceiptHelper);
        ILoyaltyCardDataRetrieve RetrieveData();
        String CardNumber { get; }
        LoyaltyDiscounts LoyaltyDiscounts { get; }
    }
}

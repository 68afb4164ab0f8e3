/*
 * Loyalty card validator that identifies internal cards. It prompts for a number, checks it with a
 * Luhn check-digit test, and then asks the host whether the number is valid and not blocked. The
 * other interface members do no work and return fixed results, such as true, false, null, empty
 * strings or new empty objects.
 */
using System;
using System.Collections.Generic;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Validation;
using Albeno.Fiscal.Common;

namespace Albeno.Pos
{
    class LoyaltyLoyaltyCardValidator : ILoyaltyCardValidator
    {
        private readonly Master owner;
        private readonly Host host;
        /// <summary>
        /// Null until Identify succeeds, and reset to null at the start of each Identify call.
        /// </summary>
        private string cardNumber;

        private readonly IStringValidator controlValidator;
        private ILoyaltyCardConfiguration configuration;

        public LoyaltyLoyaltyCardValidator(Master owner, Host host, ILoyaltyCardConfiguration configuration)
        {
            this.owner = owner;
            this.host = host;
            this.configuration = configuration;
            // Initialize runs before controlValidator is assigned, so it must not use the
            // validator.
            Initialize();
            controlValidator = LuhnValidator.CreateInstance();                                                  
        }

        private void Initialize()
        {
            // Without a loyalty service path, the helper is not initialized and the constructor
            // goes on normally.
            if (String.IsNullOrEmpty(configuration.LoyaltyServicePath)) return;

            LoyaltyCardHelperUtil.LoyaltyCardHelper.InitializeInternalCardOnly(host.ConnectionString,
                configuration.TimeOutMillisec,
                (int)host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang, configuration.LoyaltyServicePath);
        }

        /// <summary>
        /// The blocked check runs after the validity check and overrides it: a blocked number shows
        /// a message and fails even if it is valid.
        /// </summary>
        private bool ValidateLoyaltyCardNumber(string number)
        {
            try
            {
                bool validated = host.CheckLoyaltyCardNumber(number);

                if (host.CheckBlockedLoyaltyCardNumber(number))
                {
                    UI.Forms.Message.Show(owner, UI.Strings.List[2], UI.Strings.List[421], UI.Strings.List[508]);
                    return false;
                }

                return validated;
            }
            catch (LoyaltyCardValidationException ex)
            {
                UI.Forms.Message.Show(owner, UI.Strings.List[2], UI.Strings.List[423], ex.Message);
            }

            return false;
        }

        public bool Identify()
        {
            cardNumber = null;

            CardDialog dialog = new CardDialog(UI.Strings.List[421], UI.Strings.List[426]);
            // owner.Buffer points at the dialog while it is shown and is set back to owner
            // afterwards.
            owner.Buffer = dialog;
            dialog.ShowDialog(owner);
            owner.Buffer = owner;

            // Cancelling the dialog fails silently, without a message or log entry.
            if (dialog.DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }

            if (Albeno.Pos.Logger.Log.IsInfoEnabled)
            {
                Albeno.Pos.Logger.Log.InfoFormat("Identifying loyalty card {0}", dialog.DialogText);
            }

            // The Luhn test runs before any host call, so a mistyped number is rejected without
            // contacting the host.
            if (!controlValidator.Validate(dialog.DialogText))
            {
                UI.Forms.Message.Show(owner, UI.Strings.List[2], UI.Strings.List[421], UI.Strings.List[519]);
                Albeno.Pos.Logger.Log.Debug("Control digit validation has failed.");
                return false;
            } 

            if ((dialog.DialogResult == System.Windows.Forms.DialogResult.OK) &&
                      ValidateLoyaltyCardNumber(dialog.DialogText))
            {
                // CardNumber is only set on full success; every failure path leaves it null.
                cardNumber = dialog.DialogText;
                if (Albeno.Pos.Logger.Log.IsDebugEnabled)
                {
                    Albeno.Pos.Logger.Log.DebugFormat("Loyalty card {0} has been identified successfully.", dialog.DialogText);
                }
                return true;
            }

            Albeno.Pos.Logger.Log.Debug("Loyalty card identification has failed.");
            return false;
        }

        public string IdentifyReceiptRecover(Albeno.Pos.UI.IScanInputOnPromptSpecial parser)
        {
            return String.Empty;
        }

        public bool ActivateCard()
        {
            return true;
        }

        public string CardNumber
        {
            get { return cardNumber; }
        }

        /// <summary>
        /// No payment support: Payment returns null, and the reversal and cancel calls return true
        /// without doing anything.
        /// </summary>
        public LoyaltySuperCardPayment Payment(decimal amountredemption, string cardno, decimal amountbonusredemption)
        {
            return null;
        }

        public bool CancelPayment(string paymentRequestCode)
        {
            return true;
        }

        /// <summary>
        /// Both SetTransaction overloads return false without recording anything.
        /// </summary>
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

        public void DisplayInfoMessage(System.Windows.Forms.IWin32Window owner)
        { }

        public string MessageGUI
        {
            get { return String.Empty; }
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

        public ILoyaltyCardDataRetrieve RetrieveData()
        {
            return new NullDataRetrieve();
        }

        public bool VirtualReceipt(Draft draft, Host host, IVReceiptConfiguration vReceiptConfiguration, VReceiptHelper vReceiptHelper)
        {
            return true;
        }

        public LoyaltyDiscounts LoyaltyDiscounts
        {
            get { return new LoyaltyDiscounts(); }
        }
    }
}

/*
 * Handles the point-of-sale return, split-return and invoice buttons. Both return handlers check
 * fiscal.FlagBacks, the sector's Back setting and a user right, then query the fiscal device
 * through a fresh Deposit, where a null result counts as success. Next they clear any active
 * loyalty card and Start Life card, build an IBacksGenerator, run it against this form and
 * recreate ClerkAnalytics. The invoice handler blanks the secondary display and, only when Ptr is
 * 1, checks the deposit (unless disabled) and the user's right before ImportOrExportInvoice.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Hosts;
    using Albeno.Pos.Devices;
    using Albeno.Commons;
    using System;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Printing;
    using System.Windows.Forms;
    using Albeno.Pos.Configuration;
    using Devices;
    using System.Collections.Generic;
    using Deposit = Albeno.Pos.Devices.Deposit;
    #region [inner class]
    internal partial class Master : Base, IManualBillDiscountPerformer, Discounts.IDiscountReporter, Discounts.IDiscountPointItemsExtension, Discounts.IGetCountDiscountPerformer, Discounts.IGetBufferDiscountPerformer
    {
         #region [buttons]
        public void buttonBack_Clicked(object sender, EventArgs e)
        {
            // When returns are not allowed on the fiscal device, the user only gets a message and
            // nothing else runs.
            if (fiscal.FlagBacks)
            {
                // Any nonzero Back value enables this button, unlike the split button, which needs
                // Back exactly 3.
                if (host.User.Point.Sector.Back != 0 && RightsUser(7, Strings.List[124]) > 0)
                {
                    Deposit deposit = new Deposit();
                    // A non-null result means the deposit query failed, and the handler ends with
                    // the message in the else branch.
                    if (fiscal.Deposit(deposit, 0) == null)
                    {
                        #region Check and revert LoyaltyCard (PCLoyalty, GrandCard)
                        // Loyalty state is cleared and the loyalty button pointer restored before
                        // the generator runs, so the return starts with no customer card attached.
                        if (receiptsMaster.LoyaltyCustomerIdentifier != null)
                        {
                            DeactivateLoyalty();
                            ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
                            buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                        }
                        #endregion

                        #region Start Life
                        if (cardInfoStartLife.Buffer != null)
                        {
                            MessageAlert.Show(this, $"START LIFE kartica lojalnosti AKTIVNA, automatski će biti odjavljena.");
                            cardInfoStartLife.Reset();
                        }
                        #endregion

                        // The field is reset to the default first, so an exchange chosen earlier
                        // cannot carry into this return. It gets the return-goods payment id only
                        // if replacement is configured, a receipt is current (Current is not -1)
                        // and the user confirms.
                        backsReturnedGoods = new SetBacksReturnedGoods();
                        if (host.Backs2PayConfiguration.Backs2PayConfigurationType == Backs2PayConfigurationType.BacksWithReplacement && receiptsMaster.Current != -1
                            && Permit.Show(this, "Da li želite da menjate robu za drugu?", "Povrat robe sa zamenom"))
                        {
                            backsReturnedGoods = new SetBacksReturnedGoods(host.Backs2PayConfiguration.BacksPaymentReturnGoods.Id);
                        }

                        // The refund choice is built from backsReturnedGoods, so the exchange
                        // decision above must come first.
                        var refundChoiceType = RefundChoiceTypeFactory.RefundChoice(host, fiscal, deposit, backsReturnedGoods, this);
                        // Back value 2 maps to generator type 1, and any other nonzero value maps
                        // to 2. For example, Back 3 gives type 2.
                        var backsGenerator = BacksGeneratorFactory.Create(host.User.Point.Sector.Back == 2 ? 1 : 2, 124, host, fiscal, deposit, loyaltyCardValidator
                            , agentIp, backsReturnedGoods, refundChoiceType);

                        backsGenerator.Execute(this);

                        ClerkAnalytics = ClerkAnalyticsFactory.Create(host);

                        #region Channel-7
                        // This runs only when an exchange was chosen and a receipt is still
                        // current. It offers customer-card sign-in if that button is enabled, then
                        // enters the payment flow, passing null sender and arguments.
                        if (receiptsMaster.Current != -1 && backsReturnedGoods.ReturnedGoods != null)
                        {
                            // go buttonCard and then to buttonPaids
                            bool enableBtnCardStatus = buttonsController.GetButton(AdditionalButtonType.Card).Enabled;
                            if (enableBtnCardStatus && Permit.Show(this, "Da li želite da prijavite potrošačku karticu?", ""))
                            {
                                buttonCard_Clicked(null, null);
                            }

                            buttonPaids_Clicked(null, null);
                        }
                        #endregion

                        // Resetting again after the flow means the next return click starts
                        // without an exchange.
                        backsReturnedGoods = new SetBacksReturnedGoods();
                    }
                    else
                    {
                        Message.Show(this, Strings.List[0], Strings.List[127], Strings.List[25]);
                    }
                }
            }
            else
            {
                Message.Show(this, Strings.List[2], Strings.List[222], null);
            }
        }

        public void buttonBackSplit_Clicked(object sender, EventArgs e)
        {
            if (fiscal.FlagBacks)
            {
                // Split returns need Back exactly 3 and right 17, checked after the fiscal flag.
                if (host.User.Point.Sector.Back == 3 && RightsUser(17, Strings.List[195]) > 0)
                {
                    Deposit deposit = new Deposit();
                    if (fiscal.Deposit(deposit, 0) == null)
                    {
                        // A successful query is not enough here: Status must also be above zero,
                        // or the user gets the message in the else branch.
                        if (deposit.Status > 0)
                        {
                            #region Check and revert LoyaltyCard (PCLoyalty, GrandCard)
                            if (receiptsMaster.LoyaltyCustomerIdentifier != null)
                            {
                                DeactivateLoyalty();
                                ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
                                buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                            }
                            #endregion

                            #region Start Life
                            if (cardInfoStartLife.Buffer != null)
                            {
                                MessageAlert.Show(this, $"START LIFE kartica lojalnosti AKTIVNA, automatski će biti odjavljena.");
                                cardInfoStartLife.Reset();
                            }
                            #endregion
                            // A BacksReceipt of type 3 is built directly with an empty
                            // SetBacksReturnedGoods, so split returns never take the exchange or
                            // payment path.
                            IBacksGenerator backsGenerator = new BacksReceipt(3, 195, host, fiscal, deposit, loyaltyCardValidator
                                , agentIp, new SetBacksReturnedGoods());
                            backsGenerator.Execute(this);
                            ClerkAnalytics = ClerkAnalyticsFactory.Create(host);
                        }
                        else
                        {
                            Message.Show(this, Strings.List[2], Strings.List[127], Strings.List[128]);
                        }
                    }
                    else
                    {
                        Message.Show(this, Strings.List[0], Strings.List[127], Strings.List[25]);
                    }
                }
            }
            else
            {
                Message.Show(this, Strings.List[2], Strings.List[222], null);
            }
        }

        public void buttonInvoice_Clicked(object sender, EventArgs e)
        {
            // All seven fields of the customer-facing display are blanked whatever the value of
            // Ptr.
            secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                string.Empty);

            if (Ptr == 1)
            {
                Logger.Log.Debug("Checking deposit with the fiscal printer.");
                
                Deposit deposit = new Deposit();
                // When the DisableDepositControl static item is set, the fiscal device is not
                // queried at all.
                if (!host.User.Point.StaticItems.GetBoolean(StaticItemType.DisableDepositControl))
                {
                    // The || short-circuits, so if the query fails, Status is not read. If it
                    // succeeds, a Status such as 0.50 is below 1.00 and still aborts the invoice.
                    if (fiscal.Deposit(deposit, 0) != null || deposit.Status < 1.00m) // status 1.00 = 100
                    {
                        Logger.Log.Warn("There is no at least 1 deposit. Aborting bill closing operation.");
                        Message.Show(this, Strings.List[2], Strings.List[448], null);
                        return;
                    }
                }

                if (RightsUser(20, Strings.List[154]) > 0) //20 - Compose Invoice
                {
                    ImportOrExportInvoice();
                }
            }
        }
       #endregion
    }
    #endregion
}

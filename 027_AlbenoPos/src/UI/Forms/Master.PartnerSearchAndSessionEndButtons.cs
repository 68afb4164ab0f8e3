/*
 * Handles the Master form's button clicks for closing a bill to a partner institution, price
 * checks, reports, temporary local mode, receipt reset, item search, session end and the SPOS/WPOS
 * switch. The partner close is a long guarded sequence. Receipt modifiers are applied first, then
 * come the deposit, packaging, rights, partner choice, draft modification, realization days,
 * confirmation and fiscalization steps, and every early exit after the modifiers reverses the
 * modified receipt. Session end goes from buttonSessoff to EndSession, which handles deposits, the
 * host session-off call, drawer and printouts, clears the temporary local flag set by buttonLocal,
 * shuts down the EFT terminal and clears host.User. The price and report dialogs take over the
 * shared buffer field while they are open and hand it back to this form afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Globalization;
using System.Collections.Specialized;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Kpos2;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using log4net;
using System.Drawing.Printing;
using Albeno.Pos.Configuration;
using Albeno.Pos.UI.Forms;
using Albeno.Commons.Binary;
using Albeno.Pos.UI;
using Host = Albeno.Pos.Hosts.Host;
using Point = System.Drawing.Point;
using static Albeno.Pos.Search;

namespace Albeno.Pos.UI.Forms
{
	internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter,IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
	{
		#region Implementation of embedded controls
		/// <summary>
		/// Clicked on buttonPartner.
		/// </summary>
		/// <param name="sender">A sender object.</param>
		/// <param name="e">Event EventArgs.</param>
		public void buttonPartner_Clicked(object sender, EventArgs e)
		{
            // When receipt modifiers are active and the point does not allow loyalty discount on
            // partners, the cashier must agree to DeactivateOnLoyalty first. Declining returns
            // before ModifyReceipt, so nothing needs reversing.
            if (receiptModifiersManager.IsActive &&
                !host.User.Point.StaticItems.GetBoolean(StaticItemType.AllowLoyaltyDiscountOnPartners))
            {
                if (!Permit.Show(this, "LOYALTY KARTICA BIĆE ODJAVLJENA, OPCIJA NIJE PODRŽANA!", "Nastaviti?"))
                {
                    return;
                }
                DeactivateOnLoyalty();
            }

            // Applies the institution closing modifiers to the live receipt. From here until
            // CloseBillInstitution, every early return calls ReverseReceipt so the receipt goes
            // back to its unmodified state.
            receiptModifiersManager.ModifyReceipt(BillClosingType.Institution, receiptsMaster.Receipt);

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Closing bill (total = {0}, itemsCount = {1}) using BillClosingType.Institution.",
                    receiptsMaster.Receipt.Total, receiptsMaster.Receipt.Items.Count);
            }

            // A zero or negative total after modification is not closed to a partner. The receipt
            // is reversed and the click ends without any message.
            if (receiptsMaster.Receipt.Total <= 0)
            {
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                return;
            }

		    Logger.Log.Debug("Checking deposit with the fiscal printer.");
			Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();
			// The deposit check is skipped entirely when DisableDepositControl is set. Otherwise
			// the printer is queried with amount 0, and either a device error or a reported status
			// below 1.00 (for example 0.50) aborts the close.
			if (!host.User.Point.StaticItems.GetBoolean(StaticItemType.DisableDepositControl))
			{
				if (fiscal.Deposit(deposit, 0) != null || deposit.Status < 1.00M)
				{
				    Logger.Log.Warn("There is no at least 1 deposit. Aborting bill closing operation.");
					Message.Show(this, Strings.List[2], Strings.List[373], null);
                    receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
					return;
				}
			}
		    Logger.Log.Debug("Checking for packaging if necessary.");
			// The packaging check runs only for sectors with Cover set, and Cover() returning
			// false aborts.
			if (host.User.Point.Sector.Cover && !Cover())
			{
				Logger.Log.Warn("Packaging check has failed. Aborting bill closing operation.");
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
				return;
			}
		    Logger.Log.Debug("Checking for user right RightBasketPartner");
			// RightsUser returns a level for right 20, and any result of zero or below aborts.
			if (RightsUser(20, Strings.List[146]) <= 0)
			{
				Logger.Log.Warn("User does not have RightBasketPartner right. Aborting bill closing operation.");
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
				return;
			}
            Logger.Log.Debug("Asking user to choose the institution.");
			// The partner dialog supplies Result (Name, Ptr and PartnerInfo), which is used for
			// the days dialog, the fiscal document, the payment and the basket. Only a Cancel
			// status stops here.
			Partners dialogPartners = new Partners(host, this, false);
			dialogPartners.ShowDialog(this);
			if (dialogPartners.ResultStatus == Partners.ResultStatusType.Cancel)
			{
				Logger.Log.Warn("User did not choose the institution. Aborting bill closing operation.");
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);    
			    return;
			}
			Logger.Log.Debug("Creating Draft object.");
			// The draft is built from the receipt after the modifiers ran. ModifyDraft then
			// applies draft-level discounts and reports benefit payment failures as an Errors
			// value instead of throwing.
			Draft draft = receiptsMaster.Draft();
			Logger.Log.Debug("Creating Basket object.");
		    var errors = ModifyDraft(draft, BillClosingType.Institution);
			if (errors != null)
			{
				Message.Show(this, Strings.List[0], Strings.List[894], errors.Message);
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
				return;
			}
			Albeno.Pos.Basket basket = null;
			// A basket exists only when the host has a server. In the Modified configuration it is
			// derived from the already modified draft, so its totals include the discounts;
			// otherwise it comes straight from the receipt. Without a server, basket stays null
			// and later code falls back to the receipt.
			if (host.Server != null)
			{
				if (receiptModifiersManager.GetBillClosingConfigurationType == BillClosingConfigurationType.Modified)
				{
    				basket = receiptsMaster.Draft2Basket(draft);
				}
				else
				{
				    basket = receiptsMaster.Basket();
				}
			}
			receiptsMaster.Invalidate();

			int realizationDaysCount = 0;
			DateTime currentDate = DateTime.Now;
            // The bill value prefers the basket total. For example, a basket of 1200.00 is used
            // whatever the receipt shows, and the receipt total is used only when there is no
            // basket.
            decimal billValue = basket != null ? basket.Total : receiptsMaster.Receipt.Total;
		    // currentDate is captured once, so the days dialog and the due date computed later
		    // start from the same instant. The manager gets the partner name, pointer and bill
		    // value, and its Days value is read after a non-cancel result.
		    var partnerDaysManager = new PartnerDaysManager().Create(host, currentDate, dialogPartners.Result.Name, billValue, dialogPartners.Result.Ptr);
		    DialogResult result = partnerDaysManager.GetDialogResult(this);
			if (result == DialogResult.Cancel)
			{
			    Logger.Log.Warn("The user didn't choose number of days until realization. Aborting bill closing operation.");
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);    
			    return;
			}
		    realizationDaysCount = partnerDaysManager.Days;
		    Logger.Log.Debug("Asking the user to confirm closing bill.");
            ThreeStateResultType dialogResultPartnerDays;
            // With no export document codes configured, a plain yes/no permit is enough. Otherwise
            // a three-state permit is centred on the primary screen, and its Special result leads
            // to choosing an export document code.
            if (host.User.Point.Sector.ExportDocumentAlphaCodes.Count == 0)
            {
                if (Permit.Show(this, Strings.List[148],dialogPartners.Result.Name))
                {
                    dialogResultPartnerDays = ThreeStateResultType.Ok;
                }
                else
                {
                    dialogResultPartnerDays = ThreeStateResultType.Cancel;
                }
            }
            else
            {
                Permit dialogPartnerDaysPermit = new Permit(string.Format("{0}\n{1}", dialogPartners.Result.Name, Strings.List[148]), string.Empty, true);
                // Turns on the third (Special) choice of the permit. The same 564 is passed to
                // GenericDocumentChoice below.
                dialogPartnerDaysPermit.EnableSpecial(564);

                //pozicioniranje forme na sredinu
                dialogPartnerDaysPermit.Location = new Point((Screen.PrimaryScreen.Bounds.Width - dialogPartnerDaysPermit.Width) / 2,
             (Screen.PrimaryScreen.Bounds.Height - dialogPartnerDaysPermit.Height) / 2);

                dialogPartnerDaysPermit.ShowDialog(this);
                dialogResultPartnerDays = dialogPartnerDaysPermit.Result;
            }
            if (dialogResultPartnerDays == ThreeStateResultType.Cancel)
            {
                Logger.Log.Warn("The user has rejected closing bill. Aboring the operation.");
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                return;
            }

            string fisMode = null;
            // Only the Special path sets fisMode. The chosen code goes to the fiscal wrapper and
            // to CloseBillInstitution, and fisMode stays null after an ordinary confirmation.
            if (dialogResultPartnerDays == ThreeStateResultType.Special)
            {
                GenericDocumentChoice genericDocumentChoice = new GenericDocumentChoice(564, host.User.Point.Sector.ExportDocumentAlphaCodes);
                genericDocumentChoice.ShowDialog();
                if (genericDocumentChoice.Result == ThreeStateResultType.Cancel)
                {
                    receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                    return;
                }
                fisMode = genericDocumentChoice.SelectedCode;
            }

            if (basket != null)
            {
                // The basket date is first set to now. It is overwritten with the due date below
                // when realization days were chosen.
                basket.Date = DateTime.Now;
                basket.Partner = dialogPartners.Result.Ptr;
            }

			PartnerInfo partnerInfo = dialogPartners.Result.PartnerInfo;
		    Logger.Log.Debug("Creating payment.");
		    draft.PartnerInfoOnDocument = partnerInfo;
		    // Payments start empty, and the partner payment is added only after fiscal handling
		    // has returned without an error.
		    draft.Payments = new PaymentCollection();
		    // Fiscal handling for the partner document runs before the bill is closed. Its result
		    // is checked for an error here and is also passed into CloseBillInstitution.
		    var fiscalResult = new PartnerFiscalWrapper(fiscal, host, this, fisMode, serverEsir).ManageFiscals(partnerInfo, basket, draft);

		    if (fiscalResult.Error != null)
		    {
                Logger.Log.Warn("Error on method host.Server.Advances. Aboring the operation." + fiscalResult.Error.Message);
		        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                MessageAlert.Show(this,fiscalResult.Error.Message);
		        return;
		    }
		    // Recomputed after ManageFiscals, with the same basket-first rule, so the payment
		    // amount uses the totals as they stand after fiscal handling.
		    billValue = basket != null ? basket.Total : receiptsMaster.Receipt.Total;
            // The payment uses the sector's partner payment id and fiscal value, while its Partner
            // field carries the chosen institution's pointer, which is copied to the basket too.
            Payment payment =
               new Payment(host.User.Point.Sector.Partner.Id, billValue,
                           host.User.Point.Sector.Partner.Fiscal);
			payment.Partner = dialogPartners.Result.Ptr;
			if (basket != null)
			{
				basket.Partner = payment.Partner;
			}
			// A due date is attached only for a positive day count. For example, 30 days gives
			// currentDate plus 30 days, stored as four-digit year, month and day in a tag built
			// from the first partner tag, and also used as the basket date. Zero days leaves the
			// payment without tags.
			if (realizationDaysCount > 0)
			{
                Logger.Log.Debug("Adding realization date as a custom payment attribute.");
				Payment.Tag tag = new Payment.Tag(host.User.Point.Sector.Partner.Tags[0]);
				DateTime paymentDueDate = currentDate.AddDays(realizationDaysCount);
				tag.Buffer = paymentDueDate.ToString("yyyy-MM-dd");
				if (basket != null)
				{
					basket.Date = paymentDueDate;
				}
				payment.Tags = new Payment.TagCollection(null);
				payment.Tags.Add(tag);
			}
			// A zero bill value adds no payment, and the draft then closes with an empty payment
			// collection.
			if (billValue > 0)
			{
			    draft.Payments.Add(payment);
			}
			// DateDue follows the basket date, which is the due date when days were chosen and the
			// moment set above otherwise. Without a basket, DateDue is now.
			partnerInfo.DateDue = basket == null ? DateTime.Now : basket.Date;
			draft.PartnerInfoOnDocument = partnerInfo;
            Logger.Log.Debug("Modifying draft.");
			bool mustClose = false;
			// When the barcode check fails, unusedBarcodesChecked is cleared and the receipt is
			// reversed like in the other aborts.
			if (!CheckUnusedBarcodes(draft))
			{
				unusedBarcodesChecked = false;
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
				return;
			}
		    Logger.Log.Debug("Closing bill.");
			// Zero means success. A nonzero code selects the detail text from Strings.List by its
			// absolute value; for example, -12 shows entry 12. mustClose is set by the callee and
			// chooses the recovery path below.
			int errorCode = CloseBillInstitution(draft, false, basket, fisMode, ref mustClose, fiscalResult);
			if (errorCode == 0)
			{
			    Logger.Log.Debug("Bill has been closed successfully. Printing non-fiscal receipts.");
				// On success, the days manager's ExecuteOnHoldBonitet runs with the basket (null
				// without a server), then OnDraft handles the closed draft, and the controls are
				// reset.
				partnerDaysManager.ExecuteOnHoldBonitet(basket);
				OnDraft(draft);
			    Logger.Log.Debug("Resetting controls.");
				ResetControls();
			}
			else
			{
			    Logger.Log.Warn("Bill has not been closed successfully.");
				Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[(errorCode < 0) ? -errorCode : errorCode]);
				if (errorCode < 0)
				{
				    Logger.Log.Warn("Writting unsuccessful bill to the xml file.");
					Logs(draft, "ptr-04");
				}
				// Code 349 gives the cashier a choice to reset the controls. Because of &&, the
				// permit is shown only when the code matches.
				if (errorCode == 349 && Permit.Show(this, Strings.List[340], Strings.List[341]))
				{
                    Logger.Log.Warn("Special error 349 has been detected, and the user has confirmed.");
					ResetControls();
				}
				// mustClose takes precedence: the draft is reset and the form stays open. Only
				// when mustClose is false does a negative code close the Master form, and a
				// positive code leaves the form as it was.
				if (mustClose)
				{
                    Logger.Log.Warn("calling OnDraftReset()");
					OnDraftReset();
				}
				else if (errorCode < 0)
				{
				    Logger.Log.Warn("Closing Master form.");
					this.Close();
				}
			}
		}

		/// <summary>
		/// Clicked on buttonPrice.
		/// </summary>
		/// <param name="sender">A sender object.</param>
		/// <param name="e">Event EventArgs.</param>
        public void buttonPrice_Clicked(object sender, EventArgs e)
        {
            // Opens the price lookup for the sector's unit, language, year and pricer. It also
            // passes the current loyalty customer identifier and the loyalty price check setting,
            // read as an integer.
            Prices prices = new Prices(host, (int)host.User.Point.Sector.Unit.Ptr,
               host.User.Point.Sector.Unit.Lang, host.User.Point.Sector.Unit.Year, host.User.Point.Sector.Pricer,
                receiptsMaster.LoyaltyCustomerIdentifier, host.StaticItems.GetInteger(StaticItemType.EnableLoyaltyPriceCheck));

            // buffer points at the dialog while it is shown modally and is set back to this form
            // once ShowDialog returns.
            buffer = prices;

            prices.ShowDialog(this);

            buffer = this;
        }

		/// <summary>
		/// Clicked on buttonPricesStart.
		/// </summary>
		/// <param name="sender">A sender object.</param>
		/// <param name="e">Event EventArgs.</param>
		private void buttonPricesStart_Clicked(object sender, EventArgs e)
		{
            // Opens the same dialog as buttonPrice, but with zero for unit, language, year and
            // pricer and an empty loyalty identifier, so no sector or customer values are passed.
            Prices prices = new Prices(host, 0, 0,0,0, string.Empty, host.StaticItems.GetInteger(StaticItemType.EnableLoyaltyPriceCheck));
			buffer = prices;
			prices.ShowDialog(this);
			buffer = this;
		}

        private void buttonLpfrInfo_Clicked(object sender, EventArgs e)
        {
            // The using block disposes the dialog once it has closed.
            using (LpfrInfo lpfrInfo = new LpfrInfo())
            {
                lpfrInfo.ShowDialog(this);
            }
        }
		/// <summary>
		/// Clicked on buttonReports.
		/// </summary>
		/// <param name="sender">A sender object.</param>
		/// <param name="e">Event EventArgs.</param>
		private void buttonReports_Clicked(object sender, EventArgs e)
		{
			// Right 12 gates the dialog. The returned level is passed into Reports, together with
			// the fiscal device, agent address, department, printer name and fiscals wrapper.
			int rights = Rights(12, Strings.List[53]);
			if (rights > 0)
			{
                Reports reports = new Reports(host, fiscal, agentIp, rights, company.DepartmentId, posConfiguration.Printer.Name, fiscalsWrapper);  
                  
                buffer = reports;
				reports.ShowDialog(this);
				buffer = this;
			}
		}

        /// <summary>
        /// Handler for Click event of local button.
        /// </summary>
        private void buttonLocal_Clicked(object sender, EventArgs e)
        {
		    // Does nothing while the user is on break.
		    if (Host.UserOnBreak)
		    {
				return;
		    }
            if (Rights(24, Strings.List[451]) > 0)
            {
                // The calculator model comes from a static item. If the calculator does not use
                // the dialog, the text dialog is never shown, and its text is compared unchanged
                // with the calculated password.
                ILocalPasswordCalculator localPasswordCalculator = LocalPasswordCalculatorFactory.Create(host.StaticItems.GetInteger(StaticItemType.LocalPasswordCalculatorModel));
                TextDialog textDialog = new TextDialog(Strings.List[450], Strings.List[449]);
                textDialog.Keyboard = KeyboardType.Alphanumeric;
                textDialog.Password = true;
                if (localPasswordCalculator.UseDialog)
                {
                    textDialog.ShowDialog(this);
                    if (textDialog.DialogResult != DialogResult.OK)
                    {
                        return;
                    }
                }
                // A match disables the button and stores pos.temporaryLocal = 1 in Setup.
                // EndSession later reads that flag, ends the sessions listed by Finish, sets the
                // flag back to 0 and re-enables the button.
                if (textDialog.DialogText == localPasswordCalculator.Calculate())
                {
                    buttonLocal.Enabled = false;
                    Setup.Set("pos.temporaryLocal", 1);
                    Message.Show(this, Strings.List[2], Strings.List[451], Strings.List[452], textInputStart.Location);
                }
                else
                {
                    Message.Show(this, Strings.List[0], Strings.List[451], Strings.List[453], textInputStart.Location);
                }
            }
        }

		/// <summary>
		/// Clicked on buttonReset.
		/// </summary>
		/// <param name="sender">A sender object.</param>
		/// <param name="e">Event EventArgs.</param>
		public void buttonReset_Clicked(object sender, EventArgs e)
		{
			// Reset is refused in SelfScan and Mscan modes. This branch returns before the draft
			// is replaced at the end of the method.
			if (receiptsMaster.IsSelfScan ==  ReceiptHandlerType.SelfScan || receiptsMaster.IsSelfScan ==  ReceiptHandlerType.Mscan)
			{
			    string isSelfScan = receiptsMaster.IsSelfScan == ReceiptHandlerType.SelfScan ? "SELF Sken" : "Sken za tren";
				Message.Show(this, Strings.List[2], "Nalazite se u " + isSelfScan + " modu.", "Ukoliko želite da stornirate račun, odustanite od " + isSelfScan + "-a.", textInputStart.Location);
				return;
			}
            else if (receiptsMaster.AddsLive > receiptsMaster.AddsFree)
            {
				if (Permit.Show(this, Strings.List[82], Strings.List[236])
					&& RightsUser(18, Strings.List[194]) > 0)
				{
					logOnPos.ActionLog("[INFO] [RESET DUGME - UKLANJANJE ARTIKALA... MAXED]", (int)TerminalName.CashierTerminal, ILogOnPosType.MLP_ITEM_VOID_ALL);
					ResetControls();
				}
				
            }
			else
			{
				// The ordinary reset path needs right 4, and the returned level is later passed to
				// receiptsMaster.Reset.
				int rights = RightsUser(4, Strings.List[54]);
				if (rights > 0)
				{
				    // Coupons of every receipt item are deactivated before either reset branch
				    // runs. This includes the KPOS2 branch, where the confirmation comes
				    // afterwards.
				    foreach (ReceiptItem receiptItem in receiptsMaster.Receipt.Items)
				    {
				        OnDeactivateCoupon(receiptItem.Fiscal.BarKod, receiptItem.ItemStatusType);
				    }
				    try
				    {
                        #region Import / KPOS2
                        // A receipt bound to a KPOS2 stick is released on the KPOS2 host after
                        // confirmation, instead of the ordinary Reset. The release uses the unit,
                        // user, language, stick target and POS number.
                        if (receiptsMaster.Receipt.Kpos2 != null && receiptsMaster.Receipt.Kpos2.Stick != null)
                        {
                            if (Permit.Show(this, Strings.List[367], Strings.List[236]))
                            {
                                host.Kpos2.Release(host.User.Point.Sector.Unit.Ptr,
                                         host.User.Ptr,
                                         host.User.Point.Sector.Unit.Lang,
                                         receiptsMaster.Receipt.Kpos2.Stick.Target.Ptr,
                                         host.PosNumber);

                                ResetControls();
                            }

                            #endregion
                        }
                        else
                        {
							logOnPos.ActionLog("[INFO] [RESET DUGME - UKLANJANJE ARTIKALA]", (int)TerminalName.CashierTerminal, ILogOnPosType.MLP_ITEM_VOID_ALL);
							receiptsMaster.Reset(rights);
                        }
				    }
				    catch (Exception ex)
				    {
				        Message.Show(this, Strings.List[0], Strings.List[329], ex.Message);
				    }
				}
			}
			// Runs for every branch except the self-scan return, including when a confirmation or
			// right was refused, so the draft afterwards is a new Draft.
			receiptsMaster.SetDraft(new Draft(), loyaltyCardValidator, host, 0);
		}
		/// <summary>
		/// Clicked on buttonSearch1.
		/// </summary>
		/// <param name="sender">A sender object.</param>
		/// <param name="e">Event EventArgs.</param>
		public void buttonSearch1_Clicked(object sender, EventArgs e)
		{
            // Adding items must currently be allowed; otherwise only an informational message is
            // shown.
            if (receiptsMaster.Adds)
            {
                // When searching by rights is enabled, only a RightsUser result of exactly zero
                // stops the search.
                if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableSearchItemByRights))
                {
                    if (RightsUser(31, Strings.List[66]) == 0)
                    {
                        return;
                    }
                }
                Search search = new Search(host, true);
                search.ShowDialog(this);
                if (search.Result != null)
                {
                    // The first item found on a KPOS2 host whose receipt has no context triggers
                    // KposCard. A negative result aborts before anything is recorded. If the
                    // context is still null after the card step, a new Context is created and the
                    // card button's Ptr is set to 239. The import button is enabled in both cases.
                    if (host.Kpos2 != null && receiptsMaster.Receipt.Kpos2 == null)
                    {
                        if (KposCard() < 0)
                        {
                            return;
                        }
                        if (receiptsMaster.Receipt.Kpos2 == null)
                        {
                            receiptsMaster.Receipt.Kpos2 = new Context();
                            Refresh();
                            buttonsController.GetButton(AdditionalButtonType.KposCard).Ptr = 239;
                        }
                        buttonsController.GetButton(AdditionalButtonType.KposImport).Enabled = true;
                    }

				    // With weight multiply active, the item goes through RecordWeightMultiplyUsed
				    // and no preview draft is built here. Otherwise Record is called with 1 and
				    // the item pointer, and the NormalPreview draft is rebuilt.
				    if (promptMaster.WeightMultiplyUsed)
                    {
						RecordWeightMultiplyUsed(1, search.Result.Ptr,null);
                    }
					else
                    {
						Record(1, search.Result.Ptr, null);
                        ReceiptDraftBuilder(BillClosingType.NormalPreview);
                    }
					// The beginning-of-bill promo message is triggered after any item found here,
					// whichever recording path was taken.
					OnInitializeBillPromoMessage(PromoMessageOnScreenType.BeginningOfBill);
                }
            }
			else
			{
				Message.Show(this, Strings.List[2], Strings.List[74], Strings.List[139]);
			}
		}

		/// <summary>
		/// Clicked on buttonSearch2.
		/// </summary>
		/// <param name="sender">A sender object.</param>
		/// <param name="e">Event EventArgs.</param>
		public void buttonSearch2_Clicked(object sender, EventArgs e)
		{
			// Unlike buttonSearch1, this search does not run while weight multiply is in use and
			// has no rights check. It opens Search with false and always records through Record.
			if (!promptMaster.WeightMultiplyUsed)
			{
                if (receiptsMaster.Adds)
                {
                    Search search = new Search(host, false);
                    search.ShowDialog(this);
                    if (search.Result != null)
                    {
                        if (host.Kpos2 != null && receiptsMaster.Receipt.Kpos2 == null)
                        {
                            if (this.KposCard() < 0)
                            {
                                return;
                            }
                            if (receiptsMaster.Receipt.Kpos2 == null)
                            {
                                receiptsMaster.Receipt.Kpos2 = new Albeno.Pos.Kpos2.Context();
                                this.Refresh();
                                buttonsController.GetButton(AdditionalButtonType.KposCard).Ptr = 239;
                            }
                            buttonsController.GetButton(AdditionalButtonType.KposImport).Enabled = true;
                        }
                        Record(1, search.Result.Ptr, null);
                        ReceiptDraftBuilder(BillClosingType.NormalPreview);
                        OnInitializeBillPromoMessage(PromoMessageOnScreenType.BeginningOfBill);
                    }
                }
                else
                {
                    Message.Show(this, Strings.List[2], Strings.List[74], Strings.List[139]);
                }
            }
			else
			{
				Message.Show(this, Strings.List[2], Strings.List[74], Strings.List[386]);
			}
		}

		/// <summary>
		/// Clicked on buttonSessoff.
		/// </summary>
		/// <param name="sender">A sender object.</param>
		/// <param name="e">Event EventArgs.</param>
		public void buttonSessoff_Clicked(object sender, EventArgs e)
		{
			// Session end is offered only with an empty receipt and no held receipts; otherwise
			// the click is ignored.
			if (receiptsMaster.Receipt.Items.Count ==  0 && receiptsMaster.Holds ==  0)
			{
			    // The X report is taken first. An error is shown but does not stop the
			    // confirmation, whose text combines the report's MessageInfo with the user name.
			    ISessionOffReports fiscalReports = SessionOffReportsFactory.Create(fiscal, host);
				Errors errors = fiscalReports.OnXReport();
				if (errors != null)
				{
					Message.Show(this, Strings.List[0], Strings.List[64], errors.Message);
				}
				if (Permit.Show(this, Strings.List[110], fiscalReports.MessageInfo + host.User.Name))
				{
				    EndSession();
				}
			}
		}

	    /// <summary>
	    /// Ends the session in this order: special deposits, online fiscalization deposit check,
	    /// optional automatic deposit withdrawal, optional package check, the host Sessoff call,
	    /// and then printouts, temporary local cleanup, UI reset and EFT shutdown. Failures in the
	    /// special deposit, fiscalization and package steps return early. Errors in the automatic
	    /// withdrawal are shown but do not stop the session end.
	    /// </summary>
	    private void EndSession()
	    {
	        Errors errors;
	        Albeno.Pos.Hosts.IDepositOnSpecialsInsert depositOnSpecialsGift =
	            new Albeno.Pos.Hosts.DepositOnSpecialsGift(host);
	        // The slip is printed right after SetDepositOnSpecials, before its result is
	        // inspected, so it is printed whether or not that call returned errors.
	        errors = host.SetDepositOnSpecials(depositOnSpecialsGift);
	        depositOnSpecialsGift.PrintSlip(fiscal);
	        if (errors != null)
	        {
	            Message.Show(this, Strings.List[0], Strings.List[951], errors.Message);
	            return;
	        }
	        // Validate receives this form. A false result ends the method before Sessoff is
	        // called.
	        ICheckDepozitFiscalizationOnLine checkDepozitFiscalizationOnLine = OnEndSessionFactory.Create(host, fiscal);
	        bool onLineFiscalizationDeposit = checkDepozitFiscalizationOnLine.Validate(this);
	        if (!onLineFiscalizationDeposit)
	        {
	            return;
	        }
	        bool fiscalOnLineFiscalization = fiscal.OnLineFiscalization;
	        // Automatic withdrawal runs when the static item is nonzero and the printer is not
	        // using online fiscalization. It uses the first sector deposit marked Back, and
	        // nothing happens if there is none.
	        if (host.User.Point.StaticItems.GetInteger(StaticItemType.EnableAutomaticDepozitOutOnSessionOff) != 0 &&
	            !fiscalOnLineFiscalization)
	        {
	            string message = Strings.List[724] + "\n\n{0}\n\n" + Strings.List[723];
	            Albeno.Pos.Hosts.Deposit deposit = null;
	            foreach (Albeno.Pos.Hosts.Deposit depo in host.User.Point.Sector.Deposits)
	            {
	                if (depo.Back)
	                {
	                    deposit = depo;
	                    break;
	                }
	            }
	            if (deposit != null)
	            {
	                Albeno.Pos.Devices.Deposit depositStatus = new Albeno.Pos.Devices.Deposit();
	                errors = fiscal.Deposit(depositStatus, 0);
	                if (errors == null)
	                {
	                    decimal depositStatusValue = depositStatus.Status;
	                    decimal dateAllowedFromInouts = 0;
	                    decimal depozitIN = 0;
	                    decimal depozitOUT = 0;
	                    host.GetDepositInOut(out dateAllowedFromInouts, out depozitIN, out depozitOUT, host.User.Ptr);
	                    // The withdrawal is offered only when the allowed amount is positive and
	                    // does not exceed the printer's deposit. For example, allowed 500.00 with
	                    // status 1200.00 proceeds, while allowed 500.00 with status 300.00 is
	                    // skipped without a message.
	                    if (dateAllowedFromInouts > 0 && dateAllowedFromInouts <= depositStatusValue)
	                    {
	                        ThreeStateResultType result = ThreeStateResultType.Ok;
	                        // Setting 1 only informs the cashier and leaves result at Ok, so the
	                        // withdrawal follows. Any other nonzero value shows a three-state
	                        // permit, and its Cancel skips the withdrawal.
	                        if (
	                            host.User.Point.StaticItems.GetInteger(
	                                StaticItemType.EnableAutomaticDepozitOutOnSessionOff) == 1)
	                        {
	                            MessageAlert.Show(this,
	                                              string.Format(message,
	                                                            dateAllowedFromInouts.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)),
	                                              Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184),
	                                              Color.FromArgb(107, 28, 28));
	                        }
	                        else
	                        {
	                            Permit permit = new Permit(Strings.List[723],
	                                                       Strings.List[724] + "\n" +
	                                                       dateAllowedFromInouts.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), true);
	                            permit.StartPosition = FormStartPosition.CenterScreen;
	                            permit.ShowDialog(this);
	                            result = permit.Result;
	                        }
	                        if (result != ThreeStateResultType.Cancel)
	                        {
	                            // The amount is negated and sent as a negative deposit; for
	                            // example, 500.00 becomes -500.00 for both the printer and the
	                            // host record.
	                            dateAllowedFromInouts = -dateAllowedFromInouts;
	                            depositStatus = new Albeno.Pos.Devices.Deposit();
	                            errors = fiscal.Deposit(depositStatus, dateAllowedFromInouts);
	                            if (errors == null)
	                            {
	                                // The printer is changed first. If recording on the host
	                                // fails, the printer deposit is put back with the positive
	                                // amount, and the message shows entry 113 when that rollback
	                                // succeeded or 114 when it also failed.
	                                errors = host.SetDeposit(deposit.Id, dateAllowedFromInouts, host.User.Ptr);
	                                if (errors != null)
	                                {
	                                    Message.Show(this, Strings.List[0], Strings.List[83],
	                                                 Strings.List[(errors = fiscal.Deposit(depositStatus, -dateAllowedFromInouts)) == null
	                                                                  ? 113
	                                                                  : 114]);
	                                }
	                            }
	                            else
	                            {
	                                Message.Show(this, Strings.List[0], Strings.List[32], errors.Message);
	                            }
	                        }
	                    }
	                }
	                else
	                {
	                    Message.Show(this, Strings.List[0], Strings.List[32], errors.Message);
	                }
	            }
	        }
	        // When the point requires the check, the host reports a package amount. A positive
	        // amount needs confirmation, and a host error stops the session end.
	        if (host.User.Point.SessoffCheck)
	        {
	            decimal scanPackage = 0;
	            if ((errors = host.SessoffCheck(ref scanPackage)) == null)
	            {
	                if (scanPackage > 0 && !Permit.Show(this, Strings.List[399], scanPackage.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)))
	                {
	                    return;
	                }
	            }
	            else
	            {
	                Message.Show(this, Strings.List[0], Strings.List[400], errors.Message);
	                return;
	            }
	        }
	        // Everything below runs only after the host accepted Sessoff for the current session.
	        // A failure only shows the error and leaves host.User set.
	        if ((errors = host.Sessoff(host.User.Session.Ptr)) == null)
	        {
	            bool internetIsAvailable = true;
	            // With a server, an on-demand request is made behind a wait window. A failure is
	            // reported, and it also drops one line from the session-close printout.
	            if (host.Server != null)
	            {
	                Wait wait = Wait.Show(Strings.List[107]);
	                IRequestOnDemand requestOnDemand = new RequestOnDemandFactory().Create(host, agentIp);
	                if (!requestOnDemand.Request())
	                {
	                    wait.Hide();
	                    Message.Show(this, Strings.List[2], Strings.List[106], Strings.List[108]);
	                    internetIsAvailable = false;
	                }
	                wait.Close();
	            }
	            // Any SessionClose other than None opens the drawer and skips a document. The
	            // session document is printed only for OpenDrawerAndPrintDocument, and a print
	            // error causes one more SkipDocument.
	            if (posConfiguration.SessionClose != SessionCloseType.None)
	            {
	                fiscal.Drawer();
	                SkipDocument();
	                if (posConfiguration.SessionClose == SessionCloseType.OpenDrawerAndPrintDocument)
	                {
	                    StringCollection strings = new StringCollection();
	                    strings.Add(host.User.Point.Sector.Unit.Name);
	                    strings.Add(host.User.Point.Sector.Name);
	                    strings.Add(host.User.Point.Name);
	                    strings.Add(Strings.List[185]);
	                    strings.Add(Strings.List[52].ToUpper());
	                    strings.Add(Strings.List[185]);
	                    // The upper-cased session id is split into its first 30 characters and the
	                    // next 6; for example, a 36-character id fills both lines exactly.
	                    string s = host.User.Session.Id.ToString().ToUpper();
	                    strings.Add(s.Substring(0, 30));
	                    strings.Add(s.Substring(30, 6));
	                    strings.Add(string.Empty);
	                    if (internetIsAvailable)
	                    {
	                        strings.Add(Strings.List[202]);
	                    }
	                    strings.Add(DateTime.Now.ToString("dd.MM.yyyy-HH:mm"));
	                    strings.Add(Strings.List[185]);
	                    strings.Add("[" + host.PosNumber.ToString(CultureInfo.InvariantCulture) + "]");
	                    strings.Add(host.User.Name);
	                    if (fiscal.PrintNonFiscalReceipt(null, strings) != null)
	                    {
	                        SkipDocument();
	                    }
	                }
	            }
	            // The transaction recap for the session and the point's instant payment
	            // transaction is printed only when it has lines, and a print error skips a
	            // document.
	            StringCollection payments = host.TransactionRecapOnSessOff(host.User.Session.Ptr, host.User.Point.InstantPaymentPosTransactionId, fiscal);
	            if (payments.Count > 0 && fiscal.PrintNonFiscalReceipt(null, payments) != null)
	            {
	                SkipDocument();
	            }
	            // If temporary local mode was on, Finish lists sessions from a far-past start
	            // date, and each listed session is also ended. The flag is cleared and the local
	            // button re-enabled whether or not this ran.
	            if (Setup.Get("pos.temporaryLocal", 0) == 1)
	            {
	                Wait w = Wait.Show(Strings.List[488]);
	                Finish finish = new Finish();
	                if (host.Finish(finish, new DateTime(1800, 1, 1)) == null)
	                {
	                    foreach (Finish.Session session in finish.Sessions)
	                    {
	                        host.Sessoff(session.Ptr);
	                    }
	                }
	                w.Close();
	            }
	            Setup.Set("pos.temporaryLocal", 0);
	            buttonLocal.Enabled = true;
	            // Prepares the start page for the next user: clears the start input and Ptr,
	            // resets the fiscal and secondary displays and the group list, stops the idle
	            // manager and brings pageStart to the front.
	            digitsStart.OnDelete();
	            Ptr = 0;
	            fiscal.Display(Strings.List[117]);
	            secondaryDisplay.Display(Strings.List[117], string.Empty, string.Empty,
	                                     string.Empty, string.Empty, string.Empty,
	                                     string.Empty);
	            groupsMaster.List = null;
	            IdleManagerContext.Current.Stop();
	            pageStart.BringToFront();
	            host.User.Groups.Clear();
	            // EFT logoff and close day run while host.User is still set, and host.User is
	            // cleared as the last step.
	            EftLogoff();
	            EftCloseDay();
	            host.User = null;
	        }
	        else
	        {
	            Message.Show(this, Strings.List[2], Strings.List[0], errors.Message);
	        }
	    }

	    private void EftLogoff()
		{
		    // Runs only with a POS terminal. Logoff also happens while the user is on break, in
		    // which case the wait text is empty.
		    if (posTerminal != null)
		    {
                Refresh();
                Wait wait = Wait.Show(Host.UserOnBreak ? string.Empty : Strings.List[470], textInputStart.Location);
		        posTerminal.Logout();
		        wait.Close();
		    }
		}

        private void EftCloseDay()
        {
            // Unlike EftLogoff, close day is skipped while the user is on break.
            if (posTerminal != null && !Host.UserOnBreak)
            {
                Refresh();
                Wait wait = Wait.Show(Strings.List[502], textInputStart.Location);
                // Terminal and database failures are logged and shown but not rethrown, so
                // EndSession continues. The wait window is closed after either catch.
                try
                {
					PosTerminalOnCloseDayFactory posTerminalOnCloseDayFactory = new PosTerminalOnCloseDayFactory();
                    IPosTerminalOnCloseDay posTerminalOnCloseDay = posTerminalOnCloseDayFactory.Create(posTerminal, posConfiguration.Eft, this, fiscal, host);
                    posTerminalOnCloseDay.CloseDay();
                }
                catch (PosTerminalException ex)
                {
                    Logger.Log.Warn("PosTerminalException has been caught and ignored while trying to close day on the POS terminal.", ex);
                    Message.Show(this, Strings.List[2], Strings.List[0], Strings.List[503], textInputStart.Location);
                }
                catch (PosExceptionSql ex)
                {
                    Logger.Log.Warn("SqlException has been caught and ignored while trying to log close day in database.", ex);
                    Message.Show(this, Strings.List[2], Strings.List[0], ex.Message, textInputStart.Location);
                }
                wait.Close();
            }
        }

		/// <summary>
		/// Clicked on buttonWpos.
		/// </summary>
		/// <param name="sender">A sender object.</param>
		/// <param name="e">Event EventArgs.</param>
		public void buttonWpos_Clicked(object sender, EventArgs e)
		{
			// SPOS is used when the host has it; otherwise WPOS is used.
			if (host.Spos != null)
			{
				Spos();
			}
			else
			{
				Wpos();
			}
		}
		#endregion

		#region Implementation of IDiscountPerformer       
        /// <summary>
        /// Modifies the draft using discounts.
        /// </summary>
        /// <param name="draft">Draft which will be modified.</param>
        /// <returns>Null on success; a non-null value of the Errors type on error.</returns>
        private Errors ModifyDraft(Draft draft, BillClosingType billClosing)
        {
            // Applies the receipt modifiers' draft changes for the given closing type, and only on
            // success stamps the receipt creation time. Only ScoBenefitPaymentException becomes an
            // Errors value with Ptr 207; any other exception propagates to the caller.
            try
            {
                Logger.Log.Debug("Calling receipt modifiers manager to apply discounts.");
                receiptModifiersManager.ModifyDraft(billClosing, draft);
                draft.SetDateTimeReceiptCreated(loyaltyCardValidator);
                return null;
            }
            catch (ScoBenefitPaymentException exception)
            {
                OnLogger.OnDebugLog(exception.Message, exception);
                return new Errors(exception.Message) { Ptr = 207 };
            }
        }       
		#endregion
	}
}

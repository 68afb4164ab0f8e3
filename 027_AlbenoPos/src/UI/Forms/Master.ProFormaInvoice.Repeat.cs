/*
 * Turns pro-forma invoices into fiscal bills, or saves the open receipt as a new pro-forma
 * invoice. When no receipt is open, the user picks a person or a partner document, which is loaded
 * into a Basket, turned into a Draft, paid, and closed through ModifyDraft and CloseBillDocument.
 * When a receipt is open, the receipt modifiers are applied, the receipt becomes a Basket, and it
 * is stored through host.Basket with a partner or typed buyer data and a realization date. Every
 * save or close path can then ask a print service to print the stored document. Each abort path
 * that has modified the receipt reverses those modifiers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;
using Albeno.Commons.Threading;
using Albeno.Devices.Printers.Raw;
using System.Drawing;
using Albeno.Let.Common;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts.merchandise.price;
using Albeno.Pos.AdvancedFiscal;
using Albeno.Commons.States;

namespace Albeno.Pos.UI.Forms {

	using Billing;
	using Fiscalization;
	using Device;
	using Search;
	using SCO;
	using UI;
	using Albeno.Pos.AdvancedFiscal.SQL;

	using Residence;
	using UI.Forms.FiscalDebt;
	using UI.Residence;
	using UI.Forms.Reservations;
	using UI.Forms.AppSettings;
	using UI.Tablet;
	using UI.Forms.Schools;
	using OCD;
	using UI.Forms.AccountType;
	using UI.Forms.TSM;
	using UI.Forms.Hubie.Finance;
	using UI.Forms.Reservations.PDV;
	using Connect.Sdk;
    using Albeno.Pos.Sdk.Companies;
	internal partial class Master : Base, IManualBillDiscountPerformer, Discounts.IDiscountReporter, Discounts.IDiscountPointItemsExtension, Discounts.IGetCountDiscountPerformer, Discounts.IGetBufferDiscountPerformer {

        /// <summary>
        /// Chooses its mode from receiptsMaster.Current. A value of -1 (no open receipt) runs the
        /// closing paths, which load a stored pro-forma. Any other value saves the current receipt
        /// as a pro-forma. Results reach the user only through dialogs, displays and form state;
        /// the method returns nothing.
        /// </summary>
        private void ImportOrExportInvoice()
        {
            // No receipt is open, so an existing pro-forma invoice is retrieved and closed. A
            // Cancel result returns, Special takes the person branch, and any other result falls
            // through to the partner branch below.
            if(receiptsMaster.Current==-1) {
                Logger.Log.Info("Creating Invoice bill. Opening partner search.");
                Permit p=new Permit(Strings.List[601], string.Empty, true);
                p.EnableSpecial(585);
                p.CustomButtonText(130, 584);
                p.StartPosition=FormStartPosition.CenterScreen;
                p.ShowDialog(this);
                // The three-state result picks the branch: Cancel leaves, Special goes to persons,
                // and Ok continues to the partner search after the person block.
                ThreeStateResultType choice=p.Result;
                if (choice==ThreeStateResultType.Cancel)
                    return;
                else if(choice==ThreeStateResultType.Special) {
                    // Person branch: the chosen person's Ptr identifies the stored pro-forma that
                    // host.Basket loads in full.
                    Persons persons=new Persons(host,this);
                    persons.ShowDialog(this);
                    if(persons.ResultStatus==ThreeStateResultType.Cancel)
                        return;
                    if(Logger.Log.IsDebugEnabled)
                        Logger.Log.DebugFormat("Pro-forma invoice (Person) {0} has been choosen.", persons.Result.Name);
                    // A Ptr of zero or below is not a usable document reference, so the branch
                    // stops with a message before anything is loaded.
                    if(persons.Result.Ptr<=0) {
                        Message.Show(this, Strings.List[2], Strings.List[69], string.Empty);
                        return;
                    }
                    if(Logger.Log.IsDebugEnabled) {
                        Logger.Log.DebugFormat("Pro-forma Invoice {0} has been choosen.", persons.Result.Name);
                        Logger.Log.DebugFormat("Retrieving Pro-forma invoice {0}.", persons.Result.Ptr);
                    }
                    // The wait window stays up only while host.Basket runs. It is closed on both
                    // the error path and the success path before any further dialog opens.
                    Wait wait=Wait.Show(Strings.List[599]);
                    wait.Show();

                    Albeno.Pos.Basket basket=new Albeno.Pos.Basket();
                    Errors ret2=host.Basket(basket,persons.Result.Ptr);

                    if(ret2!=null) {
                        Logger.Log.Warn("An error occured while attempting to retrieve pro-forma invoice.");
                        wait.Close();
                        Message.Show(this, Strings.List[0], Strings.List[147], ret2.Message);
                        return;
                    }
                    wait.Close();

                    // The draft is built from the loaded basket with the fiscal rounding rule for
                    // totals, so its item total is the one shown on the payment form and later
                    // closed.
                    Draft draft=basket.Draft(fiscal.RoundTotalOnPayment);
                    decimal webCredit=0, wt=0;
                    int paymentIndex=-1;
                    string loyaltyResult = string.Empty;

                    // A loyalty card stored with the pro-forma is re-validated against the
                    // sector's card type. Without a card, any loyalty state on the form is cleared
                    // so it does not carry into this bill.
                    if (basket.LoyaltyCardOnBasket != null && !string.IsNullOrEmpty(basket.LoyaltyCardOnBasket.CardId))
                    {
                        // Internal, SuperCard and GarraNor cards are checked with the local
                        // validator. Every other card type goes through loyaltySCO.
                        if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.Internal || host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard ||
                            host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
                        {
                            loyaltyResult = loyaltyCardValidator.IdentifyReceiptRecover(new LoyaltyRegisterPromptBasic(basket.LoyaltyCardOnBasket.CardId));
                            // An empty result, or one starting with an asterisk, counts as
                            // accepted, and the card is registered. SuperCard and GarraNor pass
                            // 730 and Internal passes 427. Any other text deactivates loyalty for
                            // this bill.
                            if (loyaltyResult.Length == 0 || loyaltyResult.StartsWith("*"))
                            {
                                RegisterLoyaltyCardId(loyaltyCardValidator.CardNumber, host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard || host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor ? 730 : 427);
                            }
                            else
                            {                                
                                DeactivateOnLoyalty();
                            }
                        }
                        else
                        {
                            loyaltyResult = loyaltySCO(new LoyaltyRegisterPromptBasic(basket.LoyaltyCardOnBasket.CardId));
                        }
                    }
                    else
                    {
                        // Without a card on the basket, loyalty is switched off, loyalty cards are
                        // reversed on the receipt, and the loyalty button goes back to the
                        // modifier's default pointer.
                        DeactivateLoyalty();
                        ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
                        buttonLoyalty.Ptr = this.loyaltyButtonChoiceModifier.ButtonPtr;
                    }                    

                    Logger.Log.Debug("Pro-forma Invoice has been retrieved successfully. Showing the pro-forma invoice form.");
                   

                    // The person form shows the basket with the sector's web-credit payment
                    // methods and the draft total, and it can allow payment methods to be
                    // combined. It returns how much web credit covers, which payment method was
                    // picked, and any remainder.
                    PersonsBasket persons_basket=new PersonsBasket(persons.Result.Name, "[#"+persons.Result.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) +"] - "+persons.Result.Tag, basket, 0, 598, host.User.Point.Sector.WebCredits, draft.Items.Total, host.User.Point.InvoiceClosingBill.AllowPaymentCombine);
                    persons_basket.ShowDialog(this);
                    // These three values are read before the Cancel check, but they are only used
                    // when the user accepts.
                    wt=persons_basket.TotalRemainder;
                    paymentIndex = persons_basket.IdPaymentType;
                    webCredit=persons_basket.TotalWebCredit;
                    Refresh();
                    // On cancel, loyalty state applied during validation is undone, but only when
                    // receipt modifiers are active. Nothing has been written at this point.
                    if(persons_basket.Result==ThreeStateResultType.Cancel) {
                        if (receiptModifiersManager.IsActive)
                        {
                            DeactivateLoyalty();
                            ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
                            buttonLoyalty.Ptr = this.loyaltyButtonChoiceModifier.ButtonPtr;
                        }
                        return;
                    }
                    // The index picked on the person form selects both the fiscal payment type
                    // here and the payment id used further down. The draft's payments start empty,
                    // and the web-credit payment is added after any extra payments.
                    Albeno.Pos.Devices.PaymentType paymentType=host.User.Point.Sector.PaymentMethodsWebCredit[paymentIndex].Fiscal;
                    draft.Payments=new PaymentCollection();

                    // The link object carries sector, POS number, receipt number and user for the
                    // closed document. Its id format "{1}-{2}" is expanded by the given receipt id
                    // generator.
                    IWposDocument2ReceiptLink wdrl = new WposDocument2ReceiptLink(host.User.Point.Sector.Id.ToString(), host.PosNumber.ToString(), host.User.Point.Receipt.ToString(), host.User.Ptr,"{1}-{2}" , new Albeno.Pos.Devices.ThermalPrinter.GenerateReceiptIdMne(host.GetCompany.PUBusinessUnitCode, host.User.Point.PUTcrCode));
                    // A positive remainder means web credit does not cover the bill, so extra
                    // payments are collected. For example, a total of 100 with 80 in web credit
                    // leaves wt = 20, which goes to the payment form.
                    if(wt>0) {
                        if(Logger.Log.IsDebugEnabled)
                            Logger.Log.DebugFormat("Web credit amount is not enough to pay the whole bill. The difference is {0}.", wt);
                        Albeno.Pos.Devices.Deposit deposit=new Albeno.Pos.Devices.Deposit();
                        // The deposit check on the fiscal device has to succeed before the payment
                        // form is shown. Its status is passed to that form, and a failure ends the
                        // operation with the device's error message.
                        ret2=fiscal.Deposit(deposit,0);
                        if(ret2==null) {
                            if(Logger.Log.IsDebugEnabled)
                                Logger.Log.DebugFormat("Deposit check succeeded. Available amount is {0}. Displaying payment form.", deposit.Status);
                            // Fills the customer display with a label, the live item count
                            // left-aligned in 10 characters, and the remainder right-aligned in 10
                            // with two decimals. For example, 5 receipt items with 1 deleted show
                            // as "4" followed by the amount "20.00".
                            fiscal.Display(string.Format("{0}{1,-10}{2,10}",Strings.List[118], (receiptsMaster.Receipt.Items.Count-receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), wt.ToString("N2",Albeno.Pos.Formats.Digits.LocalFull)));
                            secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                            // The payment form needs the remainder to collect, the device deposit
                            // status, the receipt header and border, the draft-derived extra UI,
                            // returned goods, and the tax-free payment implementer for the draft
                            // and partner.
                            Paids paids=new Paids(host,posTerminal,fiscal, wt,deposit,fiscal.PaidBorder,fiscal.PaidHeader, receiptModifiersManager.IsActive, Albeno.Pos.SCO.GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(draft, host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)), this.backsReturnedGoods, new PaymentImplemeterFactory().Create(host.User.Point.Sector.PaymentTaxFree, draft, partnerProxy)  );
                            // The buffer field points to the payment form only while it is modal,
                            // with the QR reader switched on, and both go back as soon as the
                            // dialog closes.
                            buffer=paids;
                            SetReaderQR(true);
                            paids.Start(null);
                            paids.ShowDialog(this);
                            buffer=this;
                            SetReaderQR(false);
                            // A null payment result means the user did not finish the extra
                            // payments. Both displays are blanked with 40 spaces and empty lines,
                            // and the bill is left unclosed.
                            if((draft.Payments=paids.Result)==null) {
                                Logger.Log.Warn("Bill cannot be closed using web credit payment without additional payments. Aborting closing bill using web credit payment operation.");
                                fiscal.Display(new string(' ',40));
                                secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                                return;
                            }
                        } else {
                            if(Logger.Log.IsErrorEnabled)
                                Logger.Log.ErrorFormat("Deposit check has failed. Error message is {0}.", ret2.Message);
                            Message.Show(this, Strings.List[0], Strings.List[32], ret2.Message);
                            return;
                        }
                    }
                    // The web-credit payment is always added last, after any extra payments, with
                    // the amount the person form reported.
                    Payment payment=new Payment(paymentIndex,webCredit, paymentType);
                    draft.Payments.Add(payment);
                    bool failed=false;
                    Logger.Log.Debug("Modifying bill (draft).");
                    // Discounts and modifiers are applied with the closing type configured for
                    // invoices of persons. An error shows message 894 and stops before the bill is
                    // closed.
                    Errors errors=ModifyDraft(draft, host.User.Point.InvoiceClosingBill.BillClosingTypeOnInvoice);
                    if(errors!=null) {
                        Message.Show(this, Strings.List[0], Strings.List[894], errors.Message);
                        return;
                    }
                    // When barcode validation fails, the checked flag is reset so the next attempt
                    // checks again.
                    if(!CheckUnusedBarcodes(draft)) {
                        unusedBarcodesChecked=false;
                        return;
                    }
                    AskForLoyaltyVoucherIssue(draft);
                    Logger.Log.Debug("Processing bill (draft).");
                    Albeno.Pos.Hosts.IDocumentReferenceHelper documentReferenceHelper=new Albeno.Pos.Hosts.DocumentReferenceNone(host,false,fiscal);
                    // The bill is closed against the person's document pointer with a dedicated
                    // stored procedure name. CloseBillDocument sets failed through the ref
                    // argument, and it may replace the reference helper whose PrintViaService flag
                    // is read afterward.
                    int retValue=CloseBillDocument(draft, false,persons.Result.Ptr,null,ref failed,"sp_PosProfakturaFizLiceKraj",wdrl,ref documentReferenceHelper,false);
                    // A return value of zero is success. Any other value is used as a message
                    // index, and negative values also trigger logging and may close the form.
                    if(retValue==0) {
                        Logger.Log.Debug("Bill (draft) has been processed successfully. Processing non-fiscal parts. Resetting controls.");
                        // After success the draft is passed to the non-fiscal handlers, the
                        // transaction is recorded, and the controls are reset before any printing
                        // through the service.
                        OnDraft(draft);
                        OnSetTransaction(draft);
                        ResetControls();
						if( documentReferenceHelper.PrintViaService )
						{
							// The service port falls back to 5165 when the configured value cannot
							// be converted to an integer.
							int portService = 0;
							try
							{
								portService = Convert.ToInt32(posConfiguration.Winservice.Port);
							}
							catch(Exception)
							{
								portService = 5165;
							}

							// Reading the service host can throw when the configuration section is
							// invalid. The empty ip then blocks printing in the check below, after
							// the user has been told.
							string ip=string.Empty;
							try
							{
								ip=posConfiguration.Winservice.Iphost;                                
							}
							catch(Exception)			
							{
								ip = string.Empty;
								Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], textInputStart.Location  );
								Logger.Log.Debug("Windows Service configuration is not valid /check Host ip parameter/");
							}
							// Asks the server for the id of the document linked to this person's
							// pro-forma. That id, not the pro-forma pointer, is what is sent to
							// the print service.
							string query = "select hubie.dbo.fn_GetIdVezaVeza_dok1 (1, " + persons.Result.Ptr.ToString() + ")";
							object vrednost = Albeno.Pos.Hosts.Sql.VratiPodatakExecuteText(query, posConfiguration.Server);

							// When the value cannot be converted to a number, the raw value is
							// shown to the user and -1 stops printing. Because
							// Convert.ToInt64(null) returns 0, a null result also stops it without
							// a message.
							long idDocument = -1;
							try
							{
								idDocument = Convert.ToInt64(vrednost);
							}
							catch (Exception)
							{
								Message.Show(this, Strings.List[0], Strings.List[2], vrednost.ToString(), textInputStart.Location);
								idDocument = -1;
							}

							// Printing needs all three: a host address, a connected server, and a
							// positive document id. If any one is missing, the attempt is only
							// logged.
							if (ip.Length > 0 && host.Server != null && idDocument > 0)
							{
								ThreeStateResultType ret221;
								// The setting "2" makes the user confirm the print. Every other
								// value prints without asking, because this block is already gated
								// by PrintViaService.
								if (host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
								{
									if (Permit.Show(this, Strings.List[594], ""))
									{
										ret221 = ThreeStateResultType.Ok;
									}
									else
									{
										ret221 = ThreeStateResultType.Cancel;
									}
								}
								else
								{
									ret221 = ThreeStateResultType.Ok;
								}
								bool invoiceForm = ret221 == ThreeStateResultType.Ok;
								bool ret21 = false;

								if (invoiceForm)
								{
									// Sends the header print task to the configured host and port
									// for the user. A true result shows a notification for 2750
									// ms; false shows message 583.
									ret21 = Albeno.Pos.Hosts.PrinterServer.TaskV3Header(posConfiguration.Winservice.Iphost, idDocument, host.User.Ptr, portService);
									if (ret21)
									{
										ntfy = new Albeno.Pos.UI.Forms.Notificator();
										ntfy.TextZaglavlje = Strings.List[2];
										ntfy.TextPoruka = Strings.List[578];
										ntfy.KolikoMiliSekundiPrikazDialoga = 2750;
										ntfy.Show();
										ntfy.BringToFront();
										Logger.Log.Debug("Successfully printed document via Windows Service");
									}
									else
									{
										Logger.Log.Debug("Printing document via Windows Service failed!");
										Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[583], textInputStart.Location);
									}
								}
							}
							else
							{
								Logger.Log.Debug(string.Format("Printing via Windows Service failed! parameters>> ip:{0}, document id>>{1}", ip, idDocument));
							}
						}
					} else {
                        // A failed close shows the message whose index is the absolute return
                        // value. For example, -12 shows Strings.List[12], is logged under
                        // "ptr-01", and then closes the form unless failed is set.
                        Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[retValue<0 ? -retValue : retValue]);
                        if(retValue<0)
                            Logs(draft,"ptr-01");
                        // Only a positive 349 asks whether the controls should be reset. A
                        // negative 349 goes through the logging and close rules instead.
                        if(retValue==349) {
                            if(Permit.Show(this, Strings.List[340], Strings.List[341]))
                                ResetControls();
                        }
                        // When CloseBillDocument reports failure, the draft is reset and the form
                        // stays open. Otherwise a negative code closes the form.
                        if(failed)
                            OnDraftReset();
                        else if(retValue<0)
                            Close();
                    }
                    return;
                }
                // Partner branch. The last-but-one flag to Partners is true only when a maximal
                // validity in days is configured and the user holds right 25.
                Partners partners=new Partners(host,this, host.User.Point.StaticItems.GetInteger(StaticItemType.MaximalInvoiceValidityDays)>0 && host.User.Rights.Contains(25),true);
                partners.ShowDialog(this);
                if(partners.ResultStatus==Partners.ResultStatusType.Cancel)
                    return;
                // A non-zero number means the user entered a pro-forma number directly, so the
                // partner's invoice list is skipped and that document is loaded.
                long ptrProformaInvoice = partners.InvoiceProFormaNo;
                DateTime dateDue = DateTime.MinValue;
                ResultCollection results=new ResultCollection();
                // Starts as a non-shown wait window, so the Hide, Show and Close calls below are
                // valid even when no list is loaded.
                Wait w= new Wait(string.Empty);
                if (ptrProformaInvoice == 0)
                {
                    if (Logger.Log.IsDebugEnabled)
                        Logger.Log.DebugFormat("Partner {0} has been choosen.", partners.Result.Name);
                    w = Wait.Show(Strings.List[156]);
                    Logger.Log.Debug("Retrieving invoices for the choosen partner.");

                    // AcceptOther needs right 25 confirmed at runtime. A zero from RightsUser
                    // closes the wait window and aborts.
                    if (partners.ResultStatus == Partners.ResultStatusType.AcceptOther && RightsUser(25, Strings.List[570]) == 0)
                    {
                        w.Close();
                        return;
                    }
                }

                Errors error=null;
                // The list is either every invoice of the partner (the AcceptOther flag widens the
                // query) or the single document with the typed number.
                if (ptrProformaInvoice == 0)
                {
                   error = host.Basket(results, partners.Result.Ptr, partners.ResultStatus == Partners.ResultStatusType.AcceptOther);
                }
                else
                {
                    error = host.Basket(results, ptrProformaInvoice);
                }
                if(error==null) {
                    if(Logger.Log.IsDebugEnabled)
                        Logger.Log.DebugFormat("{0} invoices have been found.", results.Count);
                    // The first tag of a result holds its due date. The first result is taken by
                    // default, and its date is replaced if the user picks another invoice.
                    Result result=results[0];
                    dateDue=Converter.Convert2Datum(result.Tags[0]);
                    // With more than one match, the wait window is hidden, not closed, so it can
                    // be shown again while the chosen invoice loads.
                    if(results.Count>1) {
                        Logger.Log.Debug("More than one invoice have been found. Showing the user invoice choice form.");
                        w.Hide();

						Baskets baskets=new Baskets(partners.Result.Name,results);
                        baskets.ShowDialog(this);
                        if(baskets.Result==null) {
                            w.Close();
                            return;
                        }
                        result=baskets.Result;
                        dateDue=Converter.Convert2Datum(result.Tags[0]);
                    }
                    if(Logger.Log.IsDebugEnabled) {
                        Logger.Log.DebugFormat("Invoice {0} has been choosen.", result.Name);
                        Logger.Log.DebugFormat("Retrieving invoice {0}.", result.Ptr);
                    }
                    w.Show();
                    Albeno.Pos.Basket basket=new Albeno.Pos.Basket();

					// When the dialog gave no partner object, the partner id is parsed from the
					// result's second tag. Otherwise the chosen partner's pointer is used.
					basket.Partner = (partners.Result == null) ?int.Parse(result.Tags[1].ToString()) : partners.Result.Ptr;

					error=host.Basket(basket,result.Ptr);
                    if(error!=null) {
                        Logger.Log.Warn("An error occured while attempting to retrieve invoice.");
                        w.Close();
                        Message.Show(this, Strings.List[0], Strings.List[147], error.Message);
                        return;
                    }
                    w.Close();
                    Logger.Log.Debug("Invoice has been retrieved successfully. Showing the invoice form.");
                    // The title and partner data come from the result's tags and PartnerInfo when
                    // no partner object exists, and from the chosen partner otherwise.
                    Basket basket_form=new Basket((partners.Result == null) ? result.Tags[0].ToString() : partners.Result.Name, "[#"+result.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) +"] - "+result.Name, basket);
					PartnerInfo partnerInfo=(partners.Result == null) ? result.PartnerInfo : partners.Result.PartnerInfo;
                    // Only a due date later than year 1900 replaces the partner's due date, so a
                    // default value such as DateTime.MinValue leaves it unchanged.
                    if(dateDue.Year>1900)
                        partnerInfo.DateDue=dateDue;

                    // The Special button is offered only when the sector has export document codes
                    // configured.
                    if (host.User.Point.Sector.ExportDocumentAlphaCodes.Count > 0)
                        basket_form.EnableSpecial(564);

                    basket_form.ShowDialog(this);

                    Refresh();
                    if (basket_form.Result == ThreeStateResultType.Cancel)
                    {
                        return;
                    }

                    string uplataVozacu = null;
                    // Special lets the user choose one export code. The selected code goes to the
                    // fiscal wrapper and to CloseBillDocument, and it stays null for a normal
                    // invoice.
                    if (basket_form.Result == ThreeStateResultType.Special)
                    {
                        GenericDocumentChoice specialDocumentForm = new GenericDocumentChoice(564, host.User.Point.Sector.ExportDocumentAlphaCodes);
                        specialDocumentForm.ShowDialog();
                        if (specialDocumentForm.Result == ThreeStateResultType.Cancel)
                        {
                            return;
                        }

                        uplataVozacu = specialDocumentForm.SelectedCode;
                    }
                            
                    Logger.Log.Debug("Invoice has been choosen by user. Creating bill from the invoice.");
                    // The draft gets the partner data with the possibly updated due date, so the
                    // closed document carries the same partner fields.
                    Draft draft=basket.Draft(fiscal.RoundTotalOnPayment);
                    draft.PartnerInfoOnDocument=partnerInfo;
                    draft.Payments=new PaymentCollection();
 
                    // The fiscal wrapper handles the fiscal side of partner documents for this
                    // basket and draft. Its AdvancedFiscalManager buffer is reused in the link
                    // object further down.
                    IPartnerDocumentFiscals wrapper=new PartnerDocumentFiscalWrapper(fiscal,host,this,uplataVozacu,serverEsir).ManageFiscals(partnerInfo,basket,draft);
                   
                    // On a wrapper error the receipt modifiers are reversed before the alert, so
                    // the receipt is left as it was before closing started.
                    if(wrapper.Error!=null) {
                        Logger.Log.Warn("Error on method host.Server.Advances. Aboring the operation.");
                        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                        MessageAlert.Show(this, wrapper.Error.Message);
                        return;
                    }
                    // The whole total is booked to the sector's partner payment method, rounded
                    // with decimal.Round to two places. For example, 12.345 becomes 12.34 with the
                    // default to-even rule.
                    Payment payment=new Payment(host.User.Point.Sector.Partner.Id,decimal.Round(basket.Total, 2),host.User.Point.Sector.Partner.Fiscal);
                    payment.Partner=basket.Partner;
                    // A total that rounds to 0.00 or less adds no payment, so a zero-value
                    // document closes without payment lines.
                    if(decimal.Round(basket.Total, 2)>0)
                        draft.Payments.Add(payment);
                    bool failed=false;
                    Logger.Log.Debug("Modifying bill (draft).");
                    // Invoice discounts are applied with the fixed Invoice closing type, not the
                    // configured one used in the person branch.
                    Errors errors=ModifyDraft(draft, Discounts.BillClosingType.Invoice);
                    if(errors!=null) {
                        Message.Show(this, Strings.List[0], Strings.List[894], errors.Message);
                        return;
                    }
                    if(!CheckUnusedBarcodes(draft)) {
                        unusedBarcodesChecked=false;
                        return;
                    }
                    AskForLoyaltyVoucherIssue(draft);
                    // Unlike the person branch, this link also carries a raw parameter helper that
                    // pairs the fiscal manager's buffer with the partner pro-forma procedure name.
                    IWposDocument2ReceiptLink wdrl=new WposDocument2ReceiptLink(host.User.Point.Sector.Id.ToString(), host.PosNumber.ToString(), host.User.Point.Receipt.ToString(), host.User.Ptr,"{1}-{2}" , new Albeno.Pos.Devices.ThermalPrinter.GenerateReceiptIdMne(host.GetCompany.PUBusinessUnitCode, host.User.Point.PUTcrCode), new ParameterHelperRawManager(wrapper.AdvancedFiscalManager.Buffer,"sp_posProfakturaKraj"));
                    Albeno.Pos.Hosts.IDocumentReferenceHelper documentReferenceHelper=new Albeno.Pos.Hosts.DocumentReferenceNone(host,false,fiscal);
                    Logger.Log.Debug("Processing bill (draft).");
                    // Closing uses the invoice pointer and the optional export code. The wrapper
                    // is passed so the fiscal handling done above is applied to this close.
                    int retValue=CloseBillDocument(draft, false,result.Ptr, uplataVozacu, ref failed,wdrl,ref documentReferenceHelper,wrapper);
  					
                        if (retValue == 0)
                        {
                            Logger.Log.Debug("Bill (draft) has been processed successfully. Processing non-fiscal parts. Resetting controls.");
                            OnDraft(draft);
                            ResetControls();
                            // The same print-service steps as in the person branch, keyed on the
                            // invoice pointer. This branch has no OnSetTransaction call.
                            if (documentReferenceHelper.PrintViaService)
                            {
                                int portService = 0;
                                try
                                {
                                    portService = Convert.ToInt32(posConfiguration.Winservice.Port);
                                }
                                catch (Exception)
                                {
                                    portService = 5165;
                                }

                                string ip = string.Empty;
                                try
                                {
                                    ip = posConfiguration.Winservice.Iphost;
                                }
                                catch (Exception)
                                {
                                    ip = string.Empty;
                                    Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], textInputStart.Location);
                                    Logger.Log.Debug("Windows Service configuration is not valid /check Host ip parameter/");
                                }
                                //upit za id veze zaksiranje u posec idvezaveza_trag
                                string query = "select hubie.dbo.fn_GetIdVezaVeza_dok1 (1, " + result.Ptr.ToString() + ")";
                                // The scalar result is the linked document id that the print
                                // service expects, queried on the configured server.
                                object vrednost = Albeno.Pos.Hosts.Sql.VratiPodatakExecuteText(query, posConfiguration.Server);

                                long idDocument = -1;
                                try
                                {
                                    idDocument = Convert.ToInt64(vrednost);
                                }
                                catch (Exception ex)
                                {
                                    Message.Show(this, Strings.List[0], Strings.List[2], vrednost.ToString(), textInputStart.Location);
                                    idDocument = -1;
                                }

                                // As in the person branch, a missing host, a missing server or a
                                // non-positive id only logs the parameters.
                                if (ip.Length > 0 && host.Server != null && idDocument > 0)
                                {
                                    ThreeStateResultType ret221;
                                    if (host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
                                    {
                                        if (Permit.Show(this, Strings.List[594], ""))
                                        {
                                            ret221 = ThreeStateResultType.Ok;
                                        }
                                        else
                                        {
                                            ret221 = ThreeStateResultType.Cancel;
                                        }
                                    }
                                    else
                                    {
                                        ret221 = ThreeStateResultType.Ok;
                                    }
                                    bool invoiceForm = ret221 == ThreeStateResultType.Ok;
                                    bool ret21 = false;

                                    if (invoiceForm)
                                    {
                                        ret21 = Albeno.Pos.Hosts.PrinterServer.TaskV3Header(posConfiguration.Winservice.Iphost, idDocument, host.User.Ptr, portService);
                                        if (ret21)
                                        {
                                            ntfy = new Albeno.Pos.UI.Forms.Notificator();
                                            ntfy.TextZaglavlje = Strings.List[2];
                                            ntfy.TextPoruka = Strings.List[578];
                                            ntfy.KolikoMiliSekundiPrikazDialoga = 2750;
                                            ntfy.Show();
                                            ntfy.BringToFront();
                                            Logger.Log.Debug("Successfully printed document via Windows Service");
                                        }
                                        else
                                        {
                                            Logger.Log.Debug("Printing document via Windows Service failed!");
                                            Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[583], textInputStart.Location);
                                        }
                                    }
                                }
                                else
                                {
                                    Logger.Log.Debug(string.Format("Printing via Windows Service failed! parameters>> ip:{0}, document id>>{1}", ip, idDocument));
                                }
                            }
                        }
                        else
                        {
                            // Same failure rules as the person branch: the message index is the
                            // absolute return value, negative values are logged and close the form
                            // unless failed is set, and a positive 349 offers a reset.
                            Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[retValue < 0 ? -retValue : retValue]);
                            if (retValue < 0)
                                Logs(draft, "ptr-01");
                            if (retValue == 349)
                            {
                                if (Permit.Show(this, Strings.List[340], Strings.List[341]))
                                    ResetControls();
                            }
                            if (failed)
                                OnDraftReset();
                            else if (retValue < 0)
                                Close();
                        }
                    return;
                }
                // Reached only when loading the invoice list or the typed document fails. The wait
                // window is hidden before the message and closed after it.
                w.Hide();
                Message.Show(this, Strings.List[2], Strings.List[69], error.Message);
                w.Close();
                return;
            }
            // A receipt is open. When the sector requires cover, Cover() must succeed before the
            // pro-forma can be saved.
            if(!host.User.Point.Sector.Cover || Cover()) {
                Logger.Log.Debug("Choosing pro-forma invoice document type (legal entity or person).");

                // The type of pro-forma is chosen here: Special is for a person and Ok is for a
                // partner.
                Permit permit=new Permit(Strings.List[600], string.Empty, true);
                permit.EnableSpecial(585);
                permit.CustomButtonText(130, 584);
                permit.StartPosition=FormStartPosition.CenterScreen;
                permit.ShowDialog(this);
                ThreeStateResultType result=permit.Result;
                Albeno.Pos.Basket basket=null;
                // Cancelling undoes the receipt modifiers, because this path may be reached after
                // earlier modification attempts on the same receipt.
                if(result==ThreeStateResultType.Cancel) {
                    Logger.Log.Warn("Canceling pro-forma invoice document. (dialog result selection...)");
                    receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                        return;
                }
                // Only when persons are configured with the InvoicePerson closing type are
                // discounts applied through a draft and turned back into a basket. All other
                // choices use the Invoice modifiers and the plain receipt basket.
                if (result == ThreeStateResultType.Special && host.User.Point.InvoiceClosingBill.BillClosingTypeOnProFromaInvoice == Discounts.BillClosingType.InvoicePerson)
                {
                    receiptModifiersManager.ModifyReceipt(Discounts.BillClosingType.InvoicePerson, receiptsMaster.Receipt);
                    // Discounts are applied to a draft first. An error reverses the receipt
                    // modifiers so the open receipt is left as it was.
                    Draft draft = receiptsMaster.Draft();
                    Errors errors = ModifyDraft(draft, Discounts.BillClosingType.InvoicePerson);
                    if (errors != null)
                    {
                        Message.Show(this, Strings.List[0], Strings.List[894], errors.Message);
                        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                        return;
                    }
                    // The basket is rebuilt from the modified draft so the saved prices include
                    // discounts. The loyalty card is attached from the receipt's customer
                    // identifier for the sector's card type.
                    basket = receiptsMaster.Draft2Basket(draft);
                    basket.LoyaltyCardOnBasket = new LoyaltyCardInfoFactory().Create(host.User.Point.Sector.LoyaltyCard, receiptsMaster.LoyaltyCustomerIdentifier);
                }
                else
                {
                    receiptModifiersManager.ModifyReceipt(Discounts.BillClosingType.Invoice, receiptsMaster.Receipt);
                    basket = receiptsMaster.Basket();
                }

                // An empty basket saves nothing and falls through to reversing the receipt
                // modifiers at the end.
                if(basket.Items.Count>0) {
                    string buffer=string.Empty;
                    DateTime realizationDate=DateTime.Now;
                    if(result==ThreeStateResultType.Cancel) {
                        Logger.Log.Warn("Canceling pro-forma invoice document. (dialog result selection...)");
                        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                        return;
                    }
                    else if(result==ThreeStateResultType.Special) {
                        // Buyer data for a person is typed as comma-separated text. Empty input
                        // cancels and reverses the modifiers.
                        TextBoxInputLetterNumeric textBoxInputLetterNumeric=new TextBoxInputLetterNumeric();
                        textBoxInputLetterNumeric.ShowDialog(this);
                        buffer=textBoxInputLetterNumeric.Buffer;
                        if(buffer.Length==0) {
                            Logger.Log.Warn("Canceling pro-forma invoice document. (entering data...)");
                            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                            return;
                        }
                        // Trailing commas are removed and the first field is taken as the name.
                        // For example, "Name,City,," becomes "Name,City", and the name is "Name".
                        char[] t={','};
                        string name=string.Empty;
                        buffer=buffer.TrimEnd(t);
                        try {
                            name=buffer.Split(new char[] {','}).Length>0 ? buffer.Split(new char[] {','})[0] : string.Empty;
                        } catch {
                            name=string.Empty;
                        }
                        Logger.Log.Debug("Trying to determine realization date. Asking user for number of days until the realization.");
                        // The days dialog shows the name and basket total and receives the
                        // configured maximal validity in days. The number of days it returns moves
                        // the realization date forward.
                        PartnersDays partnersDays=new PartnersDays(realizationDate, "", name, basket.Total, host.User.Point.StaticItems.GetInteger(StaticItemType.MaximalInvoiceValidityDays));
                        partnersDays.ShowDialog(this);
                        if (partnersDays.DialogResult == DialogResult.Cancel)
                        {
                            Logger.Log.Warn("The user didn't choose number of days until realization. Aborting bill closing operation.");
                            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                            return;
                        }
                        // Adds whole days to the current moment. For example, now at 14:30 on the
                        // 10th plus 7 days gives 14:30 on the 17th.
                        realizationDate+=new TimeSpan(partnersDays.Result, 0, 0, 0);;
                        // The user must confirm the save for the named buyer. A refusal falls
                        // through to reversing the modifiers.
                        if(Permit.Show(this, Strings.List[155], name)) {
                           // Only the calendar day is stored, so 14:30 on the 17th is saved as
                           // midnight on the 17th.
                           basket.Date = new DateTime(realizationDate.Year, realizationDate.Month, realizationDate.Day, 0, 0, 0);
                            // Saves the basket with the typed buyer text through the person header
                            // and item procedures. On success basket.DropServer holds the stored
                            // document id used for printing.
                            Errors ret=host.Basket(basket, buffer,0, "sp_posProfakturaFizLiceZaglavlje", "sp_posProfakturaFizLiceStavka");
                            if(ret==null) {

								// Here printing needs the setting to be "1" or "2". Any other
								// value skips printing, and only "2" asks the user first.
								if (host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "1" || host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
								{
									int portService = 0;
									try
									{
										portService = Convert.ToInt32(posConfiguration.Winservice.Port);
									}
									catch (Exception)
									{
										portService = 5165;
									}

									string ip = string.Empty;
									try
									{
										ip = posConfiguration.Winservice.Iphost;
									}
									catch (Exception)
									{
										ip = string.Empty;
										Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], textInputStart.Location);
										Logger.Log.Debug("Windows Service configuration is not valid /check Host ip parameter/");
									}

									// Printing uses the id set on the basket by the save, not a
									// looked-up link. An id of zero or below only logs the
									// attempt.
									if (ip.Length > 0 && host.Server != null && basket.DropServer > 0)
									{
										ThreeStateResultType ret21;
										if (host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
										{
											if (Permit.Show(this, Strings.List[594], ""))
											{
												ret21 = ThreeStateResultType.Ok;
											}
											else
											{
												ret21 = ThreeStateResultType.Cancel;
											}
										}
										else
										{
											ret21 = ThreeStateResultType.Ok;
										}
										bool invoiceForm = ret21 == ThreeStateResultType.Ok;
										bool ret11 = false;

										if (invoiceForm)
										{
											// Sends the print task for the saved pro-forma to the
											// service host and port, with the same notification or
											// error message as in the closing paths.
											ret11 = Albeno.Pos.Hosts.PrinterServer.TaskV3Header(posConfiguration.Winservice.Iphost, basket.DropServer, host.User.Ptr, portService);
											if (ret11)
											{
												ntfy = new Albeno.Pos.UI.Forms.Notificator();
												ntfy.TextZaglavlje = Strings.List[2];
												ntfy.TextPoruka = Strings.List[578];
												ntfy.KolikoMiliSekundiPrikazDialoga = 2750;
												ntfy.Show();
												ntfy.BringToFront();
												Logger.Log.Debug("Successfully printed document via Windows Service");
											}
											else
											{
												Logger.Log.Debug("Printing document via Windows Service failed!");
												Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[583], textInputStart.Location);
											}
										}
									}
									else
									{
										Logger.Log.Debug(string.Format("Printing via Windows Service failed! parameters>> ip:{0}, document id>>{1}", ip, basket.DropServer));
									}
								}
								// After a successful save the controls are reset and the method
								// returns, so the final reversal of the modifiers does not run.
								ResetControls();
                                return;
                            } else {
                                Message.Show(this, Strings.List[0], Strings.List[87], ret.Message);
                            }
                        }
                    } else {
                        // Partner type: a partner must be accepted with AcceptDefault. Any other
                        // result falls through to reversing the modifiers.
                        Partners partners=new Partners(host,this, false);
                        partners.ShowDialog(this);
                        if(partners.ResultStatus==Partners.ResultStatusType.AcceptDefault) {

                            // The partner's pointer is written to the basket before the days
                            // dialog, so the save below links the pro-forma to that partner.
                            basket.Partner=partners.Result.Ptr;
                            PartnersDays partnersDays=new PartnersDays(realizationDate, "", partners.Result.Name, basket.Total, host.User.Point.StaticItems.GetInteger(StaticItemType.MaximalInvoiceValidityDays));
                            partnersDays.ShowDialog(this);
                            if (partnersDays.DialogResult == DialogResult.Cancel)
                            {
                                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                return;
                            }
                            realizationDate+=new TimeSpan(partnersDays.Result, 0, 0, 0);;
                            if (Permit.Show(this, Strings.List[155], partners.Result.Name))
                            {
                                basket.Date = new DateTime(realizationDate.Year, realizationDate.Month, realizationDate.Day, 0, 0, 0);
                                // Saves through the default procedures with no buyer text and with
                                // the receipt's context. On success DropServer holds the new
                                // document id.
                                Errors ret = host.Basket(basket, null, receiptsMaster.Context);
                                if (ret == null)
                                {

									// Same printing rules as the person save: the setting must be
									// "1" or "2", "2" asks first, and printing uses
									// basket.DropServer.
									if (host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "1" || host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
									{
										int portService = 0;
										try
										{
											portService = Convert.ToInt32(posConfiguration.Winservice.Port);
										}
										catch (Exception)
										{
											portService = 5165;
										}

										string ip = string.Empty;
										try
										{
											ip = posConfiguration.Winservice.Iphost;
										}
										catch (Exception)
										{
											ip = string.Empty;
											Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], textInputStart.Location);
											Logger.Log.Debug("Windows Service configuration is not valid /check Host ip parameter/");
										}

										if (ip.Length > 0 && host.Server != null && basket.DropServer > 0)
										{
											ThreeStateResultType ret21;
											if (host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
											{
												if (Permit.Show(this, Strings.List[594], ""))
												{
													ret21 = ThreeStateResultType.Ok;
												}
												else
												{
													ret21 = ThreeStateResultType.Cancel;
												}
											}
											else
											{
												ret21 = ThreeStateResultType.Ok;
											}
											bool invoiceForm = ret21 == ThreeStateResultType.Ok;
											bool ret11=false;

											if (invoiceForm)
											{
												ret11 = Albeno.Pos.Hosts.PrinterServer.TaskV3Header(posConfiguration.Winservice.Iphost, basket.DropServer, host.User.Ptr, portService);
												if (ret11)
												{
													ntfy = new Albeno.Pos.UI.Forms.Notificator();
													ntfy.TextZaglavlje = Strings.List[2];
													ntfy.TextPoruka = Strings.List[578];
													ntfy.KolikoMiliSekundiPrikazDialoga = 2750;
													ntfy.Show();
													ntfy.BringToFront();
													Logger.Log.Debug("Successfully printed document via Windows Service");
												}
												else
												{
													Logger.Log.Debug("Printing document via Windows Service failed!");
													Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[583], textInputStart.Location);
												}
											}
										}
										else
										{
											Logger.Log.Debug(string.Format("Printing via Windows Service failed! parameters>> ip:{0}, document id>>{1}", ip, basket.DropServer));
										}
									}
									// A successful partner save resets the controls and returns
									// before the final reversal.
									ResetControls();
                                    return;
                                }
                                else
                                {
									Message.Show(this, Strings.List[0], Strings.List[87], ret.Message);
                                }
                            }
                        }
                    }
                }
                // Reached when the basket is empty, the user declines the confirmation, the save
                // fails, or no partner is accepted. The receipt modifiers are undone so the open
                // receipt keeps its prices.
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
            }
        }

    }
}

/*
 * Runs the pro-forma invoice flow of the Master form through ImportOrExportInvoice, which takes
 * one of two paths depending on receiptsMaster.Current. On the recall path a stored document is
 * loaded from the host, either for a person or for a partner. Its basket becomes a draft and
 * payment is collected. The draft then passes through ModifyDraft, CheckUnusedBarcodes and
 * AskForLoyaltyVoucherIssue in that order and is closed through CloseBillDocument. On the other
 * path the receipt's basket is saved as a new pro-forma document through host.Basket, with a due
 * date the user picks. A cancel or failure on that path ends by reversing the receipt modification
 * made at its start. After a successful close or save, the flow may ask a print service at a
 * configured host and port to print the stored document.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using Microsoft.Win32;
using System.Text;


using System.Collections.Generic;
using static Albeno.Pos.Search;


namespace Albeno.Pos.UI.Forms
{
	partial class Master : Base, IManualBillDiscountPerformer, Albeno.Pos.Discounts.IDiscountReporter,
		Albeno.Pos.Discounts.IDiscountPointItemsExtension, Albeno.Pos.Discounts.IGetCountDiscountPerformer, Albeno.Pos.Discounts.IGetBufferDiscountPerformer
	{
		#region other methods

		/// <summary>
		/// A Current of -1 takes the path that recalls a stored document. Any other value takes the
		/// path that saves the open receipt as a pro-forma.
		/// </summary>
		private void ImportOrExportInvoice()
		{
			if (receiptsMaster.Current == -1)
			{
				#region nacinam profakturu

				Logger.Log.Info("Creating Invoice bill. Opening partner search.");

				// Three-way choice. Cancel leaves at once, Special (enabled with string 585) takes
				// the person branch, and Ok falls through to the partner branch in the else
				// further down.
				Permit documentDialog = new Permit(Strings.List[601], string.Empty, true);
				documentDialog.EnableSpecial(585);
				documentDialog.CustomButtonText(130, 584);
				documentDialog.StartPosition = FormStartPosition.CenterScreen;
				documentDialog.ShowDialog(this);
				ThreeStateResultType documentDialogResult = documentDialog.Result;
				if (documentDialogResult == ThreeStateResultType.Cancel)
				{
					return;
				}
				if (documentDialogResult == ThreeStateResultType.Special)
				{
					#region fizička osoba

					Persons personsForm = new Persons(host, this);
					personsForm.ShowDialog(this);
					if (personsForm.ResultStatus == Persons.ResultStatusType.Cancel)
					{
						return;
					}

					if (Logger.Log.IsDebugEnabled)
					{
						Logger.Log.DebugFormat("Pro-forma invoice (Person) {0} has been choosen.", personsForm.Result.Name);
					}

					// A Ptr of zero or below is rejected with a message before host.Basket is ever
					// called with it.
					if (personsForm.Result.Ptr <= 0)
					{
						Message.Show(this, Strings.List[2], Strings.List[69], string.Empty);
						return;
					}

					if (Logger.Log.IsDebugEnabled)
					{
						Logger.Log.DebugFormat("Pro-forma Invoice {0} has been choosen.", personsForm.Result.Name);
						Logger.Log.DebugFormat("Retrieving Pro-forma invoice {0}.", personsForm.Result.Ptr);
					}

					// The wait form stays up only while host.Basket fills the basket. It is closed
					// on both the error path and the success path, before any further dialog
					// opens.
					Wait wait = Wait.Show(Strings.List[599]);
					wait.Show();

					Albeno.Pos.Basket basket = new Albeno.Pos.Basket();
					Errors errors = host.Basket(basket, personsForm.Result.Ptr);
					if (errors != null)
					{
						Logger.Log.Warn("An error occured while attempting to retrieve pro-forma invoice.");
						wait.Close();

						Message.Show(this, Strings.List[0], Strings.List[147], errors.Message);
						return;
					}

					wait.Close();

					// The draft is built from the loaded basket, with fiscal.RoundTotalOnPayment
					// passed in for rounding of the total.
					Draft draft = basket.Draft(fiscal.RoundTotalOnPayment);

					// bodovi na profakturici
					decimal bonusAdd = 0, bonusSpend = 0;
					// idPaymentType stays -1 until the PersonsBasket dialog sets it. It later
					// indexes PaymentMethodsWebCredit, alongside bonusAdd (the amount still to
					// pay) and bonusSpend (the web-credit amount).
					int idPaymentType = -1;

					string cardNumber = string.Empty;

					// Internal, SuperCard and GarraNor cards are identified locally. An empty
					// number or one starting with "*" goes on to registration, with prompt 730 for
					// SuperCard and GarraNor and 427 otherwise. Any other card type is handled by
					// loyaltySCO.
					if (basket.LoyaltyCardOnBasket != null && !String.IsNullOrEmpty(basket.LoyaltyCardOnBasket.CardId))
					{
						if (host.User.Point.Sector.LoyaltyCard == Hosts.LoyaltyCardType.Internal
							   || host.User.Point.Sector.LoyaltyCard == Hosts.LoyaltyCardType.SuperCard
							   || host.User.Point.Sector.LoyaltyCard == Hosts.LoyaltyCardType.GarraNor)
						{
							cardNumber = loyaltyCardValidator.IdentifyReceiptRecover(
								new LoyaltyRegisterPromptBasic(basket.LoyaltyCardOnBasket.CardId));

							if (cardNumber.Length == 0 || cardNumber.StartsWith("*"))
							{
								RegisterLoyaltyCardId(loyaltyCardValidator.CardNumber,
								(host.User.Point.Sector.LoyaltyCard == Hosts.LoyaltyCardType.SuperCard ||
								 host.User.Point.Sector.LoyaltyCard == Hosts.LoyaltyCardType.GarraNor
									? 730
									: 427));
							}
							else
							{
								// A returned number that is non-empty and does not start with "*"
								// skips registration and runs DeactivateOnLoyalty instead.
								DeactivateOnLoyalty();
							}
						}
						else
						{
							cardNumber = loyaltySCO(new LoyaltyRegisterPromptBasic(
								basket.LoyaltyCardOnBasket.CardId));
						}
					}
					else
					{
						// With no card on the basket, loyalty state on the current receipt is
						// dropped and the loyalty button pointer is set back to the modifier's
						// button.
						DeactivateLoyalty();
						ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);

						buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
					}

					Logger.Log.Debug("Pro-forma Invoice has been retrieved successfully. Showing the pro-forma invoice form.");

					// The title joins the person's Id in brackets with Tag. For example, Id 42 and
					// tag "A" give "[#42] - A".
					PersonsBasket basketInvoice = new PersonsBasket(personsForm.Result.Name,
						"[#" + personsForm.Result.Id.ToString(CultureInfo.InvariantCulture) + "] - " + personsForm.Result.Tag, basket, 0, 598,
							host.User.Point.Sector.WebCredits, draft.Items.Total, host.User.Point.InvoiceClosingBill.AllowPaymentCombine);

					basketInvoice.ShowDialog(this);

					// These results are read before the cancel check, but they are used only when
					// the dialog was not cancelled.
					bonusAdd = basketInvoice.TotalRemainder;
					idPaymentType = basketInvoice.IdPaymentType;
					bonusSpend = basketInvoice.TotalWebCredit;

					Refresh();

					if (basketInvoice.Result == ThreeStateResultType.Cancel)
					{
						// On cancel, the loyalty state is undone only while
						// receiptModifiersManager is active. Otherwise the method returns without
						// touching it.
						if (receiptModifiersManager.IsActive)
						{
							DeactivateLoyalty();
							ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);

							buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
						}

						return;
					}

					// The index chosen in the dialog selects the fiscal payment type used for the
					// web-credit payment appended further down.
					Albeno.Pos.Devices.PaymentType paymentFiscalWebCredit = host.User.Point.Sector.PaymentMethodsWebCredit[idPaymentType].Fiscal;

					// Payments starts empty. It is replaced by the Paids result when a remainder
					// must be paid, and the web-credit payment is appended afterwards in either
					// case.
					draft.Payments = new PaymentCollection();

					// The link is built from the sector id, the POS number, the point's Receipt
					// value and the user pointer, using the "{1}-{2}" pattern. Its receipt id
					// generator is fed with the company business unit code and the point's TCR
					// code.
					IWposDocument2ReceiptLink reference = new WposDocument2ReceiptLink(
						host.User.Point.Sector.Id.ToString(),
						host.PosNumber.ToString(),
						host.User.Point.Receipt.ToString(),
						host.User.Ptr,
						"{1}-{2}",
						new Albeno.Pos.Devices.ThermalPrinter.GenerateReceiptIdMne(host.GetCompany.PUBusinessUnitCode,host.User.Point.PUTcrCode));

					// A positive bonusAdd means web credit does not cover the total, so the rest
					// is collected through the Paids form. At zero, the draft carries only the
					// web-credit payment.
					if (bonusAdd > 0)
					{

						if (Logger.Log.IsDebugEnabled)
						{
							Logger.Log.DebugFormat("Web credit amount is not enough to pay the whole bill. The difference is {0}.", bonusAdd);
						}
						Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();

						// The deposit is read from the fiscal device first. If that fails, the
						// method shows a message and returns without closing anything.
						errors = fiscal.Deposit(deposit, 0);
						if (errors == null)
						{
							if (Logger.Log.IsDebugEnabled)
							{
								Logger.Log.DebugFormat("Deposit check succeeded. Available amount is {0}. Displaying payment form.", deposit.Status);
							}

							// The customer display shows string 118, then the live item count
							// left-aligned in 10 characters, then the remainder right-aligned in
							// 10. For example, 7 items with 2 deleted shows 5.
							fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118],
								(receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Formats.Digits.Local),
									bonusAdd.ToString("N2", Formats.Digits.LocalFull)));

							// The secondary display is cleared by sending seven empty fields.
							secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

							Paids paids = new Paids(host, posTerminal, fiscal, bonusAdd, deposit, fiscal.PaidBorder, fiscal.PaidHeader,
								receiptModifiersManager.IsActive, SCO.GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(draft,
									host.User.Point.StaticItems.GetInteger(
										Hosts.StaticItemType.PaymentAdditionalUI)), backsReturnedGoods, new PaymentImplemeterFactory().Create(
											host.User.Point.Sector.PaymentTaxFree, draft, partnerProxy));

							// buffer points at the Paids form and the QR reader is enabled only
							// while the dialog is open. Both are restored before the result is
							// checked, so input returns to the master form even on cancel.
							buffer = paids;
							SetReaderQR(true);
							paids.Start(null);
							paids.ShowDialog(this);
							buffer = this;
							SetReaderQR(false);
							// The assignment happens inside the test. A null result means no
							// payment was completed; the fiscal display is then blanked with 40
							// spaces and the method returns without closing.
							if ((draft.Payments = paids.Result) == null)
							{
								Logger.Log.Warn("Bill cannot be closed using web credit payment without additional payments. Aborting closing bill using web credit payment operation.");
								fiscal.Display(new string(' ', 40));
								secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
								return;
							}
						}
						else
						{
							if (Logger.Log.IsErrorEnabled)
							{
								Logger.Log.ErrorFormat("Deposit check has failed. Error message is {0}.", errors.Message);
							}

							Message.Show(this, Strings.List[0], Strings.List[32], errors.Message);
							return;
						}
					}

					// The web-credit payment is always appended once this point is reached, even
					// when bonusSpend is zero.
					Payment payment = new Payment(idPaymentType, bonusSpend, paymentFiscalWebCredit);
					draft.Payments.Add(payment);

					bool removed = false;

                    Logger.Log.Debug("Modifying bill (draft).");
                    // From here the steps run in a fixed order: ModifyDraft with the closing type
                    // configured for invoices, the barcode check, the voucher question, then
                    // CloseBillDocument. Any failing step returns before the draft reaches
                    // CloseBillDocument.
                    Errors resultModificationDraft = ModifyDraft(draft, host.User.Point.InvoiceClosingBill.BillClosingTypeOnInvoice);
					if (resultModificationDraft != null)
					{
						Message.Show(this, Strings.List[0], Strings.List[894], resultModificationDraft.Message);
						return;
					}

					if (!CheckUnusedBarcodes(draft))
					{
						unusedBarcodesChecked = false;
						return;
					}

					AskForLoyaltyVoucherIssue(draft);

					Logger.Log.Debug("Processing bill (draft).");

					// reference2 is passed by ref. After the call it may be a different helper,
					// and its PrintViaService decides whether the service print runs.
					Albeno.Pos.Hosts.IDocumentReferenceHelper reference2 = new Albeno.Pos.Hosts.DocumentReferenceNone(host, false, fiscal);
					// The person's Ptr and the procedure name go to CloseBillDocument. A result of
					// 0 is success, and any other value is used further down as an index into
					// Strings.List.
					int result = CloseBillDocument(draft, false, personsForm.Result.Ptr, null, ref removed, "sp_PosProfakturaFizLiceKraj", reference, ref reference2, false);

					if (result == 0)
					{
						Logger.Log.Debug("Bill (draft) has been processed successfully. Processing non-fiscal parts. Resetting controls.");

						// This branch calls OnSetTransaction between OnDraft and ResetControls,
						// while the partner branch calls only OnDraft.
						OnDraft(draft);
						OnSetTransaction(draft);
						ResetControls();

						if (reference2.PrintViaService)
						{
							// The port falls back to 5165 when the configured value cannot be
							// converted. The host IP falls back to empty with a message, and an
							// empty IP later blocks the print request.
							int port = 0;
							try
							{
								port = Convert.ToInt32(posConfiguration.Winservice.Port);
							}
							catch
							{
								port = 5165;
							}
							string ip = string.Empty;
							try
							{
								ip = posConfiguration.Winservice.Iphost;
							}
							catch
							{
								ip = string.Empty;
								Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], textInputStart.Location);
								Logger.Log.Debug("Windows Service configuration is not valid /check Host ip parameter/");
							}

							// The stored document id comes from a scalar SQL function given the
							// document pointer. A value that cannot be converted to long is shown
							// as text and leaves -1, which blocks printing.
							string queryIdDokument = "select hubie.dbo.fn_GetIdVezaVeza_dok1 (1, " + personsForm.Result.Ptr.ToString() + ")";
							object idDocument = Albeno.Pos.Hosts.Sql.VratiPodatakExecuteText(queryIdDokument, posConfiguration.Server);
							long idDocumentLong = -1;
							try
							{
								idDocumentLong = Convert.ToInt64(idDocument);
							}
							catch
							{
								Message.Show(this, Strings.List[0], Strings.List[2], idDocument.ToString(), textInputStart.Location);
								idDocumentLong = -1;
							}
							// Printing needs all three: an IP, a server and a positive id.
							// Otherwise only the parameters are logged.
							if (ip.Length > 0 && host.Server != null && idDocumentLong > 0)
							{
								ThreeStateResultType dialogResult;
								// A setting of "2" asks first with string 594. Any other value
								// prints without asking, since PrintViaService already gated this
								// step.
								if (host.User.Point.StaticItems.GetString(Hosts.StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
								{
									if (Permit.Show(this, Strings.List[594], string.Empty))
									{
										dialogResult = ThreeStateResultType.Ok;
									}
									else
									{
										dialogResult = ThreeStateResultType.Cancel;
									}
								}
								else
								{
									dialogResult = ThreeStateResultType.Ok;
								}

								if (dialogResult == ThreeStateResultType.Ok)
								{
									// TaskV3Header sends the print request. True shows a
									// notification for 2750 ms, and false shows a message with
									// string 583.
									bool rezultatSlanjaZahteva = Albeno.Pos.Hosts.PrinterServer.TaskV3Header(posConfiguration.Winservice.Iphost, idDocumentLong, host.User.Ptr, port);
									if (rezultatSlanjaZahteva)
									{
										ntfy = new Notificator();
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
								Logger.Log.DebugFormat("Printing via Windows Service failed! parameters>> ip:{0}, document id>>{1}", ip, idDocumentLong);
							}
						}
					}
					else
					{
						// The message index is the absolute value of result. For example, -12 and
						// 12 both show Strings.List[12].
						Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[result < 0 ? -result : result]);

						// A negative result also writes logs for the draft, tagged "ptr-01".
						if (result < 0)
						{
							#region stampanje logova u desk dir

							Logs(draft, "ptr-01");

							#endregion
						}

						// Result 349 alone asks, with strings 340 and 341, whether to reset the
						// controls.
						if (result == 349)
						{
							if (Albeno.Pos.UI.Forms.Permit.Show(this, Albeno.Pos.UI.Strings.List[340], Albeno.Pos.UI.Strings.List[341]))
							{
								ResetControls();
							}
						}

						// removed is set through ref by CloseBillDocument. When true, the draft is
						// reset; otherwise only a negative result closes the form.
						if (removed)
						{
							OnDraftReset();
						}
						else
						{
							if (result < 0)
							{
								// Fiskalizacija nije uspela. Ukidamo korpu.
								Close();
							}
						}
					}

					#endregion
				}
				else
				{

					#region pravna lica i preduzetnici
					// The third argument is true only when MaximalInvoiceValidityDays is above
					// zero and the user holds right r121.
					Partners partnersForm = new Partners(host, this, ((host.User.Point.StaticItems.GetInteger(Hosts.StaticItemType.MaximalInvoiceValidityDays) > 0)
						&& host.User.Rights.Contains(PostRightType.r121)), true);
					partnersForm.ShowDialog(this);
					if (partnersForm.ResultStatus == Partners.ResultStatusType.Cancel)
					{
						return;
					}

					DateTime paymentDueDate = DateTime.MinValue;
					// A nonzero InvoiceProFormaNo loads that document directly. Zero lists the
					// partner's documents instead, and for AcceptOther it first requires right
					// r121 through RightsUser, where a return of 0 aborts.
					long invoiceNo = partnersForm.InvoiceProFormaNo;
					Albeno.Pos.Search.ResultCollection resultInvoice = new Albeno.Pos.Search.ResultCollection();
					// The wait form is created empty so that it can be hidden or closed on every
					// path, even when it was never shown.
					Wait wait = new Wait(string.Empty);
					if (invoiceNo == 0)
					{
						if (Logger.Log.IsDebugEnabled)
						{
							Logger.Log.DebugFormat("Partner {0} has been choosen.", partnersForm.Result.Name);
						}

						wait = Wait.Show(Strings.List[156]);
						Logger.Log.Debug("Retrieving invoices for the choosen partner.");

						if (partnersForm.ResultStatus == Partners.ResultStatusType.AcceptOther)
						{
							if (RightsUser(PostRightType.r121, Strings.List[570]) == 0)
							{
								wait.Close();
								return;
							}
						}
					}

					Errors errorInvoice = null;
					if (invoiceNo == 0)
					{
						errorInvoice = host.Basket(resultInvoice, partnersForm.Result.Ptr, (partnersForm.ResultStatus == Partners.ResultStatusType.AcceptOther));
					}
					else
					{
						errorInvoice = host.Basket(resultInvoice, invoiceNo);
					}

					if (errorInvoice == null)
					{
						if (Logger.Log.IsDebugEnabled)
						{
							Logger.Log.DebugFormat("{0} invoices have been found.", resultInvoice.Count);
						}

						// The first entry is the default and its first tag is parsed as the due
						// date. With more than one entry, the Baskets dialog picks the entry and
						// the due date is parsed again from the pick.
						Albeno.Pos.Search.Result _choosenInvoice = resultInvoice[0];
						paymentDueDate = SCO.Converter.Convert2Datum(_choosenInvoice.Tags[0]);
						if (resultInvoice.Count > 1)
						{
							Logger.Log.Debug("More than one invoice have been found. Showing the user invoice choice form.");
							wait.Hide();
							Baskets baskets = new Baskets(partnersForm.Result.Name, resultInvoice);
							baskets.ShowDialog(this);
							if (baskets.Result == null)
							{
								wait.Close();
								return;
							}

							_choosenInvoice = baskets.Result;
							paymentDueDate = SCO.Converter.Convert2Datum(_choosenInvoice.Tags[0]);
						}

						if (Logger.Log.IsDebugEnabled)
						{
							Logger.Log.DebugFormat("Invoice {0} has been choosen.", _choosenInvoice.Name);
							Logger.Log.DebugFormat("Retrieving invoice {0}.", _choosenInvoice.Ptr);
						}

						wait.Show();

						Albeno.Pos.Basket basket = new Albeno.Pos.Basket();
						// The partner pointer comes from the form's Result. When Result is null,
						// it is parsed from the chosen entry's second tag.
						basket.Partner = (partnersForm.Result == null ? int.Parse(_choosenInvoice.Tags[1].ToString()) : partnersForm.Result.Ptr);
						errorInvoice = host.Basket(basket, _choosenInvoice.Ptr);
						if (errorInvoice != null)
						{
							Logger.Log.Warn("An error occured while attempting to retrieve invoice.");
							wait.Close();

							Message.Show(this, Strings.List[0], Strings.List[147], errorInvoice.Message);
							return;
						}

						wait.Close();

						Logger.Log.Debug("Invoice has been retrieved successfully. Showing the invoice form.");
						// The title uses the partner name, or the entry's first tag when the form
						// has no Result, with the same bracketed Id format as the person branch.
						Basket basketInvoice = new Basket((partnersForm.Result == null ? _choosenInvoice.Tags[0].ToString() : partnersForm.Result.Name),
							"[#" + _choosenInvoice.Id.ToString(CultureInfo.InvariantCulture) + "] - " + _choosenInvoice.Name, basket);
						PartnerInfo pInfo = (partnersForm.Result == null ? _choosenInvoice.PartnerInfo : partnersForm.Result.PartnerInfo);

						// The due date is applied only when its year is after 1900. A value such
						// as DateTime.MinValue (year 1) therefore leaves the partner's due date as
						// it was.
						if (paymentDueDate.Year > 1900)
						{
							pInfo.DateDue = paymentDueDate;
						}

						// Special (string 564) is offered only when the sector has export codes.
						// Choosing it opens GenericDocumentChoice, and the chosen code goes to the
						// fiscal wrapper and to CloseBillDocument; otherwise choosenXmlPattern
						// stays null.
						if (host.User.Point.Sector.ExportDocumentAlphaCodes.Count > 0)
						{
							basketInvoice.EnableSpecial(564);
						}
						basketInvoice.ShowDialog(this);

						Refresh();
						if (basketInvoice.Result == ThreeStateResultType.Cancel)
						{
							return;
						}

						string choosenXmlPattern = null;

						if (basketInvoice.Result == ThreeStateResultType.Special)
						{
							GenericDocumentChoice xmlPatternDialog = new GenericDocumentChoice(564,
										host.User.Point.Sector.ExportDocumentAlphaCodes);
							xmlPatternDialog.ShowDialog();
							if (xmlPatternDialog.Result == ThreeStateResultType.Cancel)
							{
								return;
							}
							choosenXmlPattern = xmlPatternDialog.SelectedCode;
						}

						Logger.Log.Debug("Invoice has been choosen by user. Creating bill from the invoice.");

						Draft draft = basket.Draft(fiscal.RoundTotalOnPayment);
						draft.PartnerInfoOnDocument = pInfo;

						draft.Payments = new PaymentCollection();

						// ManageFiscals handles the fiscal part for this partner, basket and draft
						// before any payment is added. If it reports an error, the receipt
						// modification is reversed and the method returns.
						IPartnerDocumentFiscals fiscalManager = new PartnerDocumentFiscalWrapper(fiscal, host, this, choosenXmlPattern, serverEsir)
							.ManageFiscals(pInfo, basket, draft);

						if (fiscalManager.Error != null)
						{
							Logger.Log.Warn("Error on method host.Server.Advances. Aboring the operation.");
							receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
							Albeno.Pos.UI.Forms.MessageAlert.Show(
								this, fiscalManager.Error.Message);
							return;
						}

						// A single partner payment is made for the total rounded to 2 places; for
						// example, 100.004 becomes 100.00. A total that rounds to zero or below
						// adds no payment.
						Payment payment = new Payment(host.User.Point.Sector.Partner.Id, Decimal.Round(basket.Total, 2),
							host.User.Point.Sector.Partner.Fiscal);
						payment.Partner = basket.Partner;
						if (Decimal.Round(basket.Total, 2) > 0)
							draft.Payments.Add(payment);

						bool removed = false;

                        Logger.Log.Debug("Modifying bill (draft).");
                        // Here the closing type is fixed to Invoice, unlike the person branch,
                        // which reads it from configuration.
                        errorInvoice = ModifyDraft(draft, Discounts.BillClosingType.Invoice);
						if (errorInvoice != null)
						{
							Message.Show(this, Strings.List[0], Strings.List[894], errorInvoice.Message);
							return;
						}

						if (!CheckUnusedBarcodes(draft))
						{
							unusedBarcodesChecked = false;
							return;
						}

						AskForLoyaltyVoucherIssue(draft);

						// The link is the same as in the person branch, plus a raw parameter
						// helper carrying the AdvancedFiscalManager buffer and the procedure
						// "sp_posProfakturaKraj".
						IWposDocument2ReceiptLink reference = new WposDocument2ReceiptLink(
							host.User.Point.Sector.Id.ToString(),
							host.PosNumber.ToString(),
							host.User.Point.Receipt.ToString(),
							host.User.Ptr,
							"{1}-{2}",
							new Albeno.Pos.Devices.ThermalPrinter.GenerateReceiptIdMne(host.GetCompany.PUBusinessUnitCode,host.User.Point.PUTcrCode),
							new ParameterHelperRawManager(fiscalManager.AdvancedFiscalManager.Buffer, "sp_posProfakturaKraj"));

						Albeno.Pos.Hosts.IDocumentReferenceHelper reference2 = new Albeno.Pos.Hosts.DocumentReferenceNone(host, false, fiscal);

						Logger.Log.Debug("Processing bill (draft).");
						// This overload receives the fiscal manager, and its result is handled the
						// same way as in the person branch.
						int result = CloseBillDocument(draft, false, _choosenInvoice.Ptr, choosenXmlPattern, ref removed, reference, ref reference2, fiscalManager);
						if (result == 0)
						{
							Logger.Log.Debug("Bill (draft) has been processed successfully. Processing non-fiscal parts. Resetting controls.");

							OnDraft(draft);
							ResetControls();

							if (reference2.PrintViaService)
							{
								int port = 0;
								try
								{
									port = Convert.ToInt32(posConfiguration.Winservice.Port);
								}
								catch
								{
									port = 5165;
								}
								string ip = string.Empty;
								try
								{
									ip = posConfiguration.Winservice.Iphost;
								}
								catch
								{
									ip = string.Empty;
									Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], textInputStart.Location);
									Logger.Log.Debug("Windows Service configuration is not valid /check Host ip parameter/");
								}

								// Here the stored document id is looked up from the chosen entry's
								// Ptr rather than a person pointer.
								string queryIdDokument = "select hubie.dbo.fn_GetIdVezaVeza_dok1 (1, " + _choosenInvoice.Ptr.ToString() + ")";
								object idDocument = Albeno.Pos.Hosts.Sql.VratiPodatakExecuteText(queryIdDokument, posConfiguration.Server);
								long idDocumentLong = -1;
								try
								{
									idDocumentLong = Convert.ToInt64(idDocument);
								}
								catch
								{
									Message.Show(this, Strings.List[0], Strings.List[2], idDocument.ToString(), textInputStart.Location);
									idDocumentLong = -1;
								}
								if (ip.Length > 0 && host.Server != null && idDocumentLong > 0)
								{
									ThreeStateResultType dialogResult;
									if (host.User.Point.StaticItems.GetString(Hosts.StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
									{
										if (Permit.Show(this, Strings.List[594], string.Empty))
										{
											dialogResult = ThreeStateResultType.Ok;
										}
										else
										{
											dialogResult = ThreeStateResultType.Cancel;
										}
									}
									else
									{
										dialogResult = ThreeStateResultType.Ok;
									}

									if (dialogResult == ThreeStateResultType.Ok)
									{
										bool rezultatSlanjaZahteva = Albeno.Pos.Hosts.PrinterServer.TaskV3Header(posConfiguration.Winservice.Iphost, idDocumentLong, host.User.Ptr, port);
										if (rezultatSlanjaZahteva)
										{
											ntfy = new Notificator();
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
									Logger.Log.DebugFormat("Printing via Windows Service failed! parameters>> ip:{0}, document id>>{1}", ip, idDocumentLong);
								}
							}

						}
						else
						{
							Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[result < 0 ? -result : result]);

							if (result < 0)
							{
								#region stampanje logova u desk dir

								Logs(draft, "ptr-01");

								#endregion
							}

							if (result == 349)
							{
								if (Albeno.Pos.UI.Forms.Permit.Show(this, Albeno.Pos.UI.Strings.List[340], Albeno.Pos.UI.Strings.List[341]))
								{
									ResetControls();
								}
							}

							if (removed)
							{
								OnDraftReset();
							}
							else
							{
								if (result < 0)
								{
									// Fiskalizacija nije uspela. Ukidamo korpu.
									Close();
								}
							}
						}
					}
					else
					{
						// The lookup failed, so the host's error message is shown while the wait
						// form is hidden.
						wait.Hide();
						Message.Show(this, Strings.List[2], Strings.List[69], errorInvoice.Message);
						wait.Close();
					}
					#endregion
				}
				#endregion
			}
			else
			{
				#region nacinam standardnu profakturu
				// The flow continues only when the sector has no Cover or Cover() returns true.
				// Otherwise nothing is modified and nothing needs reversing.
				if (!host.User.Point.Sector.Cover || Cover())
				{
					Logger.Log.Debug("Choosing pro-forma invoice document type (legal entity or person).");
					Permit documentDialog = new Permit(Strings.List[600], string.Empty, true);
					documentDialog.EnableSpecial(585);
					documentDialog.CustomButtonText(130, 584);
					documentDialog.StartPosition = FormStartPosition.CenterScreen;
					documentDialog.ShowDialog(this);
					ThreeStateResultType documentDialogResult = documentDialog.Result;
					Albeno.Pos.Basket basket = null;

					if (documentDialogResult == ThreeStateResultType.Cancel)
					{
						Logger.Log.Warn("Canceling pro-forma invoice document. (dialog result selection...)");
						receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
						return;
					}

					// The person path needs both Special and InvoicePerson as the configured
					// pro-forma closing type. Special with any other configured type is modified
					// as Invoice, yet still reaches the person entry below, which checks only the
					// dialog result.
					if (documentDialogResult == ThreeStateResultType.Special
							 && host.User.Point.InvoiceClosingBill.BillClosingTypeOnProFromaInvoice == Discounts.BillClosingType.InvoicePerson)
					{
						receiptModifiersManager.ModifyReceipt(Discounts.BillClosingType.InvoicePerson, receiptsMaster.Receipt);
						Draft d = receiptsMaster.Draft();
						// The draft is modified first, then turned back into a basket that also
						// receives loyalty card info built from the customer identifier.
						Errors ed = ModifyDraft(d, Discounts.BillClosingType.InvoicePerson);
						if (ed != null)
						{
							Message.Show(this, Strings.List[0], Strings.List[894], ed.Message);
							receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
							return;
						}

						basket = receiptsMaster.Draft2Basket(d);

						basket.LoyaltyCardOnBasket = new LoyaltyCardInfoFactory().Create(
							host.User.Point.Sector.LoyaltyCard, receiptsMaster.LoyaltyCustomerIdentifier);
					}
					else
					{

						receiptModifiersManager.ModifyReceipt(Discounts.BillClosingType.Invoice, receiptsMaster.Receipt);
						basket = receiptsMaster.Basket();
					}

					// An empty basket skips all entry and ends at the final reversal.
					if (basket.Items.Count > 0)
					{
						string invoiceNo = string.Empty;
						DateTime date = DateTime.Now;
						if (documentDialogResult == ThreeStateResultType.Cancel)
						{
							Logger.Log.Warn("Canceling pro-forma invoice document. (dialog result selection...)");
							receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
							return;
						}

						if (documentDialogResult == ThreeStateResultType.Special)
						{
							#region fizicko lice

							// An empty entry counts as a cancel and reverses the receipt
							// modification.
							Albeno.Pos.UI.Forms.TextBoxInputLetterNumeric ins = new TextBoxInputLetterNumeric();
							ins.ShowDialog(this);

							invoiceNo = ins.Buffer;
							if (invoiceNo.Length == 0)
							{
								Logger.Log.Warn("Canceling pro-forma invoice document. (entering data...)");
								receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
								return;
							}

							// Trailing commas are trimmed, and the text before the first comma
							// becomes invoiceId. For example, "AB12,x,," becomes "AB12,x" with id
							// "AB12"; the trimmed full text is what host.Basket receives.
							char[] charsToTrim = { ',' };
							string invoiceId = string.Empty;

							invoiceNo = invoiceNo.TrimEnd(charsToTrim);
							try
							{
								invoiceId = ((invoiceNo.Split(charsToTrim)).Length > 0 ? (invoiceNo.Split(charsToTrim)[0]) : string.Empty);
							}
							catch
							{
								invoiceId = string.Empty;
							}

							Logger.Log.Debug("Trying to determine realization date. Asking user for number of days until the realization.");
							// PartnersDays asks for a day count, capped by the maximal validity
							// setting. For example, 15 days added to now gives a date fifteen days
							// later, and the time is later cut to midnight.
							Albeno.Pos.UI.Forms.PartnersDays days = new PartnersDays(date, string.Empty, invoiceId, basket.Total, host.User.Point.StaticItems.GetInteger(Hosts.StaticItemType.MaximalInvoiceValidityDays));
							days.ShowDialog(this);
							if (days.DialogResult == DialogResult.Cancel)
							{
								Logger.Log.Warn("The user didn't choose number of days until realization. Aborting bill closing operation.");
								receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
								return;
							}
							date = date + new TimeSpan(days.Result, 0, 0, 0);

							// A confirmation with string 155 shows invoiceId. Declining falls
							// through to the final reversal.
							if (Albeno.Pos.UI.Forms.Permit.Show(this, Albeno.Pos.UI.Strings.List[155], invoiceId))
							{
								basket.Date = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
								// The document is saved with the header and item procedures. On
								// success, basket.DropServer serves as the document id to print
								// and must be positive.
								Errors e = host.Basket(basket, invoiceNo, 0, "sp_posProfakturaFizLiceZaglavlje", "sp_posProfakturaFizLiceStavka");
								if (e == null)
								{

									// On this path the print step is gated by the setting being
									// "1" or "2", rather than by PrintViaService.
									if (host.User.Point.StaticItems.GetString(Hosts.StaticItemType.EnableDocumentPrintingViaWindowsService) == "1" || host.User.Point.StaticItems.GetString(Hosts.StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
									{
										int port = 0;
										try
										{
											port = Convert.ToInt32(posConfiguration.Winservice.Port);
										}
										catch
										{
											port = 5165;
										}
										string ip = string.Empty;
										try
										{
											ip = posConfiguration.Winservice.Iphost;
										}
										catch
										{
											ip = string.Empty;
											Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], textInputStart.Location);
											Logger.Log.Debug("Windows Service configuration is not valid /check Host ip parameter/");
										}

										if (ip.Length > 0 && host.Server != null && basket.DropServer > 0L)
										{
											ThreeStateResultType dialogResult;
											if (host.User.Point.StaticItems.GetString(Hosts.StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
											{
												if (Permit.Show(this, Strings.List[594], string.Empty))
												{
													dialogResult = ThreeStateResultType.Ok;
												}
												else
												{
													dialogResult = ThreeStateResultType.Cancel;
												}
											}
											else
											{
												dialogResult = ThreeStateResultType.Ok;
											}

											if (dialogResult == ThreeStateResultType.Ok)
											{
												bool rezultatSlanjaZahteva = Albeno.Pos.Hosts.PrinterServer.TaskV3Header(posConfiguration.Winservice.Iphost, basket.DropServer, host.User.Ptr, port);
												if (rezultatSlanjaZahteva)
												{
													ntfy = new Notificator();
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
											Logger.Log.DebugFormat("Printing via Windows Service failed! parameters>> ip:{0}, document id>>{1}", ip, basket.DropServer);
										}
									}
									// A successful save resets the controls and returns without
									// reversing the receipt modification.
									ResetControls();
									return;
								}

								// The save error is shown, and control then falls through to the
								// final reversal.
								Message.Show(this, Strings.List[0], Strings.List[87], e.Message);
							}

							#endregion
						}
						else
						{
							#region pravno lice

							// Only AcceptDefault proceeds. Every other outcome falls through to
							// the final reversal.
							Albeno.Pos.UI.Forms.Partners partners = new Partners(host, this, false);
							partners.ShowDialog(this);
							if (partners.ResultStatus == Partners.ResultStatusType.AcceptDefault)
							{
								basket.Partner = partners.Result.Ptr;
								PartnersDays days = new PartnersDays(date, string.Empty, partners.Result.Name, basket.Total, host.User.Point.StaticItems.GetInteger(Hosts.StaticItemType.MaximalInvoiceValidityDays));
								days.ShowDialog(this);
								if (days.DialogResult == DialogResult.Cancel)
								{
									receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
									return;
								}
								date = date + new TimeSpan(days.Result, 0, 0, 0);

								if (Albeno.Pos.UI.Forms.Permit.Show(this, Albeno.Pos.UI.Strings.List[155], partners.Result.Name))
								{
									basket.Date = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);

									// The partner document is saved with receiptsMaster.Context,
									// and DropServer then drives printing as in the person path.
									Errors e = host.Basket(basket, null, receiptsMaster.Context);
									if (e == null)
									{
										if (host.User.Point.StaticItems.GetString(Hosts.StaticItemType.EnableDocumentPrintingViaWindowsService) == "1" || host.User.Point.StaticItems.GetString(Hosts.StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
										{
											int port = 0;
											try
											{
												port = Convert.ToInt32(posConfiguration.Winservice.Port);
											}
											catch
											{
												port = 5165;
											}
											string ip = string.Empty;
											try
											{
												ip = posConfiguration.Winservice.Iphost;
											}
											catch
											{
												ip = string.Empty;
												Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], textInputStart.Location);
												Logger.Log.Debug("Windows Service configuration is not valid /check Host ip parameter/");
											}

											if (ip.Length > 0 && host.Server != null && basket.DropServer > 0L)
											{
												ThreeStateResultType dialogResult;
												if (host.User.Point.StaticItems.GetString(Hosts.StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
												{
													if (Permit.Show(this, Strings.List[594], string.Empty))
													{
														dialogResult = ThreeStateResultType.Ok;
													}
													else
													{
														dialogResult = ThreeStateResultType.Cancel;
													}
												}
												else
												{
													dialogResult = ThreeStateResultType.Ok;
												}

												if (dialogResult == ThreeStateResultType.Ok)
												{
													bool rezultatSlanjaZahteva = Albeno.Pos.Hosts.PrinterServer.TaskV3Header(posConfiguration.Winservice.Iphost, basket.DropServer, host.User.Ptr, port);
													if (rezultatSlanjaZahteva)
													{
														ntfy = new Notificator();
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
												Logger.Log.DebugFormat("Printing via Windows Service failed! parameters>> ip:{0}, document id>>{1}", ip, basket.DropServer);
											}
										}
										ResetControls();
										return;
									}

									Message.Show(this, Strings.List[0], Strings.List[87], e.Message);
								}
							}

							#endregion
						}
					}

					// This line is reached after a cancelled partner choice, an empty basket, a
					// declined confirmation or a failed save. It undoes the ModifyReceipt call
					// made above.
					receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
				}
				#endregion
			}
		}

		#endregion
	}
}

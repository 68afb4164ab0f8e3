/*
 * Runs self-checkout (SCO) payment and bill closing on the Master form, and answers the SCO JSON
 * requests getStatus, signOn and startTransaction. The payment methods follow the same sequence.
 * They check for a positive receipt total and pass the Cover and Gratis checks, apply receipt
 * modifiers, and send a zero-amount fiscal deposit. Then they build and check a draft, show the
 * item count and total on the fiscal display, and pass the total to a Paids object. The two
 * combine variants go on to attach the payments and close the bill. Failures come back as message
 * strings or in Paids.ERROR_SCO, and many error paths reverse the receipt modifications. The JSON
 * handlers deserialize the request, post a log line with the password masked to the UI thread, and
 * update shared state in transactionCollectionSCO. Each returns the serialized reply prefixed by
 * its character length and a newline.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows.Forms;
using Albeno.Commons.EntityFramework;
using Albeno.Commons.Models.STCi2p.Response;
using Albeno.Commons.Produktkartica;
using Albeno.Commons.Produktkartica.Model;
using Albeno.Commons.Produktkartica.Model.Respond;
using Albeno.Commons.Produktkartica.Service;
using Albeno.Commons.Produktkartica.Service.Json;
using Albeno.Configuration;
using Albeno.Devices.Hubie.Extensions;
using Albeno.Devices.Printers.BearsPaw;
using Albeno.EsirFiscal;
using Albeno.EsirFiscal.Commands;
using Albeno.EsirFiscal.Commands.Offline;
using Albeno.EsirFiscal.EntityFramework.SQLite;
using Albeno.EsirFiscal.EntityFramework.SQLite.Model;
using Albeno.EsirFiscal.Junctions;
using Albeno.EsirFiscal.Junctions.BlagajnaSoft;
using Albeno.EsirFiscal.Junctions.Offline;
using Albeno.EsirFiscal.Models;
using Albeno.EsirFiscal.Models.Context;
using Albeno.Fiscal;
using Albeno.Fiscal.Common;
using Albeno.Fiscal.Events;
using Albeno.Fiscal.Halcom;
using Albeno.Fiscal.Hubie;
using Albeno.Fiscal.Items;
using Albeno.Fiscal.Models;
using Albeno.HypercomAsseco;
using Albeno.IngenicoBull;
using Albeno.Licensing.Provider;
using Albeno.Pos.BurgosCard;
using Albeno.Pos.BurgosCard.Form;
using Albeno.Pos.Configuration;
using Albeno.Pos.Controls;
using Albeno.Pos.Controls.Manage;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Discounts.Events;
using Albeno.Pos.Discounts.Interfaces;
using Albeno.Pos.Discounts.LoyaltyCard;
using Albeno.Pos.Discounts.Model;
using Albeno.Pos.Discounts.Model.PointModels;
using Albeno.Pos.Discounts.Offer;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosting;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.LoyaltyWeb.Card;
using Albeno.Pos.LoyaltyWeb.LoyaltyVoucher;
using Albeno.Pos.LoyaltyWeb.Partner;
using Albeno.Pos.LoyaltyWeb.SptBlicBonCard;
using Albeno.Pos.LoyaltyWeb.VelsaRen;
using Albeno.Pos.Models.CLP_Models.casos_com_click_500;
using Albeno.Pos.Models.CLP_Models.gas_and_oil;
using Albeno.Pos.Models.CLP_Models.primery;
using Albeno.Pos.Models.CLP_Models.tea_base;
using Albeno.Pos.Models.eHennell;
using Albeno.Pos.Models.Profit;
using Albeno.Pos.Models.Profit.Entity;
using Albeno.Pos.Models.Profit.InMemory;
using Albeno.Pos.Procedures;
using Albeno.Pos.PromotionalSlip;
using Albeno.Pos.PromotionalSlip.Models;
using Albeno.Pos.SCO;
using Albeno.Pos.SeniorCard;
using Albeno.Pos.SingleService;
using Albeno.Pos.Users;
using Albeno.Pos.UtilityBillPayment;
using Albeno.Pos.VoucherSales;
using Albeno.Pos.Yu;
using Albeno.Pos.Yu.LaundryVoucher;
using Albeno.Pos.Yu.ManualCreationVoucher;
using Albeno.Services.LocalStorageService;
using Albeno.Services.MSTeamsInform;
using Albeno.Stcfy;
using Albeno.Stcfy.Stcfy_Test;
using Albeno.Stcfy.Stcfy_V15;
using Albeno.Szne;
using Albeno.Uniqa;
using Halcom.Commons.StringUtils;
using Newtonsoft.Json;
using Profit.Point;
using VI.BASE;
using VI.BASE.DARGE;
using Icon = System.Drawing.Icon;
using StringBuilder = System.Text.StringBuilder;
using Timer = System.Windows.Forms.Timer;

namespace Albeno.Pos.UI.Forms
{
	internal partial class Master : Albeno.Pos.UI.Forms.Base, Albeno.Pos.Discounts.IDiscountReporter, Albeno.Pos.Discounts.IManualBillDiscountPerformer,
		Albeno.Pos.Discounts.IDiscountPointItemsExtension, Albeno.Pos.Discounts.IGetCountDiscountPerformer, Albeno.Pos.Discounts.IGetBufferDiscountPerformer	
	{
		/// <summary>
		/// Takes payment and closes the bill for the current receipt, returning an empty string on
		/// success or a message to show. Only card payments found in paidser.Result are merged into
		/// the new payment result, and only when both results are non-null. A receipt whose Total
		/// is zero or negative skips all payment work and can only yield the unused-coupon message
		/// at the end or an empty string.
		/// </summary>
		private string PaymentCombineSCONew(System.Collections.Generic.List<PaymentTypeSCO> paymenttype, Paids paidser) 
		{
			OnLogger.OnDebugLog("#DEBUG# entering PaymentCombineSCONew method");
			if(receiptsMaster.Receipt.Total > new decimal(0)) {
				// CoverSCO runs even when Cover is off. Its message is then not returned here but
				// only at the end, after payment, if nothing else returned first.
				string cs300Message = CoverSCO();
				OnLogger.OnDebugLog("#DEBUG# CoverSCO method with result : " + cs300Message);
				if(host.User.Point.Sector.Cover == true && cs300Message.Length > 0) {
					return(cs300Message);
				}
				// When the sector's Gratis setting is null, the || short-circuits and Gratis() is
				// never called. Otherwise a true result from Gratis() skips the payment block.
				if(host.User.Point.Sector.Gratis == null || Gratis() == false) {
					// From here on the receipt carries the modifier changes, so the failure
					// branches below call ReverseReceipt to undo them before returning.
					receiptModifiersManager.ModifyReceipt(Albeno.Pos.Discounts.BillClosingType.Normal, receiptsMaster.Receipt);
					
					string addText = string.Empty;
					OnLogger.OnDebugLog("#DEBUG# receiptModifiersManager.ModifyReceipt finished");
					if(addText.Length == 0) {
						#region Dummy-transakcija
						// A zero-amount deposit goes to the fiscal device before any draft work.
						// If it reports an error, the modifiers are reversed and the device's
						// message is returned as is, without the Strings.List[894] prefix.
						Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();
						Albeno.Pos.Devices.Errors err1 = fiscal.Deposit(deposit, 0M);
						OnLogger.OnDebugLog("#DEBUG# fiscal.Deposit method finished. Result >> " + (err1 == null ? "no error" : err1.Message));

						if(err1 != null) {
							
							receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
							
							return(err1.Message);
						}
						#endregion
						// preDraft has no payments yet. ModifyDraft checks it, and the total it
						// produces is what Paids is asked to collect.
						Albeno.Pos.Discounts.Draft preDraft = receiptsMaster.Draft();
						Albeno.Pos.Devices.Errors err1_1 = ModifyDraft(preDraft, Albeno.Pos.Discounts.BillClosingType.Normal);
						OnLogger.OnDebugLog("#DEBUG# ModifyDraft method finished. Result >> " + (err1_1 == null ? "no error" : Strings.List[894] + ": " + err1_1.Message));
						if(err1_1 != null) {
							receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
							// Ptr 207 returns the bare message tagged with "#MSG207#" instead of
							// prefixing Strings.List[894]. The same split is repeated after
							// payment and in the other payment methods.
							if(err1_1.Ptr != 207) {
								return(Strings.List[894] + ": " + err1_1.Message);
							} else {
								return (err1_1.Message + "#MSG207#");
							}
						}
						// When CheckUnusedBarcodesSCO returns false, the unused-coupon flag is
						// cleared so the check at the end cannot add its own message, and
						// Strings.List[547] is returned.
						if(!CheckUnusedBarcodesSCO(preDraft)) {
							unusedBarcodesChecked = false;
							OnLogger.OnDebugLog("#DEBUG# After CheckUnusedBarcodesSCO method result is FALSE with message >> " + Strings.List[547]);
							return(Strings.List[547]);
						}
					
						// The display line is Strings.List[118], then the live item count
						// (Items.Count minus Deleted) left-aligned in 10 characters, then the
						// draft total in N2 right-aligned in 10. For example, 7 items with 2
						// deleted and a total of 1234.5 show "5" followed by nine spaces, then the
						// two-decimal total padded on the left. Separators come from
						// Digits.LocalFull.
						fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), preDraft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
						OnLogger.OnDebugLog(string.Format("#DEBUG# Calling Paids for finalizing payments... preDraft.Items.Total :{0} ... receiptModifiersManager.IsActive = {1}, IS_MANUAL = {2}", preDraft.Items.Total, receiptModifiersManager.IsActive, IS_MANUAL_PERFORM_PAYMENT));
						// Paids receives the draft total and the zero-amount deposit. A non-empty
						// ERROR_SCO right after construction means it could not start, so the
						// modifiers are reversed and that text is returned.
						Paids paids = new Paids (host, posTerminal, fiscal, preDraft.Items.Total, deposit, fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive, paymenttype, IS_MANUAL_PERFORM_PAYMENT);
						if(paids.ERROR_SCO.Length > 0) {
							receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
							return(paids.ERROR_SCO);
						}
					
						// The shared buffer field points at the Paids object while Start and
						// ShowSco run, and is set back to this form afterwards. Code that reads
						// buffer during the payment dialog therefore reaches the payment object.
						buffer = paids;
						OnLogger.OnDebugLog("#DEBUG# paids.Start(null)");
						paids.Start(null);
						OnLogger.OnDebugLog("#DEBUG# paids.ShowSco(this)");
						paids.ShowSco(this);
						buffer = this;

						this.Refresh();
					
						// Card payments carried in by paidser are fed one by one into Modify on
						// the new result. Payments of any other fiscal type are ignored.
						if(paidser != null && paidser.Result != null && paids.Result != null) {
							OnLogger.OnDebugLog("#DEBUG# paidser != null && paidser.Result != null");
							foreach (Payment payment in paidser.Result)
							{
								if(payment.Fiscal == Albeno.Pos.Devices.PaymentType.Card) {
									OnLogger.OnDebugLog("#DEBUG# paids.Result.Modify(payment)");
									paids.Result.Modify(payment);
								}
							}
						}
						
						// A null result goes to the else branch below, which clears the display,
						// reverses the modifiers and drops point items and coupon discounts
						// without closing the bill.
						PaymentCollection result = paids.Result;
						OnLogger.OnDebugLog("#DEBUG# PaymentCollection result = paids.Result");
						if(result != null) {
							// A fresh draft is built, and ModifyDraft checks it a second time now
							// that payments are attached, because the payments can change what the
							// draft allows.
							Albeno.Pos.Discounts.Draft draft = receiptsMaster.Draft();
							draft.Payments = result;
							OnLogger.OnDebugLog("#DEBUG# (result != null)");
							Albeno.Pos.Devices.Errors err2 = ModifyDraft(draft, Albeno.Pos.Discounts.BillClosingType.Normal);
							if(err2 != null)
							{
								OnLogger.OnDebugLog("#DEBUG# checkPrice!=null ERROR:" + Strings.List[894] + ": " + err2.Message);
								receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
								if (err2.Ptr != 207)
								{
									return Strings.List[894] + ": " + err2.Message;
								}
								else
								{
									return err2.Message + "#MSG207#";
								}
							}

							// Runs after the payment draft passes ModifyDraft and before
							// CloseBill, so it sees the draft with payments attached.
							AskForLoyaltyVoucherIssue(draft);
							
							#region Drugi ET
							// err1 is reused as the ref error output of CloseBill. It is reset
							// first so that the deposit result cannot leak into the closing
							// message.
							err1 = null;
							bool failed = false;
							OnLogger.OnDebugLog("#DEBUG# CloseBill enter");
							// A result of 0 means the bill closed. Any other value is both an
							// outcome code and, by its absolute value, an index into Strings.List
							// for the returned message.
							int res = CloseBill(draft, true, false, ref failed, ref err1);
							OnLogger.OnDebugLog(String.Format("#DEBUG# CloseBill leave ... result = {0}, error = {1}", res, err1 == null ? "NULL" : err1.Message));
							if(res == 0) {
								this.OnDraft(draft);
								
								// With a loyalty customer identifier on the receipt, the
								// transaction is posted to the loyalty validator. If
								// SetTransaction accepts it, a card form is chosen from the
								// sector's LoyaltyCard setting, and a virtual receipt is then
								// produced in either case.
								if(this.receiptsMaster.LoyaltyCustomerIdentifier != null)
								{
									if (this.loyaltyCardValidator.SetTransaction(draft, this.ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse, draft.Items.Total, this.receiptsMaster.Receipt.BigTotal))
									{
										this.cardFormInfo = CardFormFactory.Get(this.host.User.Point.Sector.LoyaltyCard);
										this.cardFormInfo.OnCloseCardForm(this, this.loyaltyCardValidator, this.fiscal, this.host, draft);
									}
									this.loyaltyCardValidator.VirtualReceipt(draft, this.host, this.VReceiptConfiguration, new VReceiptHelper(this.serverEsir));
									

									// A loyalty message is stored in addText with a "*" prefix. It
									// is returned at the end of the Gratis block rather than at
									// once, so the controls are reset first.
									if (!string.IsNullOrEmpty(this.loyaltyCardValidator.MessageGUI))
									{
										addText = "*" + this.loyaltyCardValidator.MessageGUI;
									}
								}
								else
								{
									ILoyaltySuperCardRedeemOffer.OnConfirmRedeemOffer(ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse, null);
								}
								// Deactivate is only called when the redeem-offer object exists.
								// ResetControls then runs on every successful close.
								if(ILoyaltySuperCardRedeemOffer!=null)
									ILoyaltySuperCardRedeemOffer.Deactivate(false);
								ResetControls();
							} else {
								// Worked example: res = -3 reverses the modifiers, logs the draft
								// under "ptr-03", and closes the form unless failed is set. In
								// that case the draft is reset instead. It returns
								// Strings.List[3], plus a newline and the error message when err1
								// is set. res = 349 resets the controls and returns
								// Strings.List[349].
								receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
								if(res < 0) {
									Logs(draft, "ptr-03");
								}
								if(res == 349) {
									ResetControls();
								}
								if(failed == true) {
									OnDraftReset();
								} else if(res < 0) {
									this.Close();
								}
								return(Strings.List[res < 0 ? -res : res] + (err1 != null ? "\n" + err1.Message : string.Empty));
							}
							#endregion
						}
						else
						{
							// No payment result: the flag is cleared and the display is blanked
							// with 40 spaces. The receipt modifiers are undone, and point items,
							// coupon discounts and the bill-discount choice are reset, so the
							// receipt can be paid again from a clean state.
							unusedBarcodesChecked = false;
							this.fiscal.Display(new String(' ', 40));

							receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
							
							this.Refresh();
							
							pointItems = null;
							pointItemsCouponDiscount.Clear();
							
							ResetBillDiscountChoice();
						}
					}
					
					if(addText.Length > 0) {
						return(addText);
					}
				}
				// Reached when payment did not return earlier. A non-empty Cover message is
				// returned here even though the bill may already have closed.
				if(cs300Message.Length > 0) {
					return(cs300Message);
				}
			}
			
			// The flag is reported once and then cleared, so a second call without a new coupon
			// check returns an empty string.
			if(unusedBarcodesChecked) {
				unusedBarcodesChecked = false;
				return("*Postoje neiskorisceni kuponi.Proverite isecak.");
			}
			
			return(string.Empty);
		}

		/// <summary>
		/// Authorizes a card payment for the current receipt and prints the EFT slip, but never
		/// closes the bill. The returned Paids is never null. When nothing runs (zero total, Cover
		/// or Gratis blocks it), the default Paids is returned, and only the unused-coupon check
		/// can set its ERROR_SCO.
		/// </summary>
		private Paids PaymentCardSCO(System.Collections.Generic.List<PaymentTypeSCO> paymenttype, bool ManualEntry) 
		{
			Paids paids = new Paids();
			if(receiptsMaster.Receipt.Total > new decimal(0)) {
				string cs300Message = CoverSCO();
				// The condition is the inverse of the early return in the combine methods. Here a
				// blocking Cover message is not returned; the payment is simply skipped.
				if(host.User.Point.Sector.Cover == false || cs300Message.Length == 0) {
					if(host.User.Point.Sector.Gratis == null || Gratis() == false) {
						receiptModifiersManager.ModifyReceipt(Albeno.Pos.Discounts.BillClosingType.Normal, receiptsMaster.Receipt);
						
						string addText = string.Empty;
						#region Dummy-transakcija
						if(addText.Length == 0) {
							Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();
							Albeno.Pos.Devices.Errors err1 = fiscal.Deposit(deposit, 0M);
							if(err1 == null) {
								Albeno.Pos.Discounts.Draft preDraft = receiptsMaster.Draft();
								Albeno.Pos.Devices.Errors err1_1 = ModifyDraft(preDraft, Albeno.Pos.Discounts.BillClosingType.Normal);
								if(err1_1 != null) {
									if(err1_1.Ptr != 207) {
										paids.ERROR_SCO = Strings.List[894] + ": " + err1_1.Message;
									} else {
										paids.ERROR_SCO = (err1_1.Message + "#MSG207#");
									}
									receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
									return(paids);
								}
								// Unlike the combine methods, a failed coupon check only clears
								// the flag and payment goes ahead.
								if(!CheckUnusedBarcodesSCO(preDraft)) {
									unusedBarcodesChecked = false;
								}
								
								this.fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), preDraft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
								
								// The ManualEntry flag and the trailing (short)0 pick a different
								// Paids constructor from the one used by the combine methods.
								paids = new Paids (host, posTerminal, fiscal, preDraft.Items.Total, deposit, fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive, paymenttype, ManualEntry, (short)0);
								EftPaymentPrintSlip.Print(paids.Result, fiscal, 2);
							} else {
								paids.ERROR_SCO = "Neuspesno izvrsenje akcije na fiskalnom stampacu";
							}
							
							// Runs after both a successful authorization and a failed deposit. On
							// every path that applied ModifyReceipt in this method, the receipt
							// leaves with its modifiers reversed.
							receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
						}
						#endregion
					}
				}
			}
			
			// The unused-coupon text is only set when no earlier error is present, so a device or
			// draft error is never overwritten.
			if(unusedBarcodesChecked && string.IsNullOrEmpty(paids.ERROR_SCO)) {
				paids.ERROR_SCO = "*Neiskorisceni popust kuponi";
			}
			
			return(paids);
		}

		/// <summary>
		/// Prepares a cheque payment for the current receipt, passing the scanned EAN and the value
		/// 301 to another Paids constructor overload. It does not print a slip or close the bill.
		/// Errors come back in ERROR_SCO of the returned object, which is never null.
		/// </summary>
		private Paids PaymentChequeSCO(System.Collections.Generic.List<PaymentTypeSCO> paymenttype, string ean) 
		{
			Paids paids = new Paids();
			if(receiptsMaster.Receipt.Total > new decimal(0)) {
				string cs300Message = CoverSCO();
				if(host.User.Point.Sector.Cover == false || cs300Message.Length == 0) {
					if(host.User.Point.Sector.Gratis == null || Gratis() == false) {
						receiptModifiersManager.ModifyReceipt(Albeno.Pos.Discounts.BillClosingType.Normal, receiptsMaster.Receipt);
						
						string addText = string.Empty;
						#region Dummy-transakcija
						if(addText.Length == 0) {
							Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();
							Albeno.Pos.Devices.Errors err1 = fiscal.Deposit(deposit, 0M);
							if(err1 == null) {
								Albeno.Pos.Discounts.Draft preDraft = receiptsMaster.Draft();
								Albeno.Pos.Devices.Errors err1_1 = ModifyDraft(preDraft, Albeno.Pos.Discounts.BillClosingType.Normal);
								if(err1_1 != null) {
									if(err1_1.Ptr != 207) {
										paids.ERROR_SCO = Strings.List[894] + ": " + err1_1.Message;
									} else {
										paids.ERROR_SCO = (err1_1.Message + "#MSG207#");
									}
									// On this path the method returns without calling
									// ReverseReceipt, unlike the deposit-failure branch below.
									return(paids);
								}
								if(!CheckUnusedBarcodesSCO(preDraft)) {
									unusedBarcodesChecked = false;
								}
								
								this.fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), preDraft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
								
								// On success the Paids built with 301 and the EAN is returned with
								// the receipt modifiers still applied.
								paids = new Paids (host, posTerminal, fiscal, preDraft.Items.Total, deposit, fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive, paymenttype, 301, ean);
							} else {
								receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
								paids.ERROR_SCO = "Neuspesno izvrsenje akcije na fiskalnom stampacu";
							}
						}
						#endregion
					}
				}
			}
			
			if(unusedBarcodesChecked && string.IsNullOrEmpty(paids.ERROR_SCO)) {
				paids.ERROR_SCO = "*Neiskorisceni popust kuponi";
			}
			
			return(paids);
		}

		/// <summary>
		/// Older combine-payment path. It has no positive-total check, runs RedeemOfferCheck before
		/// the modifiers are applied, prints the EFT slip for the collected payments before the
		/// draft is checked again, and does no loyalty processing after the bill closes. It returns
		/// cs300Message on success, which can be non-empty.
		/// </summary>
		private string PaymentCombineSCO_AAA(System.Collections.Generic.List<PaymentTypeSCO> paymenttype) 
		{
			string cs300Message = CoverSCO();
			if(host.User.Point.Sector.Cover == true && cs300Message.Length > 0) {
				return(cs300Message);
			}
			// When Gratis applies, cs300Message is returned. It may be non-empty here when Cover
			// is off.
			if(host.User.Point.Sector.Gratis != null && Gratis() == true) {
				return(cs300Message);
			}
			
			RedeemOfferCheck();

			receiptModifiersManager.ModifyReceipt(Albeno.Pos.Discounts.BillClosingType.Normal, receiptsMaster.Receipt);
			
			string addText = string.Empty;
			#region Dummy-transakcija
			if(addText.Length == 0) {
				Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();
				Albeno.Pos.Devices.Errors err1 = fiscal.Deposit(deposit, 0M);
				if(err1 == null) {
					Albeno.Pos.Discounts.Draft preDraft = receiptsMaster.Draft();
					Albeno.Pos.Devices.Errors err1_1 = ModifyDraft(preDraft, Albeno.Pos.Discounts.BillClosingType.Normal);
					if(err1_1 != null) {
						if(err1_1.Ptr != 207) {
							return(Strings.List[894] + ": " + err1_1.Message);
						} else {
							return (err1_1.Message + "#MSG207#");
						}
					}
					if(!CheckUnusedBarcodesSCO(preDraft)) {
						unusedBarcodesChecked = false;
						return(Strings.List[547]);
					}
					
					fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), preDraft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
					
					// This overload of Paids takes neither the manual-payment flag nor a
					// card-entry mode.
					Paids paids = new Paids (host, posTerminal, fiscal, preDraft.Items.Total, deposit, fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive, paymenttype);
					if(paids.ERROR_SCO.Length > 0) {
						return(paids.ERROR_SCO);
					}

					buffer = paids;
					paids.Start(null);
					paids.ShowSco(this);
					buffer = this;

					this.Refresh();
					
					PaymentCollection result = paids.Result;
					if(result != null) {
						Albeno.Pos.Discounts.Draft draft = receiptsMaster.Draft();
						draft.Payments = result;
						// The slip is printed for the collected payments before ModifyDraft. A
						// later draft or CloseBill failure therefore happens after the slip has
						// already printed.
						EftPaymentPrintSlip.Print(draft.Payments, fiscal, 2);
						Albeno.Pos.Devices.Errors err2 = ModifyDraft(draft, Albeno.Pos.Discounts.BillClosingType.Normal);
						if(err2 != null) {
							if(err2.Ptr != 207) {
								return(Strings.List[894] + ": " + err2.Message);
							} else {
								return (err2.Message + "#MSG207#");
							}
						}

						AskForLoyaltyVoucherIssue(draft);
						
						#region Drugi ET
						err1 = null;
						bool failed = false;
						int res = CloseBill(draft, true, false, ref failed, ref err1);
						if(res == 0) {
							this.OnDraft(draft);
							
							ResetControls();
						} else {
							receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
							if(res < 0) {
								Logs(draft, "ptr-03");
							}
							if(res == 349) {
								ResetControls();
							}
							if(failed == true) {
								OnDraftReset();
							} else if(res < 0) {
								this.Close();
							}
							// Same result-code handling as in PaymentCombineSCONew: a negative res
							// is logged and made positive to index Strings.List, and 349 resets
							// the controls.
							return(Strings.List[res < 0 ? -res : res] + (err1 != null ? "\n" + err1.Message : string.Empty));
						}
						#endregion
					} else {
						unusedBarcodesChecked = false;
						this.fiscal.Display(new String(' ', 40));

						receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
						
						this.Refresh();
						
						pointItems = null;
						pointItemsCouponDiscount.Clear();
						
						ResetBillDiscountChoice();
					}
				} else {
					// A failed zero-amount deposit reverses the modifiers and returns the device's
					// message unchanged.
					receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
					return(err1.Message);
				}
			}
			#endregion
			
			if(addText.Length > 0) {
				return(addText);
			}
			
			return(cs300Message);
		}

		/// <summary>
		/// Answers a getStatus request with Result "IFC_OK". From the request it uses only the user
		/// name, for logging, and the callbacksAllowed flag. The status, open transaction and
		/// request ID come from shared form state. If the JSON has no Data or AuthenticationData,
		/// building the log text throws NullReferenceException.
		/// </summary>
		private string JSON_getstatus(string jsonString) 
		{
			getStatus return1 = JsonConvert.DeserializeObject<getStatus>(jsonString);
			string ald = string.Empty;
			ald += "    GETTING Deserialized back\n\n"
				+ "          getStatus >> \n"
				+ "          user >> " + return1.Data.AuthenticationData.user + "\n"
				+ "          password >> ***\n"
				+ "          Request >> " + return1.Request + "\n";
			
			// BeginInvoke posts the log call to the thread that owns the form's handle and returns
			// at once, so the reply is not held up by the UI.
			this.BeginInvoke(new Action<string>(this.LogMeJSON), ald);
			
			// Stores callbacksAllowed from the request in transactionCollectionSCO, where it stays
			// until the next call overwrites it.
			transactionCollectionSCO.setcallBacksAllowed(return1.Data.callbacksAllowed);
			
			// The status string and open transaction are read from state that signOn and other
			// handlers update. Tender descriptors and the finished transaction are always sent as
			// null.
			var data1 = new Albeno.Pos.SCO.POSStatusShort{
				customerCardAllowed = true,
				finishedTransaction = null,
				openTransaction = openTransactionLoyalty,
				status = transactionCollectionSCO.PosStatusStatus,
				tenderDescriptors = null
			};
			
			var data2 = new Albeno.Pos.SCO.ResponceGetStatusdata{
				POSStatus = data1,
				Result = "IFC_OK"
			};

			// The ResponceGetStatus field is replaced on each call, so it holds only the latest
			// reply. RequestID is taken from transactionCollectionSCO, not from the request.
			ResponceGetStatus = new Albeno.Pos.SCO.ResponceGetStatus();
			ResponceGetStatus.Data = data2;
			ResponceGetStatus.RequestID = transactionCollectionSCO.GetRequestID.ToString();
			ResponceGetStatus.Response = "OK";
			ResponceGetStatus.Request = "getStatus";

			string jsonData = JsonConvert.SerializeObject(ResponceGetStatus);
		
			// The prefix counts UTF-16 characters of the JSON, not encoded bytes. A 57-character
			// body goes out as "57\n" followed by the body.
			return (jsonData.Length.ToString() + "\n" + jsonData);	
		}

		/// <summary>
		/// Identical to JSON_getstatus, including the callbacksAllowed update, except that Result
		/// is "IFC_ERROR_OTHER".
		/// </summary>
		private string JSON_getstatusError(string jsonString) 
		{
			getStatus return1 = JsonConvert.DeserializeObject<getStatus>(jsonString);
			string ald = string.Empty;
			ald += "    GETTING Deserialized back\n\n"
				+ "          getStatus >> \n"
				+ "          user >> " + return1.Data.AuthenticationData.user + "\n"
				+ "          password >> ***\n"
				+ "          Request >> " + return1.Request + "\n";
			
			this.BeginInvoke(new Action<string>(this.LogMeJSON), ald);
			
			transactionCollectionSCO.setcallBacksAllowed(return1.Data.callbacksAllowed);
			
			var data1 = new Albeno.Pos.SCO.POSStatusShort{
				customerCardAllowed = true,
				finishedTransaction = null,
				openTransaction = openTransactionLoyalty,
				status = transactionCollectionSCO.PosStatusStatus,
				tenderDescriptors = null
			};
			
			var data2 = new Albeno.Pos.SCO.ResponceGetStatusdata{
				POSStatus = data1,
				Result = "IFC_ERROR_OTHER"
			};

			ResponceGetStatus = new Albeno.Pos.SCO.ResponceGetStatus();
			ResponceGetStatus.Data = data2;
			ResponceGetStatus.RequestID = transactionCollectionSCO.GetRequestID.ToString();
			ResponceGetStatus.Response = "OK";
			ResponceGetStatus.Request = "getStatus";

			string jsonData = JsonConvert.SerializeObject(ResponceGetStatus);
		
			return (jsonData.Length.ToString() + "\n" + jsonData);	
		}

		/// <summary>
		/// Answers a signOn request by running LogonSCO. An empty string from LogonSCO means
		/// success; any other text becomes the error text in all three message slots. The result
		/// also sets the shared POS status that getStatus later reports.
		/// </summary>
		private string JSON_signon(string jsonString) 
		{
			SignOn return1 = JsonConvert.DeserializeObject<SignOn>(jsonString);
			string ald = string.Empty;
			ald += "    GETTING Deserialized back\n\n"
				+ "           password >> ***\n"
				+ "           user >> " + return1.Data.AuthenticationData.user + "\n"
				+ "           name >> " + return1.Data.name + "\n"
				+ "           pass >> ***\n"
				+ "           trainingmode >> " + return1.Data.trainingMode + "\n"
				+ "           request >> " + return1.Request;
			
			this.BeginInvoke(new Action<string>(this.LogMeJSON), ald);

			// When PASSWORD_SCO is non-empty it is used in place of the password in the request.
			string checkpass = LogonSCO((PASSWORD_SCO.Length > 0 ? PASSWORD_SCO : return1.Data.AuthenticationData.password));

			var data1 = new Albeno.Pos.SCO.customerInfo{
				translatableTextParams = emptystringJSON,
				untranslatableText = checkpass
			};
			var data2 = new Albeno.Pos.SCO.customerInfo{
				translatableTextParams = emptystringJSON,
				untranslatableText = checkpass
			};
			var data3 = new Albeno.Pos.SCO.ErrorDetails{
				attendantInfo = data1,
				custometInfo = data2,
				urgent = true
			};
			
			var data41 = new Albeno.Pos.SCO.customerInfo{
				translatableTextParams = emptystringJSON,
				untranslatableText = checkpass
			};
			// The status in this reply is the fixed value "OperatorSignedOn", whatever the logon
			// result. The shared status is set separately below.
			var data42 = new Albeno.Pos.SCO.ResponceAuthenticationData{
				customerCardAllowed = true,
				finishedTransaction = null,
				openTransaction = null,
				status = "OperatorSignedOn",
				tenderDescriptors = null
			};
			var data4 = new Albeno.Pos.SCO.ErrorDetailsData{
				ErrorDetails = data3,
				Message = data41,
				POSStatus = data42,
				Result = (checkpass.Length == 0 ? "IFC_OK" : "IFC_ERROR_OTHER")
			};

			this.signOnResponce = new SignOnResponce();
			signOnResponce.Data = data4;
			signOnResponce.Request = "signOn";

			// The status is first set to OperatorSignedOff and moved to TransactionActive only on
			// IFC_OK, so a failed logon always leaves it signed off. The value passed to
			// seterrorAfterZreport is also set only on success.
			transactionCollectionSCO.setposStatusStatus("OperatorSignedOff");
			if(data4.Result == "IFC_OK") {
				transactionCollectionSCO.setposStatusStatus("TransactionActive");
				transactionCollectionSCO.seterrorAfterZreport("IFC_OK");
			}
			// The full error-details block is kept in transactionCollectionSCO for later use,
			// whatever the result.
			transactionCollectionSCO.setErrorDetailsData(data4);

			string jsonData = JsonConvert.SerializeObject(signOnResponce);
		
			return (jsonData.Length.ToString() + "\n" + jsonData);	
		}

		/// <summary>
		/// Answers startTransaction with IFC_OK and an empty open transaction. It clears the
		/// amounts and payment type kept from the previous transaction, can switch the string table
		/// to English, and starts a new bill through InitializeBill.
		/// </summary>
		private string JSON_starttransaction(string jsonString) 
		{
			startTransaction return1 = JsonConvert.DeserializeObject<startTransaction>(jsonString);
			string ald = string.Empty;
			ald += "      GETTING Deserialized back\n\n"
				+ "               password >> ***\n"
				+ "               user >> " + return1.Data.AuthenticationData.user + "\n"
				+ "               languageId >> " + return1.Data.languageId + "\n"
				+ "               salesReturn >> " + return1.Data.salesReturn.ToString() + "\n"
				+ "               request >> " + return1.Request;
			this.BeginInvoke(new Action<string>(this.LogMeJSON), ald);

			// Payment state from the previous transaction is cleared before the new one starts.
			// PaymentTypeAmount is only cleared when it exists.
			if(PaymentTypeAmount != null) 
				PaymentTypeAmount.Clear();
			
			transactionCollectionSCO.setPaymentTypeSCO(null);

			// The comparison is case-insensitive ("EN" matches too). Other language ids leave the
			// current string table as it is. Strings.List[87] is read below, after this switch, so
			// the reply's messages already come from the selected table.
			if(return1.Data.languageId != null && return1.Data.languageId.ToLower() == "en")
				Albeno.Pos.Formats.Strings.Initialize(1);

			var data1 = new Albeno.Pos.SCO.openTransaction{
				cancelled = false,
				change = 0,
				itemEntries = emptyItemEntryJSON,
				remainingAmount = 0,
				tenderEntries = emptyTenderEntryJSON,
				textEntries = emptyTextEntryJSON,
				totalWithTax = 0
			};
			try
			{
				// The id is the POS number, a dash and the current receipt number, for example
				// "3-1520". Any exception while reading them, such as a null user or point, gives
				// "0".
				data1.transactionId = posConfiguration.PosNumber.ToString() + "-" + host.User.Point.Receipt.ToString();
			}
			catch
			{ 
				data1.transactionId = "0";
			}

			// The open transaction is reported with zero totals and empty entry lists, with the
			// status TransactionActive and preparePaymentAllowed false.
			var data2 = new Albeno.Pos.SCO.openTransactionPOSStatus{
				addCouponAllowed = false,
				addEtopupAllowed = true,
				addItemAllowed = true,
				addVoucherAllowed = true,
				customerCardAllowed = true,
				finishedTransaction = null,
				openTransaction = data1,
				preparePaymentAllowed = false,
				status = "TransactionActive",
				tenderDescriptors = null,
				unpreparePaymentAllowed = true,
				voidTransactionAllowed = true
			};

			var data31 = new Albeno.Pos.SCO.customerInfo{
				translatableTextParams = emptystringJSON,
				untranslatableText = Strings.List[87]
			};
			var data32 = new Albeno.Pos.SCO.customerInfo{
				translatableTextParams = emptystringJSON,
				untranslatableText = Strings.List[87]
			};
			var data3 = new Albeno.Pos.SCO.ErrorDetails{
				attendantInfo = data31,
				custometInfo = data32,
				urgent = true
			};

			var data41 = new Albeno.Pos.SCO.customerInfo{
				translatableTextParams = emptystringJSON,
				untranslatableText = Strings.List[87]
			};
			var data4 = new Albeno.Pos.SCO.openTransactionData{
				ErrorDetails = data3,
				Message = data41,
				POSStatus = data2,
				Result = "IFC_OK"
			};

			// InitializeBill runs after the reply objects are built but before serialization, and
			// only in this success variant.
			InitializeBill();

			// The startTransactionResponce field is replaced on each call and keeps the latest
			// reply.
			startTransactionResponce = new Albeno.Pos.SCO.startTransactionResponce();
			startTransactionResponce.Data = data4;
			startTransactionResponce.Request = "startTransaction";

			string jsonData = JsonConvert.SerializeObject(startTransactionResponce);
		
			return (jsonData.Length.ToString() + "\n" + jsonData);	
		}

		/// <summary>
		/// Same as JSON_starttransaction, including clearing payment state and the language switch,
		/// but it does not call InitializeBill and reports Result "IFC_ERROR_OTHER". The POS status
		/// inside still reads TransactionActive.
		/// </summary>
		private string JSON_starttransactionError(string jsonString) 
		{
			startTransaction return1 = JsonConvert.DeserializeObject<startTransaction>(jsonString);
			string ald = string.Empty;
			ald += "      GETTING Deserialized back\n\n"
				+ "               password >> ***\n"
				+ "               user >> " + return1.Data.AuthenticationData.user + "\n"
				+ "               languageId >> " + return1.Data.languageId + "\n"
				+ "               salesReturn >> " + return1.Data.salesReturn.ToString() + "\n"
				+ "               request >> " + return1.Request;
			this.BeginInvoke(new Action<string>(this.LogMeJSON), ald);

			if(PaymentTypeAmount != null) 
				PaymentTypeAmount.Clear();
			
			transactionCollectionSCO.setPaymentTypeSCO(null);

			if(return1.Data.languageId != null && return1.Data.languageId.ToLower() == "en")
				Albeno.Pos.Formats.Strings.Initialize(1);

			var data1 = new Albeno.Pos.SCO.openTransaction{
				cancelled = false,
				change = 0,
				itemEntries = emptyItemEntryJSON,
				remainingAmount = 0,
				tenderEntries = emptyTenderEntryJSON,
				textEntries = emptyTextEntryJSON,
				totalWithTax = 0
			};
			try
			{
				data1.transactionId = posConfiguration.PosNumber.ToString() + "-" + host.User.Point.Receipt.ToString();
			}
			catch
			{ 
				data1.transactionId = "0";
			}

			var data2 = new Albeno.Pos.SCO.openTransactionPOSStatus{
				addCouponAllowed = false,
				addEtopupAllowed = true,
				addItemAllowed = true,
				addVoucherAllowed = true,
				customerCardAllowed = true,
				finishedTransaction = null,
				openTransaction = data1,
				preparePaymentAllowed = false,
				status = "TransactionActive",
				tenderDescriptors = null,
				unpreparePaymentAllowed = true,
				voidTransactionAllowed = true
			};

			var data31 = new Albeno.Pos.SCO.customerInfo{
				translatableTextParams = emptystringJSON,
				untranslatableText = Strings.List[87]
			};
			var data32 = new Albeno.Pos.SCO.customerInfo{
				translatableTextParams = emptystringJSON,
				untranslatableText = Strings.List[87]
			};
			var data3 = new Albeno.Pos.SCO.ErrorDetails{
				attendantInfo = data31,
				custometInfo = data32,
				urgent = true
			};

			var data41 = new Albeno.Pos.SCO.customerInfo{
				translatableTextParams = emptystringJSON,
				untranslatableText = Strings.List[87]
			};
			var data4 = new Albeno.Pos.SCO.openTransactionData{
				ErrorDetails = data3,
				Message = data41,
				POSStatus = data2,
				Result = "IFC_ERROR_OTHER"
			};

			// Serialized and length-prefixed the same way as the other handlers.
			startTransactionResponce = new Albeno.Pos.SCO.startTransactionResponce();
			startTransactionResponce.Data = data4;
			startTransactionResponce.Request = "startTransaction";

			string jsonData = JsonConvert.SerializeObject(startTransactionResponce);
		
			return (jsonData.Length.ToString() + "\n" + jsonData);	
		}
	}
}

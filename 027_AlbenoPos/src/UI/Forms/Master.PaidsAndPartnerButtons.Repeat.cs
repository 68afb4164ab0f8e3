/*
 * Drives the payment-closing buttons of the main sales form and the two price-lookup buttons. The
 * payment button takes one of two paths: the standard path builds a draft, runs the payment dialog
 * and closes the bill through the fiscal device; the Kpos2 path builds discount boxes, can apply a
 * card bonus, and closes through CloseBillKpos2. The partner button closes the bill against an
 * institution chosen in a dialog, with payment days, an optional generic document code and a due
 * date. All three closing paths apply receipt modifiers first and call ReverseReceipt on their
 * abort paths. While a modal dialog is open, the buffer field points at it and is set back to this
 * form afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Albeno.Pos.Configuration;
using Albeno.Pos.ConsoleCommands;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Formats;
using Albeno.Pos.Formats.BitLayout;
using Albeno.Pos.Hosts;
using Albeno.Pos.InvestigatoryProcurements;
using Albeno.Pos.Kpos2;
using Albeno.Pos.Lotteries;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.LoyaltyWeb.Models;
using Albeno.Pos.Obrambai;
using Albeno.Pos.OnlineVPD;
using Albeno.Pos.OCPENY;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using Albeno.Pos.Scales;
using Albeno.Pos.Transaction;
using Albeno.Pos.Helpers;
using log4net;
using LogOn;

namespace Albeno.Pos.UI.Forms
{
	internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
	{
		/// <summary>
		/// Payment button handler. In the standard path the order is: coupons and modifiers,
		/// deposit check, draft modification, unused-barcode check, payment dialog, then CloseBill.
		/// Each failure after ModifyReceipt undoes the modifiers with ReverseReceipt so the open
		/// receipt goes back to its unmodified state. In the Kpos2 path the dialog is a plain Paids
		/// form and CloseBillKpos2 finishes the bill.
		/// </summary>
		private void buttonPaids_Clicked(object sender, EventArgs e)
		{
			// In the OnlyPOSApp training mode no payment is taken; the click is routed to the
			// training-restriction handler instead.
			bool flag = this.trainingMode == TrainingModeFiscalType.OnlyPOSApp;
			if (flag)
			{
				this.buttonTrainingRestriction_Clicked(sender, new EventArgsOnTraining());
			}
			else
			{
				// Packages are added before any check. The cancel branch after the payment dialog
				// removes them again with RemovePackages.
				AddPackages();

				logOnPos.ActionLog("[INFO] [NAPLATA TASTER]", 31, ILogOnPosType.MLP_PAYMENT_IN);

				// Only for an Mscan self-scan receipt whose EnableMScan button has Ptr 897. In
				// that case an alert with instructions for deactivating the basket is shown and
				// payment does not start.
				bool flag2 = this.receiptsMaster.IsSelfScan == ReceiptHandlerType.Mscan && this.buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr == 897;
				if (flag2)
				{
					MessageAlert.Show(this, "Ukoliko želite da odustanete od provere morate deaktivirati korpu na sledeći način" + Environment.NewLine + Environment.NewLine + "- Pritisnite taster [Ostalo\\ Kasa\\ Sken za tren – Završetak računa]" + Environment.NewLine + "- Zatim pritisnite [Sken za tren – Odustani]");
				}
				else
				{
					// A null Kpos2 host selects the standard payment path. Otherwise the else
					// branch uses Kpos2 discount boxes.
					bool flag3 = this.host.Kpos2 == null;
					if (flag3)
					{
						// All three conditions must hold, evaluated left to right with
						// short-circuit. The total must be positive. Cover() runs only when the
						// sector requires cover and must return true. Gratis() runs only when a
						// Gratis setting exists and must return false. A zero or negative total
						// does nothing on this path.
						bool flag4 = this.receiptsMaster.Receipt.Total > 0m && (!this.host.User.Point.Sector.Cover || this.Cover()) && (this.host.User.Point.Sector.Gratis == null || !this.Gratis());
						if (flag4)
						{
							this.AddLoyaltyCardValidatorCoupons();
							// A true result from Card() ends the handler here, before any coupon
							// or modifier is applied.
							bool flag5 = this.Card();
							if (!flag5)
							{
								// The coupon selector is built in a different mode when the
								// EnableDiscountCouponActivation static item equals 2. It is then
								// run against this form before offers are checked and the receipt
								// is modified.
								BarcodeBillDiscountSelectfactory.Create(this.receiptModifiersManager, this.receiptsMaster.Receipt.BarcodeCoupons, this.host.User.Point.StaticItems.GetInteger(StaticItemType.EnableDiscountCouponActivation) == 2).Select(this);
								this.RedeemOfferCheck();
								// Modifiers are applied for a normal closing. Every later abort in
								// this path must call ReverseReceipt to undo them.
								this.receiptModifiersManager.ModifyReceipt(BillClosingType.Normal, this.receiptsMaster.Receipt);
								this.OnInitializeBillPromoMessage(PromoMessageOnScreenType.EndOfBill);
								// Payment continues only when Ac returns false for the key that
								// opened payments.
								bool flag6 = !this.Ac(this.buttonPayments.ButtonKeysArgs);
								if (flag6)
								{
									Deposit deposit = new Deposit();
									// Queries the fiscal device with a zero amount. A null Errors
									// means success; otherwise the else branch reverses the
									// modifiers and shows the device message.
									Errors errors = this.fiscal.Deposit(deposit, 0m);
									bool flag7 = errors == null;
									if (flag7)
									{
										Draft draft = this.receiptsMaster.Draft();
										// The draft taken before payment is modified so that the
										// totals shown and passed to the payment dialog match what
										// will be closed.
										Errors errors2 = this.ModifyDraft(draft, BillClosingType.Normal);
										bool flag8 = errors2 != null;
										if (flag8)
										{
											this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
											Message.Show(this, Strings.List[0], Strings.List[894], errors2.Message);
										}
										else
										{
											// When the unused-barcode check fails, the flag is
											// cleared so the check runs again on the next attempt,
											// and the modifiers are undone.
											bool flag9 = !this.CheckUnusedBarcodes(draft);
											if (flag9)
											{
												this.unusedBarcodesChecked = false;
												this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
											}
											else
											{
												// The format puts the label first, then the live
												// item count left-aligned in 10 characters, then the
												// total right-aligned in 10. For example, 12 items
												// with 2 deleted shows a count of 10.
												this.fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (this.receiptsMaster.Receipt.Items.Count - this.receiptsMaster.Receipt.Deleted).ToString(Digits.Local), draft.Items.Total.ToString("N2", Digits.LocalFull)));
												this.secondaryDisplay.Display(Strings.List[822].ToUpper() + ": " + (this.receiptsMaster.Receipt.Items.Count - this.receiptsMaster.Receipt.Deleted).ToString(Digits.Local), string.Empty, string.Empty, string.Empty, string.Empty, draft.Items.Total.ToString("N2", Digits.LocalFull), string.Empty);
												// The key is captured before the form is disabled.
												// It is replayed into the payment dialog so the
												// dialog starts on the same shortcut.
												Keys keyArgs = this.buttonPayments.ButtonKeysArgs;
												// The form stays disabled while the payment dialog
												// is open. It is re-enabled after both the paid and
												// the cancelled outcome.
												this.Enabled = false;
												// The factory receives the modified draft and the
												// deposit just read. It also gets a payment
												// implementation chosen from the sector's
												// PaymentTaxFree setting and the current
												// profitAppHelper, which is read back from the
												// dialog once it closes.
												IPaids paids = new PaidsFactory().OnPaids(this, this.host, this.posTerminal, this.fiscal, draft, deposit, this.fiscal.PaidBorder, this.fiscal.PaidHeader, this.receiptModifiersManager.IsActive, GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(draft, this.host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)), this.backsReturnedGoods, new PaymentImplemeterFactory().Create(this.host.User.Point.Sector.PaymentTaxFree, draft, this.partnerProxy), this.profitAppHelper, e, this.textInputStart.Location);
												// While the dialog is modal, buffer and the QR
												// reader are pointed at it. Both are restored right
												// after ShowDialog returns.
												this.buffer = paids.Buffer;
												this.SetReaderQR(true);
												paids.Start(null);
												paids.OnShortCutKey(keyArgs);
												paids.ShowDialog(this);
												this.buffer = this;
												this.SetReaderQR(false);
												paids.SetCashBacks(draft, this);
												// The dialog's outcome replaces the form's
												// profitAppHelper state and returned-goods list, so
												// they carry over to the next bill.
												this.profitAppHelper = paids.CheckProfitAppTransType;
												this.Refresh();
												PaymentCollection result = paids.Result;
												this.backsReturnedGoods = paids.ReturnedGoods;
												// A null Result means the operator cancelled
												// payment. The else branch then undoes packages,
												// modifiers, point items, coupons, loyalty offer and
												// bill discount choice.
												bool flag10 = result != null;
												if (flag10)
												{
													// A fresh draft is built after payment and receives
													// the collected payments. EFT slips are printed
													// before the draft is modified again and the bill is
													// closed.
													Draft draft2 = this.receiptsMaster.Draft();
													draft2.Payments = result;
													EftPaymentPrintSlip.Print(draft2.Payments, this.fiscal, 2);
													draft2.BacksReturnedGoods = this.backsReturnedGoods;
													Errors errors3 = this.ModifyDraft(draft2, BillClosingType.Normal);
													this.AskForLoyaltyVoucherIssue(draft2);
													// errors is cleared so that it only carries the
													// message CloseBill reports. flag11 is likewise an
													// output telling whether the draft must be reset.
													errors = null;
													bool flag11 = false;
													draft2.GiftFree = this.FreeGift();
													// Zero means the bill closed. The draft is then
													// handed on and the transaction recorded, and the
													// controls are reset for the next receipt.
													int num = this.CloseBill(draft2, true, false, ref flag11, ref errors);
													bool flag12 = num == 0;
													if (flag12)
													{
														this.OnDraft(draft2);
														this.OnSetTransaction(draft2);
														this.ResetControls();
													}
													else
													{
														paids.RevertTransaction(draft2, this);
														this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
														// The message text is looked up by the absolute
														// value of the code. For example, -5 and 5 both show
														// Strings.List[5], and any device error text is
														// appended on a new line.
														Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[(num < 0) ? (-num) : num] + ((errors != null) ? ("\n" + errors.Message) : string.Empty));
														// A negative code also writes the draft to the log
														// under "ptr-03". Unless flag11 asked for a draft
														// reset, it then closes this form.
														bool flag13 = num < 0;
														if (flag13)
														{
															this.Logs(draft2, "ptr-03");
														}
														bool flag14 = num == 349 && Permit.Show(this, Strings.List[340], Strings.List[341]);
														if (flag14)
														{
															this.ResetControls();
														}
														// When CloseBill asks for a reset, the draft is
														// reset and the form stays open. Otherwise a
														// negative code closes the form and a positive one
														// leaves the receipt in place.
														bool flag15 = flag11;
														if (flag15)
														{
															this.OnDraftReset();
														}
														else
														{
															bool flag16 = num < 0;
															if (flag16)
															{
																this.Close();
															}
														}
													}
												}
												else
												{
													// Cancel path: packages, customer displays,
													// modifiers and every per-bill discount state are
													// rolled back so the receipt can be edited or paid
													// again.
													this.RemovePackages();
													this.unusedBarcodesChecked = false;
													this.fiscal.Display(new string(' ', 40));
													this.secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
													this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
													this.Refresh();
													this.pointItems = null;
													this.pointItemsCouponDiscount.Clear();
													bool flag17 = this.ILoyaltySuperCardRedeemOffer != null;
													if (flag17)
													{
														this.ILoyaltySuperCardRedeemOffer.Deactivate(true);
													}
													this.ResetBillDiscountChoice();
													paids.CancelCashBacMessageInfo(this);
													this.profitAppHelper = ProfitAppRequestType.None;
												}
												// Runs after both the paid and the cancelled outcome
												// of the dialog.
												this.Enabled = true;
											}
										}
									}
									else
									{
										// The fiscal deposit query failed, so modifiers are undone
										// and the device message is shown.
										this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
										Message.Show(this, Strings.List[0], Strings.List[32], errors.Message);
									}
								}
							}
						}
					}
					else
					{
						// Kpos2 path. With a positive total a bill is paid; with a zero or
						// negative total the else branch closes a zero bill if the receipt has
						// items.
						bool flag18 = this.receiptsMaster.Receipt.Total > 0m;
						if (flag18)
						{
							Deposit deposit2 = new Deposit();
							// Without a Kpos2 card there is no bonus. The box only gets the
							// regular discount that Discounts.Off computes from KposV1, or zero
							// when that amount is zero.
							bool flag19 = this.receiptsMaster.Receipt.Kpos2.Card == null;
							if (flag19)
							{
								decimal num2 = this.receiptsMaster.KposV1();
								decimal num3 = (num2 == 0m) ? 0m : this.host.Kpos2.Discounts.Off(num2);
								Box box = this.receiptsMaster.Box1(num3);
								box.Bonus = false;
								// A partner stick closes the whole box total as a single partner
								// payment after confirmation. No payment dialog or deposit query
								// is involved.
								bool flag20 = this.receiptsMaster.Receipt.Kpos2.Stick != null && this.receiptsMaster.Receipt.Kpos2.Stick.Partner;
								if (flag20)
								{
									bool flag21 = Permit.Show(this, Strings.List[88], Strings.List[370]);
									if (flag21)
									{
										PaymentCollection paymentCollection = new PaymentCollection();
										paymentCollection.Add(new Payment(this.host.User.Point.Sector.Partner.Id, box.Items.Total, this.host.User.Point.Sector.Partner.Fiscal));
										this.CloseBillKpos2(box, paymentCollection, null);
									}
								}
								else
								{
									// The deposit query must succeed before the plain Paids dialog
									// opens for the box total.
									Errors errors4 = this.fiscal.Deposit(deposit2, 0m);
									bool flag22 = errors4 == null;
									if (flag22)
									{
										this.fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (this.receiptsMaster.Receipt.Items.Count - this.receiptsMaster.Receipt.Deleted).ToString(Digits.Local), box.Items.Total.ToString("N2", Digits.LocalFull)));
										// A fresh empty Draft and a null payment implementation
										// are passed, so this dialog only collects payments for
										// the given amount.
										Paids paids2 = new Paids(this.host, this.posTerminal, this.fiscal, box.Items.Total, deposit2, this.fiscal.PaidBorder, this.fiscal.PaidHeader, this.receiptModifiersManager.IsActive, GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(new Draft(), 0), this.backsReturnedGoods, new PaymentImplemeterNull());
										this.buffer = paids2;
										this.SetReaderQR(true);
										paids2.Start(null);
										paids2.ShowDialog(this);
										this.buffer = this;
										this.SetReaderQR(false);
										this.Refresh();
										PaymentCollection result2 = paids2.Result;
										bool flag23 = result2 != null;
										if (flag23)
										{
											this.CloseBillKpos2(box, result2, null);
										}
									}
									else
									{
										Message.Show(this, Strings.List[0], Strings.List[32], errors4.Message);
									}
								}
							}
							else
							{
								// With a card, the operator first confirms using the amount from
								// KposV1. Declining skips the card query and pays a bonus-flagged
								// box without card discount, in the else branch.
								decimal num2 = this.receiptsMaster.KposV1();
								bool flag24 = Permit.Show(this, Strings.List[260], Strings.List[261] + num2.ToString("N2", Digits.LocalFull));
								if (flag24)
								{
									this.Refresh();
									Wait wait = Wait.Show(Strings.List[258]);
									try
									{
										decimal wide = 0m;
										// The card query returns its amount through the out
										// parameter. Any exception inside the try, including from
										// this call, closes the wait window and shows the message
										// in the catch block.
										Albeno.Pos.Kpos2.Card kposCard = this.host.Kpos2.Card(this.host.User.Point.Sector.Unit.Ptr, null, this.receiptsMaster.Receipt.Kpos2.Card.Ptr, out wide);
										wait.Close();
										decimal num3 = (num2 == 0m) ? 0m : this.host.Kpos2.Discounts.Off(num2);
										Box box = this.receiptsMaster.Box1(num3);
										box.Bonus = false;
										decimal d = this.receiptsMaster.KposVOff();
										// When Kpos2.Wide is set, the receipt amount is added to
										// the card amount before the bonus rate is looked up;
										// otherwise the card amount alone is used.
										decimal num4 = this.host.Kpos2.Wide ? (wide + num2) : wide;
										// num5 is used as a percentage of num4. For example, num4
										// = 1000 with num5 = 5 gives num6 = 1000 × 0.05 = 50.00.
										decimal num5 = (num4 == 0m) ? 0m : this.host.Kpos2.Discounts2.Off(num4);
										decimal num6 = (num5 == 0m) ? 0m : decimal.Round(num4 * (num5 / 100m), 2);
										// num7 expresses num6 as a percentage of KposVOff. With
										// num6 = 50 and d = 400, num7 = 12.5.
										decimal num7 = 100m * (num6 / d);
										decimal num8 = decimal.Round(num7, 2);
										// Rounding up is undone by subtracting 0.01, so the result
										// never exceeds num7. For example, num7 = 16.666… rounds
										// to 16.67, which is larger, so num8 becomes 16.66.
										bool flag25 = num8 > num7;
										if (flag25)
										{
											num8 -= new decimal(1, 0, 0, false, 2);
										}
										bool flag26 = num8 < new decimal(0, 0, 0, false, 2);
										if (flag26)
										{
											num8 = new decimal(0, 0, 0, false, 2);
										}
										// After being held at 0.00 or above, num8 is also capped
										// at the Kpos2.Off limit. For example, 16.66 becomes 10
										// when Off is 10.
										bool flag27 = num8 > this.host.Kpos2.Off;
										if (flag27)
										{
											num8 = this.host.Kpos2.Off;
										}
										Box box2;
										// Box2 is rebuilt with the percentage lowered by 0.01 on
										// each pass until its discount Off2 is no larger than the
										// bonus amount num6. This keeps the applied bonus within
										// the earned amount even after per-item rounding.
										for (;;)
										{
											box2 = this.receiptsMaster.Box2(num8, this.host.Kpos2.Off);
											bool flag28 = box2.Off2 <= num6;
											if (flag28)
											{
												break;
											}
											num8 -= new decimal(1, 0, 0, false, 2);
											bool flag29 = num8 < new decimal(0, 0, 0, false, 2);
											if (flag29)
											{
												num8 = new decimal(0, 0, 0, false, 2);
											}
										}
										box2.Bonus = true;
										box2.Bonus0 = num2;
										// Bonus1 scales num4 by the share of the bonus actually
										// used. For example, Off2 = 40 of num6 = 50 with num4 =
										// 1000 gives 800.00, and it is zero when num6 is zero.
										box2.Bonus1 = decimal.Round((num6 == 0m) ? 0m : (box2.Off2 / num6 * num4), 2);
										Errors errors5 = this.fiscal.Deposit(deposit2, 0m);
										bool flag30 = errors5 == null;
										if (flag30)
										{
											PaymentCollection paymentCollection2 = null;
											KposOption kposOption = new KposOption(num2, box.Off, box.Off1, box2.Off2, box.Total + box.Off, box.Items.Total, box2.Items.Total);
											DialogResult dialogResult = kposOption.ShowDialog(this);
											// Yes pays the bonus box box2 and No pays the regular
											// box. Every case returns, so the message after the
											// switch only shows when the deposit query failed.
											switch (dialogResult)
											{
											case DialogResult.Cancel:
												return;
											case DialogResult.Yes:
											{
												bool flag31 = this.receiptsMaster.Receipt.Kpos2.Stick != null && this.receiptsMaster.Receipt.Kpos2.Stick.Partner;
												if (flag31)
												{
													bool flag32 = Permit.Show(this, Strings.List[88], Strings.List[370]);
													if (flag32)
													{
														paymentCollection2 = new PaymentCollection();
														paymentCollection2.Add(new Payment(this.host.User.Point.Sector.Partner.Id, box2.Items.Total, this.host.User.Point.Sector.Partner.Fiscal));
													}
												}
												else
												{
													this.fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (this.receiptsMaster.Receipt.Items.Count - this.receiptsMaster.Receipt.Deleted).ToString(Digits.Local), box2.Items.Total.ToString("N2", Digits.LocalFull)));
													Paids paids3 = new Paids(this.host, this.posTerminal, this.fiscal, box2.Items.Total, deposit2, this.fiscal.PaidBorder, this.fiscal.PaidHeader, this.receiptModifiersManager.IsActive, GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(new Draft(), 0), this.backsReturnedGoods, new PaymentImplemeterNull());
													this.buffer = paids3;
													paids3.Start(null);
													this.SetReaderQR(true);
													paids3.ShowDialog(this);
													this.buffer = this;
													this.SetReaderQR(false);
													paymentCollection2 = paids3.Result;
													this.Refresh();
												}
												bool flag33 = paymentCollection2 != null;
												if (flag33)
												{
													// The extra receipt lines are built only when a
													// bonus discount was applied. They hold the card
													// number, id, name, optional address, the card
													// amount, the rate with its amount, and Off2.
													StringCollection stringCollection = null;
													bool flag34 = box2.Off2 > 0m;
													if (flag34)
													{
														stringCollection = new StringCollection();
														stringCollection.Add(Strings.List[185]);
														stringCollection.Add(Strings.List[281]);
														stringCollection.Add(string.Empty);
														stringCollection.Add(string.Empty);
														stringCollection.Add(string.Empty);
														stringCollection.Add(Strings.List[186]);
														stringCollection.Add(Strings.List[283]);
														stringCollection.Add(Strings.List[185]);
														stringCollection.Add(string.Format("{0,-16}{1,14}", Strings.List[280], kposCard.Number));
														stringCollection.Add(string.Format("{0,-16}{1,14}", Strings.List[276], kposCard.Id));
														stringCollection.Add(kposCard.Name);
														bool flag35 = kposCard.Address != null && kposCard.Address.Length > 0;
														if (flag35)
														{
															stringCollection.Add(kposCard.Address);
														}
														stringCollection.Add(string.Empty);
														stringCollection.Add(Strings.List[186]);
														stringCollection.Add(Strings.List[283]);
														stringCollection.Add(Strings.List[185]);
														stringCollection.Add(string.Format("{0,-16}{1,14}", Strings.List[277], num4.ToString("N2", Digits.LocalFull)));
														stringCollection.Add(string.Format("{0,-10}{1,-6}{2,14}", Strings.List[278], num5.ToString("N2", Digits.LocalFull) + "%", num6.ToString("N2", Digits.LocalFull)));
														stringCollection.Add(string.Format("{0,-16}{1,14}", Strings.List[282], box2.Off2.ToString("N2", Digits.LocalFull)));
														stringCollection.Add(Strings.List[185]);
													}
													this.CloseBillKpos2(box2, paymentCollection2, stringCollection);
												}
												return;
											}
											// The regular box without bonus is paid, by partner
											// payment or dialog, just as in the no-card path.
											case DialogResult.No:
											{
												bool flag36 = this.receiptsMaster.Receipt.Kpos2.Stick != null && this.receiptsMaster.Receipt.Kpos2.Stick.Partner;
												if (flag36)
												{
													bool flag37 = Permit.Show(this, Strings.List[88], Strings.List[370]);
													if (flag37)
													{
														paymentCollection2 = new PaymentCollection();
														paymentCollection2.Add(new Payment(this.host.User.Point.Sector.Partner.Id, box.Items.Total, this.host.User.Point.Sector.Partner.Fiscal));
													}
												}
												else
												{
													this.fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (this.receiptsMaster.Receipt.Items.Count - this.receiptsMaster.Receipt.Deleted).ToString(Digits.Local), box.Items.Total.ToString("N2", Digits.LocalFull)));
													Paids paids4 = new Paids(this.host, this.posTerminal, this.fiscal, box.Items.Total, deposit2, this.fiscal.PaidBorder, this.fiscal.PaidHeader, this.receiptModifiersManager.IsActive, GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(new Draft(), 0), this.backsReturnedGoods, new PaymentImplemeterNull());
													this.buffer = paids4;
													this.SetReaderQR(true);
													paids4.Start(null);
													paids4.ShowDialog(this);
													this.buffer = this;
													this.SetReaderQR(false);
													paymentCollection2 = paids4.Result;
													this.Refresh();
												}
												bool flag38 = paymentCollection2 != null;
												if (flag38)
												{
													this.CloseBillKpos2(box, paymentCollection2, null);
												}
												return;
											}
											default:
												return;
											}
										}
										Message.Show(this, Strings.List[0], Strings.List[32], errors5.Message);
									}
									catch (Exception ex)
									{
										// The wait window is closed here too, because an exception
										// may be thrown before the close in the try block runs.
										wait.Close();
										Message.Show(this, Strings.List[0], Strings.List[163], ex.Message);
									}
								}
								else
								{
									// The operator declined the card: the box is flagged as bonus
									// with Bonus0 set to the KposV1 amount, but no card query or
									// Box2 search is made.
									Box box = this.receiptsMaster.Box();
									box.Bonus = true;
									box.Bonus0 = num2;
									Errors errors7 = this.fiscal.Deposit(deposit2, 0m);
									if (errors7 != null)
									{
										Message.Show(this, Strings.List[0], Strings.List[32], errors7.Message);
										return;
									}
									this.fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (this.receiptsMaster.Receipt.Items.Count - this.receiptsMaster.Receipt.Deleted).ToString(Digits.Local), box.Items.Total.ToString("N2", Digits.LocalFull)));
									Paids paids5 = new Paids(this.host, this.posTerminal, this.fiscal, box.Items.Total, deposit2, this.fiscal.PaidBorder, this.fiscal.PaidHeader, this.receiptModifiersManager.IsActive, GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(new Draft(), 0), this.backsReturnedGoods, new PaymentImplemeterNull());
									this.buffer = paids5;
									this.SetReaderQR(true);
									paids5.Start(null);
									paids5.ShowDialog(this);
									this.buffer = this;
									this.SetReaderQR(false);
									this.Refresh();
									PaymentCollection result3 = paids5.Result;
									bool flag39 = result3 != null;
									if (flag39)
									{
										this.CloseBillKpos2(box, result3, null);
									}
								}
							}
						}
						else
						{
							// A non-positive total with no items does nothing. With items, a zero
							// bill is closed after a rights check.
							bool flag40 = this.receiptsMaster.Receipt.Items.Count > 0;
							if (flag40)
							{
								// A user holding right 18 only confirms. Otherwise RightsUser is
								// asked for that right, and a zero result stops the handler.
								bool flag41 = (bool)this.host.User.Rights[18];
								if (flag41)
								{
									bool flag42 = !Permit.Show(this, Strings.List[88], Strings.List[89]);
									if (flag42)
									{
										return;
									}
								}
								else
								{
									bool flag43 = this.RightsUser(18, Strings.List[194]) == 0;
									if (flag43)
									{
										return;
									}
								}
								Draft draft3 = this.receiptsMaster.Draft();
								// A zero draft on a partner stick is not sent to the host; an info
								// message is shown and the controls are reset.
								bool flag44 = draft3.Items.Total == 0m && this.receiptsMaster.Receipt.Kpos2 != null && this.receiptsMaster.Receipt.Kpos2.Stick != null && this.receiptsMaster.Receipt.Kpos2.Stick.Partner;
								if (flag44)
								{
									Info.Show(this, Strings.List[0], Strings.List[561], OExit.Immediate);
									this.ResetControls();
								}
								else
								{
									// The training flag is passed through, so the host records the
									// draft as training when only the POS app is in training mode.
									Errors errors6 = this.host.Draft(draft3, false, this.trainingMode == TrainingModeFiscalType.OnlyPOSApp, null);
									bool flag45 = errors6 == null;
									if (flag45)
									{
										this.OnDraft(draft3);
										this.ResetControls();
									}
									else
									{
										Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[errors6.Ptr]);
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Partner button handler: closes the bill against an institution. Each check aborts with
		/// ReverseReceipt after Institution modifiers are applied. The checks are deposit, cover,
		/// right 20, partner choice, draft modification, payment days, confirmation, document
		/// choice, fiscal handling and unused barcodes. Success ends with CloseBillInstitution.
		/// </summary>
		public void buttonPartner_Clicked(object sender, EventArgs e)
		{
			// When loyalty modifiers are active and the static item forbids loyalty discount on
			// partners, the operator must accept that the loyalty card is deactivated. Refusing
			// leaves the receipt untouched.
			bool flag = this.receiptModifiersManager.IsActive && !this.host.User.Point.StaticItems.GetBoolean(StaticItemType.AllowLoyaltyDiscountOnPartners);
			if (flag)
			{
				bool flag2 = !Permit.Show(this, "LOYALTY KARTICA BIĆE ODJAVLJENA, OPCIJA NIJE PODRŽANA!", "Nastaviti?");
				if (flag2)
				{
					return;
				}
				this.DeactivateOnLoyalty();
			}
			// Institution modifiers are applied before the total check, so the total compared
			// below already includes them.
			this.receiptModifiersManager.ModifyReceipt(BillClosingType.Institution, this.receiptsMaster.Receipt);
			bool flag3 = Logger.Log.IsInfoEnabled;
			if (flag3)
			{
				Logger.Log.InfoFormat("Closing bill (total = {0}, itemsCount = {1}) using BillClosingType.Institution.", this.receiptsMaster.Receipt.Total, this.receiptsMaster.Receipt.Items.Count);
			}
			// A zero or negative total only undoes the modifiers; no bill is closed.
			bool flag4 = this.receiptsMaster.Receipt.Total <= 0m;
			if (flag4)
			{
				this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
			}
			else
			{
				Logger.Log.Debug("Checking deposit with the fiscal printer.");
				Deposit deposit = new Deposit();
				// Unless deposit control is disabled, the query must succeed and report a Status
				// of at least 1.00.
				bool flag5 = !this.host.User.Point.StaticItems.GetBoolean(StaticItemType.DisableDepositControl);
				if (flag5)
				{
					bool flag6 = this.fiscal.Deposit(deposit, 0m) != null || deposit.Status < 1.00m;
					if (flag6)
					{
						Logger.Log.Warn("There is no at least 1 deposit. Aborting bill closing operation.");
						Message.Show(this, Strings.List[2], Strings.List[373], (string)null);
						this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
						return;
					}
				}
				Logger.Log.Debug("Checking for packaging if necessary.");
				bool flag7 = this.host.User.Point.Sector.Cover && !this.Cover();
				if (flag7)
				{
					Logger.Log.Warn("Packaging check has failed. Aborting bill closing operation.");
					this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
				}
				else
				{
					Logger.Log.Debug("Checking for user right RightBasketPartner");
					// Any result of zero or below from RightsUser for right 20 aborts.
					bool flag8 = this.RightsUser(20, Strings.List[146]) <= 0;
					if (flag8)
					{
						Logger.Log.Warn("User does not have RightBasketPartner right. Aborting bill closing operation.");
						this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
					}
					else
					{
						Logger.Log.Debug("Asking user to choose the institution.");
						Partners partners = new Partners(this.host, this, false);
						partners.ShowDialog(this);
						bool flag9 = partners.ResultStatus == Resulted.Status.Cancel;
						if (flag9)
						{
							Logger.Log.Warn("User did not choose the institution. Aborting bill closing operation.");
							this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
						}
						else
						{
							Logger.Log.Debug("Creating Draft object.");
							Draft draft = this.receiptsMaster.Draft();
							Logger.Log.Debug("Creating Basket object.");
							Errors errors = this.ModifyDraft(draft, BillClosingType.Institution);
							bool flag10 = errors != null;
							if (flag10)
							{
								this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
								Message.Show(this, Strings.List[0], Strings.List[894], errors.Message);
							}
							else
							{
								Basket basket = null;
								// A basket is only built when a server is present. The Modified
								// closing configuration derives it from the modified draft;
								// otherwise it comes from the receipt. With no server, basket
								// stays null and receipt totals are used instead.
								bool flag11 = this.host.Server != null;
								if (flag11)
								{
									bool flag12 = this.receiptModifiersManager.GetBillClosingConfigurationType == BillClosingConfigurationType.Modified;
									if (flag12)
									{
										basket = this.receiptsMaster.Draft2Basket(draft);
									}
									else
									{
										basket = this.receiptsMaster.Basket();
									}
								}
								this.receiptsMaster.Invalidate();
								int num = 0;
								DateTime now = DateTime.Now;
								// The amount shown by the payment-days manager is the basket total
								// when a basket exists, or the receipt total otherwise.
								decimal item = (basket == null) ? this.receiptsMaster.Receipt.Total : basket.Total;
								// The same now timestamp is later used to compute the realization
								// date, so days are counted from this moment.
								IPartnerDaysManager partnerDaysManager = new PartnerDaysManager().Create(this.host, now, partners.Result.Name, item, partners.Result.Ptr);
								DialogResult dialogResult = partnerDaysManager.GetDialogResult(this);
								bool flag13 = dialogResult == DialogResult.Cancel;
								if (flag13)
								{
									Logger.Log.Warn("The user didn't choose number of days until realization. Aborting bill closing operation.");
									this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
								}
								else
								{
									num = partnerDaysManager.Days;
									Logger.Log.Debug("Asking the user to confirm closing bill.");
									ThreeStateResultType threeStateResultType;
									// With no export document codes the confirmation is a plain
									// yes/no mapped to Ok or Cancel. Otherwise a Permit centred on
									// the primary screen offers a third, Special choice via
									// EnableSpecial(564).
									bool flag14 = this.host.User.Point.Sector.ExportDocumentAlphaCodes.Count == 0;
									Permit permit;
									if (flag14)
									{
										bool flag15 = Permit.Show(this, Strings.List[148], partners.Result.Name);
										if (flag15)
										{
											threeStateResultType = ThreeStateResultType.Ok;
										}
										else
										{
											threeStateResultType = ThreeStateResultType.Cancel;
										}
									}
									else
									{
										permit = new Permit(string.Format("{0}\n{1}", partners.Result.Name, Strings.List[148]), string.Empty, true);
										permit.EnableSpecial(564);
										permit.Location = new Point((Screen.PrimaryScreen.Bounds.Width - permit.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - permit.Height) / 2);
										permit.ShowDialog(this);
										threeStateResultType = permit.Result;
									}
									bool flag16 = threeStateResultType == ThreeStateResultType.Cancel;
									if (flag16)
									{
										Logger.Log.Warn("The user has rejected closing bill. Aboring the operation.");
										this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
									}
									else
									{
										string codeGenericDocument = null;
										// Special lets the operator pick an export document code.
										// Cancelling that choice also undoes the modifiers.
										// Without Special the code stays null.
										bool flag17 = threeStateResultType == ThreeStateResultType.Special;
										if (flag17)
										{
											GenericDocumentChoice genericDocumentChoice = new GenericDocumentChoice(564, this.host.User.Point.Sector.ExportDocumentAlphaCodes);
											genericDocumentChoice.ShowDialog();
											bool flag18 = genericDocumentChoice.Result == ResultType.Cancel;
											if (flag18)
											{
												this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
												return;
											}
											codeGenericDocument = genericDocumentChoice.SelectedCode;
										}
										bool flag19 = basket != null;
										if (flag19)
										{
											basket.Date = DateTime.Now;
											basket.Partner = partners.Result.Ptr;
										}
										PartnerInfo partnerInfo = partners.Result.PartnerInfo;
										Logger.Log.Debug("Creating payment.");
										draft.PartnerInfoOnDocument = partnerInfo;
										draft.Payments = new PaymentCollection();
										// The fiscal wrapper receives the partner info, the basket
										// (which may be null) and the draft with an empty payment
										// list. An error from it aborts before any payment is
										// added.
										IPartnerDocumentFiscals partnerDocumentFiscals = new PartnerFiscalWrapper(this.fiscal, this.host, this, codeGenericDocument, this.serverEsir).ManageFiscals(partnerInfo, basket, draft);
										bool flag20 = partnerDocumentFiscals.Error != null;
										if (flag20)
										{
											Logger.Log.Warn("Error on method host.Server.Advances. Aboring the operation." + partnerDocumentFiscals.Error.Message);
											this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
											MessageAlert.Show(this, partnerDocumentFiscals.Error.Message);
										}
										else
										{
											// The amount is read again after fiscal handling, so
											// the payment uses the totals as they stand at this
											// point.
											item = (basket == null) ? this.receiptsMaster.Receipt.Total : basket.Total;
											Payment payment = new Payment(this.host.User.Point.Sector.Partner.Id, item, this.host.User.Point.Sector.Partner.Fiscal);
											payment.Partner = partners.Result.Ptr;
											bool flag21 = basket != null;
											if (flag21)
											{
												basket.Partner = payment.Partner;
											}
											// With days greater than zero, a tag built from the
											// partner's first tag carries now plus that many days
											// formatted as year-month-day, and the basket date
											// moves to that day. For example, 30 days puts the
											// date 30 days after now.
											bool flag22 = num > 0;
											if (flag22)
											{
												Logger.Log.Debug("Adding realization date as a custom payment attribute.");
												Payment.Tag tag = new Payment.Tag(this.host.User.Point.Sector.Partner.Tags[0]);
												DateTime d = now + new TimeSpan(num, 0, 0, 0);
												tag.Buffer = d.ToString("yyyy-MM-dd");
												bool flag23 = basket != null;
												if (flag23)
												{
													basket.Date = d;
												}
												payment.Tags = new Payment.TagCollection(null);
												payment.Tags.Add(tag);
											}
											// A payment is only added for a positive amount;
											// otherwise draft.Payments stays empty.
											bool flag24 = item > 0m;
											if (flag24)
											{
												draft.Payments.Add(payment);
											}
											// The due date is the basket date, which may be the
											// realization date; with no basket it is the current
											// time.
											partnerInfo.DateDue = ((basket == null) ? DateTime.Now : basket.Date);
											draft.PartnerInfoOnDocument = partnerInfo;
											Logger.Log.Debug("Modifying draft.");
											bool flag25 = false;
											bool flag26 = !this.CheckUnusedBarcodes(draft);
											if (flag26)
											{
												this.unusedBarcodesChecked = false;
												this.receiptModifiersManager.ReverseReceipt(this.receiptsMaster.Receipt);
											}
											else
											{
												Logger.Log.Debug("Closing bill.");
												// The success and failure handling matches the
												// payment button's. Zero closes and prints; a
												// nonzero code shows Strings.List at its absolute
												// value; a negative code logs the draft as "ptr-04"
												// and closes the form unless flag25 asks for a draft
												// reset.
												int num2 = this.CloseBillInstitution(draft, false, basket, codeGenericDocument, out flag25, partnerDocumentFiscals);
												bool flag27 = num2 == 0;
												if (flag27)
												{
													Logger.Log.Debug("Bill has been closed successfully. Printing non-fiscal receipts.");
													partnerDaysManager.ExecuteOnHoldBonitet(basket);
													this.OnDraft(draft);
													Logger.Log.Debug("Resetting controls.");
													this.ResetControls();
												}
												else
												{
													Logger.Log.Warn("Bill has not been closed successfully.");
													Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[(num2 < 0) ? (-num2) : num2]);
													bool flag28 = num2 < 0;
													if (flag28)
													{
														Logger.Log.Warn("Writting unsuccessful bill to the xml file.");
														this.Logs(draft, "ptr-04");
													}
													bool flag29 = num2 == 349 && Permit.Show(this, Strings.List[340], Strings.List[341]);
													if (flag29)
													{
														Logger.Log.Warn("Special error 349 has been detected, and the user has confirmed.");
														this.ResetControls();
													}
													bool flag30 = flag25;
													if (flag30)
													{
														Logger.Log.Warn("calling OnDraftReset()");
														this.OnDraftReset();
													}
													else
													{
														bool flag31 = num2 < 0;
														if (flag31)
														{
															Logger.Log.Warn("Closing Master form.");
															this.Close();
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Opens the price dialog for the current sector's unit, language, year, pricer and loyalty
		/// customer. buffer points at the dialog while it is open.
		/// </summary>
		public void buttonPrice_Clicked(object sender, EventArgs e)
		{
			Prices prices = new Prices(this.host, (int)this.host.User.Point.Sector.Unit.Ptr, this.host.User.Point.Sector.Unit.Lang, this.host.User.Point.Sector.Unit.Year, this.host.User.Point.Sector.Pricer, this.receiptsMaster.LoyaltyCustomerIdentifier, this.host.StaticItems.GetInteger(StaticItemType.EnableLoyaltyPriceCheck));
			this.buffer = prices;
			prices.ShowDialog(this);
			this.buffer = this;
		}
		/// <summary>
		/// Same dialog, with zero unit settings and an empty customer identifier. Only the loyalty
		/// price-check setting comes from the host.
		/// </summary>
		private void buttonPricesStart_Clicked(object sender, EventArgs e)
		{
			Prices prices = new Prices(this.host, 0, 0, 0, 0, string.Empty, this.host.StaticItems.GetInteger(StaticItemType.EnableLoyaltyPriceCheck));
			this.buffer = prices;
			prices.ShowDialog(this);
			this.buffer = this;
		}
	}
}

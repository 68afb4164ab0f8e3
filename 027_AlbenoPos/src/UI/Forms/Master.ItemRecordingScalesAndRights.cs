/*
 * Handles the sale side of the Master form: closing the fiscal receipt with retries, rebuilding
 * the receipt draft through modifiers, recording items from typed codes, barcodes and scale
 * labels, applying forced discounts, checking user rights and clearing fiscal documents left open.
 * The item paths follow one pattern: start the bill through InitializeBill when the receipt is
 * empty, create a record and item from ReceiptObjectsFactory, fill them with host.Record, then
 * pass them to OnRecord, optionally split into a whole and a fractional line. Fiscal paths call
 * Loop with the error code to decide whether another attempt follows. Shared state includes
 * receiptsMaster, logShortCutInput (logged once, then cleared), onFirstEnd and the buffer field
 * swapped by Rights.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.ServiceProcess;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Devices;
using log4net;
using Albeno.Pos.Configuration;
using Albeno.Pos.Discounts;
using Albeno.Ixnenor.Cs300.Core;
using Albeno.Pos.UtilityBillPayment;
using Albeno.Devices.Printers.RawPrinterUtility;
using Albeno.Pos.SCO;

namespace Albeno.Pos.UI.Forms
{
	partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
	{
		#region Fiscalization
		/// <summary>
		/// Repeats the close until it succeeds or stops. After each attempt it adds the draft
		/// property items and logs the receipt items, whatever the result. An online fiscalization
		/// error in the statistics wins even over a successful close and gives isNotOkFiscalize.
		/// Codes 333, 348 and 349 stop at once with the code kept in statistics.Tag. Any other
		/// error retries while Loop(error.Ptr) allows, then gives isNotOkDrop.
		/// </summary>
		private ReceiptCloseResultType ReceiptClose(ReceiptsStatistics statistics, Draft draft)
		{
			Logger.Log.Debug("Closing fiscal receipt.");

			Albeno.Pos.Errors error = null;
			// Set once before the loop, so every attempt closes with the same draft, loyalty
			// identifier and partner proxy.
			statistics.SetFiscalizationArgs(new ReceiptsStatisticsFiscalizationArgs(draft, receiptsMaster.LoyaltyCustomerIdentifier, partnerProxy)); 

			do
			{
				error = fiscal.CloseFiscalReceipt(statistics);
				draftPropertyItems.AddItems(statistics, draft);
				logOnPos.ActionLogReceiptItemCollection(receiptsMaster.Receipt.Items, 1000, ILogOnPosType.MLP_RECEIPT_END, error);
				// Built from the statistics just filled by this attempt's close, so it judges only
				// the latest attempt.
				var onLineFiscalsErrorCheck = new OnLineFiscalsErrorCheck(statistics);
				if (onLineFiscalsErrorCheck.HasError)
				{
					return ReceiptCloseResultType.isNotOkFiscalize;
				}
				if (error == null)
				{
					return ReceiptCloseResultType.isOk;
				}
				if (error.Ptr == 333 || error.Ptr == 348 || error.Ptr == 349)
				{
					// Tag lets the caller see which of the three codes ended the close, since all
					// of them return the same result.
					statistics.Tag = error.Ptr;
					return ReceiptCloseResultType.isNotOkDrop;
				}
			}
			while (Loop(error.Ptr));

			return ReceiptCloseResultType.isNotOkDrop;
		}
		
		/// <summary>
		/// Calls DraftFault until it returns no error (true). Codes 322 and 333 give false at once;
		/// other errors retry while Loop allows. Because state is passed by ref, the caller sees
		/// the state as the last attempt left it.
		/// </summary>
		private bool ReceiptFault(decimal limit, ref FiscalTransactionState state)
		{
			Albeno.Pos.Errors error = null;
			do
			{
				error = DraftFault(limit, ref state);
				if (error == null)
				{
					return true;
				}

				if (error.Ptr == 322)
				{
					return false;
				}

                if (error.Ptr == 333)
                {
                    return false;
                }
			}
			while (Loop(error.Ptr));
			return false;
		}

		/// <summary>
		/// Calls the full overload without coupon checks and without force, so it does nothing
		/// unless DraftModifierManager.ModifyDraft is set.
		/// </summary>
		private void ReceiptDraftBuilder(BillClosingType billClosingType)
		{
			ReceiptDraftBuilder(billClosingType, false);
		}

		/// <summary>
		/// The modifiers work on a clone of the receipt, so the live receipt is not changed while
		/// the draft is built. The order matters: modifiers run first, then the draft is taken,
		/// then ModifyDraft adjusts it before receiptsMaster stores it. force skips the ModifyDraft
		/// setting.
		/// </summary>
		private void ReceiptDraftBuilder(BillClosingType billClosingType, bool checkCoupons, bool force = false)
		{
            if (!force && !DraftModifierManager.ModifyDraft)
            {
                return;
            }

			CloneReceiptDraftBuilder draftBuilder = new CloneReceiptDraftBuilder(receiptsMaster.Receipt);
			receiptModifiersManager.ModifyReceipt(billClosingType, draftBuilder.GetReceipt);
            Draft draft = draftBuilder.Draft();
            ModifyDraft(draft, billClosingType);
            // The last argument is the card value from CardOff, or 0 when the host has no carder.
            receiptsMaster.SetDraft(draft, loyaltyCardValidator, host, host.Carder == null ? 0 : CardOff(host.Carder.Card));
            // Each barcode the draft left unused is deactivated as a coupon only when the caller
            // asked for coupon checking.
            if (checkCoupons && draft.UnusedBarcodes.Count > 0)
            {
                foreach (UnusedBarcode unusedBarcode in draft.UnusedBarcodes)
                {
					OnDeactivateCoupon(unusedBarcode.Barcode, ReceiptItemStatusType.Coupon);
                }
            }
		}
		#endregion
		#region Pos Operativa

		/// <summary>
		/// Records the buffer as type 4 and rebuilds the preview draft. An ArgumentException from
		/// either step shows a message instead of leaving the method.
		/// </summary>
		private void RecordAlmostExpiredDiscount(string buffer)
		{
			try
			{
				Record(4, 0, buffer);
				ReceiptDraftBuilder(BillClosingType.NormalPreview);
			}
			catch (ArgumentException)
			{

				Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[431]);
			}
		}

		/// <summary>
		/// Variant with a quantity given by the caller. Unlike the overload below, it passes card 0
		/// to host.Record, runs no scale checks and writes no input log. basketToItems.Modify gets
		/// the record and item before the error is checked.
		/// </summary>
		private void Record(int type, int ptr, string buffer, decimal count, IBasketToItems basketToItems)
		{
			if (receiptsMaster.Receipt.Items.Count > 0 || InitializeBill())
			{
				ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
				ReceiptItem item = ReceiptObjectsFactory.Instance.CreateItem();
				Albeno.Pos.Errors error = host.Record(record, item, type, ptr, buffer, 0);
                basketToItems.Modify(record, item);
				if (error == null)
				{
					// The cast truncates toward zero. For example count 12.5 gives wi 12 and frac
					// 0.5. A count beyond the Int32 range makes the cast throw OverflowException.
					decimal wi = (decimal)(Int32)count;
					decimal frac = count - wi;
					// A split takes three things: the Split setting, a count of at least 10, and
					// Fiscals.Count(frac) longer than 4 characters. Then the whole part and the
					// fraction go on separate lines, for example 12 and 0.5.
					if (posConfiguration.Split == Albeno.Pos.Configuration.SplitType.Split
						&& count >= 10 && Fiscals.Count(frac).Length > 4)
					{
						// A split needs room for two lines. Otherwise the limit handler is run
						// with null arguments and nothing is recorded.
						if (receiptsMaster.Capacity > 1)
						{
							ReceiptItem fractionItem = item.Copy();
							// Both Pair values are taken before either line is added: the whole
							// line gets Count+1 and the fraction gets Count. These are the
							// positions the two lines take when appended in that order.
							item.Pair = receiptsMaster.Receipt.Items.Count + 1;
							fractionItem.Pair = receiptsMaster.Receipt.Items.Count;
							OnRecord(record, item, wi, false);
							OnRecord(record, fractionItem, count - wi, false);
						}
						else
						{
							receiptsMaster_LimitCount(null, null);
							return;
						}
					}
					else
					{
						OnRecord(record, item, count, true);
					}
                    // Modifiers run again after the new lines exist, so discounts take them into
                    // account before the screen refreshes.
                    receiptModifiersManager.Modify();
					Refresh();
				}
			}
		}

		/// <summary>
		/// Main path for typed and scanned items. The card number comes from the Kpos2 card when
		/// one is set, else 0. The checkout scale checks run before the host.Record error is tested
		/// and can end the call with the digit entry reset.
		/// </summary>
		private void Record(int type, int ptr, string buffer)
		{
			if (receiptsMaster.Receipt.Items.Count > 0 || InitializeBill())
			{
				ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
				ReceiptItem item = ReceiptObjectsFactory.Instance.CreateItem();
				Albeno.Pos.Errors error = host.Record(record, item,  type, ptr, buffer, (receiptsMaster.Receipt.Kpos2 != null && receiptsMaster.Receipt.Kpos2.Card != null) ? receiptsMaster.Receipt.Kpos2.Card.Ptr : 0);
				if (ShouldCheckOnCheckoutScale(record))
				{
					// 999999 * 0.01 is 9999.99. A price above it is refused before the scale is
					// consulted.
					if (record.Price > 999999 * (decimal)0.01)
					{
						Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[76]);
						return;
					}
					// The scale check gets the quantity typed at the prompt. When it fails,
					// nothing is recorded and the typed digits are cleared.
					if (!CheckCheckoutScale(record, item, promptMaster.Count))
					{
						digitsMaster.OnReset();
						return;
					}
				}
				// A second weight check runs when the configured checkout scale is a weighing
				// scale, and it fails in the same way.
				if (posConfiguration.CheckoutScale != null && posConfiguration.CheckoutScale.CheckoutScaleWeighingScale)
				{
					if (!CheckoutScaleWeight(record, item, promptMaster.Count))
					{
						digitsMaster.OnReset();
						return;
					}
				}
				if (error == null)
				{
					// The confirmation applies only when the point setting is on, the type is 2
					// and the code has at most five characters. It shows the code and the item's
					// screen name, and declining cancels the entry.
					if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableDialogOnPluCodeViaPrompt)
						&& type == 2
						&& buffer.Length <= 5
						&& !Permit.Show(this, "KOD ARTIKLA: " + buffer + Environment.NewLine + "PRONA\u0110ENI ARTIKAL: " + item.Fiscal.NameItemScreenDisplay, "DODATI ARTIKAL U LISTU?"))
					{
						digitsMaster.OnReset();
						return;
					}

					if (type == 4)
                    {
						// Type 4 keeps the scanned text on the item as BarcodeOriginal.
						item.BarcodeOriginal = buffer;
					}
					
                    // The quantity recorded is item.CountAccepted as host.Record and the scale
                    // checks left it.
                    decimal count = item.CountAccepted == 0 ? 0 : item.CountAccepted;

					// The log takes the prompt count and falls back to ptr as text when there is
					// no buffer. logShortCutInput is cleared so the shortcut is attached to this
					// entry only.
					logOnPos.ItemInput((short)type, promptMaster.Count, buffer == null ? ptr.ToString() : buffer, "", logShortCutInput);
					logShortCutInput = null;
					
					decimal wi = (decimal)(Int32)count;
					decimal frac = count - wi;
					if (posConfiguration.Split == Albeno.Pos.Configuration.SplitType.Split
						&& count >= 10 && Fiscals.Count(frac).Length > 4)
					{
						if (receiptsMaster.Capacity > 1)
						{
							ReceiptItem fractionItem = item.Copy();
							item.Pair = receiptsMaster.Receipt.Items.Count + 1;
							fractionItem.Pair = receiptsMaster.Receipt.Items.Count;
							OnRecord(record, item, wi, false);
							OnRecord(record, fractionItem, count - wi, false);
						}
						else
						{
							receiptsMaster_LimitCount(null, null);
							return;
						}
					}
					else
					{
						OnRecord(record, item, count, true);
					}

					// Coupons from the loyalty card validator are added after every recording
					// except type 2.
					if (type != 2)
					{
						AddLoyaltyCardValidatorCoupons();
					}

					receiptModifiersManager.Modify();
					Refresh();
				}
				else
				{
					// A failed input is logged with quantity 1 and the host's error message.
					logOnPos.ItemInput((short)type, 1, buffer == null ? ptr.ToString() : buffer, error.Message, logShortCutInput);
					logShortCutInput = null;
					// The alert uses a 14.25-point font for type 4 and 27.75 points otherwise. It
					// is 80 percent of the primary screen wide and 400 high.
					MessageAlert.Show(
						this
						, string.Format("{0}{1}{1}{2}{1}{1}{3}", Strings.List[0], Environment.NewLine, Strings.List[74], error.Message)
						, Albeno.Pos.UI.Graphics.Colors.Black
						, Albeno.Pos.UI.Graphics.Colors.Green
						, Albeno.Pos.UI.Graphics.Colors.Orange
						, Albeno.Pos.UI.Graphics.Colors.Green
						, new Font("Tahoma", ((type == 4) ? 14.25f : 27.75f), FontStyle.Bold, GraphicsUnit.Point, 238)
						, new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.8f), 400)
						, ContentAlignment.MiddleCenter
						, 45);
					digitsMaster.OnReset();
				}
			}
		}

		/// <summary>
		/// Forced discount on part of receipt line id: quantity pieces of the item (type and ptr as
		/// in Record, the EAN id with type 3) go on a line of their own at the forced price, and line
		/// id keeps count, the rest. Returns 0 when applied, 1 when the discount on that quantity
		/// exceeds the line maximum (the caller asks for the quantity again), 2 when the item cannot
		/// be recorded.
		/// </summary>
		private int RecordForced(int type, int ptr, string buffer, decimal quantity, decimal discount, decimal discountPercent, int id, decimal count, decimal oldDiscountPercent, decimal originalPrice, decimal currentPrice, int DeclarationId, DiscountForcedConfiguration discountForcedConfiguration)
		{
			// The maximum check comes first, so nothing is created or changed when it fails. For
			// example, discount 10.00 with 15 percent gives 10 * 85 / 100 = 8.50.
			decimal price = ForcedPrice(discount, discountPercent);
			if (!ForcedDiscountWithinMaximum(discount, price, quantity, discountForcedConfiguration))
			{
				return 1;
			}

			ReceiptItem receiptItem = receiptsMaster.Receipt.Items[id];
			ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
			ReceiptItem item = ReceiptObjectsFactory.Instance.CreateItem();
			Albeno.Pos.Errors error = host.Record(record, item, type, ptr, buffer, (receiptsMaster.Receipt.Kpos2 != null && receiptsMaster.Receipt.Kpos2.Card != null) ? receiptsMaster.Receipt.Kpos2.Card.Ptr : 0, quantity, price, discountPercent);
			if (error == null)
			{
				// Count is set before Add, so the new line holds only the moved pieces. An error
				// from host.Record or Add returns 2 before line id is touched.
				item.Count = quantity;
				error = receiptsMaster.Add(record, item, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), giftCardExceptionalItemsOnReceipt);
			}
			if (error != null)
			{
				Message.Show(this, Strings.List[0], Strings.List[74], error.Message);
				return 2;
			}

			// The pieces moved to the new line come off line id; the record, which both lines share,
			// counts them once. Only the new line carries the forced price.
			receiptItem.Count = count;
			receiptItem.Record.Count -= quantity;
			item.ForcedDiscountApplied = true;
			item.ForcedReceiptParameters = new DiscountForcedReceiptParameters(originalPrice, currentPrice, discount, price, quantity, oldDiscountPercent, discountPercent, (int)Albeno.Pos.Discounts.DiscountType.ForcedDiscount, DeclarationId, discountForcedConfiguration.RazlogNaziv);
			// The new line's fiscal data keeps the discount base as its original price and the
			// forced price as its price.
			item.Fiscal.OriginalPrice = discount;
			item.Fiscal.Price = price;
			item.Fiscal.DiscountPercent = discountPercent;
			item.AcModel = (int)Albeno.Pos.Discounts.DiscountType.ForcedDiscount;
			receiptsMaster.Refresh();
			return 0;
		}

		/// <summary>
		/// Forced discount on the whole line (record and receiptItem, line id): the record takes the
		/// forced price and percent on the discount base, as the best-before discount does. Returns
		/// 0 when applied and 1 when the discount exceeds the line maximum; on anything but 0 the
		/// caller restores the line from its own copy.
		/// </summary>
		private int RecordForced(int type, int ptr, string buffer, decimal quantity, decimal discount, decimal discountPercent, int id, decimal count, decimal oldDiscountPercent, decimal originalPrice, decimal currentPrice, int DeclarationId, ReceiptRecord record, ReceiptItem receiptItem, DiscountForcedConfiguration discountForcedConfiguration)
		{
			// Same price and maximum check as the other overload; on return 1 nothing on the line
			// has been changed yet.
			decimal price = ForcedPrice(discount, discountPercent);
			if (!ForcedDiscountWithinMaximum(discount, price, quantity, discountForcedConfiguration))
			{
				return 1;
			}

			receiptItem.ForcedDiscountApplied = true;
			receiptItem.ForcedReceiptParameters = new DiscountForcedReceiptParameters(originalPrice, currentPrice, discount, price, quantity, oldDiscountPercent, discountPercent, (int)Albeno.Pos.Discounts.DiscountType.ForcedDiscount, DeclarationId, discountForcedConfiguration.RazlogNaziv);

			// The price, original price and percent go on the record itself, on record.Fiscal and
			// on record.Discount, so all three agree.
			record.OriginalPrice = discount;
			record.Fiscal.OriginalPrice = discount;
			record.Price = price;
			record.Fiscal.Price = price;
			record.Discount.Price = price;
			record.DiscountPercent = discountPercent;
			record.Discount.Percent = discountPercent;
			record.Fiscal.DiscountPercent = discountPercent;
			receiptItem.AcModel = (int)Albeno.Pos.Discounts.DiscountType.ForcedDiscount;
			record.Discount.AcModel = (int)Albeno.Pos.Discounts.DiscountType.ForcedDiscount;
			// Fiscal is copied from the record only after the record has its new values.
			receiptItem.Fiscal = record.Fiscal.Copy();
			receiptsMaster.Refresh();
			return 0;
		}

		/// <summary>
		/// The forced price: discountPercent off the discount base, to the cent.
		/// </summary>
		private static decimal ForcedPrice(decimal discount, decimal discountPercent)
		{
			// Rounds to two places with midpoints away from zero. For example, 2.50 at 5 percent
			// is 2.375, which becomes 2.38.
			return decimal.Round(discount * (100 - discountPercent) / 100, 2, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// A configured maximum (MaxIznosPopustaStavke above 0) bounds the discount on one line.
		/// Beyond it the cashier is told the maximum and the largest quantity it allows (Strings
		/// 625, 628, 630), and false is returned.
		/// </summary>
		private bool ForcedDiscountWithinMaximum(decimal discount, decimal price, decimal quantity, DiscountForcedConfiguration discountForcedConfiguration)
		{
			// A maximum of zero or less means no limit. A unit discount of zero or less, meaning
			// the forced price is at or above the base, always passes.
			decimal maximum = discountForcedConfiguration.MaxIznosPopustaStavke;
			decimal unitDiscount = discount - price;
			if (maximum <= 0 || unitDiscount <= 0 || unitDiscount * quantity <= maximum)
			{
				return true;
			}
			// Example: maximum 20, discount 10, price 8.50 gives a unit discount of 1.50. Fifteen
			// pieces make 22.50, above 20, so the largest allowed quantity is Floor(20 / 1.50) =
			// 13.
			decimal maximumQuantity = decimal.Floor(maximum / unitDiscount);
			Message.Show(this, Strings.List[0], Strings.List[625],
				Strings.List[628] + ": " + maximum.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull) + Environment.NewLine +
				Strings.List[630] + " " + maximumQuantity.ToString(Albeno.Pos.Formats.Digits.Local));
			return false;
		}

		/// <summary>
		/// Starts a new bill. It checks the online fiscalization configuration, resets modifiers
		/// when RefreshOnDiscounts is 0, reactivates loyalty for a known customer, switches promo
		/// messages on and calls Host.ReceiptRecover. It returns false on a configuration error or
		/// a DiscountInitalizationException, and true otherwise.
		/// </summary>
		private bool InitializeBill()
		{
			IdleManagerContext.Current.Start();
			logOnPos.ActionLog(string.Empty, 1, ILogOnPosType.MLP_RECEIPT_START);
			shortcutsMaster.DisplayTag(DisplayTagType.FiscalizationOnLineInfo, string.Empty); // kad je uspjesan fiskalizacija on agent, da pise da je racun ostao fiskaliziran prvi put.
			
            Albeno.Pos.Errors errors = onLineFiscalizeConfiguration.ConfigurationOK();
            if (errors != null)
            {
				MessageAlert.Show(this, Strings.List[892] + errors.Message);
				return false;
			}

			try
			{
				// Any exception from the display update is swallowed, so it cannot stop a bill
				// from starting.
				DisplayChange(0, 0);
			}
			catch
			{
			}
			try
			{
				if (host.User.Point.StaticItems.GetInteger(StaticItemType.RefreshOnDiscounts) == 0)
				{
					ResetReceiptModifiers();
				}
				if (receiptsMaster.LoyaltyCustomerIdentifier != null)
				{
					ActivateLoyalty(receiptsMaster.LoyaltyCustomerIdentifier);
				}
			}
			catch (DiscountInitalizationException ex)
			{
				Logger.Log.Error("Could not initialize receipt modifiers.", ex);
				Message.Show(this, Strings.List[0], Strings.List[355], ex.Message);
				return false;
			}

			// Clearing the flag lets a Both-type promo message show early once again in the new
			// bill.
			onFirstEnd = false;
			foreach (IReceiptModifier receiptModifier in receiptModifiersManager.GetModifiers)
			{
				if (receiptModifier is PromoMessageOnScreenReceiptModifier)
				{
					((PromoMessageOnScreenReceiptModifier)receiptModifier).ActivateManualy(true);
				}
			}

			Host.ReceiptRecover(
				host.User.Point.Receipt
				, receiptsMaster.LoyaltyCustomerIdentifier ?? string.Empty
				, string.Empty
				, string.Empty
				, 0
				, 11
				, host.ConnectionString
				, -1);
			groupsMaster.DisplayServiceStateReset(FlagStateType.True);
			IdleManagerContext.Current.Stop();
			return true;
		}

		/// <summary>
		/// Runs only when the receipt has items. Each active promo modifier whose type matches the
		/// requested one, or is Both, shows its message and is then switched off, so it shows once
		/// until reactivated. Any exception is swallowed.
		/// </summary>
		private void OnInitializeBillPromoMessage(PromoMessageOnScreenType promoMessageOnScreenType) //Ispis poruke pri svakom artiklu
		{
			try
			{
				if (receiptsMaster.Receipt.Items.Count != 0)
				{
					string message = string.Empty;
					int numberOfLines;
					foreach (IReceiptModifier receiptModifier in receiptModifiersManager.GetModifiers)
					{
						// Cleared for each modifier, so the previous modifier's text is never
						// shown again.
						message = string.Empty;
						if (receiptModifier is PromoMessageOnScreenReceiptModifier)
						{
							if (promoMessageOnScreenType == PromoMessageOnScreenType.EndOfBill && !onFirstEnd && ((PromoMessageOnScreenReceiptModifier)receiptModifier).GetPromoMessageOnScreenType() == PromoMessageOnScreenType.Both)  //pri ispisu racuna da odmah se ispise poruka a ne na kraju stola
							{
								((PromoMessageOnScreenReceiptModifier)receiptModifier).ActivateManualy(true);
								onFirstEnd = true;
							}
							if (((PromoMessageOnScreenReceiptModifier)receiptModifier).IsActive)
							{
								if (((PromoMessageOnScreenReceiptModifier)receiptModifier).GetPromoMessageOnScreenType() == promoMessageOnScreenType || ((PromoMessageOnScreenReceiptModifier)receiptModifier).GetPromoMessageOnScreenType() == PromoMessageOnScreenType.Both)
								{
									message = ((PromoMessageOnScreenReceiptModifier)receiptModifier).ShowMessageOnScreen(promoMessageOnScreenType);
									if (message.Length > 0)
									{
										numberOfLines = message.Split('#').Length; //define number of lines
										if (numberOfLines == 0)
										{
											numberOfLines = message.Length / 50;   //estimate breakup per 50 characters
											message = Environment.NewLine + message;
										}
										// Each '#' part counts as one line. For example, three
										// parts give 3 * 18 + 50 = 104, raised to the minimum 200;
										// ten parts give 230.
										numberOfLines = numberOfLines * 18 + 50;  //computing form size
										if (numberOfLines < 200)
											numberOfLines = 200;
										message = message.Replace("#", Environment.NewLine);
										MessageAlert.Show(this, message, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28)
										, new Font("Tahoma", 12f, FontStyle.Bold), new Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.7f), numberOfLines), ContentAlignment.TopLeft);
									}
									((PromoMessageOnScreenReceiptModifier)receiptModifier).ActivateManualy(false);
								}
							}
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Records an item whose quantity is typed at the prompt, with records used as the type.
		/// The record must carry both flag bits 2 and 4, or message 385 is shown. The item count
		/// must be 1, or message 387 is shown. Any exception is reported with message 164.
		/// </summary>
		private void RecordWeightMultiplyUsed(int records, int ptr, string buffer)
		{
			try
			{
				if (receiptsMaster.Receipt.Items.Count > 0 || InitializeBill())
				{
					ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
					ReceiptItem item = ReceiptObjectsFactory.Instance.CreateItem();
					Albeno.Pos.Errors error = host.Record(record, item, records, ptr, buffer, (receiptsMaster.Receipt.Kpos2 != null && receiptsMaster.Receipt.Kpos2.Card != null) ? receiptsMaster.Receipt.Kpos2.Card.Ptr : 0);
					if (error == null)
					{
						if ((record.Flags & 2L) == 2L && (record.Flags & 4L) == 4L)
						{
							if (item.Count == 1)
							{
								// Same whole and fraction split as in Record, here applied to the
								// typed prompt count.
								decimal amount = (decimal)(Int32)promptMaster.Count;
								decimal fraction = promptMaster.Count - amount;
								if (posConfiguration.Split == Albeno.Pos.Configuration.SplitType.Split && promptMaster.Count >= 10 && Fiscals.Count(fraction).Length > 4)
								{
									if (receiptsMaster.Capacity > 1)
									{
										ReceiptItem fractionItem = item.Copy();
										item.Pair = receiptsMaster.Receipt.Items.Count + 1;
										fractionItem.Pair = receiptsMaster.Receipt.Items.Count;
										OnRecord(record, item, amount, false);
										OnRecord(record, fractionItem, fraction, false);
									}
									else
									{
										receiptsMaster_LimitCount(null, null);
									}
								}
								else
								{
									OnRecord(record, item, promptMaster.Count, true);
								}
							}
							else
							{
								Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[387]);
							}
						}
						else
						{
							Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[385]);
						}
					}
					else
					{
						Message.Show(this, Strings.List[0], Strings.List[74], error.Message);
					}
				}
			}
			catch (Exception ex)
			{
				Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[164] + ":\n" + ex.Message);
			}
		}

		/// <summary>
		/// Reads a scale label: five digits from index 2 are the PLU and five from index 7 are the
		/// value. For example, "2100123012508" gives PLU 123 and value 1250. Parse errors, a zero
		/// field, host errors or a record without flag bit 2 all end in the message at the bottom.
		/// </summary>
		private void RecordScales(string buffer)
		{
			Errors error = null;
			try
			{
				Int32 plu = Int32.Parse(buffer.Substring(2, 5));
				Int32 kg = Int32.Parse(buffer.Substring(7, 5));
				if (plu > 0 && kg > 0)
				{
					if (receiptsMaster.Receipt.Items.Count == 0 && !InitializeBill())
					{
						return;
					}
					ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
					ReceiptItem item = ReceiptObjectsFactory.Instance.CreateItem();
					if ((error = host.Record(record, item, 2, 0, plu.ToString(), (receiptsMaster.Receipt.Kpos2 != null && receiptsMaster.Receipt.Kpos2.Card != null) ? receiptsMaster.Receipt.Kpos2.Card.Ptr : 0)) == null)
					{
						item.BarcodeOriginal = buffer;
						if ((record.Flags & 2L) == 2L)
						{
							if ((record.Flags & 4L) == 4L)
							{
								// With flag bit 4 the value is grams: 1250 becomes 1.25.
								decimal count = (decimal)kg / 1000;
								decimal wi = (decimal)(Int32)count;
								decimal frac = count - wi;

								logOnPos.ItemInput((short)21, count, plu.ToString(), "", logShortCutInput);
								logShortCutInput = null;

								if (ShouldCheckOnCheckoutScale(record))
								{
									if (record.Price > 999999 * (decimal)0.01)
									{
										Message.Show(this, Strings.List[0], Strings.List[74], Strings.List[76]);
										return;
									}

									if (!CheckCheckoutScale(record, item, count))
									{
										digitsMaster.OnReset();
										return;
									}

									// A non-zero accepted count from the scale replaces the label
									// weight, and the split parts are worked out again from it.
									if (item.CountAccepted != 0)
									{
										count = item.CountAccepted;
										wi = (decimal)(Int32)count;
										frac = count - wi;
									}
								}
								if (posConfiguration.CheckoutScale != null && posConfiguration.CheckoutScale.CheckoutScaleWeighingScale)
								{
									if (!CheckoutScaleWeight(record, item, count))
									{
										digitsMaster.OnReset();
										return;
									}

									if (item.CountAccepted != 0)
									{
										count = item.CountAccepted;
										wi = (decimal)(Int32)count;
										frac = count - wi;
									}
								}
								if (posConfiguration.Split == Albeno.Pos.Configuration.SplitType.Split && count >= 10 && Fiscals.Count(frac).Length > 4)
								{
									if (receiptsMaster.Capacity > 1)
									{
										ReceiptItem fractionItem = item.Copy();
										item.Pair = receiptsMaster.Receipt.Items.Count + 1;
										fractionItem.Pair = receiptsMaster.Receipt.Items.Count;
										OnRecord(record, item, wi, false);
										OnRecord(record, fractionItem, count - wi, false);
									}
									else
									{
										receiptsMaster_LimitCount(null, null);
										return;
									}
								}
								else
								{
									OnRecord(record, item, count, true);
								}
							}
							else
							{
								// Without flag bit 4 the value is either the quantity itself or,
								// in the other mode, an amount. In that mode the quantity is the
								// value divided by the price scaled by 10^Scales.Digits: for
								// example 1250 / (5 * 100) = 2.5.
								if (posConfiguration.QuantityWeightBarcodes == Albeno.Pos.Configuration.QuantityWeightBarcodeType.Quantity)
								{
									OnRecord(record, item, kg, true);
									logOnPos.ItemInput((short)21, kg, plu.ToString(), string.Empty, logShortCutInput);
								}
								else
								{
									OnRecord(record, item, ((decimal)kg / ((record.Price * (decimal)Math.Pow(10, (double)host.Scales.Digits)))), true);
									logOnPos.ItemInput((short)21, ((decimal)kg / ((record.Price * (decimal)Math.Pow(10, (double)host.Scales.Digits)))), plu.ToString(), string.Empty, logShortCutInput);
								}

								logShortCutInput = null;
							}
							// Leaving here skips the error message below. Only failures before
							// this point reach it.
							return;
						}
					}
				}
			}
			catch
			{
			}
			// Shows the host's error when host.Record failed; otherwise it shows message 79.
			Message.Show(this, Strings.List[0], Strings.List[74], error == null ? Strings.List[79] : error.Message);
		}

		/// <summary>
		/// Label layout with a six-digit PLU from index 2 and five digits from index 8. Flag bit 4
		/// is forced on, and the value times item.Count is recorded as is, with no division, split,
		/// log entry or BarcodeOriginal.
		/// </summary>
		private void RecordScalesKpos(string buffer)
		{
			Errors error = null;
			try
			{
				Int32 plu = Int32.Parse(buffer.Substring(2, 6));
				Int32 kg = Int32.Parse(buffer.Substring(8, 5));
				if (plu > 0 && kg > 0)
				{
					if (receiptsMaster.Receipt.Items.Count == 0 && !InitializeBill())
					{
						return;
					}
					ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
					ReceiptItem item = ReceiptObjectsFactory.Instance.CreateItem();
					if ((error = host.Record(record, item, 2, 0, plu.ToString(), (receiptsMaster.Receipt.Kpos2 != null && receiptsMaster.Receipt.Kpos2.Card != null) ? receiptsMaster.Receipt.Kpos2.Card.Ptr : 0)) == null)
					{
						record.Flags = record.Flags | 4L;
						OnRecord(record, item, kg * item.Count, false);
						return;
					}
				}
			}
			catch
			{
			}
			Message.Show(this, Strings.List[0], Strings.List[74], error == null ? Strings.List[79] : error.Message);
		}

		/// <summary>
		/// Label layout with a seven-digit PLU from the first character and five digits from index
		/// 7, read as grams. The entry is logged as type 22 whether host.Record succeeds or fails.
		/// Flag bit 4 is forced on before recording.
		/// </summary>
		private void RecordScalesSpecial(string buffer)
		{

			Errors error = null;
			try
			{
				Int32 plu = Int32.Parse(buffer.Substring(0, 7));
				Int32 kg = Int32.Parse(buffer.Substring(7, 5));
				if (plu > 0 && kg > 0)
				{
					if (receiptsMaster.Receipt.Items.Count == 0 && !InitializeBill())
					{
						return;
					}
					ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
					ReceiptItem item = ReceiptObjectsFactory.Instance.CreateItem();
					if ((error = host.Record(record, item, 2, 0, plu.ToString(), (receiptsMaster.Receipt.Kpos2 != null && receiptsMaster.Receipt.Kpos2.Card != null) ? receiptsMaster.Receipt.Kpos2.Card.Ptr : 0)) == null)
					{
						item.BarcodeOriginal = buffer;
						logOnPos.ItemInput((short)22, (decimal)kg / 1000, buffer.ToString(), string.Empty, logShortCutInput);
						logShortCutInput = null;
						record.Flags = record.Flags | 4L;
						OnRecord(record, item, (decimal)kg / 1000, true);
						return;
					}
					logOnPos.ItemInput((short)22, (decimal)kg / 1000, buffer.ToString(), error.Message, logShortCutInput);
				}
			}
			catch
			{
			}

			Message.Show(this, Strings.List[0], Strings.List[74], error == null ? Strings.List[79] : error.Message);
		}
		#endregion
		#region Rights
		/// <summary>
		/// While the rights dialog is open, the buffer field points to it; afterwards it points
		/// back to this form. The dialog's Result is returned.
		/// </summary>
		public int Rights(int right, string name)
		{
			Rights rights = new Rights(host, right, name);
			buffer = rights;
			rights.ShowDialog(this);
			buffer = this;
			return rights.Result;
		}

		/// <summary>
		/// A right the user holds as true returns the user's Ptr without asking. A right held as
		/// false opens the Rights dialog. A right missing from the table returns 0.
		/// </summary>
		public int RightsUser(int right, string name)
		{
			if (host.User.Rights.Contains(right))
			{
				if (!((bool)host.User.Rights[right]))
				{
					return Rights(right, name);
				}
				else
				{
					return host.User.Ptr;
				}
			}
			else
			{
				return 0;
			}
		}
		#endregion
		#region Shortcuts
		/// <summary>
		/// Clears a fiscal transaction left open. It returns true when nothing is open. An open
		/// non-fiscal document is closed. A receipt with both an amount and a tender is left alone
		/// (false). A cancellable receipt is cancelled. Otherwise items are deleted one by one and
		/// the receipt is closed on a cash total.
		/// </summary>
		private bool Skip()
		{
			Errors error = null;
			Albeno.Pos.FiscalTransactionState state = new Albeno.Pos.FiscalTransactionState();
			error = fiscal.GetFiscalTransactionState(state);
			if (error == null)
			{
				if (state.Open)
				{
					if (fiscal.HasDocument)
					{
						return (error = fiscal.CloseNonFiscalReceipt()) == null;

					}
					if (state.Amount > 0 && state.Tender > 0)
					{
						return false;
					}
					if (fiscal.FlagCancel)
					{
						error = fiscal.Cancel();
						if (error == null)
						{
							fiscal.GetTradeItemsStatistics(new TradeItemsStatistics());
						}
						return error == null;
					}

					// Deletion repeats until the device reports an error. Only code 31 counts as a
					// normal end.
					do
					{
						error = fiscal.DeleteReceiptItem(true);
					}
					while (error == null);

					if (error.Ptr != 31)
					{
						return false;
					}
					// The state is read again, and the receipt is closed only when its amount is
					// zero after the deletions.
					if ((error = fiscal.GetFiscalTransactionState(state)) != null)
					{
						return false;
					}
					if (state.Amount > 0)
					{
						return false;
					}

					fiscal.RegisterCashPaymentTotal();
					ReceiptsStatistics statistics = new ReceiptsStatistics();
					return (error = fiscal.CloseFiscalReceipt(statistics)) == null;

				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Works like Skip with two differences. It goes on with the state as filled by the query
		/// without testing the query's result. A receipt with both an amount and a tender is
		/// settled through DraftFault and closed instead of refused. After the deletions it closes
		/// without reading the amount again.
		/// </summary>
		private bool SkipStart()
		{
			Errors error = null;
			Albeno.Pos.FiscalTransactionState state = new Albeno.Pos.FiscalTransactionState();
			fiscal.GetFiscalTransactionState(state);
			if (error == null)
			{
				if (state.Open)
				{
					if (fiscal.HasDocument)
					{
						return (error = fiscal.CloseNonFiscalReceipt()) == null;
					}
					if (state.Amount > 0 && state.Tender > 0)
					{
						// decimal.MaxValue is passed as the limit, and DraftFault's result is not
						// checked before the close.
						DraftFault(decimal.MaxValue, ref state);
						ReceiptsStatistics statistics = new ReceiptsStatistics();
						return (error = fiscal.CloseFiscalReceipt(statistics)) == null;
					}
					if (fiscal.FlagCancel)
					{
						error = fiscal.Cancel();
						if (error == null)
						{
							fiscal.GetTradeItemsStatistics(new TradeItemsStatistics());
						}
						return error == null;
					}
					do
					{
						error = fiscal.DeleteReceiptItem(true);
					}
					while (error == null);

					if (error.Ptr != 31)
					{
						return false;
					}
					fiscal.RegisterCashPaymentTotal();
					ReceiptsStatistics statistics2 = new ReceiptsStatistics();
					return (error = fiscal.CloseFiscalReceipt(statistics2)) == null;
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Closes a non-fiscal document only when the fiscal device reports one open; open fiscal
		/// receipts are left as they are.
		/// </summary>
		private void SkipDocument()
		{
			Logger.Log.Info("Skipping document if necessary.");
			Albeno.Pos.FiscalTransactionState state = new Albeno.Pos.FiscalTransactionState();
			fiscal.GetFiscalTransactionState(state);
			if (fiscal.HasDocument)
			{
				Logger.Log.Debug("Opened document has been found. Skipping document.");
				fiscal.CloseNonFiscalReceipt();
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			// The idle manager restarts only for a form with Ptr above 0 when ApplicationManager
			// reports no active forms owned by it.
			if (Ptr > 0 && !ApplicationManager.OwnerHasActiveForms(this))
			{
				IdleManagerContext.Current.Start();
			}
		}
		#endregion
	}
}

/*
 * Applies a per-trade-item discount unlocked by scanned barcodes, where each barcode covers up to
 * a set number of units of one trade item. Accept parses and validates a scanned code and keeps it
 * in a list until OnInitialize, OnReverseClear or Deactivate(string) removes it. ModifyDraft
 * checks an eligible-amount threshold and loyalty activation, then runs Apply once per kept
 * barcode to discount matching draft lines, splitting a line that holds more units than the
 * barcode covers. It then lowers the draft total and records analytics. Barcodes that cannot be
 * used go to the draft's unused-barcode list with a reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI;
using log4net;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Discounts
{
	internal class BarcodeTradeItemQuantityReceiptModifier : IReceiptModifier, IModifierActivator, IModifierAcceptor, IModifierAcceptorOnLineAuthorization, IReceiptModifierInitializator
	{
		private readonly TradeItemBarcodeParser parser;
		private readonly DiscountApplicatorFactory applicatorFactory;
		private readonly BarcodeTradeItemDiscount discount;
		private readonly ILoyaltySeriesComparator loyaltyComparator;
		private readonly Host host;
		private bool active;
		/// <summary>
		/// Barcodes accepted for the current bill; every ModifyDraft pass reads them.
		/// </summary>
		private readonly IList<TradeItemBarcode> barcodes;
		private IList<TradeItemBarcode> forRemoval;
		private ILoyaltyCardValidator loyaltyCardValidator;
		/// <summary>
		/// Per-line amounts recorded by Apply in the current pass; recreated at the start of
		/// ModifyDraft and summed by AddReport.
		/// </summary>
		IList<BarCodeItemsDiscount> barCodeItemsDiscount = new List<BarCodeItemsDiscount>();
		/// <summary>
		/// Decides which origin indicators count toward the amount removed from the total before
		/// the minimal-amount check.
		/// </summary>
		private readonly ITradeItemConditionReceiptModifier tradeItemCondition;

		public BarcodeTradeItemQuantityReceiptModifier(BarcodeTradeItemDiscount discount, ILoyaltySeriesComparator loyaltyComparator, Host host)
		{
			parser = new TradeItemBarcodeParser();
			barcodes = new List<TradeItemBarcode>();
			applicatorFactory = new DiscountApplicatorFactory();
			this.discount = discount;
			this.loyaltyComparator = loyaltyComparator;
			this.host = host;
			tradeItemCondition = new TradeItemQuantityReceiptModifier();
		}

		public void OnInitialize()
		{
			if (barcodes != null)
			{
				barcodes.Clear();
			}
		}

		public void OnReverseClear()
		{
			if (barcodes != null)
			{
				barcodes.Clear();
			}
		}

		public DiscountType Discount
		{
			get { return DiscountType.BarcodeTradeItemQuantity; }
		}

		public void Modify() { }

		public void Reverse() { }

		public void ModifyReceipt(BillClosingType billClosing, Receipt receipt) { }

		public void ReverseReceipt(Receipt receipt) { }

		public void ModifyDraft(BillClosingType billClosing, Draft draft)
		{
			barCodeItemsDiscount = new List<BarCodeItemsDiscount>();
			// The threshold uses the total minus the lines this discount would cover and the lines
			// with certain origins, not the raw total.
			decimal totalAmount = CalculateTotalAmount(draft);
			if (totalAmount < discount.MinimalAmount)
			{
				// Every kept barcode is reported unused, with the missing amount formatted to two
				// decimals.
				AddNotUsed(draft, Strings.List[545] + Environment.NewLine + "/Nedostaje = " + (discount.MinimalAmount - totalAmount).ToString("N2", Formats.Digits.LocalFull) + "/");
				return;
			}
			if (discount.LoyaltyConditioned && !IsActive)
			{
				AddNotUsed(draft, Strings.List[546]);
				return;
			}
			forRemoval = new List<TradeItemBarcode>();
			decimal appliedAmount = 0;
			foreach (TradeItemBarcode barcode in barcodes)
			{
				appliedAmount += Apply(draft, barcode);
			}
			// When nothing was applied, the draft total is left untouched and no analytics entry
			// is written.
			if (appliedAmount <= 0)
			{
				return;
			}
			draft.Items.Total -= appliedAmount;
			host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);
			AddReport(draft, appliedAmount);
		}

		private void AddNotUsed(Draft draft, string reason)
		{
			foreach (TradeItemBarcode tradeItemBarcode in barcodes)
			{
				draft.UnusedBarcodes.Add(new UnusedBarcode(tradeItemBarcode.Number, reason));
			}
		}

		private void AddNotUsed(Draft draft, TradeItemBarcode barcode)
		{
			draft.UnusedBarcodes.Add(new UnusedBarcode(barcode.Number, Strings.List[544]));
			forRemoval.Add(barcode);
		}

		/// <summary>
		/// Returns the draft total minus two parts, rounded to two decimals away from zero. The
		/// first part is, for each barcode, the fiscal value of the eligible units it would cover;
		/// its remaining quantity is tracked in a local object, so the stored discount item keeps
		/// its own quantity. For example, a barcode for 2 units on a 3-unit line priced 10 removes
		/// 20. The second part is the fiscal value of each undated line whose OriginOff passes
		/// tradeItemCondition, whether or not its trade item is in the discount.
		/// </summary>
		private decimal CalculateTotalAmount(Draft draft)
		{
			decimal amount = draft.Items.Total;
			decimal totalDiscount = 0;
			decimal usedQuantity = 0;
			foreach (TradeItemBarcode barcode in barcodes)
			{
				// Find throws if the barcode number matches no discount item.
				BarcodeTradeItemDiscountItem discountItem = Find(barcode.Number);
				foreach (DraftItem draftItem in draft.Items)
				{
					if (draftItem.Ptr == discountItem.TradeItemId && draftItem.DateUser == DateTime.MinValue)
					{
						if (((draftItem.OriginOff == 0) && (draftItem.DiscountBlockType == 0)) || IsAllowedDiscountOnRegulaDiscount(draftItem))
						{
							if (discountItem.Quantity > 0 && draftItem.ForcedDiscountApplied != true && draftItem.OriginOff != (int)FiscalRecordModifierType.OnlinePrice)
							{
								if (draftItem.LoyaltyCardNumberDiscountApplied == false || discount.AllowDiscountOnRegularDiscount)
								{
									usedQuantity = draftItem.Count;
									if (usedQuantity > discountItem.Quantity)
									{
										usedQuantity = discountItem.Quantity;
									}
									ValueApplicationType ovat = discountItem.ValueApplication;
									// A new object carries the reduced remaining quantity, and
									// ValueApplication is copied across after construction.
									discountItem = new BarcodeTradeItemDiscountItem(discountItem.TradeItemId, discountItem.Barcode, discountItem.Quantity - usedQuantity, discountItem.DiscountValue, discountItem.NameItem);
									discountItem.ValueApplication = ovat;
									totalDiscount += usedQuantity * draftItem.Fiscal.Price;
								}
							}
						}
					}
				}
			}
			bool contains;
			foreach (DraftItem item in draft.Items)
			{
				contains = false;
				if (item.DateUser == DateTime.MinValue)
				{
					foreach (BarcodeTradeItemDiscountItem discountItem in discount.Items)
					{
						if (item.Ptr == discountItem.TradeItemId)
						{
							contains = true;
							if (!tradeItemCondition.Allow(item.OriginOff))
							{
								break;
							}
							totalDiscount += item.Count * item.Fiscal.Price;
							break;
						}
					}
					if (!contains && tradeItemCondition.Allow(item.OriginOff))
					{
						totalDiscount += item.Count * item.Fiscal.Price;
					}
				}
			}
			return Math.Round(amount - totalDiscount, 2, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Discounts the matching lines for one barcode and returns the amount deducted, which is
		/// the applicator's result times the number of units discounted on each line.
		/// </summary>
		private decimal Apply(Draft draft, TradeItemBarcode barcode)
		{
			BarCodeItemsDiscount bcItemDiscount;
			decimal appliedAmount = 0;
			BarcodeTradeItemDiscountItem discountItem = Find(barcode.Number);
			IList<DraftItem> temporaryItems = new List<DraftItem>();
			foreach (DraftItem draftItem in draft.Items)
			{
				if (draftItem.Ptr != discountItem.TradeItemId || draftItem.DateUser != DateTime.MinValue)
				{
					continue;
				}
				if (!((draftItem.OriginOff == 0 && draftItem.DiscountBlockType == 0) || IsAllowedDiscountOnRegulaDiscount(draftItem)))
				{
					continue;
				}
				// Once the remaining quantity reaches zero, every later line is skipped here.
				if (!(discountItem.Quantity > 0 && draftItem.ForcedDiscountApplied != true && draftItem.OriginOff != (int)FiscalRecordModifierType.OnlinePrice))
				{
					continue;
				}
				if (!(!draftItem.LoyaltyCardNumberDiscountApplied || discount.AllowDiscountOnRegularDiscount))
				{
					continue;
				}
				bool isAllowedDiscountOnRegulaDiscount = IsAllowedDiscountOnRegulaDiscount(draftItem);
				decimal oldPrice = 0;
				// The line holds more units than remain, so a copy takes the remaining units, the
				// original keeps the rest, and the discount goes on the copy.
				if (draftItem.Count > discountItem.Quantity)
				{
					DraftItem newDraftItem = draftItem.Copy();
					newDraftItem.Count = discountItem.Quantity;
					ValueApplicationType ovat = discountItem.ValueApplication;
					discountItem = new BarcodeTradeItemDiscountItem(discountItem.TradeItemId, discountItem.Barcode, 0, discountItem.DiscountValue, discountItem.NameItem);
					discountItem.ValueApplication = ovat;
					if (isAllowedDiscountOnRegulaDiscount)
					{
						// For a line allowed despite an existing discount, a log entry is written
						// with the original price before applying, and the current price is kept
						// to compute the resulting percentage.
						newDraftItem.AddDaftItemDiscountLog(newDraftItem, newDraftItem.OriginalPrice, barcode.Number);
						oldPrice = newDraftItem.Price;
					}
					draftItem.Count -= newDraftItem.Count;
					// AdditionalData ties the discounted line to the barcode number.
					newDraftItem.AdditionalData = barcode.Number;
					temporaryItems.Add(newDraftItem);
					appliedAmount += applicatorFactory.Create(discountItem.ValueApplication).Apply(newDraftItem, (int)Discount, discount.Id, discountItem.DiscountValue, discount.AllowDiscountOnRegularDiscount) * newDraftItem.Count;
					// This normalized per-line amount is what AddReport later sums.
					decimal appliedNormalized = draft.GetAppliedAmountRaw(newDraftItem, DiscountType.BarcodeTradeItemQuantity, discount.Id);
					bcItemDiscount = new BarCodeItemsDiscount(newDraftItem.Ptr, appliedNormalized, discount.LoyaltyConditioned, barcode.Number);
					barCodeItemsDiscount.Add(bcItemDiscount);
					draft.AddBarCodeItemsDiscountItem(bcItemDiscount);
					if (isAllowedDiscountOnRegulaDiscount && oldPrice > 0)
					{
						decimal off = 0;
						try
						{
							// Percentage off relative to the price before this discount: an old
							// price of 50 and a new fiscal price of 40 give 20. It is stored only
							// when positive, and any exception leaves the percentages as they
							// were.
							off = 100 - (newDraftItem.Fiscal.Price * 100 / oldPrice);
							if (off > 0)
							{
								newDraftItem.Off = off;
								newDraftItem.DiscountPercent = off;
								newDraftItem.Fiscal.DiscountPercent = off;
							}
						}
						catch
						{
						}
						newDraftItem.AddDaftItemDiscountLog(newDraftItem, oldPrice, barcode.Number);
					}
					continue;
				}
				if (isAllowedDiscountOnRegulaDiscount)
				{
					draftItem.AddDaftItemDiscountLog(draftItem, draftItem.OriginalPrice, barcode.Number);
					oldPrice = draftItem.Price;
				}
				ValueApplicationType ovat2 = discountItem.ValueApplication;
				// The whole line is used, so the remaining quantity drops by its count.
				discountItem = new BarcodeTradeItemDiscountItem(discountItem.TradeItemId, discountItem.Barcode, discountItem.Quantity - draftItem.Count, discountItem.DiscountValue, discountItem.NameItem);
				discountItem.ValueApplication = ovat2;
				draftItem.AdditionalData = barcode.Number;
				appliedAmount += applicatorFactory.Create(discountItem.ValueApplication).Apply(draftItem, (int)Discount, discount.Id, discountItem.DiscountValue, discount.AllowDiscountOnRegularDiscount) * draftItem.Count;
				decimal appliedNormalized2 = draft.GetAppliedAmountRaw(draftItem, DiscountType.BarcodeTradeItemQuantity, discount.Id);
				bcItemDiscount = new BarCodeItemsDiscount(draftItem.Ptr, appliedNormalized2, discount.LoyaltyConditioned, barcode.Number);
				barCodeItemsDiscount.Add(bcItemDiscount);
				draft.AddBarCodeItemsDiscountItem(bcItemDiscount);
				if (isAllowedDiscountOnRegulaDiscount && oldPrice > 0)
				{
					decimal off2 = 0;
					try
					{
						off2 = 100 - (draftItem.Fiscal.Price * 100 / oldPrice);
						if (off2 > 0)
						{
							draftItem.Off = off2;
							draftItem.DiscountPercent = off2;
							draftItem.Fiscal.DiscountPercent = off2;
						}
					}
					catch
					{
					}
					draftItem.AddDaftItemDiscountLog(draftItem, oldPrice, barcode.Number);
				}
			}
			// Split-off copies are added after the loop, so draft.Items is not changed while it is
			// being enumerated.
			foreach (DraftItem temporaryItem in temporaryItems)
			{
				draft.Items.Add(temporaryItem);
			}
			// A barcode that discounted nothing is reported unused.
			if (appliedAmount == 0)
			{
				AddNotUsed(draft, barcode);
			}
			return appliedAmount;
		}

		private bool IsAllowedDiscountOnRegulaDiscount(DraftItem item)
		{
			// A line with origin 11 qualifies only when the discount allows stacking on a regular
			// discount; the zero-percent exception check can admit other lines.
			return (discount.AllowDiscountOnRegularDiscount && item.OriginOff == 11) || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item);
		}

		private void AddReport(Draft draft, decimal appliedAmount)
		{
			// The passed amount is replaced by the sum of the normalized per-line amounts from
			// this pass.
			appliedAmount = barCodeItemsDiscount.Sum(x => x.Amount);
			// The analytics entry is added even when the sum is zero; only a nonzero sum raises
			// BarcodeAppliedAmount.
			draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.BarcodeTradeItemQuantity, appliedAmount, discount.LoyaltyConditioned));
			if (appliedAmount == 0)
			{
				return;
			}
			draft.BarcodeAppliedAmount += appliedAmount;
		}

		/// <summary>
		/// Follows the same order as the condition-group class, series first and then club cards,
		/// but here the validator is stored only when the discount is loyalty-conditioned and no
		/// series matched.
		/// </summary>
		public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
		{
			if (!discount.LoyaltyConditioned)
			{
				return;
			}
			if (discount.LoyaltySeries.Count == 0 && discount.LoyaltyClubCards.Count == 0)
			{
				active = true;
			}
			foreach (string serie in discount.LoyaltySeries)
			{
				if (loyaltyComparator.Compare(identifier, serie))
				{
					active = true;
					return;
				}
			}

			this.loyaltyCardValidator = loyaltyCardValidator;
			if (active)
			{
				return;
			}

			if (this.loyaltyCardValidator == null)
			{
				return;
			}

			if (this.loyaltyCardValidator.LoyaltyCardInfoResponse == null)
			{
				return;
			}

			if (this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs == null)
			{
				return;
			}

			foreach (string cardClubCode in discount.LoyaltyClubCards)
			{
				if (loyaltyComparator.CompareCardClub(this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, cardClubCode))
				{
					active = true;
					if (Logger.Log.IsDebugEnabled)
					{
						Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by BarcodeTradeItemReceiptModifier for discount id {1}", cardClubCode, discount.Id);
					}
					return;
				}
			}
		}

		public void Deactivate()
		{
			active = false;
			loyaltyCardValidator = null;
		}

		public bool IsActive
		{
			get { return active; }
		}

		public ModifierAcceptorInfo Accept(string identifier, IModifierAcceptorExtension extension)
		{
			if (!parser.IsValid(identifier))
			{
				throw new NotAcceptableException("Bill discount barcode is not in the correct format.",434);
			}
			TradeItemBarcode barcode = parser.Parse(identifier);
			// Called only for its exception, so an unknown barcode number is rejected before it is
			// kept.
			Find(barcode.Number);
			// The same barcode number cannot be accepted twice on one bill.
			if (HasBarcode(barcode))
			{
				throw new IdentifierRejectedException("Barcode has been already used on the current bill.", 438);
			}
			barcodes.Add(barcode);
			return new ModifierAcceptorInfo(discount.LoyaltyConditioned);
		}

		private bool HasBarcode(TradeItemBarcode barcode)
		{
			return Find(barcode) != null;
		}

		private TradeItemBarcode Find(TradeItemBarcode barcode)
		{
			foreach (TradeItemBarcode tradeItemBarcode in barcodes)
			{
				if (barcode.Number == tradeItemBarcode.Number)
				{
					return tradeItemBarcode;
				}
			}
			return null;
		}

		private BarcodeTradeItemDiscountItem Find(string barcode)
		{
			foreach (BarcodeTradeItemDiscountItem discountItem in discount.Items)
			{
				if (discountItem.Barcode == barcode)
				{
					return discountItem;
				}
			}
			throw new NotAcceptableException("Barcode discountId differs from any of current discount codes.");
		}

		/// <summary>
		/// Invalid or unknown identifiers are ignored.
		/// </summary>
		public void Deactivate(string identifier)
		{
			if (!parser.IsValid(identifier))
			{
				return;
			}
			TradeItemBarcode tb = parser.Parse(identifier);
			TradeItemBarcode tradeItemBarcode = Find(tb);
			if (tradeItemBarcode != null)
			{
				barcodes.Remove(tradeItemBarcode);
			}
		}

		public IList<BarCodeDiscountOnLine> BarCodesDiscountOnLine(IList<string> barcodeList)
		{
			try
			{
				// Returns null when online authorization is off or any exception occurs; otherwise
				// it returns one entry per discount item, each marked true with the discount id.
				if (!discount.BarCodeDiscountOnLine.OnLineAuthorization)
					return null;

				IList<BarCodeDiscountOnLine> list = new List<BarCodeDiscountOnLine>();
				foreach (BarcodeTradeItemDiscountItem discountItem in discount.Items)
				{
					list.Add(new BarCodeDiscountOnLine(new BillDiscountBarcode(discountItem.Barcode), true, discount.Id.ToString()));
				}
				return list;
			}
			catch
			{
				return null;
			}
		}
	}

	internal class TradeItemQuantityReceiptModifier : ITradeItemConditionReceiptModifier
	{
		/// <summary>
		/// True only for the three listed origin indicators.
		/// </summary>
		public bool Allow(int originOff)
		{
			if (originOff == (int)DiscountOriginOffIndicator.Distribuicija ||
				originOff == (int)DiscountOriginOffIndicator.BrojPopustaMax||
				originOff == (int)DiscountOriginOffIndicator.PopustIznosArtikla)
			{
				return true;
			}
			return false;
		}
	}
}

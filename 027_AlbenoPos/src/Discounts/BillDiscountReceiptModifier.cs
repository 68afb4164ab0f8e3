/*
 * Applies a percentage bill discount to a draft receipt in one of two ways: as one payment line on
 * the sector's totaler, or by lowering each eligible item's fiscal price. ModifyDraft is the entry
 * point. It checks loyalty activation, the bill range and a preview run on a separate Draft, and
 * asks the user first when application is manual. It then applies the discount, records analytics
 * and printed slips, and queues a screen message. Activate and Deactivate set the shared active
 * flag, so a loyalty-conditioned discount only takes effect when Activate has succeeded before
 * ModifyDraft runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Discounts
{
	internal class BillDiscountReceiptModifier : IReceiptModifier, IModifierActivator
	{
		private readonly BillDiscountDiscount discount;
		private readonly ILoyaltySeriesComparator loyaltyComparator;
		private readonly IManualBillDiscountPerformer manualBillDiscountPerformer;
		private readonly NonFiscalReceiptConfiguration configuration;
		private readonly Host host;
		/// <summary>
		/// Set only by Activate and cleared by Deactivate; ModifyDraft skips loyalty-conditioned
		/// discounts while it is false.
		/// </summary>
		private bool active;
		private ILoyaltyCardValidator loyaltyCardValidator;

		public BillDiscountReceiptModifier(BillDiscountDiscount discount, ILoyaltySeriesComparator loyaltyComparator, IManualBillDiscountPerformer manualBillDiscountPerformer, NonFiscalReceiptConfiguration configuration, Host host)
		{
			this.discount = discount;
			this.loyaltyComparator = loyaltyComparator;
			this.manualBillDiscountPerformer = manualBillDiscountPerformer;
			this.configuration = configuration;
			this.host = host;
			// Validation runs in the constructor, so an invalid discount throws before a modifier
			// exists.
			CheckDiscount();
		}

		private void CheckDiscount()
		{
			// Percent must lie in 0..90 inclusive and the id must be positive; Bill mode also
			// needs a totaler because the discount is posted as a payment on it.
			if (discount.DiscountPercent < 0 || discount.DiscountPercent > 90 || discount.Id <= 0)
			{
				throw new DiscountInitalizationException(Strings.List[359]);
			}
			if (discount.ApplyTo == DiscountApplicationType.Bill && host.User.Point.Sector.Totaler == null)
			{
				throw new DiscountInitalizationException(Strings.List[356]);
			}
		}

		public DiscountType Discount
		{
			get { return DiscountType.BillDiscount; }
		}

		public void Modify()
		{
		}

		public void Reverse()
		{
		}

		public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
		{
		}

		public void ReverseReceipt(Receipt receipt)
		{
		}

		/// <summary>
		/// Order matters: the preview check runs before the real application, and AddReport reads
		/// the applied amount only after ApplyToBill or ApplyToItems has changed the draft.
		/// </summary>
		public void ModifyDraft(BillClosingType billClosing, Draft draft)
		{
			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Attempting to apply bill discount {0}.", discount);
			}
			if (discount.LoyaltyConditioned && !IsActive)
			{
				Logger.Log.Debug("Discount is loyalty conditioned, but loyalty has not been activated.");
				return;
			}
			// GetPreviewAmount applies the discount to a separate Draft, so a zero result stops
			// here before the real draft is discounted. Zero arises, for example, when every
			// eligible item already carries another discount or the totaler is missing.
			// MinimalAmount and MaximalAmount are both inclusive bounds on the item total.
			if (host.Kpos2 != null || draft.Items.Total < discount.MinimalAmount || draft.Items.Total > discount.MaximalAmount || GetToApply(draft).Count == 0 || GetPreviewAmount(draft) == 0)
			{
				Logger.Log.Warn("Either Kpos2 is active or there is no anything to apply according to discount conditions.");
				return;
			}
			// The preview amount is computed again here so the user sees it before confirming.
			if (discount.Application == ApplicationType.Manual && !manualBillDiscountPerformer.AskForManualBillDiscount(GetPreviewAmount(draft)))
			{
				Logger.Log.Warn("Manual application type has been declined by user.");
				return;
			}
			if (discount.ApplyTo == DiscountApplicationType.Bill)
			{
				// Checked again even though CheckDiscount tested it; if the totaler is missing,
				// nothing is applied and no report or message is produced.
				if (host.User.Point.Sector.Totaler == null)
				{
					Logger.Log.Warn("Cannot apply discount because of missing payment.");
					return;
				}
				Logger.Log.Debug("Applying to bill.");
				ApplyToBill(draft);
			}
			else
			{
				Logger.Log.Debug("Applying to bill items.");
				ApplyToItems(draft);
			}
			// AddReport records analytics on every successful application; the extra slip is
			// decided separately by AddReportAdditionalSlip.
			AddReport(draft);
			AddReportAdditionalSlip(draft);

			string PorukaEkran = string.Empty;
			string PorukaEkranSlip = string.Empty;
			PorukaEkran = DisplayAmount(draft);
			if (discount.BillDiscountAdditionalSlip.DaLiPrikazNaEkranu)
			{
				PorukaEkranSlip = DisplayAmountAdditionalSlip(draft);
			}
			// When both texts are present they are joined with blank lines between; otherwise
			// whichever is non-empty is used alone. With both empty, no message is added.
			if (PorukaEkran.Length > 0 && PorukaEkranSlip.Length > 0)
			{
				PorukaEkran = string.Concat(PorukaEkran, "\n\n\n", PorukaEkranSlip);
			}
			else
			{
				PorukaEkran = string.Concat(PorukaEkran, PorukaEkranSlip);
			}
			if (PorukaEkran.Length > 0)
			{
				draft.DisplayMessages.Add(new DraftMessage(Strings.List[352].ToUpper(), PorukaEkran));
			}
		}

		/// <summary>
		/// Sums the discount for each eligible item and posts the sum as one payment on the sector
		/// totaler, leaving item prices unchanged. Example: original price 100.00 at 15 percent
		/// with count 2 gives a unit discount of 15.00 and an item amount of 30.00.
		/// </summary>
		private void ApplyToBill(Draft draft)
		{
			decimal appliedAmount = 0;

			IList<DraftItem> items = GetToApply(draft);
			if (Logger.Log.IsDebugEnabled)
			{
				Logger.Log.DebugFormat("{0} applicable items have been found.", items.Count);
			}

			foreach (DraftItem item in items)
			{
				// Besides GetToApply's filters, items with LoyaltyCardNumberDiscountApplied set
				// are skipped here.
				if (!item.ForcedDiscountApplied && item.OriginOff != (int)OriginOffType.LoyaltyCardSenior && !item.LoyaltyCardNumberDiscountApplied)
				{
					// Items are tagged with this discount's id and origin even though their price
					// is left as is.
					item.PersistDiscount = true;
					item.OriginOff = (int)OriginOffType.ManualBillDiscount;
					item.DiscountId = discount.Id;
					item.DiscountPercent = discount.DiscountPercent;

					// The unit discount is rounded to two decimals with decimal.Round's default
					// to-even midpoint rule. The line amount is then rounded to the configured
					// decimals away from zero. Example: 12.35 at 10 percent gives 1.235, which
					// rounds to 1.24.
					decimal appliedUnitAmount = decimal.Round(item.OriginalPrice * discount.DiscountPercent / 100, 2);
					decimal itemAppliedAmount = decimal.Round(appliedUnitAmount * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);

					if (Logger.Log.IsDebugEnabled)
					{
						Logger.Log.DebugFormat("Applying to draft item {0}, quantity = {1}, originalPrice = {2}, appliedAmount = {3}", item.Fiscal.Name, item.Count, item.OriginalPrice, itemAppliedAmount);
					}
					appliedAmount += itemAppliedAmount;
					draft.ApplyPayments = true;
				}
			}
			// With no eligible amount no payment is added, so GetAppliedAmount later returns 0 in
			// Bill mode.
			if (appliedAmount == 0)
			{
				return;
			}
			if (Logger.Log.IsDebugEnabled)
			{
				Logger.Log.DebugFormat("Adding payment, amount = {0}", appliedAmount);
			}
			Payment payment = new Payment(host.User.Point.Sector.Totaler.Id, appliedAmount, host.User.Point.Sector.Totaler.Fiscal);
			payment.Flags = 1;
			// The payment name gets the percent in place of %1, formatted with two decimals.
			payment.Name = Strings.List[350].Replace("%1", discount.DiscountPercent.ToString("N2", Digits.Local));
			draft.Payments.Add(payment);
		}

		/// <summary>
		/// Lowers each eligible item's fiscal price by the percent, then reduces the draft total by
		/// the applied amount. Example: original price 100.00 at 15 percent becomes 85.00; for
		/// count 2, GetAppliedAmount yields 200.00 minus 170.00, i.e. 30.00.
		/// </summary>
		private void ApplyToItems(Draft draft)
		{
			IList<DraftItem> items = GetToApply(draft);
			if (Logger.Log.IsDebugEnabled)
			{
				Logger.Log.DebugFormat("{0} applicable items have been found.", items.Count);
			}
			foreach (DraftItem item in items)
			{
				if (!item.ForcedDiscountApplied && item.OriginOff != (int)OriginOffType.LoyaltyCardSenior && !item.LoyaltyCardNumberDiscountApplied)
				{
					item.PersistDiscount = true;
					item.OriginOff = (int)OriginOffType.ManualBillDiscount;
					item.DiscountId = discount.Id;
					item.DiscountPercent = discount.DiscountPercent;
					item.Off = discount.DiscountPercent;

					item.Fiscal.DiscountPercent = discount.DiscountPercent;
					// Logs the discount with the item's current Price, before the fiscal price is
					// changed below.
					item.AddDaftItemDiscountLog(item, item.Price, string.Empty);

					decimal appliedUnitPrice = decimal.Round(item.OriginalPrice * (1 - discount.DiscountPercent / 100), RoundDecimalsConfiguration.NumberOfDecimals);

					if (Logger.Log.IsDebugEnabled)
					{
						Logger.Log.DebugFormat("Applying to draft item {0}, quantity = {1}, originalPrice = {2}, appliedPrice = {3}", item.Fiscal.Name, item.Count, item.OriginalPrice, appliedUnitPrice);
					}
					item.Fiscal.Price = appliedUnitPrice;
					draft.ApplyPayments = true;
				}
			}

			decimal total;
			// When item prices use other than two decimals, the total is rebuilt from the
			// unrounded item total and rounded to two decimals. With two decimals, the applied
			// amount is subtracted from the existing total.
			if (RoundDecimalsConfiguration.NumberOfDecimals != 2)
			{
				total = draft.Items.TotalNoRound;
				total -= GetAppliedAmount(draft);
				total = decimal.Round(total, 2, MidpointRounding.AwayFromZero);
				draft.Items.Total = total;
			}
			else
			{
				draft.Items.Total -= GetAppliedAmount(draft);
			}
			// The host helper then applies its own payment rounding to the item total.
			host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);
			if (Logger.Log.IsDebugEnabled)
			{
				Logger.Log.DebugFormat("GetPriceFromDiscount is {0} after calculation.", draft.Items.Total);
			}
		}

		/// <summary>
		/// Collects the items the discount may touch. An item qualifies when it is not
		/// forced-discounted, not senior loyalty and has no DateUser. It must also have no prior
		/// origin or be allowed by DiscountExceptionManager, and pass the Specified or
		/// AllExceptSpecified filter. When the unit uses discount block types, it must not be
		/// blocked.
		/// </summary>
		private IList<DraftItem> GetToApply(Draft draft)
		{
			List<DraftItem> items = new List<DraftItem>();
			foreach (DraftItem item in draft.Items)
			{
				if (!item.ForcedDiscountApplied && item.OriginOff != (int)OriginOffType.LoyaltyCardSenior && item.DateUser == DateTime.MinValue)
				{
					if (item.OriginOff == 0 || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item, new DaftItemDiscountLog(item)))
					{
						if (IsSpecified(item) || IsNotException(item))
						{
							if (!host.User.Point.Sector.Unit.UseDiscountBlockType || item.DiscountBlockType == DiscountBlockType.None)
							{
								items.Add(item);
							}
						}
					}
				}
			}
			return items;
		}

		/// <summary>
		/// Finds items this discount has already tagged, by the origin and id set in ApplyToBill or
		/// ApplyToItems, with the same trade-item and block filters.
		/// </summary>
		private IList<DraftItem> GetApplied(Draft draft)
		{
			List<DraftItem> items = new List<DraftItem>();
			foreach (DraftItem item in draft.Items)
			{
				if (item.DateUser == DateTime.MinValue && item.OriginOff == (int)OriginOffType.ManualBillDiscount)
				{
					if (IsSpecified(item) || IsNotException(item))
					{
						if (item.DiscountId == discount.Id)
						{
							if (!host.User.Point.Sector.Unit.UseDiscountBlockType || item.DiscountBlockType == DiscountBlockType.None)
							{
								items.Add(item);
							}
						}
					}
				}
			}
			return items;
		}

		/// <summary>
		/// For a given ApplyToItems value at most one of IsSpecified and IsNotException can be
		/// true; any other behaviour value makes both false and so excludes every item.
		/// </summary>
		private bool IsSpecified(DraftItem item)
		{
			return discount.ApplyToItems == ApplicationBehaviorType.Specified && discount.TradeItems.Contains(item.Ptr);
		}

		private bool IsNotException(DraftItem item)
		{
			return discount.ApplyToItems == ApplicationBehaviorType.AllExceptSpecified && !discount.TradeItemExceptions.Contains(item.Ptr);
		}

		/// <summary>
		/// In Bill mode the result is the Total of the first payment whose Id equals the totaler
		/// id, or 0. In items mode it sums, over GetApplied items, the rounded original line total
		/// minus the rounded discounted line total.
		/// </summary>
		private decimal GetAppliedAmount(Draft draft)
		{
			if (discount.ApplyTo == DiscountApplicationType.Bill)
			{
				Logger.Log.Debug("Calculating applied amounth from bill payment.");
				if (draft.Payments.Count == 0)
				{
					return 0;
				}
				foreach (Payment item in draft.Payments)
				{
					if (item.Id == host.User.Point.Sector.Totaler.Id)
					{
						if (Logger.Log.IsDebugEnabled)
						{
							Logger.Log.DebugFormat("Returning {0} as applied amounth.", item.Total);
						}
						return item.Total;
					}
				}
				Logger.Log.Debug("Returning 0 as applied amounth.");
				return 0;
			}
			Logger.Log.Debug("Calculating applied amounth from bill items.");
			decimal appliedAmount = 0;
			IList<DraftItem> items = GetApplied(draft);
			if (Logger.Log.IsDebugEnabled)
			{
				Logger.Log.DebugFormat("{0} applicable items have been found.", items.Count);
			}
			foreach (DraftItem item in items)
			{
				decimal itemAppliedAmount = decimal.Round(item.OriginalPrice * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) -
					decimal.Round(item.Fiscal.Price * item.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
				if (Logger.Log.IsDebugEnabled)
				{
					Logger.Log.DebugFormat("Draft item {0} has applied amount {1}", item.Fiscal.Name, itemAppliedAmount);
				}
				appliedAmount += itemAppliedAmount;
			}
			if (Logger.Log.IsDebugEnabled)
			{
				Logger.Log.DebugFormat("Calculated total applied amounth = {0}", appliedAmount);
			}
			return appliedAmount;
		}

		/// <summary>
		/// Records the amount in TotalAppliedDiscount even when it is 0. Printing needs both print
		/// switches on, a non-zero amount and cumulative reporting off.
		/// </summary>
		private void AddReport(Draft draft)
		{
			decimal amount = GetAppliedAmount(draft);
			draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.BillDiscount, amount, discount.LoyaltyConditioned));

			if (!discount.PrintNonFiscalReceipt || !configuration.PrintBillDiscount)
			{
				return;
			}
			if (amount == 0)
			{
				return;
			}
			if (!configuration.PrintReportCummulativeDiscount)
			{
				StringCollection document = new StringCollection();
				document.Add(Strings.List[352].ToUpper());
				document.Add(Strings.List[185]);
				document.Add(string.Empty);
				if (!host.User.Point.BillDiscountAlternativePrint)
				{
					document.Add(string.Format("{0,-17}{1,13}", Strings.List[353], discount.DiscountPercent + "%"));
					document.Add(string.Format("{0,-15}{1,15}", Strings.List[354], amount.ToString("N2", Digits.LocalFull)));
					// Line1 is set only in the standard layout, with the percent formatted in
					// invariant culture.
					draft.Line1 = Strings.List[351].Replace("%1", discount.DiscountPercent.ToString(CultureInfo.InvariantCulture));
				}
				else 
				{
					document.Add(Strings.List[440]);
					document.Add(string.Format(Strings.List[441], amount.ToString("N2", Digits.LocalFull), discount.CurrencyDisplayShortName));
				}
				document.Add(string.Empty);
				draft.Documents.Add(document);
			}
		}


		/// <summary>
		/// Prints the slip message when enabled and the item total reaches LimitRacuna, where a
		/// limit of 0 means always. The total is read after the discount was applied, so in items
		/// mode it is the reduced total.
		/// </summary>
		private void AddReportAdditionalSlip(Draft draft)
		{
			decimal amount = draft.Items.Total;
			if (discount.BillDiscountAdditionalSlip.DaLiStampaSlip)
			{
				if (discount.BillDiscountAdditionalSlip.LimitRacuna == 0 || amount >= discount.BillDiscountAdditionalSlip.LimitRacuna)
				{
					StringCollection document = new StringCollection();
					// Splits the message into 30-character lines: brojac full chunks, then a final
					// pass with the remaining ostatak characters. Example: 65 characters give 30,
					// 30 and 5; with exactly 60, the final pass adds an empty line.
					int brojac = discount.BillDiscountAdditionalSlip.Poruka.Length / 30;
					int ostatak = discount.BillDiscountAdditionalSlip.Poruka.Length % 30;
					for (int i = 0; i <= brojac; i++)
					{
						if (i == brojac)
						{
							document.Add(discount.BillDiscountAdditionalSlip.Poruka.Substring(discount.BillDiscountAdditionalSlip.Poruka.Length - ostatak, ostatak));
						}
						else
						{
							document.Add(discount.BillDiscountAdditionalSlip.Poruka.Substring((i * 30), 30));
						}
					}
					draft.Documents.Add(document);
				}
			}
		}

		/// <summary>
		/// Builds the screen text for the applied amount in the same two layouts as the printed
		/// report, or returns empty when display is off.
		/// </summary>
		private string DisplayAmount(Draft draft)
		{
			if (!discount.DisplayAmount)
			{
				return string.Empty;
			}
			decimal amount = GetAppliedAmount(draft);
			string line;
			if (!host.User.Point.BillDiscountAlternativePrint)
			{
				line = string.Format("{0}\n{1}", 
					string.Format("{0,-17}{1,13}", Strings.List[353], discount.DiscountPercent + "%"), 
					string.Format("{0,-15}{1,15}", Strings.List[354], amount.ToString("N2", Digits.LocalFull)));

			}
			else
			{
				line = string.Format("{0}\n{1}",
					Strings.List[440],
					string.Format(Strings.List[441], amount.ToString("N2", Digits.LocalFull), discount.CurrencyDisplayShortName));
			}
			return line;

		}

		/// <summary>
		/// Uses the same print switch and limit as AddReportAdditionalSlip, so the text shows only
		/// when the slip would print.
		/// </summary>
		private string DisplayAmountAdditionalSlip(Draft draft)
		{
			string PorukaEkran = string.Empty;

			decimal amount = draft.Items.Total;
			if (discount.BillDiscountAdditionalSlip.DaLiStampaSlip)
			{
				if (discount.BillDiscountAdditionalSlip.LimitRacuna == 0 || amount >= discount.BillDiscountAdditionalSlip.LimitRacuna)
				{
					PorukaEkran = discount.BillDiscountAdditionalSlip.PorukaZaEkran;
				}
			}
			return PorukaEkran;
		}

		private decimal GetPreviewAmount(Draft draft)
		{
			Draft previewDraft = PreviewApply(draft);
			if (previewDraft == null)
			{
				return 0;
			}
			return GetAppliedAmount(previewDraft);
		}

		/// <summary>
		/// Returns null only in Bill mode without a totaler, which GetPreviewAmount turns into 0.
		/// </summary>
		private Draft PreviewApply(Draft draft)
		{
			Draft previewDraft = GetCopy(draft);
			if (discount.ApplyTo == DiscountApplicationType.Bill)
			{
				if (host.User.Point.Sector.Totaler == null)
				{
					Logger.Log.Warn("Cannot apply discount because of missing payment.");
					return null;
				}
				ApplyToBill(previewDraft);
			}
			else
			{
				ApplyToItems(previewDraft);
			}
			return previewDraft;
		}

		/// <summary>
		/// The new Draft holds item copies and the loyalty identifier only. Payments already on the
		/// original are not carried over, so GetAppliedAmount on the copy sees only the payment the
		/// preview adds.
		/// </summary>
		private Draft GetCopy(Draft draft)
		{
			Draft copy = new Draft();
			foreach (DraftItem draftItem in draft.Items)
			{
				copy.Items.Add(draftItem.Copy());
			}
			copy.ExternalLoyaltyIdentifier = draft.ExternalLoyaltyIdentifier;
			return copy;
		}

		/// <summary>
		/// Does nothing for discounts without loyalty conditioning. With no series and no club
		/// cards, any identifier activates. Otherwise the identifier must match a series through
		/// the comparator, or the validator's card-info clubs must match one of the club cards.
		/// </summary>
		public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
		{
			if (!discount.LoyaltyConditioned)
			{
				return;
			}
			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Attempting to activate loyalty with identifier {0}, by BillDiscountReceiptModifier for discount id {1}", identifier, discount.Id);
			}
			if (discount.LoyaltySeries.Count == 0 && discount.LoyaltyClubCards.Count == 0)
			{
				active = true;
				if (Logger.Log.IsDebugEnabled)
				{
					Logger.Log.DebugFormat("Loyalty identifier {0} has been activated by BillDiscountReceiptModifier for discount id {1}", identifier, discount.Id);
				}
				return;
			}
			foreach (string series in discount.LoyaltySeries)
			{
				if (loyaltyComparator.Compare(identifier, series))
				{
					active = true;
					if (Logger.Log.IsDebugEnabled)
					{
						Logger.Log.DebugFormat("Loyalty identifier {0} has been activated by BillDiscountReceiptModifier for discount id {1}", identifier, discount.Id);
					}
					return;
				}
			}
			// The validator is stored before the active check, so it is kept even when an earlier
			// call already set the flag.
			this.loyaltyCardValidator = loyaltyCardValidator;
			if (active)
			{
				return;
			}
			// A missing validator, response or club list leaves the flag unchanged.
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
			foreach (string club in discount.LoyaltyClubCards)
			{
				if (loyaltyComparator.CompareCardClub(this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, club))
				{
					active = true;
					if (Logger.Log.IsDebugEnabled)
					{
						Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by BillDiscountReceiptModifier for discount id {1}", club, discount.Id);
					}
					return;
				}
			}
		}

		/// <summary>
		/// Clears both the flag and the stored validator, so a later draft is not discounted until
		/// Activate succeeds again.
		/// </summary>
		public void Deactivate()
		{
			active = false;
			loyaltyCardValidator = null;
		}

		public bool IsActive
		{
			get { return active; }
		}
	}
}

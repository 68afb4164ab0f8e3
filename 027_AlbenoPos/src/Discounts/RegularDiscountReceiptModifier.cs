/*
 * Applies loyalty-linked regular discounts to receipt items and totals them on the draft. For each
 * eligible item, ModifyReceipt tries a series-matched discount, then a club-card discount, then a
 * card discount looked up through a stored procedure; each later match overwrites the prices set
 * by an earlier one. ReverseReceipt restores each item's base discount values. ModifyDraft sums
 * the resulting line discounts into analytics and may add a printed summary. Activate supplies the
 * card identifier and validator that the matching steps read; with no identifier, ModifyReceipt
 * and ReverseReceipt do nothing.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
namespace Albeno.Pos.Discounts
{
	internal class RegularDiscountReceiptModifier : IReceiptModifier, IModifierActivator
	{
		/// <summary>
		/// Decides how the card identifier matches a series and whether card clubs match.
		/// </summary>
		private readonly ILoyaltySeriesComparator loyaltyComparator;
		private readonly bool printNonFiscalReceipt;
		private readonly string currencyDisplayShortName;
		private readonly NonFiscalReceiptConfiguration configuration;

		/// <summary>
		/// Card number from Activate; null means inactive, and it is also sent to the stored
		/// procedure.
		/// </summary>
		private string identifier;

		/// <summary>
		/// When set, ModifyDraft measures a fixed-price item from its current price when that
		/// equals the fixed price discount.
		/// </summary>
		private bool excludeFixedPriceDiscountNonfiscalPrint;

		/// <summary>
		/// Source of the card's club list for club-card discounts.
		/// </summary>
		private ILoyaltyCardValidator loyaltyCardValidator;

		public DiscountType Discount
		{
			get
			{
				return DiscountType.LoyaltyDiscount;
			}
		}

		public RegularDiscountReceiptModifier(ILoyaltySeriesComparator loyaltyComparator, bool printNonFiscalReceipt, string currencyDisplayShortName, NonFiscalReceiptConfiguration configuration, bool excludeFixedPriceDiscountNonfiscalPrint)
		{
			this.loyaltyComparator = loyaltyComparator;
			this.printNonFiscalReceipt = printNonFiscalReceipt;
			this.currencyDisplayShortName = currencyDisplayShortName;
			this.configuration = configuration;
			this.excludeFixedPriceDiscountNonfiscalPrint = excludeFixedPriceDiscountNonfiscalPrint;
		}

		public void Modify()
		{
		}

		public void Reverse()
		{
		}

		public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
		{
			if (!IsActive)
			{
				return;
			}
			bool applyDiscount = true;

			foreach (ReceiptItem receiptItem in receipt.Items)
			{
				// Items that are skipped, carry a forced discount, already got a card discount or
				// have an online price keep their values.
				if (!ReceiptItemStatusManager.SkipReceiptItem(receiptItem) && !receiptItem.ForcedDiscountApplied && !receiptItem.LoyaltyCardNumberDiscountApplied && receiptItem.AcModel != (int)FiscalRecordModifierType.OnlinePrice)
				{
					DiscountParameters loyaltyDiscount = GetLoyaltyDiscount(receiptItem);
					if (loyaltyDiscount != null)
					{
						applyDiscount = true;
						// A discount that lists club cards but no series is left for the club-card
						// step below.
						if (loyaltyDiscount.LoyaltySeries == null || loyaltyDiscount.LoyaltySeries.Count == 0)
						{
							if (loyaltyDiscount.LoyaltyClubCards != null && loyaltyDiscount.LoyaltyClubCards.Count > 0)
							{
								applyDiscount = false;
							}
						}
						// A zero or negative price never overrides the item; the series check
						// repeats the one made during selection.
						if (loyaltyDiscount.Price > decimal.Zero && CheckIdentifier(loyaltyDiscount.LoyaltySeries))
						{
							if (applyDiscount)
							{
								receiptItem.Record.Price = loyaltyDiscount.Price;
								receiptItem.Record.Fiscal.Price = loyaltyDiscount.Price;
								receiptItem.Fiscal.Price = loyaltyDiscount.Price;
								receiptItem.Record.AcModel = loyaltyDiscount.AcModel;
								receiptItem.Record.DiscountId = loyaltyDiscount.Id;
								receiptItem.Record.DiscountPercent = loyaltyDiscount.Percent;
								receiptItem.Record.Fiscal.DiscountPercent = loyaltyDiscount.Percent;
								receiptItem.Fiscal.DiscountPercent = loyaltyDiscount.Percent;
								receiptItem.AcModel = loyaltyDiscount.AcModel;
								receiptItem.AcModelOrigin = loyaltyDiscount.AcModel;
								receiptItem.LoyaltyCardNumberDiscountApplied = true;
							}
						}
					}
					// Runs even when the series step applied, so a matching club-card discount
					// overwrites those values.
					loyaltyDiscount = GetLoyaltyDiscountClubCard(receiptItem);
					if (loyaltyDiscount != null)
					{
						applyDiscount = true;
						// Mirror rule: a discount that lists series but no club cards is not
						// applied here.
						if (loyaltyDiscount.LoyaltyClubCards == null || loyaltyDiscount.LoyaltyClubCards.Count == 0)
						{
							if (loyaltyDiscount.LoyaltySeries != null && loyaltyDiscount.LoyaltySeries.Count > 0)
							{
								applyDiscount = false;
							}
						}
						if (loyaltyDiscount.Price > decimal.Zero && CheckIdentifierClubCard(loyaltyDiscount.LoyaltyClubCards, loyaltyDiscount.Id))
						{
							if (applyDiscount)
							{
								receiptItem.Record.Price = loyaltyDiscount.Price;
								receiptItem.Record.Fiscal.Price = loyaltyDiscount.Price;
								receiptItem.Fiscal.Price = loyaltyDiscount.Price;
								receiptItem.Record.AcModel = loyaltyDiscount.AcModel;
								receiptItem.Record.DiscountId = loyaltyDiscount.Id;
								receiptItem.Record.DiscountPercent = loyaltyDiscount.Percent;
								receiptItem.Record.Fiscal.DiscountPercent = loyaltyDiscount.Percent;
								receiptItem.Fiscal.DiscountPercent = loyaltyDiscount.Percent;
								receiptItem.AcModel = loyaltyDiscount.AcModel;
								receiptItem.AcModelOrigin = loyaltyDiscount.AcModel;
								receiptItem.LoyaltyCardNumberDiscountApplied = true;
							}
						}
					}
					int iddiscountheader = 0;
					// Applied last, so a card discount found through the stored procedure wins
					// over both earlier steps.
					DiscountParameters loyaltyCardDiscount = GetLoyaltyCardDiscount(receiptItem,ref iddiscountheader);
					if (loyaltyCardDiscount != null && loyaltyCardDiscount.Price > decimal.Zero)
					{
						receiptItem.Record.Price = loyaltyCardDiscount.Price;
						receiptItem.Record.Fiscal.Price = loyaltyCardDiscount.Price;
						receiptItem.Fiscal.Price = loyaltyCardDiscount.Price;
						receiptItem.Record.AcModel = loyaltyCardDiscount.AcModel;
						// Uses the header id returned by the stored procedure rather than the
						// discount's own Id.
						receiptItem.Record.DiscountId = iddiscountheader;
						receiptItem.Record.DiscountPercent = loyaltyCardDiscount.Percent;
						receiptItem.Record.Fiscal.DiscountPercent = loyaltyCardDiscount.Percent;
						receiptItem.Fiscal.DiscountPercent = loyaltyCardDiscount.Percent;
						receiptItem.AcModel = loyaltyCardDiscount.AcModel;
						receiptItem.AcModelOrigin = loyaltyCardDiscount.AcModel;
						receiptItem.LoyaltyCardNumberDiscountApplied = true;
					}
				}
			}
		}

		/// <summary>
		/// Resolves the item's card discount code. The stored procedure, given the code and card
		/// identifier, returns a discount id and a header id in its first row. The header id goes
		/// out through the ref parameter, and the result is the LoyaltyCardsDiscounts entry with
		/// that discount id, or null.
		/// </summary>
		private DiscountParameters GetLoyaltyCardDiscount(ReceiptItem item,ref int iddiscountheader)
		{
			string code = item.Record.LoyaltyCardsDiscount;
			// An empty code means the item has no card discount, so no query is made.
			if (code.Length == 0)
			{
				return null;
			}
			long IdDiscount = 0;
			int iddiscountheader1 = 0;
			using (var dataAccess = Hosts.Sql.KreirajDatasetErrorInfoPodaci("sp_VratiAkcijaLoyaltyKarticaID", new object[,] { { "@params", code }, { "@brojkartice", identifier } }, false, "hubie"))
			{
				if (dataAccess == null || dataAccess.Tables.Count == 0 || dataAccess.Tables[0].Rows.Count == 0)
				{
					return null;
				}
				// Parsed with the current culture; a non-numeric cell throws out of ModifyReceipt.
				IdDiscount = long.Parse(dataAccess.Tables[0].Rows[0][0].ToString());
				iddiscountheader1 = int.Parse(dataAccess.Tables[0].Rows[0][1].ToString());
                // Set before the list search, so the header id is returned even when no matching
                // discount exists.
                iddiscountheader = iddiscountheader1;
			}


			var listaDiscounts = item.Record.LoyaltyCardsDiscounts;
			
			var discount = listaDiscounts.FirstOrDefault(p => p.Id == IdDiscount);
            if (discount != null)
            {
                return discount;
            }
			
			return null;
		}

		/// <summary>
		/// Prefers discounts whose series match the card over general ones with no series, which
		/// match any identified card; the first hit in list order wins.
		/// </summary>
		private DiscountParameters GetLoyaltyDiscount(ReceiptItem item)
		{
			foreach (DiscountParameters current in item.Record.LoyaltyDiscounts)
			{
				if (current.LoyaltySeries.Count != 0 && CheckIdentifier(current.LoyaltySeries))
				{
					return current;
				}
			}
			foreach (DiscountParameters current2 in item.Record.LoyaltyDiscounts)
			{
				if (current2.LoyaltySeries.Count == 0 && CheckIdentifier(current2.LoyaltySeries))
				{
					return current2;
				}
			}
			return null;
		}

		/// <summary>
		/// Same two-pass choice over club cards: discounts naming a matching club first, then those
		/// naming none.
		/// </summary>
		private DiscountParameters GetLoyaltyDiscountClubCard(ReceiptItem item)
		{
			foreach (DiscountParameters current in item.Record.LoyaltyDiscounts)
			{
				if (current.LoyaltyClubCards.Count != 0 && CheckIdentifierClubCard(current.LoyaltyClubCards, current.Id))
				{
					return current;
				}
			}
			foreach (DiscountParameters current2 in item.Record.LoyaltyDiscounts)
			{
				if (current2.LoyaltyClubCards.Count == 0 && CheckIdentifierClubCard(current2.LoyaltyClubCards, current2.Id))
				{
					return current2;
				}
			}
			return null;
		}

		/// <summary>
		/// No identifier never matches; an empty series list matches any card; otherwise any series
		/// accepted by the comparator is enough.
		/// </summary>
		private bool CheckIdentifier(IList<string> loyaltySeries)
		{
			if (identifier == null)
			{
				return false;
			}
			if (loyaltySeries.Count == 0)
			{
				return true;
			}
			foreach (string current in loyaltySeries)
			{
				if (loyaltyComparator.Compare(identifier, current))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Requires a validator whose response lists clubs. An empty club list then matches;
		/// otherwise any listed club accepted by CompareCardClub does. The equality and prefix
		/// comparators always return false there, so with them only discounts without club cards
		/// pass.
		/// </summary>
		private bool CheckIdentifierClubCard(IList<string> loyaltyClubCards, int DiscountId)
		{
			if (loyaltyCardValidator == null)
			{
				return false;
			}
			if (loyaltyCardValidator.LoyaltyCardInfoResponse == null)
			{
				return false;
			}
			if (loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs == null)
			{
				return false;
			}
			if (loyaltyClubCards.Count == 0)
			{
				return true;
			}
			foreach (string current in loyaltyClubCards)
			{
				if (loyaltyComparator.CompareCardClub(loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, current))
				{
					if (Logger.Log.IsDebugEnabled)
						Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by RegularDiscountReceiptModifier for discount id {1}", current, DiscountId);

					return true;
				}
			}
			return false;
		}

		public void ReverseReceipt(Receipt receipt)
		{
			if (!IsActive)
			{
				return;
			}
			foreach (ReceiptItem current in receipt.Items)
			{
				if (!current.ForcedDiscountApplied)
				{
					// Items with DiscountOrigin 1, forced discounts or online prices are left
					// alone.
					if (current.DiscountOrigin != 1)
					{
						if (current.AcModel != (int)FiscalRecordModifierType.OnlinePrice)
						{
							// Restores an item only when its fiscal price or discount id differs
							// from Record.Discount, copying that base discount back and clearing
							// the card flag.
							if (current.Fiscal.Price != current.Record.Discount.Price || current.Record.DiscountId != current.Record.Discount.Id)
							{
								current.Record.Price = current.Record.Discount.Price;
								current.Record.Fiscal.Price = current.Record.Discount.Price;
								current.Fiscal.Price = current.Record.Discount.Price;
								current.Record.AcModel = current.Record.Discount.AcModel;
								current.Record.DiscountId = current.Record.Discount.Id;
								current.Record.DiscountPercent = current.Record.Discount.Percent;
								current.Record.Fiscal.DiscountPercent = current.Record.Discount.Percent;
								current.AcModel = current.Record.Discount.AcModel;
								current.AcModelOrigin = current.Record.Discount.AcModel;
								current.Fiscal.DiscountPercent = current.Record.Discount.Percent;
								current.LoyaltyCardNumberDiscountApplied = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Not gated by IsActive: each call totals the line discounts, split by whether a loyalty
		/// card applied them, and records both totals, even zeros.
		/// </summary>
		public void ModifyDraft(BillClosingType billClosing, Draft draft)
		{
			decimal amount = 0M;
			decimal cardDiscountAmount = 0M;
			decimal otherDiscountAmount = 0M;
			decimal lineDiscount = 0M;
			foreach (DraftItem draftItem in draft.Items)
			{
				if (excludeFixedPriceDiscountNonfiscalPrint)
				{
					decimal originalPrice = draftItem.OriginalPrice;
					if (draftItem.Fiscal.FixedPriceDiscount > decimal.Zero)
					{
						// A fixed-price item whose price equals its fixed price is measured from
						// that price, so it adds nothing while Fiscal.Price is the same.
						originalPrice = ((draftItem.Price == draftItem.Fiscal.FixedPriceDiscount) ? draftItem.Price : draftItem.OriginalPrice);
					}
					// Only lines with an unset DateUser, User 0 and OriginOff 11 whose fiscal
					// price differs are counted.
					if (draftItem.DateUser == DateTime.MinValue && draftItem.User == 0 && draftItem.OriginOff == 11 && originalPrice != draftItem.Fiscal.Price)
					{
						// Each side is rounded before subtracting; e.g. original 9.99, fiscal
						// 8.49, count 3 and two decimals give 29.97 - 25.47 = 4.50.
						lineDiscount = Math.Round(originalPrice * draftItem.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) - Math.Round(draftItem.Fiscal.Price * draftItem.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
						if (draftItem.LoyaltyCardNumberDiscountApplied)
						{
							cardDiscountAmount += lineDiscount;
						}
						else
						{
							otherDiscountAmount += lineDiscount;
						}
					}
				}
				else if (draftItem.DateUser == DateTime.MinValue && draftItem.User == 0 && draftItem.OriginOff == 11 && draftItem.OriginalPrice != draftItem.Fiscal.Price)
				{
					lineDiscount = Math.Round(draftItem.OriginalPrice * draftItem.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero) - Math.Round(draftItem.Fiscal.Price * draftItem.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
					if (draftItem.LoyaltyCardNumberDiscountApplied)
					{
						cardDiscountAmount += lineDiscount;
					}
					else
					{
						otherDiscountAmount += lineDiscount;
					}
				}
			}
			draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.LoyaltyDiscount, cardDiscountAmount, true));
			draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(DiscountType.LoyaltyDiscount, otherDiscountAmount, false));
			// The printed summary needs both the printNonFiscalReceipt flag and the
			// configuration's PrintRegularDiscount.
			if (!this.printNonFiscalReceipt || !this.configuration.PrintRegularDiscount)
			{
				return;
			}
			amount = cardDiscountAmount + otherDiscountAmount;
			// Skipped when nothing was saved or when PrintReportCummulativeDiscount is set.
			if (!(amount > 0M) || this.configuration.PrintReportCummulativeDiscount)
			{
				return;
			}
			StringCollection stringCollection = new StringCollection();
			stringCollection.Add(Strings.List[520].ToUpper());
			stringCollection.Add(Strings.List[185]);
			stringCollection.Add(string.Empty);
			stringCollection.Add(Strings.List[440]);
			// Amount with two decimals in the Digits.LocalFull format, followed by the currency
			// short name.
			stringCollection.Add(string.Format(Strings.List[441], amount.ToString("N2", Digits.LocalFull), currencyDisplayShortName));
			stringCollection.Add(string.Empty);
			draft.Documents.Add(stringCollection);
		}

		/// <summary>
		/// The identifier turns on ModifyReceipt and ReverseReceipt; the validator feeds the club
		/// checks.
		/// </summary>
		public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
		{
			this.identifier = identifier;
			this.loyaltyCardValidator = loyaltyCardValidator;
		}

		public void Deactivate()
		{
			identifier = null;
			loyaltyCardValidator = null;
		}

		public bool IsActive
		{
			get
			{
				return identifier != null;
			}
		}
	}
}

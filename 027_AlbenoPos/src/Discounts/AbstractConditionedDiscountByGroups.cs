/*
 * Gates and helpers for a discount that applies only when a draft bill holds enough units from
 * every configured condition group. ModifyDraft checks, in order, the draft total against the
 * minimum, the loyalty activation flag, and the unit count of each condition group. It then hands
 * the draft to the subclass's Apply and, if anything was deducted, appends a printed summary block
 * to the draft's documents. For loyalty-conditioned discounts, Activate must run before
 * ModifyDraft, because in this class only Activate sets the active flag; Deactivate clears it. The
 * receipt-stage methods do nothing, so all work happens on the draft.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Albeno.Pos.Configuration;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Discounts
{
	internal abstract class AbstractConditionedDiscountByGroups
	{
		protected readonly ConditionedDiscountByGroups discount;
		private readonly ILoyaltySeriesComparator loyaltyComparator;
		protected readonly Host host;
		private readonly bool printNonFiscalReceipt;
		private readonly string currencyDisplayShortName;
		private readonly NonFiscalReceiptConfiguration configuration;
		/// <summary>
		/// Set only by Activate and cleared by Deactivate; while it is false, a loyalty-conditioned
		/// discount is skipped in ModifyDraft.
		/// </summary>
		private bool active;
		protected readonly DraftItemComparerByOriginalPrice comparer;
		private ILoyaltyCardValidator loyaltyCardValidator;

		/// <summary>
		/// Subclasses apply the discount to the draft and return the amount deducted; only a value
		/// above zero produces the printed summary block.
		/// </summary>
		protected abstract decimal Apply(Draft draft, DiscountType discountType);

		protected AbstractConditionedDiscountByGroups(ConditionedDiscountByGroups discount, ILoyaltySeriesComparator loyaltyComparator, Host host, bool printNonFiscalReceipt, string currencyDisplayShortName, NonFiscalReceiptConfiguration configuration)
		{
			this.discount = discount;
			this.loyaltyComparator = loyaltyComparator;
			this.host = host;
			this.printNonFiscalReceipt = printNonFiscalReceipt;
			this.currencyDisplayShortName = currencyDisplayShortName;
			this.configuration = configuration;
			comparer = new DraftItemComparerByOriginalPrice();
		}

		public DiscountType Discount
		{
			get { return DiscountType.ConditionedDiscountByGroups; }
		}

		public bool IsActive
		{
			get { return active; }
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

		public void ModifyDraft(BillClosingType billClosing, Draft draft)
		{
			// The minimal amount is compared with the whole draft total, not just the lines
			// belonging to condition groups.
			if (draft.Items.Total < discount.MinimalAmount)
			{
				return;
			}
			if (discount.LoyaltyConditioned && !IsActive)
			{
				return;
			}
			
			if(!CheckCondition(draft))
			{
				return;
			}
			decimal appliedAmount = Apply(draft, DiscountType.ConditionedDiscountByGroups);
			AddReport(draft, appliedAmount);
		}

		/// <summary>
		/// True only when each condition group has at least its required unit count; with no
		/// condition groups it returns true.
		/// </summary>
		private bool CheckCondition(Draft draft)
		{
			int itemsCount;
			foreach (ConditionedDiscountGroup group in discount.Conditions)
			{
				itemsCount = GetQuantity(draft, group);
				if(itemsCount < group.Quantity)
				{
					return false;
				}
			}
			return true;
		}
					
		/// <summary>
		/// The number of whole times all condition groups are satisfied together, which is the
		/// smallest units/required ratio over the groups, using integer division. For example, a
		/// group needing 2 with 5 units gives 2 and a group needing 1 with 1 unit gives 1, so the
		/// result is 1. With no condition groups it returns 0.
		/// </summary>
		protected int GetConditionApplicationCount(Draft draft)
		{
			int count = 0;
			bool first = true;
			foreach (ConditionedDiscountGroup group in discount.Conditions)
			{
				int itemsCount = GetQuantity(draft, group);
				if (first)
				{
					count = itemsCount/group.Quantity;
				}
				else
				{
					count = Math.Min(count, itemsCount/group.Quantity);
				}
				first = false;
			}
			return count;
		}

		/// <summary>
		/// Adds up the qualifying units over every trade item listed in the group.
		/// </summary>
		protected int GetQuantity(Draft draft, ConditionedDiscountGroup condition)
		{
			int value = 0;
			foreach (ConditionedDiscountTradeItem tradeItem in condition.TradeItems)
			{
				value += GetQuantity(draft, tradeItem.Id);
			}
			return value;
		}

		protected int GetQuantity(Draft draft, int tradeItemId)
		{
			int value = 0;
			foreach (DraftItem draftItem in draft.Items)
			{
				// A line counts only if it has no forced, online-price or loyalty-card-number
				// discount, matches the trade item and has DateUser at its minimum value.
				if (!draftItem.ForcedDiscountApplied && draftItem.OriginOff != (int)FiscalRecordModifierType.OnlinePrice && !draftItem.LoyaltyCardNumberDiscountApplied && draftItem.Ptr == tradeItemId && draftItem.DateUser==DateTime.MinValue)
				{
					if (draftItem.OriginOff == 0 || IsAllowedDiscountOnRegulaDiscount(draftItem, false))
					{
						// Fractional counts are truncated per line, so a line of 1.5 units counts
						// as 1.
						value += (int) draftItem.Count;
					}
				}
			}
			return value;
		}

		/// <summary>
		/// A line with origin 11 qualifies only when condition is true and the discount uses one of
		/// the two ApplyOnApplication modes; otherwise only the zero-percent exception check can
		/// admit a line that already carries a discount.
		/// </summary>
		private bool IsAllowedDiscountOnRegulaDiscount(DraftItem item, bool condition)
		{
			return ((item.OriginOff == 11) && ((condition == true && discount.Application == ConditionedDiscountByGroupsApplicationType.ApplyOnApplication) || (condition == true && discount.Application == ConditionedDiscountByGroupsApplicationType.ApplyOnApplicationAllQuantity))) || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item);
		}

		private void AddReport(Draft draft, decimal appliedAmount) 
		{
			// Nothing is added unless non-fiscal printing is on and the configuration enables this
			// discount's block.
			if (!printNonFiscalReceipt || !configuration.PrintConditionedDiscountByGroups) 
			{
				return;
			}
			if (appliedAmount > 0) 
			{
				StringCollection collection = new StringCollection();
				collection.Add(Strings.List[552].ToUpper());
				collection.Add(Strings.List[185]);
				collection.Add(string.Empty);
				collection.Add(Strings.List[440]);
				collection.Add(string.Format(Strings.List[441], appliedAmount.ToString("N2", Digits.LocalFull), currencyDisplayShortName));
				collection.Add(string.Empty);
				draft.Documents.Add(collection);
			}
		}

		/// <summary>
		/// Uses the same line filters as GetQuantity, but with condition set to true. It also drops
		/// lines with a nonzero block type when the sector's unit uses discount block types, and
		/// sorts the result with the original-price comparer.
		/// </summary>
		protected IList<DraftItem> GetDraftItemsSortedByPrice(Draft draft, IEnumerable<ConditionedDiscountTradeItem> discountTradeItems)
		{
			List<DraftItem> items = new List<DraftItem>();
			foreach (ConditionedDiscountTradeItem item in discountTradeItems)
			{
				foreach (DraftItem draftItem in draft.Items)
				{
					if (draftItem.Ptr == item.Id && draftItem.DateUser == DateTime.MinValue)
					{
						if (draftItem.OriginOff == 0 || IsAllowedDiscountOnRegulaDiscount(draftItem, true))
						{
							if (!draftItem.ForcedDiscountApplied && draftItem.OriginOff != (int)FiscalRecordModifierType.OnlinePrice && !draftItem.LoyaltyCardNumberDiscountApplied)
							{
								if (!host.User.Point.Sector.Unit.UseDiscountBlockType || draftItem.DiscountBlockType == 0)
								{
									items.Add(draftItem);
								}
							}
						}
					}
				}
			}
			items.Sort(comparer);
			return items;
		}

		public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
		{
			// The validator is stored even when the discount is not loyalty-conditioned.
			this.loyaltyCardValidator = loyaltyCardValidator;

			if (!discount.LoyaltyConditioned)
			{
				return;
			}

			// With no series and no club cards configured, any activation makes the discount
			// active.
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
			
			if (active)
			{
				return;
			}

			if(this.loyaltyCardValidator == null)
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

			// Club membership from the validator's response is checked only when no series
			// matched.
			foreach (string cardClubCode in discount.LoyaltyClubCards)
			{
				if (loyaltyComparator.CompareCardClub(this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, cardClubCode))
				{
					active = true;
					if (Logger.Log.IsDebugEnabled)
					{
						Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by AbstractConditionedDiscountByGroups for discount id {1}", cardClubCode, discount.Id);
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
	}
}

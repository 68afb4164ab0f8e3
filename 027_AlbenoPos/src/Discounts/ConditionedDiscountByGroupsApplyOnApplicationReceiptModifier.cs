/*
 * Applies a group-based conditioned discount to draft items, one application group at a time. For
 * each group, Apply gathers the matching draft items and cuts their usable quantity according to
 * the condition groups. It limits the number of applications by both the condition side and the
 * application side, then lets a value applicator discount items until the allowed unit count is
 * used, splitting one item when needed. The draft total is reduced per group and rounded by the
 * host helper afterwards, and the overall sum is recorded in TotalAppliedDiscount and returned.
 */
using System;
using System.Collections.Generic;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Discounts
{
	internal class ConditionedDiscountByGroupsApplyOnApplicationReceiptModifier : AbstractConditionedDiscountByGroups, IReceiptModifier, IModifierActivator
	{
		private readonly DraftItemSplitter splitter;
		private readonly DiscountApplicatorFactory applicatorFactory;

		public ConditionedDiscountByGroupsApplyOnApplicationReceiptModifier(ConditionedDiscountByGroups discount, ILoyaltySeriesComparator loyaltyComparator, Host host, bool printNonFiscalReceipt, string currencyDisplayShortName, NonFiscalReceiptConfiguration configuration)
			: base(discount, loyaltyComparator, host, printNonFiscalReceipt, currencyDisplayShortName, configuration)
		{
			splitter = new DraftItemSplitter(host);
			applicatorFactory = new DiscountApplicatorFactory();
		}

		protected override decimal Apply(Draft draft, DiscountType discountType)
		{
			decimal totalDiscountApplied = 0;
			decimal amountDiscountApplied;
			IDiscountApplicator discountApplicator;
			int applyQuantity;
			DraftItemSplitResult splitResult;
			DraftItem newItem;
			IList<ConditionedDiscountByGroupsApplicationItem> eligibleApplicationItems;
			int quantityLeftForDiscountApplication;
			foreach (ConditionedDiscountApplicationGroup applicationGroup in discount.Applications)
			{
				amountDiscountApplied = 0;
				// The applicator kind follows the group's ValueApplication; its return value is
				// multiplied by a quantity below, so it is treated as a per-unit amount.
				discountApplicator = applicatorFactory.Create(applicationGroup.ValueApplication);
				eligibleApplicationItems = GetApplicationItems(draft, applicationGroup);
				FilterByConditions(draft, eligibleApplicationItems);
				// The application count is the smaller of the condition-side and application-side
				// counts; at 0, clearing the list makes the loop below discount nothing.
				applyQuantity = GetApplicationCount(applicationGroup.Quantity, draft, eligibleApplicationItems);
				if (applyQuantity == 0)
				{
					eligibleApplicationItems.Clear();
				}
				// Units to discount in this group. Example: group Quantity 2 and 3 applications
				// give 6 units. Items of count 4 then 5 take all 4 from the first, leaving 2, and
				// the second is split so only 2 of its units are discounted.
				quantityLeftForDiscountApplication = applicationGroup.Quantity*applyQuantity;
				newItem = null;
				foreach (ConditionedDiscountByGroupsApplicationItem applicationItem in eligibleApplicationItems)
				{
					// At most one split happens per group, because the split sets the remainder to
					// 0 and the loop then breaks, so a single newItem variable is enough.
					if (applicationItem.DraftItem.Count > quantityLeftForDiscountApplication)
					{
						splitResult = splitter.Split(applicationItem.DraftItem, quantityLeftForDiscountApplication);
						newItem = splitResult.NewItem;
						amountDiscountApplied += discountApplicator.Apply(newItem, (int) Discount, discount.Id, applicationGroup.DiscountValue, false)*quantityLeftForDiscountApplication;
						quantityLeftForDiscountApplication = 0;
					}
					else
					{
						amountDiscountApplied += discountApplicator.Apply(applicationItem.DraftItem, (int)Discount, discount.Id, applicationGroup.DiscountValue, false) * applicationItem.DraftItem.Count;
						quantityLeftForDiscountApplication -= (int)applicationItem.DraftItem.Count;
					}
					if (quantityLeftForDiscountApplication == 0)
					{
						break;
					}
				}
				if (newItem != null)
				{
					// The split-off discounted item is added to the draft after the loop, not
					// while the list is being walked.
					draft.Items.Add(newItem);
				}
				draft.Items.Total -= amountDiscountApplied;
				totalDiscountApplied += amountDiscountApplied;
			}
            host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);
			draft.TotalAppliedDiscount.Add(new DraftTotalDiscountAppliedAnalytics(discountType, totalDiscountApplied, discount.LoyaltyConditioned));
			return totalDiscountApplied;
		}

		/// <summary>
		/// For items that also belong to a condition group, ApplicationQuantity becomes the
		/// application quantity times the number of full condition-plus-application sets on the
		/// bill. Example: condition 2, application 1, item count 5 and 1 unit of other group items
		/// give (5+1)/3 = 2 sets, so the quantity becomes 2.
		/// </summary>
		private void FilterByConditions(Draft draft, IList<ConditionedDiscountByGroupsApplicationItem> items)
		{
			foreach (ConditionedDiscountByGroupsApplicationItem applicationItem in items)
			{
				ConditionedDiscountGroup group = GetGroup(applicationItem.DraftItem.Ptr);
				if (group != null)
				{
					applicationItem.Condition = group;
					int quantityInBill = 0;
					foreach (ConditionedDiscountTradeItem groupTradeItem in group.TradeItems)
					{
						if (groupTradeItem.Id != applicationItem.DraftItem.Ptr)
						{
							// The item's own trade item is left out here because its count is
							// already in ApplicationQuantity.
							quantityInBill += GetQuantity(draft, groupTradeItem.Id);
						}
					}
					int totalConditionAndApplicationQuantity = applicationItem.Condition.Quantity + applicationItem.Application.Quantity;
					int newTotalQuantity = applicationItem.ApplicationQuantity + quantityInBill;
					int quota = newTotalQuantity/totalConditionAndApplicationQuantity;
					applicationItem.ApplicationQuantity = applicationItem.Application.Quantity*quota;
				}
			}
			bool sharedQuotaKept = false;
			foreach (ConditionedDiscountByGroupsApplicationItem applicationItem in items)
			{
				ConditionedDiscountGroup group = GetGroup(applicationItem.DraftItem.Ptr);
				// Only the first item in the list that is also a condition item keeps its quota.
				// Every other such item drops to 0, so the shared quota is counted once.
				if (group != null)
				{
					if (sharedQuotaKept)
					{
						applicationItem.ApplicationQuantity = 0;
					}
					sharedQuotaKept = true;
				}
			}
		}

		private ConditionedDiscountGroup GetGroup(int tradeItemId)
		{
			foreach (ConditionedDiscountGroup group in discount.Conditions)
			{
				foreach (ConditionedDiscountTradeItem tradeItem in group.TradeItems)
				{
					if (tradeItem.Id == tradeItemId)
					{
						return group;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Items come in the order GetDraftItemsSortedByPrice returns, which is the order the
		/// discount loop consumes them. Each starts with its whole count, cast to int, as its
		/// usable quantity.
		/// </summary>
		private IList<ConditionedDiscountByGroupsApplicationItem> GetApplicationItems(Draft draft, ConditionedDiscountApplicationGroup application)
		{
			IList<ConditionedDiscountByGroupsApplicationItem> result = new List<ConditionedDiscountByGroupsApplicationItem>();
			foreach (DraftItem draftItem in GetDraftItemsSortedByPrice(draft, application.TradeItems))
			{
				ConditionedDiscountByGroupsApplicationItem applicationItem = new ConditionedDiscountByGroupsApplicationItem(draftItem);
				applicationItem.ApplicationQuantity = (int)draftItem.Count;
				applicationItem.Application = application;
				result.Add(applicationItem);
			}
			return result;
		}

		private int GetApplicationCount(int applicationQuantity, Draft draft, IEnumerable<ConditionedDiscountByGroupsApplicationItem> items)
		{
			return Math.Min(GetConditionApplicationCount(draft), GetApplicationApplicationCount(applicationQuantity, items));
		}

		private int GetApplicationApplicationCount(int applicationQuantity, IEnumerable<ConditionedDiscountByGroupsApplicationItem> items)
		{
			int applyable = 0;
			foreach (ConditionedDiscountByGroupsApplicationItem item in items)
			{
				applyable += item.ApplicationQuantity;
			}
			// Integer division drops partial sets: 7 usable units with group quantity 2 give 3
			// applications.
			return applyable/applicationQuantity;
		}
	}
}

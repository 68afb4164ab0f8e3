/*
 * Applies a value discount to application trade items once the bill satisfies the condition
 * groups. For each application group, Apply gathers eligible lines in price order, adjusts the
 * working quantity of any line whose trade item also sits in a condition group, and takes as the
 * number of applications the smaller of the condition count and the application count. It then
 * discounts up to that many groups' worth of units, splitting at most one line. It lowers the
 * draft total for each group and rounds once at the end.
 * ConditionedDiscountByGroupsApplicationItem carries each line's working quantity and groups
 * between these steps.
 */
using System;
using System.Collections.Generic;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;

namespace Albeno.Pos.Discounts
{
	internal class ConditionedDiscountByGroupsAmountValueReceiptModifier : AbstractConditionedDiscountByGroupsAmountValue, IReceiptModifier, IModifierActivator
	{
		private readonly DraftItemSplitter splitter;
		private readonly DiscountApplicatorFactory applicatorFactory;

		public ConditionedDiscountByGroupsAmountValueReceiptModifier(ConditionedDiscountByGroups discount, ILoyaltySeriesComparator loyaltyComparator, Host host, bool printNonFiscalReceipt, string currencyDisplayShortName, NonFiscalReceiptConfiguration configuration)
			: base(discount, loyaltyComparator, host, printNonFiscalReceipt, currencyDisplayShortName, configuration)
		{
			splitter = new DraftItemSplitter(host);
			applicatorFactory = new DiscountApplicatorFactory();
		}

		protected override decimal Apply(Draft draft)
		{
			decimal value = 0;
			foreach (ConditionedDiscountApplicationGroup application in discount.Applications)
			{
				decimal discountValue = 0;
				IDiscountApplicator applicator = applicatorFactory.Create(application.ValueApplication);
				IList<ConditionedDiscountByGroupsApplicationItem> items = GetApplicationItems(draft, application);
				FilterByConditions(draft, items);
				int count = GetApplicationCount(application.Quantity, draft, items);
				// Clearing the list makes the loop below discount nothing, so this group
				// contributes zero.
				if (count == 0)
				{
					items.Clear();
				}
				// Units to discount: an application quantity of 1 applied 2 times gives 2. The
				// loop walks actual line counts, not the working quantities.
				int applicationQuantity = application.Quantity*count;
				DraftItem newItem = null;
				foreach (ConditionedDiscountByGroupsApplicationItem item in items)
				{
					decimal oldPrice = 0;
					decimal off = 0;
					// When the line holds more units than remain, it is split and only the
					// split-off item is discounted; the remaining units then go to zero, so at
					// most one split happens per group.
					if (item.DraftItem.Count > applicationQuantity)
					{
						DraftItemSplitResult result = splitter.Split(item.DraftItem, applicationQuantity);
						newItem = result.NewItem;
						// Any nonzero origin gets log entries before and after, plus a recomputed
						// discount percentage, as in the unsplit branch.
						if (newItem.OriginOff != 0)
						{
							newItem.AddDaftItemDiscountLog(newItem, newItem.OriginalPrice, string.Empty);
							oldPrice = newItem.Price;
						}
						discountValue += applicator.Apply(newItem, (int)Discount, discount.Id, application.DiscountValue, false)*applicationQuantity;
						if (oldPrice > 0)
						{
							try
							{
								off = 100 - ((newItem.Fiscal.Price * 100) / oldPrice);
								if (off > 0)
								{
									newItem.Off = off;
									newItem.DiscountPercent = off;
									newItem.Fiscal.DiscountPercent = off;
								}
							}
							catch
							{
							}
							newItem.AddDaftItemDiscountLog(newItem, oldPrice, string.Empty);
						}
						applicationQuantity = 0;
					}
					else
					{
						if (item.DraftItem.OriginOff != 0)
						{
							item.DraftItem.AddDaftItemDiscountLog(item.DraftItem, item.DraftItem.OriginalPrice, string.Empty);
							oldPrice = item.DraftItem.Price;
						}
						discountValue += applicator.Apply(item.DraftItem, (int)Discount, discount.Id, application.DiscountValue, false)*item.DraftItem.Count;
						if (oldPrice > 0)
						{
							try
							{
								off = 100 - ((item.DraftItem.Fiscal.Price * 100) / oldPrice);
								if (off > 0)
								{
									item.DraftItem.Off = off;
									item.DraftItem.DiscountPercent = off;
									item.DraftItem.Fiscal.DiscountPercent = off;
								}
							}
							catch
							{
							}
							item.DraftItem.AddDaftItemDiscountLog(item.DraftItem, oldPrice, string.Empty);
						}
						applicationQuantity -= (int)item.DraftItem.Count;
					}
					if (applicationQuantity == 0)
					{
						break;
					}
				}
				// The split-off item is added to the draft only after the loop.
				if (newItem != null)
				{
					draft.Items.Add(newItem);
				}
				draft.Items.Total -= discountValue;
				value += discountValue;
			}
			host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);
			return value;
		}

		/// <summary>
		/// For a line whose trade item is also in a condition group, the working quantity is cut to
		/// what may be discounted once the condition is met. conditionPack is the condition
		/// quantity plus the application quantity, and the pack count uses the line's units plus
		/// GetAmount for the group's other trade items, truncated. For example, condition 2,
		/// application 1 and 5 units with no others give 5/3 = 1 pack, so 1 unit. The second pass
		/// zeroes every later line that shares a condition group already seen.
		/// </summary>
		private void FilterByConditions(Draft draft, IList<ConditionedDiscountByGroupsApplicationItem> items)
		{
			foreach (ConditionedDiscountByGroupsApplicationItem item in items)
			{
				ConditionedDiscountGroup group = GetGroup(item.DraftItem.Ptr);
				if (group != null)
				{
					item.Condition = group;
				
					decimal amountOfOtherTradeItems = 0;
					foreach (ConditionedDiscountTradeItem tradeItem in group.TradeItems)
					{
						if (tradeItem.Id != item.DraftItem.Ptr)
						{
							amountOfOtherTradeItems += GetAmount(draft, tradeItem.Id);
						}
					}
	
					int conditionPack = item.Condition.Quantity + item.Application.Quantity;
					int itemPackCount = item.ApplicationQuantity + (int) amountOfOtherTradeItems;
					int coef = itemPackCount/conditionPack;
					item.ApplicationQuantity = item.Application.Quantity*coef;
				}
			}

			IList<ConditionedDiscountGroup> seenGroups = new List<ConditionedDiscountGroup>();
			foreach (ConditionedDiscountByGroupsApplicationItem item in items)
			{
				ConditionedDiscountGroup group = GetGroup(item.DraftItem.Ptr);
				if (group != null && seenGroups.Contains(group))
				{
					item.ApplicationQuantity = 0;
				}
				else if (group != null)
				{
					seenGroups.Add(group);
				}
			}
		}

		/// <summary>
		/// Returns the first condition group that lists the trade item, or null.
		/// </summary>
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

		private IList<ConditionedDiscountByGroupsApplicationItem> GetApplicationItems(Draft draft, ConditionedDiscountApplicationGroup application)
		{
			IList<ConditionedDiscountByGroupsApplicationItem> result = new List<ConditionedDiscountByGroupsApplicationItem>();
			foreach (DraftItem draftItem in GetDraftItemsSortedByPrice(draft, application.TradeItems))
			{
				ConditionedDiscountByGroupsApplicationItem item = new ConditionedDiscountByGroupsApplicationItem(draftItem);
				// The working quantity starts at the line's count truncated to int.
				item.ApplicationQuantity = (int) draftItem.Count;
				item.Application = application;
				result.Add(item);
			}
			return result;
		}

		private int GetApplicationCount(int applicationQuantity, Draft draft, IEnumerable<ConditionedDiscountByGroupsApplicationItem> items)
		{
			int conditionApplicationCount = GetConditionApplicationCount(draft);
			int applicationApplicationCount = GetApplicationApplicationCount(applicationQuantity, items);
			return Math.Min(conditionApplicationCount, applicationApplicationCount);
		}

		/// <summary>
		/// The sum of working quantities divided by the group's quantity, using integer division: 5
		/// units with a quantity of 2 give 2.
		/// </summary>
		private int GetApplicationApplicationCount(int applicationQuantity, IEnumerable<ConditionedDiscountByGroupsApplicationItem> items)
		{
			int quantity = 0;
			foreach (ConditionedDiscountByGroupsApplicationItem item in items)
			{
				quantity += item.ApplicationQuantity;
			}
			return quantity/applicationQuantity;
		}
	}
	/// <summary>
	/// Mutable working record for one candidate line; FilterByConditions adjusts its quantity and
	/// the application count reads it.
	/// </summary>
	internal class ConditionedDiscountByGroupsApplicationItem
	{
		private readonly DraftItem draftItem;
		private int applicationQuantity;
		private ConditionedDiscountGroup condition;
		private ConditionedDiscountApplicationGroup application;

		public ConditionedDiscountByGroupsApplicationItem(DraftItem draftItem)
		{
			this.draftItem = draftItem;
		}

		public DraftItem DraftItem
		{
			get { return draftItem; }
		}

		public int ApplicationQuantity
		{
			get { return applicationQuantity; }
			set { applicationQuantity = value; }
		}

		public ConditionedDiscountGroup Condition
		{
			get { return condition; }
			set { condition = value; }
		}

		public ConditionedDiscountApplicationGroup Application
		{
			get { return application; }
			set { application = value; }
		}
	}
}

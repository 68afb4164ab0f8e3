/*
 * Applies a quantity discount to matching draft lines and reports the savings. ModifyDraft resets
 * the per-run list of applied amounts and computes a base amount with CalculateTotalAmount. It
 * stops when that amount is below the discount's minimum, or when a loyalty-conditioned discount
 * is inactive. Otherwise Apply discounts up to each entry's quantity, and ModifyDraft subtracts
 * the result from the draft total and adds a report. Activate sets the active flag from the
 * identifier, the series and club lists and the validator's data, and Deactivate clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Discounts
{
    // Modifier that uses quantity discount
    internal class TradeItemReceiptModifier : IReceiptModifier, IModifierActivator
    {
        private readonly DiscountApplicatorFactory applicatorFactory;
        private readonly TradeItemDiscount discount;
        private readonly ILoyaltySeriesComparator loyaltyComparator;
        private readonly Host host;
        private bool active;
        private ILoyaltyCardValidator loyaltyCardValidator;
        private readonly ITradeItemConditionReceiptModifier tradeItemCondition;
        private readonly NonFiscalReceiptConfiguration configuration;
        /// <summary>
        /// Rebuilt on each ModifyDraft; Apply records one entry per discounted line and AddReport
        /// sums their amounts.
        /// </summary>
        private IList<ItemsDiscount> itemsDiscount = new List<ItemsDiscount>();

        public TradeItemReceiptModifier(TradeItemDiscount discount, 
            ILoyaltySeriesComparator loyaltyComparator, 
            Host host, 
            NonFiscalReceiptConfiguration configuration)
        {
            this.applicatorFactory = new DiscountApplicatorFactory();
            this.discount = discount;
            this.loyaltyComparator = loyaltyComparator;
            this.host = host;
            // Decides from a line's OriginOff whether CalculateTotalAmount counts that line.
            this.tradeItemCondition = new TradeItemQuantityReceiptModifier();
            this.configuration = configuration;
        }

        public DiscountType Discount
        {
            get { return DiscountType.TradeItemQuantityDiscount; }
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
            itemsDiscount = new List<ItemsDiscount>();
            decimal totalAmount = CalculateTotalAmount(draft);

            // This discount should not be applied on certain amounts
            if (totalAmount < discount.MinimalAmount)
            {
                return;
            }

            // For a loyalty-conditioned discount, Activate must have set active since the last
            // Deactivate.
            if (discount.LoyaltyConditioned && !IsActive)
            {
                return;
            }

            decimal appliedAmount = Apply(draft);
            // By this point Apply has already split lines and run the applicators, so returning
            // here leaves those line changes in place without touching the total.
            if (appliedAmount <= 0) 
            {
                return;
            }

            // The draft total is lowered by Apply's sum. AddReport instead reports the sum of the
            // amounts the draft records, which can differ from this value.
            draft.Items.Total -= appliedAmount;
            this.host.HostDraftItemsHelper.DraftItemTotalRoundTotalOnPayment(draft.Items);

            AddReport(draft, appliedAmount);
        }

        // A13775 - Promjena za popust nad istim proizvodom
        // Ako postoji najmanje jedan proizvod tada nakon primjene
        // akcije se primjenjuje za dodatne proizvode bez obzira
        // na minimalan iznos
        // Quantity discount for the same product (A13775) - Change
        // If there is at least one product, then after applying
        // the action is applied to additional products regardless
        // of the minimum amount
        private decimal CalculateTotalAmount(Draft draft)
        {
            // Starts from the draft total and subtracts two groups of rounded line amounts. The
            // first loop takes, per entry, the units Apply would discount, capped at the entry's
            // Quantity. With Quantity 2 and two qualifying lines of 1.5 and 3 units at 4.00, it
            // subtracts 6.00 and then 2.00, and the cap is used up. The second loop subtracts the
            // full amount of every line with no DateUser that tradeItemCondition allows, matched
            // or not.
            decimal tradeItemsAmount = draft.Items.Total;
            decimal totalItemAmount = 0;
            decimal resultQuantity = 0;
            decimal quantityTmp = 0;

            foreach (var triple in discount.Items)
            {
                resultQuantity = triple.Quantity;

                foreach (var item in draft.Items)
                {
                    // A line qualifies only if it is this entry's item and has no DateUser. It
                    // must also either have OriginOff 0 and no discount block, or pass
                    // IsAllowedDiscountOnRegulaDiscount. Apply uses the same test, so both methods
                    // count the same lines.
                    if (item.Ptr == triple.TradeItemId
                        && item.DateUser == DateTime.MinValue
                        && ((item.OriginOff == 0
                        && item.DiscountBlockType == 0)
						|| IsAllowedDiscountOnRegulaDiscount(item)))
                    {
                        // Lines with a forced discount or an online price are skipped. Lines with
                        // a loyalty-card-number discount are also skipped unless the discount
                        // allows stacking on regular discounts.
                        if ((resultQuantity > 0)
                            && !item.ForcedDiscountApplied
                            && item.OriginOff != (int)FiscalRecordModifierType.OnlinePrice
                            && (!item.LoyaltyCardNumberDiscountApplied || discount.AllowDiscountOnRegularDiscount)
                            )
                        {
                            quantityTmp = item.Count;
                            if (quantityTmp > resultQuantity)
                            {
                                quantityTmp = resultQuantity;
                            }

                            resultQuantity -= quantityTmp;
                            totalItemAmount += Math.Round(quantityTmp * item.Fiscal.Price, 2, MidpointRounding.AwayFromZero);
                        }
                    }
                }                    
            }

            foreach (var item in draft.Items)
            {
                bool isPresentAsTriple = false;
                if (item.DateUser == DateTime.MinValue)
                {
                    foreach (var triple in discount.Items)
                    {
                        if (item.Ptr == triple.TradeItemId)
                        {
                            // A matching line that tradeItemCondition rejects is marked as present
                            // and then skipped, so the check after this loop does not count it
                            // either.
                            isPresentAsTriple = true;

                            if (!tradeItemCondition.Allow(item.OriginOff))
                            {
                                break;
                            }

                            totalItemAmount += Math.Round(item.Count * item.Fiscal.Price, 2, MidpointRounding.AwayFromZero);
                            break;
                        }
                    }

                    // If it's not there, it's added - A13775 - Change
                    if (!isPresentAsTriple && tradeItemCondition.Allow(item.OriginOff))
                    {
                        totalItemAmount += Math.Round(item.Count * item.Fiscal.Price, 2, MidpointRounding.AwayFromZero);
                    }
                }
            }

            // Lines with a DateUser and lines that tradeItemCondition rejects are never
            // subtracted, so their value stays in the result. The result is rounded to two
            // decimals away from zero.
            return Math.Round(tradeItemsAmount - totalItemAmount, 2, MidpointRounding.AwayFromZero);
        }

        // Method applies discount
        private decimal Apply(Draft draft)
        {
            ItemsDiscount itemsPast;
            decimal totalAmount = 0;
            IList<DraftItem> items = new List<DraftItem>();
            decimal resultQuantity = 0;

            foreach (var triple in discount.Items)
            {
                // Each entry starts with its own quantity budget, and lines are taken in draft
                // order until the budget runs out.
                resultQuantity = triple.Quantity;

                foreach (var item in draft.Items)
                {
                    if (item.Ptr == triple.TradeItemId
                        && item.DateUser == DateTime.MinValue
                        && ((item.OriginOff == 0
                        && item.DiscountBlockType == 0)
                        || IsAllowedDiscountOnRegulaDiscount(item))
                        )
                    {
                        if ((resultQuantity > 0)
                            && !item.ForcedDiscountApplied
                            && item.OriginOff != (int)FiscalRecordModifierType.OnlinePrice
                            && (!item.LoyaltyCardNumberDiscountApplied || discount.AllowDiscountOnRegularDiscount)
                            )
                        {
                            // For lines allowed through IsAllowedDiscountOnRegulaDiscount, the
                            // price before this discount is captured after OriginalPrice is
                            // logged. A second log entry and a recomputed percentage are then
                            // written once the applicator has changed the price.
                            var allowEmbeddedReportForDiscountOnRegularDiscount = IsAllowedDiscountOnRegulaDiscount(item);
                            decimal originalItemPrice = 0;
                               
                            // A line with more units than the remaining budget is split: a copy
                            // takes the remaining units and the discount, and the original keeps
                            // the rest undiscounted. Example: with a budget of 2 and a line count
                            // of 5, the copy gets 2 and the original drops to 3. The budget
                            // becomes 0, so later lines for this entry are skipped.
                            if (item.Count > resultQuantity)
                            {
                                // copy
                                DraftItem itemTmp = item.Copy();
                                itemTmp.Count = resultQuantity;
                                resultQuantity = 0;

                                if (allowEmbeddedReportForDiscountOnRegularDiscount)
                                {
                                    itemTmp.AddDaftItemDiscountLog(itemTmp, itemTmp.OriginalPrice, string.Empty);
                                    originalItemPrice = itemTmp.Price;
                                }
                                
                                // substract item count
                                item.Count -= itemTmp.Count;
                                // Copies are held aside and added to draft.Items after the loops,
                                // so the collection is not changed while it is being enumerated.
                                items.Add(itemTmp);
                                // The applicator is chosen by the entry's ValueApplication. Its
                                // return value times the line count is this line's share of the
                                // total that ModifyDraft subtracts.
                                totalAmount += applicatorFactory.Create(triple.ValueApplication).Apply(
                                    itemTmp,
                                    (int)Discount,
                                    discount.Id,
                                    triple.DiscountValue,
                                    discount.AllowDiscountOnRegularDiscount)
                                               * itemTmp.Count;

                                // The amount the draft records for this discount id is kept
                                // separately, for the report.
                                var appliedAmount = draft.GetAppliedAmountRaw(itemTmp, DiscountType.TradeItemQuantityDiscount, discount.Id);
                                itemsPast = new ItemsDiscount(itemTmp.Ptr, appliedAmount, discount.LoyaltyConditioned);
                                itemsDiscount.Add(itemsPast);

                                if (allowEmbeddedReportForDiscountOnRegularDiscount && originalItemPrice > 0)
                                {
                                    decimal resultOff = 0;
                                    try
                                    {
                                        // Example: an original price of 10.00 and a discounted
                                        // price of 8.00 give 100 - 80 = 20, which is written to
                                        // Off and to both DiscountPercent fields. A non-positive
                                        // result leaves them unchanged. Any exception is
                                        // swallowed, so the second log entry is still written.
                                        resultOff = 100 - ((itemTmp.Fiscal.Price * 100) / originalItemPrice);
                                        if (resultOff > 0)
                                        {
                                            itemTmp.Off = resultOff;
                                            itemTmp.DiscountPercent = resultOff;
                                            itemTmp.Fiscal.DiscountPercent = resultOff;
                                        }
                                    }
                                    catch
                                    {
                                        
                                    }

                                    itemTmp.AddDaftItemDiscountLog(itemTmp, originalItemPrice, string.Empty);
                                }
                            }
                            else
                            {
                                if (allowEmbeddedReportForDiscountOnRegularDiscount)
                                {
                                    item.AddDaftItemDiscountLog(item, item.OriginalPrice, string.Empty);
                                    originalItemPrice = item.Price;
                                }

                                // The whole line fits in the budget, so the budget shrinks by the
                                // line's count and the discount is applied to the line in place.
                                resultQuantity -= item.Count;

                                totalAmount += applicatorFactory.Create(triple.ValueApplication).Apply(
                                    item,
                                    (int) Discount,
                                    discount.Id,
                                    triple.DiscountValue,
                                    discount.AllowDiscountOnRegularDiscount) * item.Count;
                                #region A13953
                                var ammontApplied = draft.GetAppliedAmountRaw(item, DiscountType.TradeItemQuantityDiscount, discount.Id);
                                itemsPast = new ItemsDiscount(item.Ptr, ammontApplied, discount.LoyaltyConditioned);
                                itemsDiscount.Add(itemsPast);
                                #endregion

                                if (allowEmbeddedReportForDiscountOnRegularDiscount && originalItemPrice > 0)
                                {
                                    decimal resultOff = 0;
                                    try
                                    {
                                        // Same percentage rule as for the split copy above.
                                        resultOff = 100 - ((item.Fiscal.Price * 100) / originalItemPrice);
                                        if (resultOff > 0)
                                        {
                                            item.Off = resultOff;
                                            item.DiscountPercent = resultOff;
                                            item.Fiscal.DiscountPercent = resultOff;
                                        }
                                    }
                                    catch
                                    {
                                        
                                    }
                                    item.AddDaftItemDiscountLog(item, originalItemPrice, string.Empty);
                                }
                            }
                        }
                    }
                }
            }

            // Add items that cannot get quantity discount beacause of minimal quantity
            foreach (var item in items)
            {
                // Each item here is a split-off copy that received the discount; the original it
                // came from keeps the undiscounted remainder.
                draft.Items.Add(item);
            }

            return totalAmount;
        }

		// Dozvola snizenja od nasuprot loyalti popusta, ako postoji definirana "Ostali snizenja" dozvola
		// Allow discount (also) from regular/loyalty discount, if "Other discounts" flag is configurated for that
		private bool IsAllowedDiscountOnRegulaDiscount(DraftItem item)
		{
			// True when the discount allows stacking and the line's OriginOff is 11, or when
			// DiscountExceptionManager allows it for the line.
			return (discount.AllowDiscountOnRegularDiscount && item.OriginOff == 11) || DiscountExceptionManager.AllowDiscountOnRegularDiscountZeroPercent(item);
		}

        // Adding report
        private void AddReport(Draft draft, decimal appliedAmount)
        {
            // The passed amount is replaced by the sum of recorded line amounts, so the analytics
            // entry and the printed saving follow the draft's records rather than Apply's total.
            appliedAmount = (from x in itemsDiscount select x.Amount).Sum();

            // The analytics entry is added even when that sum is zero; only the printed block is
            // skipped in that case.
            draft.TotalAppliedDiscount.Add(
                new DraftTotalDiscountAppliedAnalytics(DiscountType.TradeItemQuantityDiscount, appliedAmount, discount.LoyaltyConditioned));

            if (appliedAmount == 0)
            {
                return;
            }

            // When cumulative reporting is on, no separate block is added here. Otherwise the
            // block has a title, a 35-dash rule and one line whose label is left-aligned in 15
            // characters and whose amount is right-aligned in 20, filling the same 35.
            if (!configuration.PrintReportCummulativeDiscount)
            {
                var collection = new StringCollection();
                collection.Add("USLOVLJENA PRODAJA/POVLASCENA CENA");
                collection.Add(new string('-', 35));
                collection.Add(string.Format("{0,-15}{1,20}", "USTEDA:", appliedAmount.ToString("N2", Digits.LocalFull)));
                draft.Documents.Add(collection);
            }
        }

        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            // If there is no loyalty discount there is no need for further acquire of
            // loyalty card data and/or discounts from ccm server
            if (!discount.LoyaltyConditioned)
            {
                return;
            }

            // Try to find discount in returned card holder data
            if (loyaltyCardValidator.LoyaltyDiscounts.LoyaltyPtr == identifier)
            {
                foreach (var d in loyaltyCardValidator.LoyaltyDiscounts.DiscountList)
                {
                    if ((d.DiscountType == DiscountType.TradeItemQuantityDiscount)
                        && (d.PtrDiscount == discount.Id)
                        && !discount.LoyaltySeries.Contains(identifier))
                    {
                        discount.LoyaltySeries.Add(identifier);
                        Albeno.Pos.SCO.OnLogger.OnDebugLog(
                            string.Format("TradeItemReceiptModifier (Activate) discount.LoyaltySeries list has been populated by identifier as discount.Id is a part of LoyaltyDiscounts collection. identifier = {0}, discount.Id = {1}", identifier, discount.Id));
                    }
                }
            }

            // With no series and no club cards, any card activates the discount. Execution then
            // continues past the empty series loop, stores the validator and returns.
            if (discount.LoyaltySeries.Count == 0 
                && discount.LoyaltyClubCards.Count == 0)
            {
                active = true;
            }

            // A series match returns at once, before the validator is stored, so
            // loyaltyCardValidator keeps its earlier value in that case.
            foreach (var item in discount.LoyaltySeries)
            {
                if (loyaltyComparator.Compare(identifier, item))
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

            // The club-card check needs the validator's response and its Clubs; without them the
            // discount stays inactive.
            if (this.loyaltyCardValidator == null)
            {
                return;
            }

            if (this.loyaltyCardValidator.LoyaltyCardInfoResponse == null)
            {
                return;
            }

            // CM may return the club number as empty
            if (this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs == null)
            {
                return;
            }

            foreach (var item in discount.LoyaltyClubCards)
            {
                if (loyaltyComparator.CompareCardClub(this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, item))
                {
                    active = true;

                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by BarcodeTradeItemReceiptModifier for discount id {1}", item, discount.Id);
                    }
                                                  
                    return;
                }
            }
        }

        public void Deactivate()
        {
            // LoyaltySeries entries added by Activate are not removed here.
            this.active = false;
            this.loyaltyCardValidator = null;
        }

        public bool IsActive
        {
            get { return this.active; }
        }    
    }
}

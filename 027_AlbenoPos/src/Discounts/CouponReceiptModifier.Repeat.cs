/*
 * Decides, each time a draft is evaluated, whether a coupon-type discount earns points, and if so
 * builds the coupon text for the printed slip, the screen and the voucher. ModifyDraft checks the
 * amount range, loyalty activation and an optional additional condition. It then adds points from
 * the main part (the draft total or an item-group subtotal) and from the additional part (listed
 * items or groups), records the sum on the draft and may pass it to the extension for point items.
 * The public Activate and Deactivate set the active flag that CheckLoyalty reads, and
 * mainPartApplied carries state from ApplyMainPart to AppendAdditionalText within one call. The
 * receipt-level members do nothing.
 */
using System.Collections.Specialized;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Discounts
{
	/// <summary>
    /// Koristi se za popuste koji daju kupone.
	/// </summary>
	class CouponReceiptModifier : IReceiptModifier, IModifierActivator
	{
		private readonly CouponDiscount discount;
		private readonly ILoyaltySeriesComparator loyaltyComparator;
        private readonly IDiscountPointItemsExtension extension;

		/// <summary>
		/// Activate only ever sets this to true and Deactivate clears it; CheckLoyalty reads it
		/// through IsActive.
		/// </summary>
		private bool active;
		/// <summary>
		/// True only after ApplyMainPart produced its text in the current evaluation;
		/// AppendAdditionalText then merges into the last document and screen message instead of
		/// adding new ones.
		/// </summary>
		private bool mainPartApplied;
        /// <summary>
        /// Stored by Activate for the club-card check and cleared by Deactivate.
        /// </summary>
        private ILoyaltyCardValidator loyaltyCardValidator;
        /// <summary>
        /// Read only by ApplyCodeOnSlip, for the sector, POS number and receipt number.
        /// </summary>
        private readonly Host host;

        public CouponReceiptModifier(CouponDiscount discount, ILoyaltySeriesComparator loyaltyComparator, IDiscountPointItemsExtension extension, Host host)
		{
			this.discount = discount;
			this.loyaltyComparator = loyaltyComparator;
		    this.extension = extension;
		    this.host = host;
		}

		public DiscountType Discount
		{
			get { return DiscountType.Coupon; }
		}
		
        /// <summary>
        /// The receipt-level hooks are empty; all coupon work happens in ModifyDraft.
        /// </summary>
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
        /// There are two paths. With ItemGroupByValue, the range check and the point count use the
        /// subtotal of the additional condition's items instead of the draft total, and the
        /// additional part is not applied. Otherwise the draft total must lie in AmountRange,
        /// loyalty must pass and any mandatory condition must hold. Both paths overwrite
        /// draft.TotalPoints rather than adding to it.
        /// </summary>
        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            if (discount.ItemGroupByValue)
            {
                // GetAmount reads AdditionalCondition, hence the null guard; the if below checks
                // it again, so a missing condition applies nothing on this path.
                var subTotalItemGroup = discount.AdditionalCondition != null ? GetAmount(draft) : 0m;

                if (discount.AdditionalCondition != null && CheckLoyalty() && subTotalItemGroup >= discount.AmountRange.Minimum && subTotalItemGroup <= discount.AmountRange.Maximum)
                {
                    var points = ApplyMainPartItemGroupByValue(draft, subTotalItemGroup);
                    // Runs after the texts are added, so the code goes onto the last document.
                    ApplyCodeOnSlip(draft);

                    draft.TotalPoints = points;
                    draft.AddTotalPointsByCouponDiscount(discount, points);
                    AskForPointItems(points, draft);
                }

                return;
            }

            // Short-circuits, so loyalty and the additional condition are not evaluated when the
            // total is out of range.
            if (!CheckTotalAmount(draft) || !CheckLoyalty() || !CheckAdditionalCondition(draft))
            {
                return;
            }

            var pointsValue = ApplyMainPart(draft);
            // Runs even when the mandatory check was skipped; ApplyAdditionalPart does its own
            // null and MinimalAmount checks.
            pointsValue += ApplyAdditionalPart(draft);
            ApplyCodeOnSlip(draft);

            draft.TotalPoints = pointsValue;
            draft.AddTotalPointsByCouponDiscount(discount, pointsValue);
            AskForPointItems(pointsValue, draft);
        }

		private bool CheckTotalAmount(Draft draft)
		{
			// Inclusive at both ends: a range of 100 to 500 accepts exactly 100.00 and 500.00.
			return draft.Items.Total >= discount.AmountRange.Minimum &&
				draft.Items.Total <= discount.AmountRange.Maximum;
		}

		private bool CheckLoyalty()
		{
			// Discounts without the loyalty condition pass; others need an earlier Activate to
			// have set the flag.
			return !discount.LoyaltyConditioned || IsActive;
		}

		private bool CheckAdditionalCondition(Draft draft)
		{
			if (!MustCheckAdditionalCondition())
			{
				return true;
			}
            
            // The combined value of all listed items, or of all items in all listed groups, must
            // reach MinimalAmount before quantities are checked.
            if (GetAmount(draft) < discount.AdditionalCondition.MinimalAmount)
			{
				return false;
			}

			if (discount.AdditionalCondition.Type == AdditionalConditionType.TradeItem)
			{
				return CheckAdditionalTradeItemsCondition(draft);
			}

			return CheckAdditionalTradeItemGroupsCondition(draft);
		}

		private bool MustCheckAdditionalCondition()
		{
			return discount.AdditionalCondition != null && discount.AdditionalCondition.MandatoryCondition;
		}

		/// <summary>
		/// Passes as soon as one listed item reaches its own MinimalQuantity; with
		/// AmountValueControlOnly the first listed item passes without counting. An empty list
		/// fails.
		/// </summary>
		private bool CheckAdditionalTradeItemsCondition(Draft draft)
		{
            foreach (var tradeItem in discount.AdditionalCondition.TradeItems)
			{
                if (discount.AdditionalCondition.AmountValueControlOnly ||
                    GetQuantity(draft, tradeItem.Id, tradeItem.MinimalQuantity) >= tradeItem.MinimalQuantity)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sums quantities over each group's items and passes when one group reaches that group's
		/// MinimalQuantity. With AmountValueControlOnly it passes at the first item of the first
		/// non-empty group. An empty group passes only if its minimum is zero or less, and an empty
		/// group list fails.
		/// </summary>
		private bool CheckAdditionalTradeItemGroupsCondition(Draft draft)
		{
			foreach (var tradeItemGroup in discount.AdditionalCondition.TradeItemGroups)
			{
				decimal quantity = 0;
                foreach (var tradeItem in tradeItemGroup.TradeItems)
				{
                    if (discount.AdditionalCondition.AmountValueControlOnly)
                    {
                        return true;
                    }
                    
                    quantity += GetQuantity(draft, tradeItem.Id, tradeItem.MinimalQuantity);
				}

				if (quantity >= tradeItemGroup.MinimalQuantity)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Adds the Count of draft lines whose Ptr matches and skips lines with a fractional Count:
		/// lines of 2, 1.5 and 3 give 5. A matching line with both flag bits 2 and 4 set replaces
		/// the running sum with quantityMin.
		/// </summary>
		private decimal GetQuantity(Draft draft, int id, decimal quantityMin)
		{
			decimal quantity = 0;

			foreach (DraftItem item in draft.Items)
			{
				if (item.Ptr == id)
				{
                    // && binds tighter than ||, so a line counts when both flag bits are set or
                    // when its Count is whole.
                    if ((item.Flags & 2L) == 2L && (item.Flags & 4L) == 4L || item.Count == (int)item.Count)
                    {
                        if ((item.Flags & 2L) == 2L && (item.Flags & 4L) == 4L)
                        {
                            quantity = quantityMin;
                        }
                        else
                        {
                            quantity += item.Count;
                        }    
                    }
				}
			}

			return quantity;
		}

        /// <summary>
        /// Sums Count times Price for matching lines, fractional counts included, so the local
        /// named quantity holds an amount: 3 × 2.50 plus 1 × 4.00 gives 11.50.
        /// </summary>
        private decimal GetAmount(Draft draft, int id)
        {
            decimal quantity = 0;

            foreach (DraftItem item in draft.Items)
            {
                if (item.Ptr == id)
                {
                    quantity += item.Count * item.Price;
                }
            }

            return quantity;
        }

        /// <summary>
        /// Requires a non-null AdditionalCondition. An item that appears in several groups, or is
        /// listed twice, is counted each time.
        /// </summary>
        private decimal GetAmount(Draft draft)
        {
            if (discount.AdditionalCondition.Type == AdditionalConditionType.TradeItem)
            {
                return GetAmountTradeItems(draft);
            }
            return GetAmountTradeItemGroups(draft);
        } 

        private decimal GetAmountTradeItems(Draft draft)
        {
            decimal quantity = 0;

            foreach (var tradeItem in discount.AdditionalCondition.TradeItems)
            {
                quantity += GetAmount(draft, tradeItem.Id);
            }

            return quantity;
        }

        private decimal GetAmountTradeItemGroups(Draft draft)
        {
            decimal quantity = 0;

            foreach (var tradeItemGroup in discount.AdditionalCondition.TradeItemGroups)
            {
                foreach (var tradeItem in tradeItemGroup.TradeItems)
                {
                    quantity += GetAmount(draft,tradeItem.Id);
                }
            }

            return quantity;
        }

        /// <summary>
        /// Applies the same point rule as ApplyMainPart, but to the given subtotal, and it leaves
        /// mainPartApplied untouched.
        /// </summary>
        private int ApplyMainPartItemGroupByValue(Draft draft, decimal subTotalItemGroup)
        {
            int pointsValue = 0;

            if (discount.PointValue > 0)
            {
                pointsValue = (int)decimal.Floor(subTotalItemGroup / discount.PointValue);
            }

            if (discount.MaximumPoints != null)
            {
                if (pointsValue > discount.MaximumPoints)
                {
                    pointsValue = discount.MaximumPoints.Value;
                }
            }

            if (pointsValue == 0 && discount.ShowMainTextOnlyIfGainedPoints)
            {
                return 0;
            }

            string text = GetText(discount.Text, pointsValue, false);
            if (discount.Print)
            {
                draft.Documents.Add(FormatForPrinting(text));
            }
            if (discount.ShowOnScreen)
            {
                draft.ShowCouponMessages.Add(text);
            }
            if (discount.IssueCoupon)
            {
                draft.VoucherIssueText = text;
                draft.MultipleVouchers = discount.IssueMultipleCoupons;
            }

            return pointsValue;
        }


		private int ApplyMainPart(Draft draft)
		{
			// Reset first so that only this call decides how AppendAdditionalText attaches its
			// text.
			mainPartApplied = false;

			int pointsValue = 0;

			// Only whole points count: a total of 257.40 with a PointValue of 50 gives 5. A
			// PointValue of zero or less leaves 0.
			if (discount.PointValue > 0)
			{
				pointsValue = (int)decimal.Floor(draft.Items.Total / discount.PointValue);
			}

			// MaximumPoints caps the count, so 5 with a cap of 3 becomes 3.
			if (discount.MaximumPoints != null)
			{
				if (pointsValue > discount.MaximumPoints)
				{
					pointsValue = discount.MaximumPoints.Value;
				}
			}

			// Returning here leaves mainPartApplied false, so any additional text starts a new
			// document and a new screen message.
			if (pointsValue == 0 && discount.ShowMainTextOnlyIfGainedPoints)
			{
				return 0;
			}

			// With zero points GetText returns the bare text, so the text still shows when
			// ShowMainTextOnlyIfGainedPoints is off.
			string text = GetText(discount.Text, pointsValue, false);
            if (discount.Print)
            {
                draft.Documents.Add(FormatForPrinting(text));
            }
            if (discount.ShowOnScreen)
            {
                draft.ShowCouponMessages.Add(text);
            }
			// VoucherIssueText is set here, not appended to; AppendAdditionalText appends to it
			// later.
			if (discount.IssueCoupon)
			{
				draft.VoucherIssueText = text;
				draft.MultipleVouchers = discount.IssueMultipleCoupons;
			}

			mainPartApplied = true;

			return pointsValue;
		}

        /// <summary>
        /// Acts only when printing and the code are both enabled and the draft holds more than one
        /// document. Any exception while reading host data or adding the line is swallowed, and the
        /// slip is left without the code.
        /// </summary>
        private void ApplyCodeOnSlip(Draft draft)
        {
            try
            {
                if (discount.Print && discount.PrintingCode && draft.Documents.Count > 1)
                {
                    string remark;

                    int sectorId = host.User.Point.Sector.Id;
                    // Fixed-width digits: sector 12, POS 3 and receipt 4567 give 00012, 00003 and
                    // 0004567, joined into 17 digits before the PromoLuhner result is appended.
                    remark = sectorId.ToString("D5") + host.PosNumber.ToString("D5") + host.User.Point.Receipt.ToString("D7");
                    
                    //ADD LUHN
                    remark += Configuration.PromoLuhner(remark);

                    remark = Albeno.Pos.UI.Strings.List[702] + " " + remark;

                    // Contains compares whole lines, so evaluating the same draft again does not
                    // add the remark twice to that document.
                    if (!draft.Documents[draft.Documents.Count - 1].Contains(remark))
                    {
                        draft.Documents[draft.Documents.Count - 1].Add(remark);
                    }
                }
            }
            catch
            {}
        }

		/// <summary>
		/// Returns 0 with no text when there is no additional condition or its items' value is
		/// below MinimalAmount, whether or not the condition is mandatory.
		/// </summary>
		private int ApplyAdditionalPart(Draft draft)
		{
			int pointsValue = 0;

            if (discount.AdditionalCondition == null || GetAmount(draft) < discount.AdditionalCondition.MinimalAmount)
			{
				return 0;
			}

			if (discount.AdditionalCondition.Type == AdditionalConditionType.TradeItem)
			{
				pointsValue += ApplyAdditionalTradeItems(draft);
			}
			else
			{
				pointsValue += ApplyAdditionalTradeItemGroups(draft);
			}

			return pointsValue;
		}

		/// <summary>
		/// In quantity mode each listed item earns PointCount for every whole multiple of its
		/// MinimalQuantity: 7 units with a minimum of 3 and a PointCount of 2 give 4. In
		/// amount-only mode the listed items' values are pooled instead.
		/// </summary>
		private int ApplyAdditionalTradeItems(Draft draft)
		{
			int pointsValue = 0;
		    bool amountValueControlOnly = false;
            decimal totalAmountControl = 0;

            foreach (var tradeItem in discount.AdditionalCondition.TradeItems)
			{
                // Read inside the loop, so with an empty item list it stays false.
                amountValueControlOnly = discount.AdditionalCondition.AmountValueControlOnly;
                if (amountValueControlOnly)
                {
                    totalAmountControl += GetAmount(draft, tradeItem.Id);
                }
                else
                {
                    decimal quantity = GetQuantity(draft, tradeItem.Id, tradeItem.MinimalQuantity);
                    if (quantity >= tradeItem.MinimalQuantity)
                    {
                        try
                        {
                            // Both sides are truncated. A MinimalQuantity below 1 divides by zero,
                            // which is caught, so that item adds nothing.
                            pointsValue += ((int)quantity / (int)tradeItem.MinimalQuantity) * tradeItem.PointCount;
                        }
                        catch
                        {
                        }
                    }
                }
			}

            if (totalAmountControl > 0)
            {
                // The amount-only mode earns one point per whole MinimalAmount. Example: 25.90
                // with a minimum of 10 gives 2. A minimum below 1 earns no points.
                if ((int) discount.AdditionalCondition.MinimalAmount > 0)
                {
                    pointsValue += (int) totalAmountControl / (int) discount.AdditionalCondition.MinimalAmount;
                }
            }

            // In amount-only mode the text is added even with zero points; otherwise zero points
            // means no text.
            if (pointsValue == 0 && !amountValueControlOnly)
			{
				return 0;
			}

			AppendAdditionalText(draft, pointsValue);

			return pointsValue;
		}

		/// <summary>
		/// Follows the same pattern per group: the quantities of a group's items are summed and
		/// compared with the group minimum.
		/// </summary>
		private int ApplyAdditionalTradeItemGroups(Draft draft)
		{
			int pointsValue = 0;
            
            bool amountValueControlOnly = false;
            decimal totalAmountControl = 0;

            foreach (var tradeItemGroup in discount.AdditionalCondition.TradeItemGroups)
			{
				decimal quantity = 0;
                foreach (var tradeItem in tradeItemGroup.TradeItems)
				{
                    amountValueControlOnly = discount.AdditionalCondition.AmountValueControlOnly;
                    if (amountValueControlOnly)
                    {
                        totalAmountControl += GetAmount(draft, tradeItem.Id);
                    }
                    else
                    {
                        quantity += GetQuantity(draft, tradeItem.Id, tradeItem.MinimalQuantity);    
                    }
				}

				if (quantity >= tradeItemGroup.MinimalQuantity)
				{
					try
					{
						// The quantity is truncated before it is divided by the group minimum; a
						// zero minimum throws and is caught, so that group adds nothing.
						pointsValue += ((int) quantity/tradeItemGroup.MinimalQuantity)*tradeItemGroup.PointCount;
					}
					catch
					{
					}
				}
			}

            if (totalAmountControl > 0)
            {
                if ((int)discount.AdditionalCondition.MinimalAmount > 0)
                {
                    pointsValue += (int)totalAmountControl / (int)discount.AdditionalCondition.MinimalAmount;
                }
            }

            if (pointsValue == 0 && !amountValueControlOnly)
            {
                return 0;
            }

			AppendAdditionalText(draft, pointsValue);

			return pointsValue;
		}

        /// <summary>
        /// When the main part produced text, the additional text gets two leading line breaks and
        /// is merged into the last printed document and the last screen message. Otherwise it
        /// becomes a new document and message. Voucher text is appended in both cases.
        /// </summary>
        private void AppendAdditionalText(Draft draft, int points)
        {
            string text = string.Empty;
            if (mainPartApplied)
            {
                text += "\n\n";
            }
            text += GetText(discount.AdditionalCondition.Text, points, true);

            if (discount.Print)
            {
                if (!mainPartApplied)
                {
                    draft.Documents.Add(FormatForPrinting(text));
                }
                else
                {
                    // FormatForPrinting turns the two leading line breaks into two empty lines,
                    // which separate the parts on the slip.
                    foreach (var t in FormatForPrinting(text))
                    {
                        draft.Documents[draft.Documents.Count - 1].Add(t);
                    }
                }
            }
            
            if (discount.ShowOnScreen)
            {
                if (!mainPartApplied)
                {
                    draft.ShowCouponMessages.Add(text);
                }
                else
                {
                    draft.ShowCouponMessages[draft.ShowCouponMessages.Count - 1] += text;
                }
            }
            
            if (discount.IssueCoupon)
            {
                draft.VoucherIssueText += text;
                draft.MultipleVouchers = discount.IssueMultipleCoupons;
            }
        }

		/// <summary>
		/// Appends the points after a space unless points is 0. For additional text
		/// (pointsPrintCondition true) it appends only when the trimmed text ends with a colon, so
		/// "Points:" with 4 gives "Points: 4".
		/// </summary>
		private string GetText(string text, int points, bool pointsPrintCondition)
		{
			if (points == 0 || (pointsPrintCondition && !text.Trim().EndsWith(":")))
			{
				return text;
			}
			return text + " " + points;
		}
		
        /// <summary>
        /// Splits on line feeds only, one entry per line, keeping empty lines.
        /// </summary>
        private static StringCollection FormatForPrinting(string message)
		{
			var collection = new StringCollection();
			string[] lines = message.Split('\n');
			foreach (string line in lines)
			{
				collection.Add(line);
			}

			return collection;
		}

		/// <summary>
		/// Hands the points to the extension only when the discount records items and at least one
		/// point was earned.
		/// </summary>
		private void AskForPointItems(int points, Draft draft)
		{
			if (!discount.RecordItems)
			{
				return;
			}

            if (points == 0)
            {
                return;
            }

            extension.Extend(points, draft, discount);
		}

		/// <summary>
		/// Matters only for loyalty-conditioned discounts. With no series and no club cards, any
		/// identifier activates the discount. Otherwise a matching series activates it, or a club
		/// in the validator's card response that matches a configured club card.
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

			foreach (string series in discount.LoyaltySeries)
			{
				if (loyaltyComparator.Compare(identifier, series))
				{
					active = true;
					break;
				}
			}

		    // The validator is stored even when a series has already matched.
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

            foreach (string clubMember in discount.LoyaltyClubCards)
            {
                if (loyaltyComparator.CompareCardClub(this.loyaltyCardValidator.LoyaltyCardInfoResponse.Clubs, clubMember))
                {
                    active = true;
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Loyalty identifier card club member {0} has been activated by CouponReceiptModifier for discount id {1}", clubMember, discount.IdDiscount);
                    }
                    break;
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
	}
}

/*
 * Holds the settings of one bill discount: the bill-total range it covers, the percent, print and
 * display switches, item and loyalty filters, and the extra slip settings. The constructor fixes
 * the numeric, print and display values. Application mode, target and item behaviour start at
 * defaults and can be changed through setters. The four lists start empty and callers fill them
 * through the references the getters return. BillDiscountReceiptModifier reads all of it when
 * deciding whether and how to apply the discount.
 */
using System.Collections.Generic;
using System.Text;

namespace Albeno.Pos.Discounts
{
	internal class BillDiscountDiscount
	{
		private readonly int id;
		private readonly decimal minimalAmount;
		private readonly decimal maximalAmount;
		/// <summary>
		/// Percent of the original price; BillDiscountReceiptModifier rejects values below 0 or
		/// above 90 when it is constructed.
		/// </summary>
		private readonly decimal discountPercent;
		private readonly bool printNonFiscalReceipt;
		private readonly bool displayAmount;
		private readonly string currencyDisplayShortName;
		private ApplicationType application;
		private DiscountApplicationType applyTo;
		private ApplicationBehaviorType applyToItems;
		private bool loyaltyConditioned;
		/// <summary>
		/// Trade item ids used only when ApplyToItems is Specified; TradeItemExceptions is used
		/// only when it is AllExceptSpecified.
		/// </summary>
		private readonly IList<int> tradeItems;
		private readonly IList<int> tradeItemExceptions;
		private readonly IList<string> loyaltySeries;
		private readonly IList<string> loyaltyClubCards;
		private readonly BillDiscountAdditionalSlip billDiscountAdditionalSlip;

		/// <summary>
		/// Defaults are automatic application, applied to the bill as a payment, and every item
		/// except those in the exceptions list; loyalty conditioning starts false.
		/// </summary>
		public BillDiscountDiscount(int id, decimal minimalAmount, decimal maximalAmount, decimal discountPercent, bool printNonFiscalReceipt, string currencyDisplayShortName, bool displayAmount, BillDiscountAdditionalSlip billDiscountAdditionalSlip)
		{
			this.id = id;
			this.minimalAmount = minimalAmount;
			this.maximalAmount = maximalAmount;
			this.discountPercent = discountPercent;
			this.printNonFiscalReceipt = printNonFiscalReceipt;
			this.currencyDisplayShortName = currencyDisplayShortName;
			this.displayAmount = displayAmount;
			application = ApplicationType.Automatic;
			applyTo = DiscountApplicationType.Bill;
			applyToItems = ApplicationBehaviorType.AllExceptSpecified;
			tradeItems = new List<int>();
			tradeItemExceptions = new List<int>();
			loyaltySeries = new List<string>();
			loyaltyClubCards = new List<string>();
			this.billDiscountAdditionalSlip = billDiscountAdditionalSlip;
		}

		public int Id
		{
			get { return id; }
		}

		public decimal MinimalAmount
		{
			get { return minimalAmount; }
		}

		public decimal MaximalAmount
		{
			get { return maximalAmount; }
		}

		public decimal DiscountPercent
		{
			get { return discountPercent; }
		}

		public bool PrintNonFiscalReceipt
		{
			get { return printNonFiscalReceipt; }
		}

		public bool DisplayAmount
		{
			get { return displayAmount; }
		}

		public string CurrencyDisplayShortName
		{
			get { return currencyDisplayShortName; }
		}

		public ApplicationType Application
		{
			get { return application; }
			set { application = value; }
		}

		public DiscountApplicationType ApplyTo
		{
			get { return applyTo; }
			set { applyTo = value; }
		}

		public ApplicationBehaviorType ApplyToItems
		{
			get { return applyToItems; }
			set { applyToItems = value; }
		}

		public bool LoyaltyConditioned
		{
			get { return loyaltyConditioned; }
			set { loyaltyConditioned = value; }
		}

		/// <summary>
		/// Returns the live list, so items added here change the discount's filter directly; there
		/// is no setter, so the list object itself is never replaced.
		/// </summary>
		public IList<int> TradeItems
		{
			get { return tradeItems; }
		}

		public IList<int> TradeItemExceptions
		{
			get { return tradeItemExceptions; }
		}

		public IList<string> LoyaltySeries
		{
			get { return loyaltySeries; }
		}

		public IList<string> LoyaltyClubCards
		{
			get { return loyaltyClubCards; }
		}

		public BillDiscountAdditionalSlip BillDiscountAdditionalSlip
		{
			get { return billDiscountAdditionalSlip; }
		}

		/// <summary>
		/// Used in log messages; the lists, MaximalAmount and the display and print settings are
		/// not included.
		/// </summary>
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("BillDiscountDiscount [");
			stringBuilder.AppendFormat("Id = {0}, ", id);
			stringBuilder.AppendFormat("MinimalAmount = {0}, ", minimalAmount);
			stringBuilder.AppendFormat("DiscountPercent = {0}, ", discountPercent);
			stringBuilder.AppendFormat("Application = {0}, ", application);
			stringBuilder.AppendFormat("ApplyTo = {0}, ", applyTo);
			stringBuilder.AppendFormat("ApplyToItems = {0}, ", applyToItems);
			stringBuilder.AppendFormat("LoyaltyConditioned = {0}", loyaltyConditioned);
			stringBuilder.Append("]");

			return stringBuilder.ToString();
		}
	}
}

/*
 * Tracks one payment method's paid amount, which is reduced in place as change is assigned,
 * together with the fixed limit of change that method may return.
 */
namespace Albeno.Pos.Discounts
{
	internal class LoyaltyPaymentApplication
	{
		private readonly string code;
		private decimal amount;
		private readonly decimal maximalChange;

		public string Code
		{
			get
			{
				return code;
			}
		}

		public decimal Amount
		{
			get
			{
				return amount;
			}
			set
			{
				amount = value;
			}
		}

		public decimal MaximalChange
		{
			get
			{
				return maximalChange;
			}
		}

		public LoyaltyPaymentApplication(string code, decimal amount, decimal maximalChange)
		{
			this.code = code;
			this.amount = amount;
			this.maximalChange = maximalChange;
		}
	}
}

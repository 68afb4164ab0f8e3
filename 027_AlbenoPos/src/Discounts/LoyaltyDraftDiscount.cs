/*
 * Holds one loyalty payment method collection, created in the constructor and exposed through a
 * getter-only property.
 */
namespace Albeno.Pos.Discounts
{
	internal class LoyaltyDraftDiscount
	{
		private readonly LoyaltyPaymentMethodCollection paymentMethods;

		public LoyaltyPaymentMethodCollection PaymentMethods
		{
			get
			{
				return paymentMethods;
			}
		}

		public LoyaltyDraftDiscount()
		{
			paymentMethods = new LoyaltyPaymentMethodCollection();
		}
	}
}

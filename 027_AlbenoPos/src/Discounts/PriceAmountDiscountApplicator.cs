/*
 * Applies a fixed target price to a draft item unless a forced, online-price or loyalty-card
 * discount already governs it, and returns how much the price drops.
 */
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Discounts
{
	internal class PriceAmountDiscountApplicator : IDiscountApplicator
	{
		public decimal Apply(DraftItem item, int discountOrigin, int discountId, decimal discountValue, bool allowDiscountOnRegularDiscount)
		{
			if (item.ForcedDiscountApplied)
			{
				return 0;
			}
			if (item.OriginOff == (int)FiscalRecordModifierType.OnlinePrice)
			{
				return 0;
			}
			if (item.LoyaltyCardNumberDiscountApplied && !allowDiscountOnRegularDiscount)
			{
				return 0;
			}
			decimal price = item.Price;
			item.PersistDiscount = true;
			item.OriginOff = discountOrigin;
			item.DiscountId = discountId;
			// Percent off the original price; e.g. original 80 and target 60 give 25. A zero
			// OriginalPrice makes this decimal division throw.
			item.DiscountPercent = 100m * (item.OriginalPrice - discountValue) / item.OriginalPrice;
			item.Off = 100m * (item.OriginalPrice - discountValue) / item.OriginalPrice;
			item.Fiscal.DiscountPercent = 100m * (item.OriginalPrice - discountValue) / item.OriginalPrice;
			item.Fiscal.Price = discountValue;
			return price - discountValue;
		}
	}
}

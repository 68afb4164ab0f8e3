/*
 * Maps a discount type and scalable model id to the numeric action model, and reads such numbers
 * back. Only AlmostExpiredDiscount and DiscountBestBeforeScalesItem have scalable variants. A
 * scalableModelId above zero selects the variant, while zero or a negative id keeps the plain one,
 * and every other type maps to its own number. The Is methods accept either variant.
 */
namespace Albeno.Pos.Discounts
{
    internal static class DiscountAcModelHelper
    {
        internal static int GetAcModel(DiscountType discountType, int scalableModelId)
        {
            bool isScalable = scalableModelId > 0;

            switch (discountType)
            {
                case DiscountType.AlmostExpiredDiscount:
                    return isScalable ? (int)DiscountType.AlmostExpiredDiscountScalable : (int)DiscountType.AlmostExpiredDiscount;
                case DiscountType.DiscountBestBeforeScalesItem:
                    return isScalable ? (int)DiscountType.DiscountBestBeforeScalesItemScalable : (int)DiscountType.DiscountBestBeforeScalesItem;
                default:
                    return (int)discountType;
            }
        }

        internal static bool IsAlmostExpiredDiscount(int acModel)
        {
            return acModel == (int)DiscountType.AlmostExpiredDiscount || acModel == (int)DiscountType.AlmostExpiredDiscountScalable;
        }

        internal static bool IsDiscountBestBeforeScalesItem(int acModel)
        {
            return acModel == (int)DiscountType.DiscountBestBeforeScalesItem || acModel == (int)DiscountType.DiscountBestBeforeScalesItemScalable;
        }

        internal static DiscountType GetAlmostExpiredDiscount(int acModel)
        {
            return acModel == (int)DiscountType.AlmostExpiredDiscountScalable ? DiscountType.AlmostExpiredDiscountScalable : DiscountType.AlmostExpiredDiscount;
        }
    }
}

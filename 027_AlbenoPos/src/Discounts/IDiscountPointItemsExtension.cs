/*
 * Extend takes points, the Draft and a CouponDiscount and returns nothing.
 */
namespace Albeno.Pos.Discounts {

    internal interface IDiscountPointItemsExtension {
        void Extend(int points, Draft draft, CouponDiscount couponDiscount);
    }
}

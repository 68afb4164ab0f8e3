/*
 * Bill is 0 and the default; Item is 1.
 */
namespace Albeno.Pos.Discounts
{
    internal enum DiscountApplicationType : int {
        Bill = 0,
        Item = 1,
    }
}

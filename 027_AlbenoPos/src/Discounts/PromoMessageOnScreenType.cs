/*
 * Where a promo message is placed on screen; Both's value 3 equals EndOfBill | BeginningOfBill.
 */
namespace Albeno.Pos.Discounts
{
    enum PromoMessageOnScreenType
    {
        EndOfBill = 1,
        BeginningOfBill = 2,
        Both = 3,
    }
}

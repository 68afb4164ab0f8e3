/*
 * Three category kinds, with values 0 to 2 fixed by explicit assignment.
 */
namespace SYVEREL.Common
{
    public enum CategoryTypeEnum
    {
        TaxOnNet = 0,
        TaxOnTotal = 1,
        AmountPerQuantity = 2,
    }
}

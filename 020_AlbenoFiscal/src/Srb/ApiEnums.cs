/*
 * Two enumerations whose members get implicit integer values from declaration order.
 */
namespace Albeno.Fiscal.Srb
{
    public enum CategoryTypeEnum
    {
        /// <summary>
        /// Implicitly 0, so inserting or reordering members shifts later values.
        /// </summary>
        TaxOnNet,
        TaxOnTotal,
        AmountPerQuantity
    }

    public enum CodeTypeEnum
    {
        Info,
        Warning,
        Error
    }
}

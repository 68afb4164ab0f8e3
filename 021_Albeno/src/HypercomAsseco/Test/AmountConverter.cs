/*
 * Turns a decimal amount into integer hundredths by truncation: 12.345 gives 1234.
 */
namespace Albeno.HypercomAsseco.Test
{
    internal class AmountConverter : IAmountConverter
    {
        public int Convert(decimal amount)
        {
            return (int)(amount * 100);
        }
    }
}

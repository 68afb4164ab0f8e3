/*
 * Contract for turning a decimal amount into an integer for the terminal.
 */
namespace Albeno.HypercomAsseco.Test
{
    internal interface IAmountConverter
    {
        int Convert(decimal amount);
    }
}

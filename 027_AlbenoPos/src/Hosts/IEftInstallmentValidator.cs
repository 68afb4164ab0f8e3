/*
 * Checks an amount, an installment count, a minimum value and a currency, and returns a bool.
 */
namespace Albeno.Pos.Hosts
{
    interface IEftInstallmentValidator
    {
        bool Validated(decimal amount, int installments, decimal minValue, string currency);
    }
}

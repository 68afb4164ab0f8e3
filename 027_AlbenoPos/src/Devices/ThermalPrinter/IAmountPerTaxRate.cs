/*
 * Returns a decimal for one receipt and TaxRate, the same shape as IGetTaxAmount.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {

    internal interface IAmountPerTaxRate {
        decimal GetAmountByTax(FiscalReceipt receipt, TaxRate rate);
    }
}

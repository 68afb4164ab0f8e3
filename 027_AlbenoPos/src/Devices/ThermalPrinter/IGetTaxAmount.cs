/*
 * Returns a tax decimal for one receipt and TaxRate.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {

    internal interface IGetTaxAmount {
        decimal GetTaxAmount(FiscalReceipt receipt, TaxRate rate);
    }
}

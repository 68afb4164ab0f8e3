/*
 * Builds an InvoiceClosingBill from the raw configuration value without checking it.
 */
namespace Albeno.Pos
{
    class InvoiceClosingBillFactory
    {
        internal IInvoiceClosingBill Create(string configurationparameter)
        {
            return new InvoiceClosingBill(configurationparameter);
        }
    }
}

/*
 * Holds one invoice number, fixed at construction and exposed read-only within the assembly.
 */
namespace Albeno.Pos.Devices
{
    class PosTerminalTransactionParameters
    {
        private int invoiceNo;

        internal PosTerminalTransactionParameters(int invoiceNo) { this.invoiceNo = invoiceNo; }

        internal int InvoiceNo { get { return this.invoiceNo; } }
    }
}

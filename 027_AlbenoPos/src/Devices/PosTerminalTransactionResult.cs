/*
 * Carries an invoice number, a confirmation status and error text as freely settable properties.
 */
namespace Albeno.Pos.Devices
{
    class PosTerminalTransactionResult
    {
        internal int InvoiceNo { get; set; }

        internal ConfirmStatus Status { get; set; }

        internal string Error { get; set; }
    }
}

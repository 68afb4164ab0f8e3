/*
 * Explicit int base; implicit values from Normal 0 to NormalPreview 5.
 */
namespace Albeno.Pos.Discounts {
    public enum BillClosingType : int {
        Normal,
        Institution,
        Invoice,
        InvoicePerson,
        InvoicePersonOnPayment,
        NormalPreview
    }
}

/*
 * Turns a configuration value into the closing types for pro forma and regular invoices, plus a
 * flag for combining payments. A value above zero selects the person variants, and 2 also turns
 * combining off. Examples: 1 gives person types with combining, 2 gives person types without it,
 * and 0 keeps Invoice for both with combining.
 */
using System;
using Albeno.Pos.Discounts;

namespace Albeno.Pos
{
    class InvoiceClosingBill:IInvoiceClosingBill
    {
        BillClosingType billClosingTypeOnProFromaInvoice = BillClosingType.Invoice;
        BillClosingType billClosingTypeOnInvoice = BillClosingType.Invoice;
        bool allowPaymentCombine = true;

        internal InvoiceClosingBill(string configurationparameter)
        {
            if (SCO.Converter.Convert2Int(configurationparameter) > 0)
            {
                billClosingTypeOnProFromaInvoice = BillClosingType.InvoicePerson;
                billClosingTypeOnInvoice = BillClosingType.InvoicePersonOnPayment;
            }
            if (SCO.Converter.Convert2Int(configurationparameter) == 2)
            {
                allowPaymentCombine = false;
            }
        }

        public BillClosingType BillClosingTypeOnProFromaInvoice
        {
            get{ return billClosingTypeOnProFromaInvoice; }
        }

        public BillClosingType BillClosingTypeOnInvoice
        {
            get { return billClosingTypeOnInvoice; }
        }

        public bool AllowPaymentCombine
        {
            get { return allowPaymentCombine; }
        }
    }
}

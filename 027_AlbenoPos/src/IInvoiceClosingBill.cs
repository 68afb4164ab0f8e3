/*
 * Gives separate bill closing types for pro forma invoices and for invoices, and says whether
 * payments may be combined.
 */
using System;
using System.Data.SqlClient;

using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Discounts;
using static Albeno.Pos.Search;

namespace Albeno.Pos
{
    internal interface IInvoiceClosingBill
    {
        BillClosingType BillClosingTypeOnProFromaInvoice { get; }
        BillClosingType BillClosingTypeOnInvoice { get; }
        Boolean AllowPaymentCombine { get; }
    }
}

/*
 * Declares embassy model flags and refund document contracts: a helper exposing the model, fiscal
 * parameter and partner data, and two validators that return Errors.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Discounts;

namespace Albeno.Pos
{
    /// <summary>
    /// Implicit values make None 0, Embassy 1 and Refaction 2. Combining Embassy and Refaction
    /// gives 3, and HasFlag(None) is true for every value.
    /// </summary>
    [Flags]
    public enum EmbassiesNonFiscalModelConfiguration
    {
        None,
        Embassy,
        Refaction
    }

    internal interface IRefundDocumentBillEmbassiesHelper
    {
        EmbassiesNonFiscalModelConfiguration Model { get; }
        ReceiptFiscalParameter FiscalParameter { get; }
        PartnerInfo PartnerInfo { get; }
        PartnersProxy PartnersProxy { get; }
    }

    internal interface IRefundDocumentBillValidator
    {
        Errors ValidateEmbassyData();
    }

    internal interface IRefundPaymentDepositStatus
    {
        Errors Validate();
    }
}

using System;
using static Albeno.Pos.Search;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// A partner search outcome: a result status, the Result itself, and a 64-bit pro forma invoice
    /// number.
    /// </summary>
    internal interface IPartnersResultProxy
    { 
        Partners.ResultStatusType ResultStatus { get; }
        Result Result { get; }
        Int64 InvoiceProFormaNo { get; }
    }
}

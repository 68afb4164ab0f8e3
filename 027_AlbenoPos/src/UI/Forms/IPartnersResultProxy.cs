using System;
using Albeno.Pos.Search;
using Albeno.Pos.Settings;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// ResultStatus tells whether Result and the pro forma number can be used.
    /// </summary>
    internal interface IPartnersResultProxy
    { 
        Partners.ResultStatusType ResultStatus { get; }
        Result Result { get; }
        Int64 InvoiceProFormaNo { get; }
    }
}

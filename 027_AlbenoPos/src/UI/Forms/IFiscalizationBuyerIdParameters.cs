using System;
using ESIR_API.Fiscals;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Buyer id fiscalization parameters: Jikr, a reference date and time, Pib, and the invoice
    /// request validator type.
    /// </summary>
    internal interface IFiscalizationBuyerIdParameters
    {
        string Jikr { get; }
        DateTime DateTimeReference { get; }
        string Pib { get; }
        InvoiceRequestValidatorType ValidatorType { get; }
    }
}

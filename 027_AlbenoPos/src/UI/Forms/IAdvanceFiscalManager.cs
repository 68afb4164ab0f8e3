using System;
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Advance payments on a partner's document: Manage adds the chosen advances to the draft as a
    /// payment, Buffer names their documents and GetRequestParameters puts them in the
    /// fiscalisation request.
    /// </summary>
    internal interface IAdvanceFiscalManager
    {
        Errors Manage(Albeno.Pos.Basket basket, Draft draft, ref decimal total, IDraftTaxCalculator taxCalculator);

        string Buffer { get; }

        void GetRequestParameters(Guid requestId, ref ReceiptsStatistics opens);
    }
}

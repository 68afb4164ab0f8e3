/*
 * Builds request parameters from a reference document, its time, a header receipt Guid and a buyer
 * id.
 */
namespace Albeno.Pos.Devices {
    using ESIR_API;
    using System;
    internal interface IInvoiceRequestParametersBuilder {
        IInvoiceFiscalizationRequestParameters ProfakturaBuilder(string refDocument, DateTime refDateTime, Guid guidHeaderReceipt, string buyerId);
    }
}

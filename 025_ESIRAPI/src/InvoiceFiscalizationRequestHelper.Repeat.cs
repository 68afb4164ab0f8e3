/*
 * Adds three optional amounts to the deserialized invoice request. Each stays null when the JSON
 * omits it, and InvoiceFiscalization passes all three on to InvoiceFiscalizationRequestAll.
 */
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    public class InvoiceFiscalizationRequestHelper : InvoiceFiscalizationRequest
    {
        private decimal? payedInAdvanced = null;

        public decimal? PayedInAdvanced { get => payedInAdvanced; set => payedInAdvanced = value; }

        private decimal? vatInAdvanced = null;

        public decimal? VatInAdvanced { get => vatInAdvanced; set => vatInAdvanced = value; }

        private decimal? toBpayed = null;

        public decimal? ToBpayed { get => toBpayed; set => toBpayed = value; }
    }
}

/*
 * Request shape deserialized from watched JSON files: the library request plus three nullable
 * decimals, PayedInAdvanced, VatInAdvanced and ToBpayed, which FileWatcher passes on unchanged.
 * They stay null when the JSON omits them.
 */
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    public class InvoiceFiscalizationRequestHelper : InvoiceFiscalizationRequest
    {
        public decimal? PayedInAdvanced { get; set; }

        public decimal? VatInAdvanced { get; set; }
        
        public decimal? ToBpayed { get; set; }
    }
}

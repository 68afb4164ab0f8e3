/*
 * Maps paper size text to the helper's paper size enum and back; only "Size57" and "Size80" are
 * recognised, matched case-sensitively.
 */
using Albeno.Fiscal.Srb;

namespace ESIR_API.Configurator
{
    public class PaperWidthConverter : IEsirConfigurationValueConverter<AlbenoFiscalHelperSrb.PaperSizeEnum>
    {
        private  const string Size57 = "Size57";
        private  const string Size80 = "Size80";

        public AlbenoFiscalHelperSrb.PaperSizeEnum From(string value)
        {
            switch (value)
            {
                case Size57:
                    return AlbenoFiscalHelperSrb.PaperSizeEnum.Size57;
                case Size80:
                    return AlbenoFiscalHelperSrb.PaperSizeEnum.Size80;
                // Any other text, including empty text or null, falls back to Size80, the default
                // the configuration starts with.
                default:
                    return AlbenoFiscalHelperSrb.PaperSizeEnum.Size80;
            }
        }

        public string To(AlbenoFiscalHelperSrb.PaperSizeEnum value)
        {
            switch (value)
            {
                case AlbenoFiscalHelperSrb.PaperSizeEnum.Size57:
                    return Size57;
                // Every value other than Size57 is written as "Size80".
                default:
                    return Size80;
            }
        }
    }
}

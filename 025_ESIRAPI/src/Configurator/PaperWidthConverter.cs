/*
 * Translates the paper width text in the setup file to the printer's paper-size enum and back.
 */
using Albeno.Fiscal.Srb;
using static Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb;

namespace ESIR_API.Configurator
{
    public class PaperWidthConverter : IEsirConfigurationValueConverter<PaperSizeEnum>
    {
        private const string Size57 = "Size57";
        private const string Size80 = "Size80";

        /// <summary>
        /// Only "Size57" maps to Size32; null, "" and every other text give Size42, and To reverses
        /// this, so round trips are stable.
        /// </summary>
        public PaperSizeEnum From(string value)
        {
            switch (value)
            {
                case Size57:
                    return  PaperSizeEnum.Size32;
                default:
                    return  PaperSizeEnum.Size42;
            }
        }

        public string To(PaperSizeEnum value)
        {
            switch (value)
            {
                case PaperSizeEnum.Size32:
                    return Size57;
                default:
                    return Size80;
            }
        }
    }
}

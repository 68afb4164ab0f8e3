/*
 * Maps tariff codes 1 to 8 to the letters A to H, so 3 gives "C". Any other code yields a
 * one-character string holding the null character, not an empty string.
 */
namespace Albeno.Pos.SCO
{
    internal class GetTariffLabelFiscal : IGetTariffLabel
    {
        public string Tarrif(byte tariff)
        {
            switch (tariff)
            {
                case 1: return 'A'.ToString();
                case 2: return 'B'.ToString();
                case 3: return 'C'.ToString();
                case 4: return 'D'.ToString();
                case 5: return 'E'.ToString();
                case 6: return 'F'.ToString();
                case 7: return 'G'.ToString();
                case 8: return 'H'.ToString();
                default: return '\0'.ToString();
            }
        }
    }
}

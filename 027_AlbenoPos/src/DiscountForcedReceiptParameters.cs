/*
 * Carries per-line values for a forced discount: four prices, a quantity, two percentages,
 * AcModel, IdAkcije and RazlogNaziv. The constructor copies each argument into the property of the
 * same name, and every property keeps a public setter.
 */
namespace Albeno.Pos
{
    internal class DiscountForcedReceiptParameters
    {
        /// <summary>
        /// Eight of the ten parameters are numbers in a fixed order, four of them adjacent decimal
        /// prices, so swapped arguments still compile; match them by name.
        /// </summary>
        public DiscountForcedReceiptParameters(decimal cenaCenovnik, decimal cenaAkcijska, decimal cenaNominalnaForsiraniPopust, decimal cenaForsirana, decimal vaziZaKolicinuForsiran, decimal procenatAkcijskogPopusta, decimal procenatForsiranogPopusta, int acModel, int idAkcije, string razlogNaziv)
        {
            CenaCenovnik = cenaCenovnik;
            CenaAkcijska = cenaAkcijska;
            CenaNominalnaForsiraniPopust = cenaNominalnaForsiraniPopust;
            CenaForsirana = cenaForsirana;
            VaziZaKolicinuForsiran = vaziZaKolicinuForsiran;
            ProcenatAkcijskogPopusta = procenatAkcijskogPopusta;
            ProcenatForsiranogPopusta = procenatForsiranogPopusta;
            AcModel = acModel;
            IdAkcije = idAkcije;
            RazlogNaziv = razlogNaziv;
        }

        public int IdAkcije { get; set; }
        public decimal CenaCenovnik { get; set; }
        public decimal CenaAkcijska { get; set; }
        public decimal CenaNominalnaForsiraniPopust { get; set; }
        public decimal CenaForsirana { get; set; }
        public decimal VaziZaKolicinuForsiran { get; set; }
        public decimal ProcenatAkcijskogPopusta { get; set; }
        public decimal ProcenatForsiranogPopusta { get; set; }
        public int AcModel { get; set; }
        public string RazlogNaziv { get; set; }
    }
}
